/*
 * Drives the game's menus, shop, settings and side scenes from xUnit tests through the World
 * helper. Each test first builds a player state with World.Veteran, World.NewGame or World.Start,
 * then sends text commands to World.Do. World.Do returns a dump of "path/field: value" lines, and
 * the test checks that dump, component fields found with Obj and Get, or the player data in
 * World.Pd. The state lives in statics such as GlobalVars, World.Pd, PlayerPrefs and StoreStandIn,
 * so every test opens with a World setup call. Tests that check what persists call
 * World.Dm.SaveData and then World.Start(World.DataDir), which starts again from the saved files.
 */
using System.Globalization;
using System.Text.Json;
using LocalNotifications;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

// The main menu's screens (career, HQ, shop, new campaign, game won, highscores, settings, small screens) and the other scenes.
public class MenuTests
{
    // A scene object by name, shown or hidden (a copy's "(Clone)" may be left out).
    static GameObject Obj(string name) => Engine.Roots.SelectMany(r => r.GetComponentsInChildren<Transform>(true))
        .Select(t => t.gameObject).First(g => g.name == name || g.name == name + "(Clone)");

    /// <summary>
    /// Obj uses First, so a name with no match throws instead of returning null and fails the test
    /// at once; a match that lacks the component still yields Unity's null from GetComponent.
    /// </summary>
    static T Get<T>(string name) => Obj(name).GetComponent<T>();

    /// <summary>
    /// Keeps only dump lines whose path ends in "/field: " and returns the text after the first ":
    /// ", in dump order, with a trailing '\r' removed; "Shop/ShopItem#1/Price: 10 Gold" with field
    /// "Price" gives "10 Gold". A top-level line with no slash before the field is not matched.
    /// </summary>
    static string[] Texts(string screen, string field) =>
        screen.Split('\n').Where(l => l.Contains("/" + field + ": ")).Select(l => l.Substring(l.IndexOf(": ") + 2).TrimEnd('\r')).ToArray();

    // Runs the start's commands with the billing stand-in paying.
    static string Paid(params string[] commands)
    {
        // The flag is reset in finally, so a failing command cannot leave later tests, which share
        // this static, with purchases that succeed.
        StoreStandIn.PurchasesSucceed = true;
        try { return World.Do(commands); }
        finally { StoreStandIn.PurchasesSucceed = false; }
    }

    // ---- Career ----

    [Fact]
    public void CareerShowsTheLevelAndSpendsTalentPointsUntilNoneAreLeft()
    {
        // One spendable point per level above the first: level 3 gives 2 points, so the first
        // spend on talent 1 leaves 1 and the second leaves 0 with talents[1] at 2.
        World.Veteran();
        World.Pd.xp = 1100;
        string s = World.Do("click MainMenu ShowMenu", "click MainMenu OpenCareer", "click CareerPanel SkillTalent 1", "click CareerPanel SkillCurrentTalent", "show CareerPanel");
        Assert.Contains("currentLevel: 3", s);
        Assert.Contains("xpBarInfo: 94/801 XP", s);
        Assert.Contains("skilled1: 1/5", s);
        Assert.Contains("openPointsTxt: Talent points: 1", s);
        Assert.Contains("talentDesc: Next level: Your armies grow 4% faster.", s);
        World.Do("click CareerPanel CloseCareer");
        // Both the career badge and the menu-button badge stay lit while any talent point is
        // unspent.
        Assert.True(Obj("notifyCareer").activeSelf && Obj("notifyMenuBtn").activeSelf);   // a point is left

        s = World.Do("click MainMenu ShowMenu", "click MainMenu OpenCareer", "click CareerPanel SkillTalent 1", "click CareerPanel SkillCurrentTalent", "show CareerPanel");
        Assert.Contains("openPointsTxt: Talent points: 0", s);
        Assert.Equal(2, World.Pd.talents[1]);
        // With no points left the skill button is disabled, so World.Do reports the refused click
        // instead of pressing it, and the talent count does not change.
        Assert.Contains("! not interactable: skillBtn", World.Do("click CareerPanel SkillCurrentTalent"));
        Assert.Equal(2, World.Pd.talents[1]);
        World.Do("click CareerPanel CloseCareer");
        // Spending the last point clears the menu-button badge once the career screen closes.
        Assert.False(Obj("notifyMenuBtn").activeSelf);
    }

