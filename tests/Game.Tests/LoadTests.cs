using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

// Start and load, choosing the start country, the save, and the data rules under them:
// Loca, the save file through DataManager, the cloud save's layers.
public class LoadTests
{
    /// <summary>
    /// The local save is the file "data" in the data folder.
    /// </summary>
    static string SaveFile => Path.Combine(World.DataDir, "data");

    static void Restart(bool online = false) => World.Start(World.DataDir, online);

    static int[] HandIDs() => GlobalVars.cm.handPanel.GetComponentsInChildren<Card>(true).Select(c => c.cardID).ToArray();

    /// <summary>
    /// Type name and timestamp together, so both the order and the times of the events are
    /// compared.
    /// </summary>
    static string Types(IEnumerable<BaseEvent> events) => string.Join(",", events.Select(e => e.GetType().Name + e.timeStamp));

    // The advisor's first orders read and the first quest's reward (20 gold) claimed: the gold goes to the cloud save.
    static void ClaimFirstReward() => World.Do("click QuestManager Tutorial.Next", "click QuestManager OpenInfos 0", "click QuestManager RewardQuest");

    // What the game logs while it runs the action.
    static string Log(Action action)
    {
        // The old writer is put back in finally, so a throwing action does not leave later output
        // captured.
        var before = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { action(); }
        finally { Console.SetOut(before); }
        return output.ToString();
    }

    // The countries nearest first from the start country's map position (the start country first).
    static List<Country> ByDistance(int from)
    {
        var countries = World.Dm.countries;
        Vector3 p = countries[from].transform.position;
        // false sorts before true, so the start country comes first even when another country sits
        // at distance zero from it.
        return countries.OrderBy(c => c.countryID != from).ThenBy(c => Vector3.Distance(c.transform.position, p)).ToList();
    }

    [Fact]
    public void FirstStartShowsTheMapToChooseAStartCountry()
    {
        World.Start();
        Assert.Equal(-1, World.Pd.startCountryID);
        // 1 on a first start; the device that loads a finished tutorial below reads 0.
        Assert.Equal(1, PlayerPrefs.GetInt("tutorial"));
        string screen = World.Do("show");
        Assert.Contains("QuestManager/panel/bubble: " + Loca.GetString("tutorial.first"), screen);
        Assert.Contains("cashText: 110$", screen);
        Assert.DoesNotContain("LoadingScreen", screen);
        Assert.Empty(HandIDs());
        Assert.All(World.Dm.data.countryD, c => Assert.False(c.playerCountry));
    }

    [Fact]
    public void ConfirmedCountryBecomesTheHomelandWithPairedCardResources()
    {
        World.Start();
        // Answering false leaves no start country and no player country.
        string screen = World.Do("click Country12 Clicked", "show Confirm", "click Confirm AnswerQuest false");
        Assert.Contains("/AnswerQuest: " + Loca.GetString("ui.sure"), screen);
        Assert.Equal(-1, World.Pd.startCountryID);
        Assert.False(World.C(12).playerCountry);

        screen = World.Do("click Country12 Clicked", "click Confirm AnswerQuest true", "show");
        Assert.Equal(12, World.Pd.startCountryID);
        Assert.True(World.C(12).playerCountry);
        Assert.Contains("Country12/Army12/ArmyText: 130", screen);
        Assert.Contains("QuestManager/panel/bubble: " + Loca.GetString("tutorial.second"), screen);
        Assert.Equal(0, World.C(12).cardResource);
        // the other 42 countries: 14 of each resource type, in pairs that add up to 190; perk 6 (Resourceful) adds half
        var others = World.Dm.countries.Where(c => !c.data.playerCountry).ToList();
        for (int type = 0; type < 3; type++)
        {
            // Perk 6 adds half, so dividing by 1.5 undoes it: 150 becomes 100.
            var res = others.Where(c => c.data.cardType == type).Select(c => c.hasPerk(6) ? (int)Math.Round(c.data.cardResource / 1.5) : c.data.cardResource).ToList();
            Assert.Equal(14, res.Count);
            Assert.All(res, r => Assert.InRange(r, 80, 110));
            // Seven pairs of 190: 1330 per type.
            Assert.Equal(7 * 190, res.Sum());
        }
    }

