using ScintillaNET;

var styles = new StyleCollection();
var indicators = new IndicatorCollection();
foreach (int i in new[] { 0, 32, 255 })
    Console.WriteLine($"style {i}: {styles[i]}, same object again: {ReferenceEquals(styles[i], styles[i])}");
foreach (int i in new[] { 0, 31 })
    Console.WriteLine($"indicator {i}: {indicators[i]}");
try
{
    _ = indicators[32];
}
catch (IndexOutOfRangeException)
{
    Console.WriteLine("indicator 32: out of range");
}
