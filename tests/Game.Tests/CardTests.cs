/*
 * Drives the main game scene with World's command strings (click, tap, wait, show) and checks the
 * save data and UI objects those commands change. Helpers do the setup: a save past the tutorial
 * (Veteran), a hand card played through its detail view (Play), a single quest placed in a slot
 * (Quest), a tap on a world point (TapOn) and a claim of the first quest (Claim). Names pulls
 * values out of a "show" dump. A line starting with "! " in a command's output marks a step that
 * could not run, and several tests assert on that marker or on its absence.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Cards in play, quests, the treasure hunt, the tutorial in the main scene.
public class CardTests
{
    // A player past the tutorial, back in the game on his save: the hand is dealt from this deck.
    static void Veteran(params int[] deck)
    {
        // The given cards overwrite the deck from slot 0 onward; later slots keep what NewGame put
        // there, and with no arguments the whole deck stays as NewGame made it.
        World.NewGame();
        for (int i = 0; i < deck.Length; i++) World.Dm.data.cardD.deck[i] = deck[i];
        World.Dm.data.cardD.deckPosition = 0;   // dealt anew on the load
        World.Pd.treasureActive = true;
        World.LeaveTutorial();
    }

    /// <summary>
    /// Opens the card's detail view from the hand and uses it; the extra commands follow in order,
    /// such as a country pick, a confirm or a wait.
    /// </summary>
    static string Play(string card, params string[] then) =>
        World.Do(new[] { "click handPanel/" + card + " OpenDetails", "click Player UseCard" }.Concat(then).ToArray());

    static string[] Quest(int id, bool done = true, int slot = 0)
    {
        // All three slots are cleared so the given quest is the only one; the done flag is set for
        // that slot alone.
        World.Pd.currentQuests = new[] { -1, -1, -1 };
        World.Pd.currentQuests[slot] = id;
        World.Pd.rewardAvailable[slot] = done;
        // Refreshing makes the quest buttons match the new slots before the returned commands open
        // the first button's quest and claim its reward.
        GlobalVars.qm.RefreshButtons();
        return new[] { "click QuestManager OpenInfos 0", "click QuestManager RewardQuest" };
    }

    /// <summary>
    /// Keeps the lines of a show dump that contain part, takes the text after ": " on each and
    /// joins them with commas; for example, the line "handPanel/Card0/Name: Recon" with part
    /// "/Name: " yields "Recon".
    /// </summary>
    internal static string Names(string screen, string part) =>
        string.Join(",", screen.Split('\n').Where(l => l.Contains(part)).Select(l => l.Split(": ")[1].Trim()));

    /// <summary>
    /// Gives the whole hours an effect has left, truncated. The extra minute absorbs the seconds
    /// that passed since the effect began: 48 h set a few seconds ago leaves 47:59:5x, plus one
    /// minute, which divides to 48 rather than 47.
    /// </summary>
    static long Hours(CountryEffect e) => (e.endTime - DateTime.Now.Ticks + TimeSpan.TicksPerMinute) / TimeSpan.TicksPerHour;

    // ---- cards in play ----

    [Fact]
    public void PlayingACardSpendsItsResourceAndDealsTheNextCard()
    {
        Veteran();
        string details = World.Do("click handPanel/Card2 OpenDetails", "show detailView");
        Assert.Contains("cardName: Recon", details);
        Assert.Contains("cardDesc: +2 CMD.", details);
        Assert.Contains("resCost: 20", details);
        string played = World.Do("click Player UseCard", "show cmdText", "show cardResTxt1");
        Assert.Contains("cmdText: 2/20", played);
        Assert.Contains("cardResTxt1: 50", played);
        World.Do("wait 3");
        // After the wait, the played slot holds the next deck card, and the hand panel lists the
        // three hand cards plus the upcoming one, four names in all.
        Assert.Equal(new[] { 0, 1, 1 }, World.Dm.data.cardD.currentHand);
        Assert.Equal("Diversity,Mobilization,Mobilization,Diversity", Names(World.Do("show handPanel"), "/Name: "));

        World.Dm.data.cardD.currentHand = new[] { -1, -1, 2 };   // the deck's last card: playing it starts a new cycle
        World.Dm.data.cardD.deckPosition = 11;
        // Saving and starting again from the data directory loads the edited hand and deck
        // position, as a returning player's game would.
        World.Dm.SaveData();
        World.Start(World.DataDir);
        Play("Card2", "wait 3");
        Assert.Equal("Diversity,Mobilization,Recon,Mobilization", Names(World.Do("show handPanel"), "/Name: "));

        World.Dm.data.cardD.currentHand = new[] { 21, 1, 2 };   // Cthulhu at the deck's end: the new cycle waits for the hand
        World.Dm.data.cardD.deckPosition = 9;
        World.Dm.SaveData();
        World.Start(World.DataDir);
        Play("Card21", "wait 3");
        // Only three names appear because no upcoming card is shown while the new cycle waits for
        // the hand.
        Assert.Equal("Mobilization,Recon,Diversity", Names(World.Do("show handPanel"), "/Name: "));
    }

    [Fact]
    public void ACardTooDearCannotBeUsedAndDiscardingItCostsOneCmd()
    {
        Veteran();
        // Red at 10 is below card 0's cost, so Use is off and the not-enough marker shows. Discard
        // is off here too and turns on only once 2 CMD are set below.
        World.Pd.cardResources[0] = 10;
        World.Do("click handPanel/Card0 OpenDetails");
        Assert.False(GlobalVars.cm.useBtn.interactable);
        Assert.True(GlobalVars.cm.notenoughResTxt[0].activeSelf);
        Assert.False(GlobalVars.cm.discardBtn.interactable);
        // The UseCard click is still sent, but neither the hand nor the red resource changes.
        World.Do("click Player UseCard", "wait 3");
        Assert.Equal(0, World.Dm.data.cardD.currentHand[0]);
        Assert.Equal(10, World.Pd.cardResources[0]);

        World.Pd.cmdPoints = 2;
        World.Do("click Player HideDetails", "click handPanel/Card0 OpenDetails");
        Assert.True(GlobalVars.cm.discardBtn.interactable);
        // A discard costs 1 CMD and no resource, and the freed slot is refilled, so the hand
        // becomes 1,1,2.
        World.Do("click Player DiscardOpenedCard", "wait 3");
        Assert.Equal(1, World.Pd.cmdPoints);
        Assert.Equal(10, World.Pd.cardResources[0]);
        Assert.Equal(new[] { 1, 1, 2 }, World.Dm.data.cardD.currentHand);
    }

    [Fact]
    public void ATargetedCardWaitsForAValidCountryAndActsThere()
    {
        // With card 11 in deck slot 0 and the deck position at 0, the hand is dealt with Card11 in
        // it.
        Veteran(11);
        // Country 13 becomes the player's but holds no troops, which gives the second error case.
        // Country 20 gives the first error and country 12 is the valid target.
        World.C(13).playerCountry = true;
        World.C(13).army1 = 0;
        string use = World.Do("click handPanel/Card11 OpenDetails", "click Player UseCard", "show countrySelectPanel");
        // No step fails: the card waits for a target, and the hand panel is hidden meanwhile.
        Assert.DoesNotContain("! ", use);
        Assert.Contains("cardDescription: Choose a target", use);
        Assert.False(GlobalVars.cm.cardPanel.activeSelf);

        Assert.Contains("countryError: Choose one of your countries.", World.Do("click Country20 Clicked", "show countrySelectPanel"));
        Assert.False(GlobalVars.cm.confirmCardDeploy.interactable);
        Assert.Contains("countryError: That country has no troops.", World.Do("click Country13 Clicked", "show countrySelectPanel"));
        Assert.False(GlobalVars.cm.confirmCardDeploy.interactable);
        string ok = World.Do("click Country12 Clicked", "show countrySelectPanel");
        Assert.Contains("cardDescription: Target: Egypt", ok);
        Assert.DoesNotContain("countryError", ok);
        Assert.True(GlobalVars.cm.confirmCardDeploy.interactable);

        // Confirming applies the card to country 12 (army 150) and charges red, then closes the
        // target panel and brings the hand back.
        World.Do("click Player ConfirmApplyCard", "wait 3");
        Assert.Equal(150, World.C(12).army1);
        Assert.Equal(20, World.Pd.cardResources[0]);
        Assert.False(GlobalVars.cm.countrySelectPanel.activeSelf);
        Assert.True(GlobalVars.cm.cardPanel.activeSelf);
        World.Do("click Country20 Clicked");   // the map answers taps as before
        Assert.True(GlobalVars.mc.countryPanel.activeSelf);
    }

    [Fact]
    public void EffectCardsRunForTheirTimeAndAddUpOnTheSameEffect()
    {
        Veteran(12, 24, 33, 12);
        World.Pd.cardResources = new[] { 500, 500, 500 };
        Play("Card12", "click Country12 Clicked", "click Player ConfirmApplyCard", "wait 3");
        Assert.Contains("31$", World.Do("show incomeText"));   // 25$ + 25%
        // A second copy on the same country adds no second effect 1; the single effect left lasts
        // 48 h, as the assert below checks.
        Play("Card12", "click Country12 Clicked", "click Player ConfirmApplyCard", "wait 3");
        var effects = World.C(12).effects;
        Assert.Equal(48, Hours(Assert.Single(effects, e => e.id == 1)));

        // Training Camp (effect 5, 4 h), then Necromancy (effect 7, 6 h) on the same country
        Play("Card24", "click Country12 Clicked", "click Player ConfirmApplyCard", "wait 3");
        Play("Card33", "click Country12 Clicked", "click Player ConfirmApplyCard", "wait 3");
        // Different effect ids sit side by side on one country, each keeping its own duration.
        Assert.Equal(4, Hours(Assert.Single(effects, e => e.id == 5)));
        Assert.Equal(6, Hours(Assert.Single(effects, e => e.id == 7)));
    }

    [Fact]
    public void RushOrderFinishesABuildingAtOnce()
    {
        Veteran(6);
        // The cash pays for the Build 0 command further down, which starts a building on country
        // 12.
        World.Pd.cash = 1000;
        Play("Card6", "click Country12 Clicked");
        Assert.Contains("countryError: Nothing is being built there.", World.Do("show countrySelectPanel"));
        Assert.False(GlobalVars.cm.confirmCardDeploy.interactable);
        // The card is cancelled, then a building is started through the country panel, so country
        // 12 has a build event for the card to act on.
        World.Do("click Player CancelCardAction", "click Country12 Clicked", "click CanvasWorld Build 0", "click CanvasWorld CloseCountry");
        Assert.NotNull(GlobalVars.eh.GetBuildEventByCountry(12));

        // After half a second the build event is gone and the first building is at level 1,
        // without its build time having passed.
        Play("Card6", "click Country12 Clicked", "click Player ConfirmApplyCard", "wait 0.5");
        Assert.Null(GlobalVars.eh.GetBuildEventByCountry(12));
        Assert.Equal(1, World.C(12).buildingLevels[0]);
    }

    [Fact]
    public void SellIntelSendsEverySpyToRestForEightHours()
    {
        Veteran(7);
        // All spies start available so that the card has each of them to send to rest.
        World.Pd.spyAvailable = new[] { true, true, true };
        Play("Card7", "wait 3");
        Assert.Equal(new[] { false, false, false }, World.Pd.spyAvailable);
        // Each cooldown lies within ten seconds under 28800 s (eight hours), which leaves room for
        // the time the commands take.
        Assert.All(GlobalVars.eh.GetSpyCooldowns(), s => Assert.InRange(s, 28790, 28800));
        Assert.Equal(new[] { 110, 110, 70 }, World.Pd.cardResources);   // +40 each, the card's 40 blue paid
    }

    // ---- quests ----

    [Fact]
    public void PlayingThreeCardsFulfilsTheCardQuestAndItsBoosterIsClaimed()
    {
        Veteran();
        // The quest sits in slot 1, yet it shows on the first button and the second button stays
        // hidden.
        World.Pd.currentQuests = new[] { -1, 1, -1 };
        GlobalVars.qm.RefreshButtons();
        Assert.True(GlobalVars.qm.questBtns[0].activeSelf);
        Assert.False(GlobalVars.qm.questBtns[1].activeSelf);
        string info = World.Do("click QuestManager OpenInfos 0", "show questInfos");
        Assert.Contains("questTitle: Card Player", info);
        Assert.Contains("questProgress: Progress: 0/3", info);
        Assert.False(GlobalVars.qm.claimBtn.activeSelf);

        World.Do("click QuestManager HideInfos");
        Play("Card2", "wait 3");
        Play("Card1", "wait 3");
        // Two plays count 2 in slot 1's progress; the third play completes the quest and makes the
        // reward available.
        Assert.Equal(2, World.Pd.questProgres[1]);
        Play("Card0", "wait 3");
        Assert.True(World.Pd.rewardAvailable[1]);
        Assert.Contains("Progress: 3/3", World.Do("click QuestManager OpenInfos 0", "show questInfos"));
        Assert.True(GlobalVars.qm.claimBtn.activeSelf);
        // Claiming gives one booster and empties every slot, which hides the button.
        World.Do("click QuestManager RewardQuest");
        Assert.Equal(1, World.Dm.data.cardD.boosters);
        Assert.Equal(new[] { -1, -1, -1 }, World.Pd.currentQuests);
        Assert.False(GlobalVars.qm.questBtns[0].activeSelf);
    }

    [Fact]
    public void EveryKindOfQuestRewardReachesThePlayer()
    {
        Veteran();
        var pd = World.Pd;
        // Snapshots gold, cash, CMD, boosters, red, green and blue in that order, so each digit in
        // adds is an index into this array.
        Func<long[]> counts = () => new long[] { pd.gold, pd.cash, pd.cmdPoints, World.Dm.data.cardD.boosters }.Concat(pd.cardResources.Select(r => (long)r)).ToArray();
        // a quest of each reward kind, and what the kind adds to: gold, cash, CMD, boosters, red, green, blue (3: the spies, 4: the treasure hunt)
        int[] quests = { 3, 0, 2, 8, 14, 1, 9, 10, 11, 16 };
        // For example, kind 9 (quest 16) has "456": red, green and blue must each grow by its
        // rewardAmount while every other count stays put. Kinds 3 and 4 add to no count.
        string[] adds = { "0", "1", "2", "", "", "3", "4", "5", "6", "456" };
        for (int kind = 0; kind < quests.Length; kind++)
        {
            var q = GlobalVars.qm.questConfig[quests[kind]];
            // Spies and the treasure hunt are reset every round, so kinds 3 and 4 show only as
            // these flags turning true.
            pd.spyAvailable = new[] { false, false, false };
            GlobalVars.treasure.treasureActive = false;
            long[] before = counts();
            World.Do(Quest(q.id, slot: 2));   // the only quest shows on the first button
            // rewardType must equal the loop index, which ties the order of the quests array to
            // the reward kinds.
            Assert.Equal(kind, q.rewardType);
            Assert.Equal(Enumerable.Range(0, 7).Select(i => adds[kind].Contains(i.ToString()) ? q.rewardAmount : 0L), counts().Zip(before, (a, b) => a - b));
            Assert.Equal(kind == 3, pd.spyAvailable.All(s => s));
            Assert.Equal(kind == 4, GlobalVars.treasure.treasureActive);
            Assert.Equal(-1, pd.currentQuests[2]);
        }
    }

    [Fact]
    public void AfterTheTutorialTheQuestChainLeadsToTheTreasureAndTheLongQuests()
    {
        Veteran();
        GlobalVars.treasure.treasureActive = false;
        World.Do(Quest(6));
        Assert.Equal(7, World.Pd.currentQuests[0]);   // not the tutorial's card quest 13
        Assert.True(GlobalVars.treasure.treasureActive);

        World.Do(Quest(8));   // outside the tutorial its reward is the spies, and the quest timer starts
        Assert.Equal(new[] { true, true, true }, World.Pd.spyAvailable);
        Assert.Equal(15, World.Pd.currentQuests[0]);
        // The quest timer starts at about three hours, 10800 s less the time the commands took.
        Assert.InRange(GlobalVars.eh.GetSecondsOfEventType("quest"), 10790, 10800);
        World.Do("click QuestManager OpenInfos 0");
        Assert.Contains("! not shown: claimBtn", World.Do("click QuestManager RewardQuest"));   // not done yet: nothing to claim
        Assert.Equal(15, World.Pd.currentQuests[0]);
        // Once the quest is marked done, the claim moves the chain on to quest 16.
        World.Pd.rewardAvailable[0] = true;
        World.Do("click QuestManager OpenInfos 0", "click QuestManager RewardQuest");
        Assert.Equal(16, World.Pd.currentQuests[0]);
    }

    [Fact]
    public void AnAdQuestWithoutVideosCanBeFinishedAfterAWait()
    {
        Veteran();
        // Only the setup part of Quest is used; the quest is left undone so that the ad button
        // decides whether it completes.
        Quest(12, done: false);
        World.Do("click QuestManager OpenInfos 0");
        var ad = GlobalVars.qm.adBtn;
        Assert.True(ad.activeSelf);
        Assert.False(ad.GetComponent<Button>().interactable);
        Assert.Equal("No video available right now. Please wait...", GlobalVars.qm.adText.text);
        // After 21 seconds without a video, the button becomes tappable and completes the mission
        // without one.
        World.Do("click QuestManager HideInfos", "wait 21", "click QuestManager OpenInfos 0");
        Assert.True(ad.GetComponent<Button>().interactable);
        Assert.Equal("No video available: tap to complete the mission anyway.", GlobalVars.qm.adText.text);

        // Besides making the reward available, this quest unlocks Bermuda, and the HUD button is
        // interactable straight away.
        World.Do("click QuestManager StartAD");
        Assert.True(World.Pd.rewardAvailable[0]);
        Assert.True(GlobalVars.qm.claimBtn.activeSelf);
        Assert.True(World.Pd.bermudaUnlocked);
        Assert.True(GameObject.Find("Bermuda").GetComponent<Button>().interactable);   // the HUD's button, at once

        Quest(7, done: false);   // Hidden Treasure: no ad behind it
        Assert.DoesNotContain("adText", World.Do("click QuestManager OpenInfos 0", "show questInfos"));
    }

    // ---- treasure hunt ----

    static string TapOn(Vector3 world, float dx = 0)
    {
        // Converts the world point to screen pixels and taps there, shifted dx pixels to the
        // right.
        var s = Camera.main.WorldToScreenPoint(world);
        return World.Do($"tap {s.x + dx} {s.y}");
    }

    [Fact]
    public void ASonarProbePointsToTheTreasureAndFindingItPaysCash()
    {
        Veteran();
        var t = GlobalVars.treasure;
        // Slot 0 holds quest 3, whose progress the find raises to 1 (checked at the end).
        World.Pd.currentQuests = new[] { 3, 1, 2 };
        // A CMD chance near zero makes the find pay cash, which is the case checked here.
        World.Pd.cmdChance = 0.0001f;
        // A tap 100 px right of the treasure misses it, so a probe is placed and the arrow turns
        // 90 degrees.
        TapOn(t.treasure.transform.position, 100);
        var arrow = t.directionParent.transform.GetChild(0);
        Assert.Equal(90f, arrow.localEulerAngles.z, 1f);   // the treasure lies to the left
        Assert.NotNull(t.transform.Find("Probe(Clone)"));
        Assert.False(t.treasure.activeSelf);
        Assert.Contains("! not shown: getTreasure", World.Do("click CanvasWorld CollectTreasure"));   // nothing found yet

        long cash = World.Pd.cash;
        TapOn(t.treasure.transform.position);
        Assert.True(t.treasure.activeSelf);
        // The label must show exactly the cash gained, between 6 and 30.
        Assert.Equal("+" + (World.Pd.cash - cash) + "$", t.treasure.GetComponentInChildren<Text>().text);
        Assert.InRange(World.Pd.cash - cash, 6, 30);
        Assert.False(World.Pd.treasureAvailable);
        Assert.Equal(1, World.Pd.treasureLevel);
        Assert.Equal(1, World.Pd.questProgres[0]);
    }

    [Fact]
    public void TheTreasureRestsAnHourAfterItIsFound()
    {
        Veteran();
        var t = GlobalVars.treasure;
        World.Pd.currentQuests = new[] { 3, 1, 2 };
        // The treasure is marked unavailable and its rest event started, about an hour (3600 s).
        World.Pd.treasureAvailable = false;
        GlobalVars.eh.AddTreasureEvent();
        TapOn(t.treasure.transform.position);
        // A tap during the rest leaves the cooldown probe, with no arrow and no level gained.
        Assert.NotNull(t.transform.Find("ProbeCD(Clone)"));
        Assert.Equal(0, t.directionParent.transform.childCount);
        Assert.Equal(0, World.Pd.treasureLevel);
        Assert.InRange(GlobalVars.eh.GetSecondsOfEventType("treasure"), 3590, 3600);

        // The rest timer is set to zero, and the short wait below lets it run out. With a CMD
        // chance of 1, the next find pays 1 CMD instead of cash.
        GlobalVars.eh.SetRemainingTimeOfType("treasure", 0);
        World.Pd.cmdChance = 1f;
        int cmd = World.Pd.cmdPoints;
        World.Do("wait 0.1");
        TapOn(t.treasure.transform.position);
        Assert.Equal(cmd + 1, World.Pd.cmdPoints);
        Assert.Equal("+1 CP", t.treasure.GetComponentInChildren<Text>().text);
    }

    // ---- the tutorial ----

    static string Claim() => World.Do("click QuestManager OpenInfos 0", "click QuestManager RewardQuest", "show QuestManager/panel");

    [Fact]
    public void TheTutorialLeadsThroughItsQuestsUntilTheMenuIsOpen()
    {
        // NewGame without LeaveTutorial starts the tutorial, with its locked buttons and no hand
        // shown.
        World.NewGame();
        Assert.Contains("This is your homeland", World.Do("show QuestManager/panel"));
        Assert.False(GlobalVars.cm.cardPanel.activeSelf);
        Assert.All(GlobalVars.tut.lockedBtns, b => Assert.False(b.interactable));
        World.Do("click QuestManager Next");
        Assert.True(World.Pd.rewardAvailable[0]);
        Assert.Contains("Know your enemy", Claim());
        Assert.Equal(20, World.Pd.gold);
        // The reward flag is set directly, skipping the step's task, so that Claim moves on to the
        // next text.
        World.Pd.rewardAvailable[0] = true;
        Assert.Contains("Time to attack", Claim());
        World.Pd.rewardAvailable[0] = true;
        Assert.Contains("Tap the card that gives you 2 CMD", Claim());
        Assert.True(GlobalVars.cm.cardPanel.activeSelf);

        World.Do("click QuestManager Next");
        // Playing Card2, which gives 2 CMD, fulfils this step.
        Play("Card2", "wait 3");
        Assert.Contains("enter the War Room", Claim());
        Assert.True(GlobalVars.mm.menuBtns.activeSelf);
        // Opening the card collection from the menu and going back fulfils the War Room step.
        World.Do("click QuestManager Next", "click MainMenu ShowMenu", "click MainMenu CardCollection", "wait 1", "click CollectionManager BackToGame", "wait 3");
        Assert.Contains("A treasure is hidden on the map", Claim());
        Assert.True(GlobalVars.treasure.treasureActive);
        World.Pd.rewardAvailable[0] = true;
        Assert.Contains("Claim your reward at the quest button", Claim());
        World.Do("click QuestManager Next");
        Assert.Contains("Training complete", Claim());
        // The tutorial pref set to 2 marks the tutorial as finished; the locked buttons open and
        // the chain continues at quest 15.
        Assert.Equal(2, PlayerPrefs.GetInt("tutorial"));
        Assert.All(GlobalVars.tut.lockedBtns, b => Assert.True(b.interactable));
        Assert.Equal(15, World.Pd.currentQuests[0]);
    }
}
