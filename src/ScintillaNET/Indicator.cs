namespace ScintillaNET
{
    /// <summary>
    /// One entry of an IndicatorCollection.
    /// </summary>
    public class Indicator
    {
    }
}