    /// <summary>
    /// A talent row opens only after enough points are spent in the rows before it, and each talent
    /// stops at its own limit.
    /// </summary>
    [Fact]
    public void TalentRowsOpenAfterTenTwentyAndThirtyPointsAndStopAtTheirLimit()
    {
        World.Veteran();
        var pd = World.Pd;
        // Sets the xp, opens the career screen on one talent and closes it again; the returned
        // component keeps the texts and button state it had while open, and the assertions read
        // those.
        CareerScreen Open(int xp, int which)
        {
            pd.xp = xp;
            World.Do("click MainMenu ShowMenu", "click MainMenu OpenCareer", "click CareerPanel SkillTalent " + which);
            var career = Get<CareerScreen>("CareerPanel");
            World.Do("click CareerPanel CloseCareer");
            return career;
        }

        // 499 xp is still level 1 and 500 xp reaches level 2, so the level boundary sits between
        // these two values.
        Assert.Equal("1", Open(499, 0).currentLevel.text);
        Assert.Equal("2", Open(500, 0).currentLevel.text);
        // Talent 4 belongs to the second row, which stays shut while no points are spent, even
        // though points are available.
        var c = Open(60000, 4);                            // level 21: 20 points, none spent
        Assert.False(c.skillBtn.interactable);
        Assert.Equal("Unlocks after <color=#ff0000>10</color> more talent points", c.detailsOpenPoints.text);

        // 3 + 5 + 2 = 10 points spent in the first row open the second row, which holds talent 4.
        // Talent 7 still needs 10 more, and talent 0 is at its limit of 3.
        pd.talents = new[] { 3, 5, 2, 0, 0, 0, 0, 0, 0, 0, 0 };
        c = Open(60000, 4);
        Assert.True(c.skillBtn.interactable);
        Assert.Equal("Unlocked", c.unlockTxt[0].text);
        Assert.Equal("Unlocks after 10 more talent points", c.unlockTxt[1].text);
        c = Open(60000, 7);
        Assert.False(c.skillBtn.interactable);
        c = Open(60000, 0);                                // 3/3
        Assert.False(c.skillBtn.interactable);
        Assert.Equal("Maximum reached", c.detailsOpenPoints.text);
        // At 0 xp there are no points, so even a talent in an open row cannot be skilled.
        Assert.False(Open(0, 3).skillBtn.interactable);    // level 1: no points

        // Copying the limits raises every talent to its maximum. ToArray gives a new array, so
        // later writes to pd.talents leave GlobalVars.talentLimits untouched.
        pd.talents = GlobalVars.talentLimits.ToArray();    // all 39 points spent, level 50
        Assert.Equal("Highest level reached: +50 gold for every further level", Open(400000, 10).openPointsTxt.text);
    }

    // ---- HQ ----

    [Fact]
    public void HqShowsTheServersNewsNewestFirstAndTheSaleInTheShop()
    {
        // With online set, the start loads the server's news, and the HQ badge shows before
        // anything has been read.
        World.Veteran(online: true);
        Assert.True(Obj("notifyHQ").activeSelf);
        string s = World.Do("click MainMenu ShowMenu", "click MainMenu ShowMenu", "click MainMenu OpenHQ", "show hqPanel");
        // Texts keeps dump order, so this checks that the news list shows the newest item first.
        Assert.Equal(new[] { "Gold sale", "Zombie scenario", "Welcome, Commander" }, Texts(s, "titleTxt"));
        Assert.Contains("dateTxt: 09/01/2025", s);
        // A news item without a link keeps its link button hidden, and World.Do reports that it
        // refused the click.
        Assert.Contains("! not shown: linkButton", World.Do("click NewsItem LinkClicked"));   // no link, no button
        Assert.False(Obj("notifyHQ").activeSelf);
        World.Do("click blockClicks Close", "click MainMenu ShowMenu");
        Assert.False(Obj("notifyHQ").activeSelf);          // read: no notice until newer news come

        // The short wait lets the shop build its packages and sale timer before the dump is taken.
        s = World.Do("click MainMenu OpenShop", "wait 0.2", "show Shop");
        Assert.Contains("goldPackages0: +100", s);
        Assert.Contains("discountTimer: Sale ends in ", s);

        // Saving and restarting from the same data folder shows that the read state of the news is
        // stored, not only held in memory.
        World.Dm.SaveData();
        World.Start(World.DataDir, online: true);
        Assert.False(Obj("notifyHQ").activeSelf);          // the news read before
    }

    // ---- Shop ----

    [Fact]
    public void ShopSellsCmdForGoldWhileTheGoldLasts()
    {
        // With 15 gold and a price of 10 gold, one purchase leaves 5. That is below the price, so
        // the buy button turns off and the second click changes nothing.
        World.Veteran();
        World.Pd.gold = 15;
        string s = World.Do("click MainMenu ShowMenu", "click MainMenu OpenShop", "show Shop");
        Assert.Contains("Name: +3 CMD", s);
        Assert.Contains("Price: 10 Gold", s);
        Assert.Contains("goldPackages4: +6500", s);   // no sale
        s = World.Do("click ShopItem#1 BuyIt", "click Shop BuyItem", "show Shop");
        Assert.Equal((5, 3), (World.Pd.gold, World.Pd.cmdPoints));
        Assert.Contains("showGold: 5", s);
        // One flying icon is spawned per CMD point bought.
        Assert.Equal(3, GlobalVars.currentShop.GetComponentsInChildren<ShopIcon>().Length);   // three CMD fly to the display
        Assert.False(GlobalVars.currentShop.buyBtn.interactable);
        World.Do("click Shop BuyItem", "wait 4");
        Assert.Equal((5, 3), (World.Pd.gold, World.Pd.cmdPoints));
        // After the wait no icon remains, hidden or shown, so the icons remove themselves when
        // their flight ends.
        Assert.Empty(GlobalVars.currentShop.GetComponentsInChildren<ShopIcon>(true));
    }

