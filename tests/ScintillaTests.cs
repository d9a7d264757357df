/*
 * Checks the indexers of the style and indicator collections: each index returns the same object
 * on every read, styles cover 0 to 255, indicators 0 to 31, and other indexes throw.
 */
using ScintillaNET;
using Xunit;

public class ScintillaTests
{
    [Fact]
    public void CollectionsHoldOneLiveObjectPerSlotAndRejectOtherIndexes()
    {
        var styles = new StyleCollection();
        var indicators = new IndicatorCollection();
        Assert.Same(styles[0], styles[0]);
        Assert.NotNull(styles[255]);
        Assert.NotSame(styles[0], styles[255]);
        Assert.Same(indicators[31], indicators[31]);
        Assert.Throws<IndexOutOfRangeException>(() => styles[256]);
        Assert.Throws<IndexOutOfRangeException>(() => indicators[32]);
        Assert.Throws<IndexOutOfRangeException>(() => indicators[-1]);
    }
}
