using Xunit;

public class StartTests
{
    [Fact]
    public void FirstStartMakesANewGameWaitingForItsStartCountry()
    {
        World.Start();
        Assert.Equal(-1, World.Pd.startCountryID);
        Assert.Equal(1, UnityEngine.PlayerPrefs.GetInt("tutorial"));
        string screen = World.Do("show");
        Assert.Contains("cashText: 110$", screen);
    }
}