    [Fact]
    public void EachScenarioArmsTheCountriesAroundTheStartAndPerksBringEvents()
    {
        // the first campaign is expert (3): beyond the 7 nearest, armies grow with the distance; Egypt's perk 18: bonus CMD
        World.NewGame(12);
        var near = ByDistance(12);
        // The 7 nearest hold 60-69 troops; from the 8th on, the formula below applies.
        Assert.All(near.Skip(1).Take(7), c => Assert.InRange(c.data.army1, 60, 69));
        for (int i = 8; i < near.Count; i++)
        {
            // Three bands by rank i: the 8th country gets 50 × 1 + 50 = 100, the 17th 75 × 10^1.2
            // ≈ 1189.
            float expected = i <= 16 ? 50 * Mathf.Pow(i - 7, 1.15f) + 50 : i <= 39 ? 75 * Mathf.Pow(i - 7, 1.2f) : 100 * Mathf.Pow(i - 7, 1.7f);
            Assert.Equal(Mathf.RoundToInt(expected), near[i].data.army1);
        }
        string PerkEvents() => string.Join(",", World.Pd.events.Select(e => e.type).Where(t => t is "bonusCMD" or "develop" or "trooploss"));
        Assert.Equal("bonusCMD", PerkEvents());
        World.Pd.scenarioUnlocked.AddRange(new[] { 1, 2 });   // bought in the shop
        World.LeaveTutorial();

        // a new campaign of each other scenario from the menu (the list: expert, newbie, zombies, classic)
        foreach (var (item, country, perk) in new[] { (1, 1, "develop"), (2, 13, "trooploss"), (3, 0, "") })
        {
            // Each tuple holds the scenario's place in the list, the start country chosen there
            // and the perk event its home brings; country 0 brings none.
            World.Do("click MainMenu ShowMenu", "click MainMenu NewCampaign", "pick scenarioDD " + item, "click MainMenu ResetGame",
                "click Country" + country + " Clicked", "click Confirm AnswerQuest true", "wait 1", "click CollectionManager BackToGame", "wait 3");
            Assert.Equal(country, World.Pd.startCountryID);
            Assert.Equal(perk, PerkEvents());
            near = ByDistance(country);
            Assert.Equal(130, near[0].data.army1);
            var ring = near.Skip(1).Take(6).Select(c => c.data.army1).ToList();
            var rest = near.Skip(7).Select(c => c.data.army1).ToList();
            if (item == 3)
            {
                // Classic arms every country alike, 60-69.
                Assert.All(ring.Concat(rest), a => Assert.InRange(a, 60, 69));
                continue;
            }
            Assert.All(ring, a => Assert.InRange(a, 60, 149));
            if (item == 2)
            {
                // In zombies the farthest country starts infected with a large army; it is left
                // out of the range check below.
                Assert.Equal(0.3f, near[42].data.infection);
                Assert.InRange(near[42].data.army1, 8000, 8199);
                rest.RemoveAt(rest.Count - 1);
            }
            // the others keep the armies of the new campaign: newbie 100-499 or 1000-4999, zombies 100-299 or 600-1499
            Assert.All(rest, a => Assert.True(item == 1 ? a >= 100 && a < 500 || a >= 1000 && a < 5000 : a >= 100 && a < 300 || a >= 600 && a < 1500));
        }
    }

    [Fact]
    public void LaterStartLoadsTheSaveFadesTheLoadingScreenAndDealsTheHand()
    {
        World.NewGame(12);
        ClaimFirstReward();
        long[] armies = World.Dm.data.countryD.Select(c => c.army1).ToArray();
        string events = Types(World.Pd.events);
        Engine.Quit();

        int shown = 0; // frames with the loading screen up
        // pl is null until the loader exists, so frames before it count nothing.
        Action frame = () => shown += GlobalVars.pl != null && GlobalVars.pl.loadingImg.gameObject.activeSelf ? 1 : 0;
        Engine.FrameEnded += frame;
        // The handler comes off in finally, so a failing start leaves nothing counting in later
        // tests.
        try { Restart(); }
        finally { Engine.FrameEnded -= frame; }
        Assert.InRange(shown, 55, 65); // 2 s: 0.5 s, then 1 s, then a 0.5 s fade
        Assert.Equal(12, World.Pd.startCountryID);
        Assert.Equal(20, World.Pd.gold);
        Assert.Equal(armies, World.Dm.data.countryD.Select(c => c.army1));
        Assert.Equal(events, Types(World.Pd.events));
        string screen = World.Do("show");
        Assert.Contains("goldText: 20", screen);
        Assert.Contains("QuestManager/panel/bubble: " + Loca.GetString("tutorial.third"), screen);
        Assert.DoesNotContain("LoadingScreen", screen);
        // The fade ends at alpha 0.
        Assert.Equal(0f, GlobalVars.pl.loadingImg.canvasRenderer.alpha);
        // three cards in hand and the next one, the deck's first four
        Assert.Equal(World.Dm.data.cardD.deck.Take(4), HandIDs());
    }