    /// <summary>
    /// The cash price is read from the details text, which is formatted with a thousands separator.
    /// </summary>
    [Fact]
    public void CashPriceGrowsWithTheTurnAndDoublesInExpertAndBoughtScenariosShowBought()
    {
        World.Veteran();
        var pd = World.Pd;
        pd.cash = 1500;
        World.Do("click MainMenu ShowMenu", "click MainMenu OpenShop", "click ShopItem#0 BuyIt");
        Shop shop = GlobalVars.currentShop;
        Assert.Equal("1,000", shop.detailsPrice.text);     // 500$ at turn 0, twice in Expert
        World.Do("click Shop BuyItem");
        // 1500 − 1000 leaves 500 cash and gives the one CMD point.
        Assert.Equal((500L, 1), (pd.cash, pd.cmdPoints));

        // At turn 10 the price shown is 2,000, so 1999 cash is one short; the button is disabled
        // and neither cash nor points change.
        pd.turn = 10;
        pd.cash = 1999;
        World.Do("click ShopItem#0 BuyIt", "click Shop BuyItem");
        Assert.Equal("2,000", shop.detailsPrice.text);
        Assert.False(shop.buyBtn.interactable);
        Assert.Equal((1999L, 1), (pd.cash, pd.cmdPoints));

        // Item 8 unlocks scenario 1 for its full 400 gold price. Of the three prices from item 8
        // on, item 8 now reads "Bought", item 9 still shows its price, and item 10 already reads
        // "Bought" from the veteran setup.
        pd.gold = 400;
        string s = World.Do("click ShopItem#8 BuyIt", "click Shop BuyItem", "show Shop");
        Assert.Contains(1, pd.scenarioUnlocked);
        Assert.Equal(0, pd.gold);
        Assert.Equal(new[] { "Bought", "400 Gold", "Bought" }, Texts(s, "Price").Skip(8));
        Assert.False(shop.buyBtn.interactable);
    }

