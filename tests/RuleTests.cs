/*
 * Checks pure rules inside the shared in-process scene: weighted random picks, coin and price
 * shortening, and the stage each level maps to.
 */
using System.Linq;
using Xunit;

[Collection("in process")]
public class RuleTests
{
    [Fact]
    public void PercentGroupPicksEachValueByItsWeight()
    {
        // A fixed seed makes the 4,000 picks repeat from run to run.
        UnityEngine.Random.seed = 1;
        // The weights 10, 0 and 30 sum to 40. Value 1 is expected about 1,000 times, value 100
        // about 3,000 times and value 10 never, and each range allows 150 either way.
        PercentGroup group = new PercentGroup(new[] { 10, 0, 30 }, new[] { 1, 10, 100 });
        int[] picks = Enumerable.Range(0, 4000).Select(i => group.GetRandom()).ToArray();
        Assert.DoesNotContain(10, picks);
        Assert.InRange(picks.Count(p => p == 1), 850, 1150);
        Assert.InRange(picks.Count(p => p == 100), 2850, 3150);
    }

    [Theory]
    [InlineData(999999f, "999,999")]
    [InlineData(2500000f, "2.50M")]
    [InlineData(3e9f, "3.00B")]
    [InlineData(4.5e15f, "4.50Qd")]
    public void CoinCountsAreShortenedFromAMillion(float coins, string shown)
    {
        Assert.Equal(shown, Model.GetFormattedCoinCount(coins));
    }

    [Theory]
    [InlineData(9999f, "9,999")]
    [InlineData(25000f, "25K")]
    [InlineData(1.3e8f, "130M")]
    [InlineData(2.2e10f, "22B")]
    [InlineData(7e12f, "7T")]
    public void StorePricesAreShortenedAboveTenThousand(float price, string shown)
    {
        Assert.Equal(shown, SubjStoreBtnCont.FormatForStore(price));
    }

    [Theory]
    [InlineData(5, 0)]
    [InlineData(6, 1)]
    [InlineData(17, 2)]
    [InlineData(18, 3)]
    [InlineData(-1, -1)]
    public void EachLevelBelongsToItsStage(int level, int stage)
    {
        // Level -1 maps to stage -1.
        Assert.Equal(stage, Model.GetStageForSpecificLevel(level));
    }
}