    [Fact]
    public void BrokenSaveLoadsTheBackupElseStartsOverWithGoldAndCollection()
    {
        World.NewGame(12);
        ClaimFirstReward();
        Engine.Quit();
        Restart(); // a start that loads the save keeps a backup of it
        Engine.Quit();
        File.WriteAllText(SaveFile, ""); // cut off while written
        Restart();
        Assert.Equal(12, World.Pd.startCountryID);
        Assert.Equal(20, World.Pd.gold);

        // neither file loads: the gold and the collection kept in PlayerPrefs survive the reset
        Engine.Quit();
        string half = File.ReadAllText(SaveFile);
        // Half the text, cut to a multiple of four characters: it stays valid base64 and only the
        // save inside is broken.
        File.WriteAllText(SaveFile, half.Substring(0, half.Length / 8 * 4));
        // Without the backup, neither file loads.
        File.Delete(Path.Combine(World.DataDir, "backup"));
        // 500 entries, values 0-6 repeating, in PlayerPrefs' "~"-separated form.
        PlayerPrefs.SetString("collection", string.Concat(Enumerable.Range(0, 500).Select(i => (i % 7) + "~")));
        Restart();
        Assert.Equal(-1, World.Pd.startCountryID);
        Assert.Equal(20, World.Pd.gold);
        Assert.Equal(Enumerable.Range(0, 500).Select(i => i % 7), World.Dm.data.cardD.unlockedCards);
        Assert.Contains("bubble: " + Loca.GetString("tutorial.corrupt"), World.Do("show QuestManager"));
        // The corrupt notice comes first; Next goes on to the first tutorial step.
        Assert.Contains("bubble: " + Loca.GetString("tutorial.first"), World.Do("click QuestManager Tutorial.Next", "show QuestManager"));
    }

    [Fact]
    public void CloudSaveReachesAnotherDeviceAndANewerLocalSaveWins()
    {
        World.NewGame(12, online: true);
        ClaimFirstReward();
        string first = World.DataDir, guid = PlayerPrefs.GetString("guid");
        string events = Types(World.Pd.events);
        long[] armies = World.Dm.data.countryD.Select(c => c.army1).ToArray();
        // The other device has to see the cloud's 110, so this cash never reaches the cloud.
        World.Pd.cash = 4321; // kept only in the local save
        Engine.Quit();

        // another device that knows the player's id
        string other = Directory.CreateTempSubdirectory("game").FullName;
        // A PlayerPrefs file holding only the guid ties the new folder to the same player.
        File.WriteAllText(Path.Combine(other, "playerprefs.json"), "{\"strings\":{\"guid\":\"" + guid + "\"}}");
        World.Start(other, online: true);
        Assert.Equal(12, World.Pd.startCountryID);
        Assert.Equal(guid, World.Pd.userServerID);
        Assert.Equal(20, World.Pd.gold);
        Assert.Equal(110, World.Pd.cash);
        Assert.Equal(armies, World.Dm.data.countryD.Select(c => c.army1));
        Assert.Equal(events, Types(World.Pd.events));
        Assert.Equal(0, PlayerPrefs.GetInt("tutorial"));
        // the tutorial is over there: the hand and the next card are on the screen
        var names = World.Do("show handPanel").Split('\n').Where(l => l.Contains("/Name: ")).Select(l => l.Substring(l.IndexOf("/Name: ") + 7));
        Assert.Equal(World.Dm.data.cardD.deck.Take(4).Select(id => Loca.GetString("cards.name" + id)), names);

        // the first device's save is newer than the cloud's
        World.Start(first, online: true);
        Assert.Equal(4321, World.Pd.cash);
    }

    [Fact]
    public void PauseQuitAndEventsSaveTheGameButNotWhileAnArmyMoves()
    {
        World.NewGame(12);
        // playedIndex counts the saves: one pause, one more.
        long index = World.Dm.data.playedIndex;
        File.Delete(SaveFile);
        World.Do("pause");
        Assert.True(File.Exists(SaveFile));
        Assert.Equal(index + 1, World.Dm.data.playedIndex);

        File.Delete(SaveFile);
        // While an army is selected, neither pause nor quit writes the save; once the move is
        // cancelled, quit does.
        MapTests.Select(12);
        Assert.True(GlobalVars.ma.selected);
        World.Do("pause");
        Engine.Quit();
        Assert.False(File.Exists(SaveFile));
        World.Do("click Player CancelMove");
        Engine.Quit();
        Assert.True(File.Exists(SaveFile));

        // an event falling due saves the change it makes
        File.Delete(SaveFile);
        // One tick in the past makes the cmd event due on the next frame.
        World.Pd.events.Find(e => e.type == "cmd").timeStamp = DateTime.Now.Ticks - 1;
        World.Do("wait 0.1");
        Assert.True(File.Exists(SaveFile));
        int cmd = World.Pd.cmdPoints;
        // The restart reads what the due event wrote.
        Restart();
        Assert.Equal(cmd, World.Pd.cmdPoints);
    }