    [Fact]
    public void GoldPackGivesGoldOnlyWhenPaidAndTheReceiptFades()
    {
        // A fresh game, so the gold balance starts at 0 for the purchase checks.
        World.NewGame();
        // the store keeps its listener in a static, as for a whole app run: let the next start's Purchaser be it
        typeof(Purchaser).GetField("m_StoreController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
        World.LeaveTutorial();
        // With purchases failing, a gold pack adds nothing and no receipt appears.
        World.Do("click MainMenu ShowMenu", "click MainMenu OpenShop", "click Shop BuyGold 80gold");
        Assert.Equal(0, World.Pd.gold);
        Assert.DoesNotContain("Receipt", World.Do("show"));

        // A paid pack adds its gold to the player data and to the "gold" player preference, and
        // the receipt shows the amount with a thousands separator.
        string s = Paid("click Shop BuyGold 1200gold", "show Payout");
        Assert.Equal(1200, World.Pd.gold);
        Assert.Equal(1200, PlayerPrefs.GetInt("gold"));
        Assert.Contains("Receipt: Thank you! Received: <sprite name=\":gold:\">1,200", s);
        Assert.Contains("showGold: 1,200", World.Do("show Shop"));
        // The receipt is gone after 3.2 seconds.
        Assert.DoesNotContain("Receipt", World.Do("wait 3.2", "show"));
    }

    /// <summary>
    /// Finishing the tutorial's last quest starts a timed offer; accepting it adds gold, sets a
    /// daily bonus and records the offer as taken.
    /// </summary>
    [Fact]
    public void TimedOfferCountsDownAndItsPackAddsADailyGoldBonus()
    {
        World.NewGame();
        var pd = World.Pd;
        void LastQuestDone()                                // the tutorial's last quest: its end starts the offer
        {
            // Quest slot 0 is set to its last step with the reward marked available;
            // RefreshButtons must run before the clicks so the quest buttons reflect these flags.
            pd.currentQuests[0] = 8;
            pd.rewardAvailable[0] = true;
            GlobalVars.qm.RefreshButtons();
            World.Do("click QuestManager OpenInfos 0", "click QuestManager RewardQuest");
        }
        LastQuestDone();
        // The wait of just over one second lets the countdown text refresh at least once.
        Assert.Contains("offerTimeLeft: 1d 23h", World.Do("wait 1.1", "show offerBtn"));
        string s = World.Do("click MainMenu OpenOffer", "wait 1.1", "show Shop");
        Assert.Contains("timeLeft: Offer ends in 1d 23h", s);
        // The offer opens in the shop without the regular shop panel.
        Assert.False(GlobalVars.currentShop.shopPanel.activeSelf);

        Paid("click Shop AcceptOffer", "wait 1.1");
        // After the offer pack, shopOfferTimestamp holds 2.
        Assert.Equal((1000, 10, 2L), (pd.gold, pd.dailyGoldBonus, pd.shopOfferTimestamp));   // 500 the quest's, 500 the pack's
        Assert.Contains(pd.events, e => e.type == "goldbonus");
        // Accepting the offer closes the shop and hides the offer button.
        Assert.Null(GlobalVars.currentShop);
        Assert.False(Obj("offerBtn").activeSelf);
        LastQuestDone();                                    // the chain's end again (a new campaign while the tutorial runs)
        Assert.Equal(2L, pd.shopOfferTimestamp);            // taken: not started again
    }

    // ---- New campaign ----

    [Fact]
    public void NewCampaignPaysCompensationAndStartsTheChosenScenario()
    {
        World.Veteran();
        var pd = World.Pd;
        // The dropdown order differs from the scenario ids: index 3, "Classic", starts scenario 0
        // (checked below), index 1 is "Newbie" for scenario 1, and index 0 is "Expert".
        var mm = GlobalVars.mm;
        pd.overallIncome = 12000;
        World.Do("click MainMenu ShowMenu", "click MainMenu NewCampaign");
        Assert.Equal(new[] { "Expert", "Newbie", "Zombies", "Classic" }, mm.scenarioDD.options.Select(o => o.text));
        Assert.True(mm.compPanel.activeSelf);
        // An income of 12000 lies in the 10000 to 99999 band, which pays 100 gold, as the next
        // test's table shows.
        Assert.Equal("100", mm.compensationText.text);
        World.Do("pick scenarioDD 3", "click MainMenu ResetGame");
        // Resetting pays the 100 gold, switches to scenario 0, clears the start country to −1 and
        // releases the old home country 12.
        Assert.Equal((100, 0, -1), (pd.gold, pd.currentScenario, pd.startCountryID));
        Assert.False(World.C(12).playerCountry);

        // Choosing a country and confirming makes it the new start, with an army of 130.
        World.Do("click Country5 Clicked", "click Confirm AnswerQuest true");
        Assert.Equal(5, pd.startCountryID);
        Assert.Equal(130, World.C(5).army1);
    }

    [Fact]
    public void CompensationFollowsIncomeStepsAndLockedScenarioOpensTheShop()
    {
        World.Veteran();
        var pd = World.Pd;
        var mm = GlobalVars.mm;
        // Compensation bands: 1800 shows no panel, 1801 to 9999 pay 50, 10000 pays 100 and 100000
        // pays 150. The last pass, with no panel, leaves the menu in that state for the rest of
        // the test.
        foreach (var (income, comp) in new[] { (1801, "50"), (9999, "50"), (10000, "100"), (100000, "150"), (1800, null) })
        {
            pd.overallIncome = income;
            World.Do("click MainMenu ShowMenu", "click MainMenu NewCampaign");
            Assert.Equal(comp != null, mm.compPanel.activeSelf);
            if (comp != null) Assert.Equal(comp, mm.compensationText.text);
        }

        // Each dropdown option carries a DropDownDisable whose check mark shows sprite 1 when
        // locked and sprite 0 when open.
        var marks = new[] { 0, 1, 2, 3 }.Select(i => Get<DropDownDisable>("Scenario" + i)).ToArray();
        Assert.Same(marks[1].checkMarkSprites[1], marks[1].checkMark.sprite);   // Newbie locked
        Assert.Same(marks[0].checkMarkSprites[0], marks[0].checkMark.sprite);
        // Picking a locked scenario sets the dropdown back to index 0 and opens the shop so it can
        // be bought.
        World.Do("pick scenarioDD 1");
        Assert.Equal(0, mm.scenarioDD.value);
        Assert.NotNull(GlobalVars.currentShop);

        World.Do("click Shop KillShop");
        pd.scenarioUnlocked.Add(1);
        World.Do("pick scenarioDD 1", "click MainMenu ResetGame");
        Assert.Null(GlobalVars.currentShop);
        // The latest opening showed no compensation, so the reset pays 0 even though earlier
        // openings offered amounts.
        Assert.Equal((0, 1), (pd.gold, pd.currentScenario));    // no compensation from an earlier opening
    }

    // ---- Game won ----

    [Fact]
    public void WonCampaignRanksPaysGoldAndAsksForANameTheServerAccepts()
    {
        World.NewGame();                                    // offline: no campaign id, nothing posted
        GlobalVars.pl.GameWon();
        // With no campaign id there is no ranking, and the loading spinner is off once the panel
        // shows.
        Assert.Contains("wonScore: No ranking available.", World.Do("wait 0.5", "show wonPanel"));
        Assert.False(GlobalVars.pl.scoreLoadingSpinner.activeSelf);

        World.Start();
        World.OwnServer();
        // Choosing country 12 online registers a campaign, which gives it a non-empty campaign id.
        World.Do("click Country12 Clicked", "click Confirm AnswerQuest true", "wait 0.5");
        var pd = World.Pd;
        Assert.NotEqual("", pd.campaignID);
        pd.talents[10] = 1;                                 // +30% gold
        pd.playerName = "Ghost";                            // a name the server no longer holds
        GlobalVars.pl.GameWon();                            // no button: the 43rd conquest calls it
        string s = World.Do("wait 0.5", "show wonPanel");
        // The reward of 325 includes the gold bonus set on talents[10].
        Assert.Contains("goldReward: 325", s);
        Assert.Contains("wonScore: Your rank: 1", s);
        // Country 12 is shown as the won country and is recorded in countriesWon.
        Assert.Contains("wonCountryTxt: -Egypt-", s);
        Assert.True(pd.countriesWon[12]);

        World.Do("click Player ClaimReward");
        // Claiming adds the gold and 3 boosters, counts the win and clears the start country for
        // the next campaign.
        Assert.Equal((325, 3, 1, -1), (pd.gold, World.Dm.data.cardD.boosters, pd.countWins, pd.startCountryID));
        Assert.True(Obj("enterNamePanel").activeSelf);     // the removed name is asked for again

        string me = pd.userServerID;
        // Registers "Taken" for another user; World.Name changes the player's server id, so it is
        // set back afterwards.
        World.Name("Taken", "other");
        pd.userServerID = me;
        // Each case breaks one rule: "ab" has 2 characters, the second name has 17 letters, "bad!"
        // holds a non-alphanumeric character, "Admin" is reserved, and "taken" matches "Taken"
        // with a different case.
        foreach (var (name, error) in new[] { ("ab", "This name is too short."), ("abcdefghijklmnopq", "This name is too long."),
            ("bad!", "Please use letters and digits only."), ("Admin", "This name is not allowed."), ("taken", "This name is already taken.") })
        {
            World.Do("type nameField " + name, "click Player ConfirmNameEnter", "wait 0.1");
            Assert.Equal(error, GlobalVars.pl.errorText.text);
        }
        // An accepted name closes the prompt, opens the new-campaign panel and leaves the backdrop
        // button non-interactable.
        World.Do("type nameField Commander", "click Player ConfirmNameEnter", "wait 0.1");
        Assert.Equal("Commander", pd.playerName);
        Assert.False(Obj("enterNamePanel").activeSelf);
        Assert.True(GlobalVars.mm.newCampPanel.activeSelf);
        Assert.False(GlobalVars.mm.blockClicks.GetComponent<Button>().interactable);
    }

    // ---- Highscores ----

    [Fact]
    public void HighscoresListTheFastestByScenarioCountryAndDays()
    {
        World.Veteran();
        long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), day = 86400;
        // Twelve players at 100 to 1200 seconds and the player at 1300 all finished a day ago.
        // "old" has the best time in country 12 but is 40 days old, and "far" is fastest overall
        // but in country 5.
        var scores = Enumerable.Range(1, 12).Select(i => new { user = "p" + i, scenario = 3, country = 12, seconds = i * 100, time = now - day }).ToList();
        scores.Add(new { user = World.Pd.userServerID, scenario = 3, country = 12, seconds = 1300, time = now - day });
        scores.Add(new { user = "old", scenario = 3, country = 12, seconds = 50, time = now - 40 * day });
        scores.Add(new { user = "far", scenario = 3, country = 5, seconds = 10, time = now });
        var names = scores.ToDictionary(x => x.user, x => x.user.StartsWith("p") ? "Player" + x.user.Substring(1) : x.user);
        names[World.Pd.userServerID] = "Me";
        World.OwnServer(JsonSerializer.Serialize(new { scores, names }));

        World.Do("click MainMenu ShowMenu", "click HighscorePanel SetActive true", "wait 0.2");
        var hs = Get<Highscore>("HighscorePanel");
        var buttons = hs.countryParent.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
        // One "All countries" entry plus 43 country buttons, which must already be in invariant
        // alphabetical order.
        Assert.Equal(44, buttons.Count);
        Assert.Equal("All countries", buttons[0]);
        Assert.Equal(buttons.Skip(1).OrderBy(n => n, StringComparer.InvariantCulture), buttons.Skip(1));

        // last 30 days, all countries: the top ten, then the player's neighbourhood down to its own rank
        Assert.StartsWith("<sprite name=\":first:\">1.<pos=60>far\n<sprite name=\":second:\">2.<pos=60>Player1\n", hs.nameTxt.text);
        // The default 30-day window drops the 40-day-old score.
        Assert.DoesNotContain("old", hs.nameTxt.text);
        // The player's time of 1300 seconds ranks 14th behind far and Player1 to Player12, and its
        // own row is coloured.
        Assert.EndsWith("11.<pos=60>Player10\n12.<pos=60>Player11\n13.<pos=60>Player12\n14.<pos=60><color=#03ed7a>Me</color>\n", hs.nameTxt.text);
        // Times are shown as minutes and seconds: 10 s gives 00:10 and 100 s gives 01:40.
        Assert.StartsWith("00:10\n01:40\n", hs.scoreTxt.text);

        World.Do("click HighscorePanel ChangeDays 1", "wait 0.1");   // all time
        // Over all time, old's 50 seconds rank 2nd and move the player down to 15th.
        Assert.Contains("2.<pos=60>old\n", hs.nameTxt.text);
        Assert.Contains("15.<pos=60><color=#03ed7a>Me</color>", hs.nameTxt.text);

        // The country filter uses the button's position in the sorted list; Colombia shows only
        // far's country-5 score, and Algeria has none.
        World.Do("click HighscoreCountry#" + buttons.IndexOf("Colombia") + " Selected", "wait 0.1");
        Assert.StartsWith("<sprite name=\":first:\">1.<pos=60>far\n   <size=20>", hs.nameTxt.text);
        World.Do("click HighscoreCountry#" + buttons.IndexOf("Algeria") + " Selected", "wait 0.1");
        Assert.Equal("No scores yet.", hs.nameTxt.text);
        World.Do("click HighscoreCountry#0 Selected");
        // Index 3 is Classic, and none of the scores are for that scenario.
        World.Do("pick scenSelect 3", "wait 0.1");         // Classic
        Assert.Equal("No scores yet.", hs.nameTxt.text);

        // Reopening the panel goes back to the default filters, so far leads again.
        World.Do("click blockClicks Close", "click MainMenu ShowMenu", "click HighscorePanel SetActive true", "wait 0.1");   // closed, then opened again
        Assert.StartsWith("<sprite name=\":first:\">1.<pos=60>far\n", hs.nameTxt.text);
        // Reporting a user opens a mail link through OpenURL.
        Assert.Contains("OpenURL: mailto:", World.Do("click HighscorePanel ReportUser"));
    }

