using System.Collections;
using UnityEngine;
using Xunit;

// The server's rules the client relies on, through the game's own calls (CommunicationManager).
public class ServerTests
{
    // A server stand-in of its own (empty, or with the given state.json) that the game talks to from now on.
    internal static void OwnServer(string state = null)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER_URL", World.StartServer(state));
    }

    // Runs one of the game's server calls to its answer.
    static void Call(IEnumerator call)
    {
        GlobalVars.com.StartCoroutine(call);
        World.Do("wait 0.1");
    }

    // The server's answer to a name for a player.
    internal static string Name(string name, string user)
    {
        string answer = "none";
        World.Pd.userServerID = user;
        Call(GlobalVars.com.SendPlayerName(name, r => answer = r));
        return answer;
    }

    // (the answers 2 to 5 and their texts: MenuTests' name entry after a won campaign)
    [Fact]
    public void NameBelongsToOnePlayerWhateverTheCaseUntilItsOwnerTakesAnother()
    {
        World.Start();
        OwnServer();
        Assert.Equal("3", Name("ab", "a"));
        Assert.Equal("0", Name("Abc", "a"));
        Assert.Equal("1", Name("aBC", "b"));
        Assert.Equal("0", Name("Abc", "a"));                 // one's own name again
        Assert.Equal("0", Name("Sixteen_chars-ok", "b"));
        Assert.Equal("0", Name("Other name", "a"));
        Assert.Equal("0", Name("abc", "b"));                 // freed by its renamed owner
    }

    JSonObject End(string user, int scenario, int country, int seconds, string name = "")
    {
        var pd = World.Pd;
        pd.userServerID = user;
        pd.currentScenario = scenario;
        pd.startCountryID = country;
        pd.playerName = name;
        Call(GlobalVars.com.SendCampaignStart());
        pd.campaignStarted = DateTime.Now.Ticks - seconds * TimeSpan.TicksPerSecond;
        JSonObject answer = null;
        Call(GlobalVars.com.SendCampaignEnd(r => answer = r));
        return answer;
    }

    [Fact]
    public void RankCountsFasterPlayersOfTheSameScenarioAndCountry()
    {
        World.Start();
        OwnServer();
        Assert.Equal("1", End("a", 3, 12, 5000).data);
        Assert.Equal("1", End("b", 3, 12, 3000).data);
        Assert.Equal("2", End("c", 3, 12, 4000).data);
        Assert.Equal("1", End("d", 3, 13, 9000).data);     // another country
        Assert.Equal("1", End("d", 0, 12, 9000).data);     // another scenario
        Assert.Equal("3", End("a", 3, 12, 6000).data);     // slower than its own best, which does not count against it

        // a campaign ends once; one the server never started ends nowhere
        Call(GlobalVars.com.SendCampaignEnd(r => Assert.Equal((200102, "-1"), (r.responseCode, r.data))));
        World.Pd.campaignID = "unknown";
        Call(GlobalVars.com.SendCampaignEnd(r => Assert.Equal(200102, r.responseCode)));

        // a name the server does not hold for this player (removed): ranked, and told so
        Assert.Equal(200000, End("e", 3, 12, 100, "").responseCode);
        Assert.Equal(200104, End("e", 3, 12, 100, "Ghost").responseCode);
        Name("Real", "e");
        Assert.Equal(200000, End("e", 3, 12, 100, "Real").responseCode);
    }
}
