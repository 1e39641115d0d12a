/*
 * Fills a DataService with five plays and checks each query's filter, order and limit, then that
 * Clear leaves no history.
 */
using System.Linq;
using Xunit;

public class DataServiceTests : GameTest
{
    [Fact]
    public void PlaysComeBackInTheOrderAndFilterOfEachQuery()
    {
        var data = new DataService();
        data.AddPlay(0, 1, 50f, 120f, true);
        data.AddPlay(0, 1, 20f, 90f, true);
        data.AddPlay(0, 2, 10f, 60f, true);
        data.AddPlay(0, 1, 5f, 30f, false);
        data.AddPlay(0, 1, 30f, 0f, true);

        // Difficulty -1 takes every difficulty; the lost play (size 5) is in no ranked list, and
        // the 0-second play is not among the fastest.
        Assert.Equal(new[] { 50f, 30f, 20f }, data.GetTallest(1, 10).Select(p => p.Size));
        Assert.Equal(new[] { 10f, 20f, 30f, 50f }, data.GetSmallest(-1, 10).Select(p => p.Size));
        Assert.Equal(new[] { 90f, 120f }, data.GetFastest(1, 10).Select(p => p.Time));
        Assert.Equal(new[] { 0f, 30f }, data.GetHistory(1, 2).Select(p => p.Time));
        Assert.Equal(5, data.GetHistory(-1, 10).Count);

        data.Clear();
        Assert.Empty(data.GetHistory(-1, 10));
    }
}