    // ---- Settings ----

    [Fact]
    public void SoundAndBatterySaverSwitchAndAreKeptForTheNextStart()
    {
        World.Veteran();
        var mm = GlobalVars.mm;
        string s = World.Do("click MainMenu ShowMenu", "click MainMenu OpenSettings", "show settingsPanel");
        Assert.Contains("SoundOn: Sound", s);
        Assert.False(mm.gplaySignin.activeSelf);                        // Google Play's sign-in only on Android
        // checkMarks[1] is the sprite for the signed-out state.
        Assert.Same(mm.checkMarks[1], mm.googlePlayLoggedIn.sprite);   // not signed in
        var music = GlobalVars.pm.GetComponent<AudioSource>();
        Assert.True(music.isPlaying);

        // Sound off stops the music and swaps the toggle. Battery saver on limits the frame rate
        // to 20, off sets it to 30 and shows the render-quality rows in toHide.
        World.Do("click MainMenu SoundOff", "click MainMenu BatteryOn", "wait 0.1");
        Assert.False(music.isPlaying);
        Assert.True(mm.soundToggle[1].activeSelf && !mm.soundToggle[0].activeSelf);
        // While sound is off, a sound player creates no "SFX" object.
        ScriptableObject.CreateInstance<SoundPlayer>().Init("open");
        Assert.Null(GameObject.Find("SFX"));
        Assert.Equal(20, Application.targetFrameRate);
        World.Do("click MainMenu BatteryOff", "wait 0.1");
        Assert.Equal(30, Application.targetFrameRate);
        Assert.True(mm.renderQual.toHide[0].activeSelf);
        World.Do("click MainMenu BatteryOn", "wait 0.1");
        Assert.False(mm.renderQual.toHide[0].activeSelf);

        // After a save and restart, sound stays off and the frame rate stays at 20, so both
        // settings are stored.
        World.Dm.SaveData();
        World.Start(World.DataDir);
        Assert.False(GlobalVars.pm.GetComponent<AudioSource>().isPlaying);
        Assert.True(GlobalVars.mm.soundToggle[1].activeSelf);
        Assert.Equal(20, Application.targetFrameRate);
        // Turning sound on after the restart resumes the music, and sound effects create their
        // object again.
        World.Do("click MainMenu ShowMenu", "click MainMenu OpenSettings", "click MainMenu SoundOn");
        Assert.True(GlobalVars.pm.GetComponent<AudioSource>().isPlaying);
        ScriptableObject.CreateInstance<SoundPlayer>().Init("open");
        Assert.NotNull(GameObject.Find("SFX"));
    }