    [Fact]
    public void SaveFileKeepsTheGameAndOlderVersionsAreUpdated()
    {
        World.NewGame(12);
        // A non-ASCII name checks the text round trip.
        World.Pd.playerName = "Zoë";
        GlobalVars.eh.AddBuildEvent(12, 2, 600);
        World.C(5).effects.Add(new CountryEffect { id = 3, endTime = 99 });
        World.Dm.SaveData();
        var saved = World.Dm.data;
        World.Dm.LoadLocalSave();
        var loaded = World.Dm.data;
        // A fresh object read back from the file, not the one in memory.
        Assert.NotSame(saved, loaded);
        Assert.Equal(1.3f, loaded.version);
        Assert.Equal(saved.playedIndex, loaded.playedIndex);
        Assert.Equal(saved.playedTime, loaded.playedTime);
        Assert.Equal("Zoë", loaded.playerD.playerName);
        Assert.Equal(Types(saved.playerD.events), Types(loaded.playerD.events));
        Assert.Equal(3, loaded.countryD[5].effects[0].id);
        Assert.Equal(saved.cardD.deck, loaded.cardD.deck);

        // a save written by an older version: its content kept under version 1.3
        saved.version = 1.2f;
        using (var s = new MemoryStream())
        {
            // The local save format: BinaryFormatter output stored as base64 text.
            new BinaryFormatter().Serialize(s, saved);
            File.WriteAllText(SaveFile, Convert.ToBase64String(s.ToArray()));
        }
        World.Dm.LoadLocalSave();
        Assert.Equal(1.3f, World.Dm.data.version);
        Assert.Equal("Zoë", World.Dm.data.playerD.playerName);

        // a bare Data holds no game: the load fails and the data in memory stays
        using (var s = new MemoryStream())
        {
            // Only the version is set, so this Data holds no game to load.
            new BinaryFormatter().Serialize(s, new Data { version = 1.1f });
            File.WriteAllText(SaveFile, Convert.ToBase64String(s.ToArray()));
        }
        loaded = World.Dm.data;
        Assert.Contains("Local loaded: False", Log(World.Dm.LoadLocalSave));
        Assert.Same(loaded, World.Dm.data);
    }

    [Fact]
    public void CloudSaveLayersDecodeAndABrokenOneKeepsTheLocalGame()
    {
        World.NewGame(12);
        Engine.Quit();
        Restart();
        var local = World.Dm.data;
        // a big save: its compression dictionary fills up
        local.playerD.playerName = "Zoë Ünal";
        var rnd = new System.Random(7);
        // Seed 7 makes the 8000 events the same on every run; their times reach up to 2^40 ticks,
        // about 30.5 hours, ahead.
        for (int i = 0; i < 8000; i++)
            local.playerD.events.Add(new BuildEvent { countryID = rnd.Next(43), unitID = rnd.Next(3), timeStamp = DateTime.Now.Ticks + rnd.NextInt64(1L << 40) });
        string events = Types(local.playerD.events);
        string json = JsonUtility.ToJson(local);
        byte[] packedEvents = LZW.Encode(World.Dm.SerializeEvents(new EventData { events = local.playerD.events }));
        Assert.True(packedEvents.Length > 2 * 65536); // more codes than the dictionary holds
        // The cloud answer carries the save and the events as two separate packed, base64
        // payloads.
        string save = Convert.ToBase64String(LZW.Encode(json)), ev = Convert.ToBase64String(packedEvents);
        // The outer answer wraps a list of two responses, saveData and eventData, each with code
        // 200000.
        JSonObject Answer(string s, string e) => new JSonObject { responseCode = 200000, type = "save",
            data = JsonUtility.ToJson(new ResponseList { responses = new[] { new JSonObject { responseCode = 200000, type = "saveData", data = s },
                new JSonObject { responseCode = 200000, type = "eventData", data = e } } }) };

        // a cut save, broken events, a failed answer: the game goes on with the local save
        foreach (var broken in new[] { Answer(save.Substring(0, 100), ev), Answer(save, "AAAA"), new JSonObject { responseCode = 200101 } })
        {
            Assert.Contains("save loaded: False", Log(() => World.Dm.LoadCloudSave(broken)));
            // After a broken answer the same Data object stays in place.
            Assert.Same(local, World.Dm.data);
        }

        World.Dm.LoadCloudSave(Answer(save, ev));
        var cloud = World.Dm.data;
        Assert.NotSame(local, cloud);
        Assert.Equal("Zoë Ünal", cloud.playerD.playerName);
        Assert.Equal(events, Types(cloud.playerD.events));
        Assert.Equal(local.countryD.Select(c => c.army1), cloud.countryD.Select(c => c.army1));
        Assert.Equal(local.cardD.deck, cloud.cardD.deck);
        Assert.Equal(cloud.playedIndex, (long)cloud.playedTime.TotalSeconds);   // the played time came along: a second a save
    }
}
