using Xunit;

public class SmokeTests
{
    [Fact]
    public void SkippingTheTitleReachesTheFirstLevel()
    {
        Play.Level();
        Assert.Equal(2, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
        Assert.NotNull(GM.gm.player);
    }
}