    [Fact]
    public void NotificationSliderSchedulesTheCmdNoticeOnCloseAndZeroClearsIt()
    {
        World.Veteran();
        World.Pd.cmdPoints = 2;
        World.Do("click MainMenu ShowMenu", "click MainMenu OpenSettings", "slide notSlider 5", "click MainMenu CloseSettings");
        Assert.Equal("5", GlobalVars.mm.notNumber.text);
        var notice = NotificationService.Pending.Single(n => n.id == 1);
        // Reaching 5 CMD from 2 needs 3 more: two full 20-minute turns (2400 s) plus whatever is
        // left of the current turn (0 to 1200 s), which gives 2400 to 3600 s, less 5 s of slack
        // for test timing.
        Assert.InRange((notice.fireTime - DateTime.Now).TotalSeconds, 2395, 3600);   // two turns of 20 min and the current one
        Assert.Contains("5", notice.text);

        World.Do("click MainMenu ShowMenu", "click MainMenu OpenSettings", "slide notSlider 3", "click MainMenu CloseSettings");
        // At 3, one more point is needed, which arrives within the current turn, so the notice
        // fires within 1200 s.
        Assert.InRange((NotificationService.Pending.Single(n => n.id == 1).fireTime - DateTime.Now).TotalSeconds, 0, 1200);
        World.Start(World.DataDir);
        Assert.Equal("3", GlobalVars.mm.notNumber.text);   // the slider set from the setting shows it
        World.Do("click MainMenu ShowMenu", "click MainMenu OpenSettings", "slide notSlider 0", "click MainMenu CloseSettings");
        // A slider value of 0 removes the pending notice and stores 0 under "notification".
        Assert.DoesNotContain(NotificationService.Pending, n => n.id == 1);
        Assert.Equal(0, PlayerPrefs.GetInt("notification"));
    }

