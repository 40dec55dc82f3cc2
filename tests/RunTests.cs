using Xunit;

public class RunTests : SceneTest
{
    [Fact]
    public void AWholeRunEndsOnTheResultsWithTheDistance()
    {
        NoExceptions();
        PastIntro();
        ToGame();
        FullRun();
        Game.Wait(1);
        Assert.True(Shown("Results"));
        Assert.Matches("^0[0-9]{3}m$", Text("ResultDistance"));
        Assert.NotEqual("0000m", Text("ResultDistance"));
        NoExceptions();
    }
}