    // ---- Small screens ----

    [Fact]
    public void MenuShowsCampaignTimeAndScenarioTipsCloseAndBermudaUnlocksCard21()
    {
        World.Veteran();
        var pd = World.Pd;
        // The campaign started 1 day, 2 hours, 3 minutes and 4 seconds ago.
        pd.campaignStarted = DateTime.Now.Ticks - new TimeSpan(1, 2, 3, 4).Ticks;
        pd.currentScenario = 1;
        World.Do("click MainMenu ShowMenu", "wait 0.1");
        var timer = Get<CampaignTimer>("CampaignTimer");
        // Each digit's sprite is looked up in the numbers array, so its index is the digit shown.
        // The first six give days, hours and minutes as 01 02 03; seconds are skipped because they
        // change during the test.
        Assert.Equal("010203", string.Concat(timer.digits.Take(6).Select(d => Array.IndexOf(timer.numbers, d.sprite))));
        var label = Get<ScenarioLabel>("ScenarioLabel");
        Assert.True(label.scenPanel.activeSelf);
        Assert.Equal("Newbie", label.scenLabel.text);
        pd.currentScenario = 3;
        // The label is refreshed when the menu is shown again after the scenario changes.
        World.Do("click MainMenu HideMenu", "click MainMenu ShowMenu");
        Assert.False(label.scenPanel.activeSelf);          // Expert has no label
        Assert.DoesNotContain("scenLabel", World.Do("show MainMenu"));

        var tips = Get<ToolTips>("HUD");
        World.Do("click MainMenu HideMenu", "click HUD ShowTip 2");
        Assert.True(tips.tipObjs[2].activeSelf);
        // A tip is moved to the x position of its anchor in tipPositions.
        Assert.Equal(tips.tipPositions[2].transform.position.x, tips.tipObjs[2].transform.position.x);
        World.Do("click blockClicks Close");
        Assert.False(tips.tipObjs[2].activeSelf);

        pd.bermudaUnlocked = true;                          // its quest done: the button works from the next start on
        World.Dm.SaveData();
        World.Start(World.DataDir);
        // After the restart the Bermuda button stays disabled for about two seconds.
        Assert.False(Get<Button>("Bermuda").interactable);
        World.Do("wait 2.1");
        Assert.True(Get<Button>("Bermuda").interactable);
        World.Do("click Bermuda AddPoints");
        // At the default depth, AddPoints does not unlock card 21.
        Assert.Equal(0, World.Dm.data.cardD.unlockedCards[21]);
        GlobalVars.bermuda.deeper = 10f;                    // what the sonar card does
        // With depth 10, AddPoints unlocks card 21 and shows the cthul object.
        World.Do("click Bermuda AddPoints");
        Assert.Equal(1, World.Dm.data.cardD.unlockedCards[21]);
        Assert.True(GlobalVars.bermuda.cthul.activeSelf);
    }

    // ---- Globe ----

    [Fact]
    public void GlobeGoesBackToTheSameGameAndChangeScenesLoadsItAgain()
    {
        World.NewGame();
        World.Pd.cash = 777;
        // Loading the globe unloads the map canvas. The 3-second waits below give the map scene
        // time to load again.
        World.Do("click Player LoadGlobe", "wait 0.1");
        Assert.Null(GameObject.Find("CanvasWorld"));
        Assert.NotNull(GameObject.Find("Globe"));
        string s = World.Do("click Globe GoBack", "wait 3", "show");
        // Returning from the globe shows the same game: army 130 in country 12, the 777 cash set
        // before, and the turn timer.
        Assert.Contains("Country12/Army12/ArmyText: 130", s);
        Assert.Contains("cashText: 777$", s);
        Assert.Contains("nextTurnTxt: ", s);

        s = World.Do("click Player LoadGlobe", "wait 0.1", "click Globe LoadXMainscene", "wait 3", "show");
        Assert.Equal((12, 777L), (World.Pd.startCountryID, World.Pd.cash));
        // Reloading the main scene leaves exactly one music object at the root.
        Assert.Single(Engine.Roots, r => r.name == "Music(Clone)");   // the old music went with Data
        Assert.Contains("Country12/Army12/ArmyText: 130", s);
        Assert.Contains("nextTurnTxt: ", s);

        s = World.Do("click Player LoadGlobe", "wait 0.1", "click Globe LoadXDeckbuilder", "wait 1", "show startBtn");
        // Opened from the globe, the deck builder's start button leads back to the map, and
        // BackToGame restores the same game.
        Assert.Contains("startBtn: Back to the map", s);
        s = World.Do("click CollectionManager BackToGame", "wait 3", "show");
        Assert.Equal((12, 777L), (World.Pd.startCountryID, World.Pd.cash));
        Assert.Contains("Country12/Army12/ArmyText: 130", s);
    }

    // ---- Balance simulator ----

    [Fact]
    public void SimulatorWritesHourlyRowsAndNothingGrowsDuringTheNight()
    {
        World.Start();
        // The simulator scene writes its result to simresult.csv in the data folder within the
        // 8-second wait.
        World.Do("scene simulator", "wait 8");
        string[] lines = File.ReadAllLines(Path.Combine(World.DataDir, "simresult.csv"));
        Assert.Equal("Time;Income;Army;Countries", lines[0]);
        long[][] rows = lines.Skip(1).Select(l => l.Split(';').Select(long.Parse).ToArray()).ToArray();
        // A run ends either after 168 hourly rows (7 × 24) or once the Countries column reaches
        // 43; more than 30 rows ensures rows[24] exists.
        Assert.True(rows.Length > 30 && (rows.Length == 168 || rows[^1][3] == 43));
        // Column 0 counts the hours from 0 with no gap.
        Assert.Equal(Enumerable.Range(0, rows.Length).Select(i => (long)i), rows.Select(r => r[0]));
        // From hour 16 to hour 23, Army (column 2) and Countries (column 3) stay at their hour-15
        // values, and army grows again at hour 24.
        for (int h = 16; h < 24; h++) Assert.Equal((rows[15][2], rows[15][3]), (rows[h][2], rows[h][3]));   // asleep
        Assert.True(rows[24][2] > rows[23][2]);
    }

    // ---- Trailer scene ----

    [Fact]
    public void TrailerAttackHitsThreeTimesWeakerAgainstAStrongerDefenderAndCountriesTurnRed()
    {
        World.Start();
        World.Do("scene uiscenario", "wait 1.2");
        var fake = Get<FakeAttack>("FakeAttack");
        // Parses numbers written with thousands separators, such as "12,345".
        int N(Text t) => int.Parse(t.text, NumberStyles.AllowThousands);
        Assert.Equal("Germany", fake.cName.text);
        Assert.True(fake.attUnit.activeSelf);
        int first = N(fake.attNr);
        // The defender starts 3000 to 11999 stronger than the attacker.
        Assert.InRange(N(fake.defNr) - first, 3000, 11999);
        var red = Get<CountryRed>("CountryRed2");
        Assert.NotEqual(Color.red, red.GetComponent<Image>().color);   // its turn comes at 2.5 s
        Assert.Equal(Color.red, Get<CountryRed>("CountryRed0").GetComponent<Image>().color);
        World.Do("wait 2");
        // Two seconds later the attacker shows 70% of its first number, allowing 1 either way for
        // rounding.
        Assert.InRange(N(fake.attNr), first * 0.7 - 1, first * 0.7 + 1);
        World.Do("wait 4");
        Assert.False(fake.attUnit.activeSelf);
        // By then the attack unit is hidden and the country's shield reads 15000 to 49999.
        Assert.InRange(N(red.armyShield), 15000, 49999);
    }
}
