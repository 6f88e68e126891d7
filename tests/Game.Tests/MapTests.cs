/*
 * Drives the map through World.Do's scripted input (dragging an army, tapping a target,
 * confirming) and then reads the UI text and the country and player data. Select holds an army and
 * slides to move part of it into army2. Attack confirms a move on a target and waits for the
 * battle. Due pulls events forward so one frame runs them; EventTests uses it and Campaign as
 * well. Campaign, Own, Border and Strike set up the state the tests need, and Random.InitState
 * fixes the luck wherever an outcome is random. Tests that start with World.NewGame run with the
 * tutorial's advisor guards on.
 */
using UnityEngine;
using Xunit;
using Random = UnityEngine.Random;

// Move and attack, spy, AI and zombie attacks, the country panel.
public class MapTests
{
    static Country_Data C(int id) => World.C(id);
    static string Do(params string[] c) => World.Do(c);

    // A new campaign past the tutorial (its guards off), CMD to spend.
    internal static void Campaign()
    {
        World.Veteran();
        // 20 is the CMD maximum, shown as 20/20.
        World.Pd.cmdPoints = 20;
        World.Pd.currentScenario = 0;
    }

    // Holding a country's army, then sliding right: 160 px takes the whole army, 80 half of it.
    internal static string Select(int id, int slide = 160)
    {
        Engine.SetMouse(new Vector3(), false);   // the finger goes down on the army
        // The 0.4 s wait holds the finger long enough for the slider, the tap slides it, and the
        // drop leaves the chosen troops in army2 with the rest in army1: 80 px of 130 gives 65 and
        // 65.
        return Do($"click Army{id} OnDrag {id}", "wait 0.4", $"tap {slide} 0", $"click Army{id} OnDrop", "show Player");
    }

    /// <summary>
    /// The 1 s wait lets the battle resolve before the move panel is read.
    /// </summary>
    static string Attack(int target) => Do($"click Country{target} Clicked", "click Player ConfirmAction", "wait 1", "show Player");

    // Makes the events of a type fall due and runs a frame.
    internal static void Due(string type)
    {
        // One tick in the past is enough to make each event of the type due.
        foreach (BaseEvent e in World.Pd.events) if (e.type == type) e.timeStamp = System.DateTime.Now.Ticks - 1;
        // The list is sorted again because its timestamps were changed in place.
        GlobalVars.eh.SortEvents();
        // One short wait runs the frame in which the handler fires the due events.
        Do("wait 0.1");
    }

    static void Own(int id, long army)
    {
        C(id).playerCountry = true;
        C(id).army1 = army;
        // Counting the conquest matters, because AI attacks only come once the player has
        // conquered.
        World.Pd.countriesConquered++;
    }

    // ---- move and attack ----

    [Fact]
    public void DraggingHalfTheArmyOntoANeighbourConquersItAndRaisesTheLevel()
    {
        World.NewGame();
        World.Pd.cmdPoints = 10;
        // 300 XP plus the 230 from this conquest makes 530 and reaches level 2.
        World.Pd.xp = 300;
        C(40).army1 = 20;
        string s = Select(12, 80);
        Assert.Contains("movePanelTitle: Army selected", s);
        Assert.Equal(65, C(12).army1);
        Assert.Equal(65, C(12).army2);
        s = Do("click Country40 Clicked", "show");
        Assert.Contains("targetTxt: Target: Saudi Arabia  3<sprite", s);
        Assert.Contains("Country40/cmdCostTxt: 3 CMD", s);
        // The conquest pays the country's own resource into the pool of its type, so this sum is
        // what the pool should hold afterwards.
        long res = World.Pd.cardResources[C(40).cardType] + C(40).cardResource;
        s = Do("click Player ConfirmAction", "wait 1", "show");
        Assert.Contains("countryTxt: Saudi Arabia conquered!", s);
        Assert.Contains("xpTxt: +230 XP", s);
        Assert.Contains("levelTxtBox/levelTxt: 2", s);
        // The attack on Saudi Arabia costs 3 of the 10 CMD.
        Assert.Contains("cmdText: 7/20", s);
        Assert.True(C(40).playerCountry);
        Assert.Equal(530, World.Pd.xp);
        Assert.Equal(1, World.Pd.countriesConquered);
        Assert.Equal(res, World.Pd.cardResources[C(40).cardType]);
        s = Do("wait 5", "show");
        Assert.InRange(C(40).army1, 50, 65);    // the army marches in
        Assert.Contains("Army40/ArmyText: " + C(40).army1, s);
        Assert.Contains("Army12/ArmyText: 65", s);
        Assert.Contains("bubble: Promotion! You earned a talent point", s);
        Assert.False(GlobalVars.ma.selected);

        // held on a country with no army: no slider, nothing moves
        C(5).army1 = 0;
        // Holding an army of 0 must neither raise the slider nor throw.
        s = Select(5);
        Assert.DoesNotContain("Exception", s);
        Assert.False(GlobalVars.ma.selected);
    }

    [Fact]
    public void MovesCostCMDByDistanceAndCancelPutsTheTroopsBack()
    {
        Campaign();
        Own(40, 10);
        Own(0, 10);
        // Two owned countries of 10 troops each, and 3 CMD, one short of the 4 that a move to
        // Australia costs.
        World.Pd.cmdPoints = 3;
        string s = Select(12) + Do("click Country0 Clicked", "show");
        Assert.Contains("movePanelTitle: Not enough CMD", s);
        Assert.Contains("Australia  <color=red>4</color>", s);
        Assert.Contains("Country1/cmdCostTxt: 10 CMD", s);      // far enemy
        // The attack cost on the far enemy is also red, as 10 exceeds the 3 CMD.
        Assert.Equal(Color.red, GlobalVars.dm.countries[1].cmdCostTxt.color);
        Assert.False(GlobalVars.ma.confirmBtn.interactable);
        // Cancelling puts the 130 selected troops back from army2 into army1.
        Assert.Contains("Army12/ArmyText: 130", Do("click Player CancelMove", "show Army12"));
        Assert.Equal(130, C(12).army1);
        Assert.Equal(0, C(12).army2);
        Assert.False(GlobalVars.ma.selected);

        s = Select(12, 80) + Do("click Country40 Clicked", "show Player");
        Assert.Contains("movePanelTitle: Move troops", s);
        Assert.Contains("Saudi Arabia  1<sprite", s);
        // A move to an own neighbour costs 1 CMD: 10 plus the 65 moved makes 75, and 3 CMD becomes
        // 2.
        Do("click Player ConfirmAction");
        Assert.Equal(75, C(40).army1);
        Assert.Equal(65, C(12).army1);
        Assert.Equal(2, World.Pd.cmdPoints);
        Assert.False(GlobalVars.ma.movePanel.activeSelf);
    }

    [Fact]
    public void CardEffectsMakeMovesFreeAndAttacksCheap()
    {
        Campaign();
        Own(0, 40);
        Own(40, 10);
        long far = System.DateTime.Now.AddHours(1).Ticks;
        // Effect 2 on Australia is what makes a move there free and brings up the move-all panel.
        C(0).effects.Add(new CountryEffect { id = 2, endTime = far });
        string s = Select(12, 80) + Do("click Country0 Clicked", "show Player");
        Assert.Contains("Australia  0<sprite", s);
        Assert.True(GlobalVars.ma.moveAllPanel.activeSelf);
        Do("click Player MoveAll");
        Assert.Equal(180, C(0).army1);              // every own army gathers there
        Assert.Equal(0, C(12).army1 + C(40).army1);
        // Free moves leave all 20 CMD.
        Assert.Equal(20, World.Pd.cmdPoints);

        // Effect 3 on Australia brings the attack from it on New Zealand down to 2 CMD.
        C(0).effects.Add(new CountryEffect { id = 3, endTime = far });
        s = Select(0) + Do("click Country1 Clicked", "show Player");
        Assert.Contains("New Zealand  2<sprite", s);
    }

    [Fact]
    public void BattleLossesFollowTheBalanceOfStrength()
    {
        Campaign();
        // Ten to one for the attacker here, then one to ten further down.
        C(12).army1 = 1000;
        C(40).army1 = 100;
        Select(12);
        Attack(40);
        Assert.InRange(C(40).army1, 41, 61);        // 49% ±20% of its army falls
        Assert.InRange(C(12).army2, 988, 992);
        // The attack costs 3 CMD.
        Assert.Equal(17, World.Pd.cmdPoints);
        Assert.True(C(40).relation >= 0.25f);       // the target and its neighbours grow hostile
        Assert.True(C(39).relation > 0f);
        Assert.Equal(0f, C(1).relation);
        // The beaten target gets a StartArmyEvent to recover its army, which EventTests checks.
        Assert.Contains(World.Pd.events, e => e is StartArmyEvent a && a.countryID == 40);
        // After the battle, the panel offers another attack with the troops left in army2.
        Assert.Contains("movePanelTitle: Attack again?", Do("wait 2", "show Player"));
        Do("click Player CancelMove");

        C(12).army1 = 100;
        C(13).army1 = 1000;
        Select(12);
        Attack(13);
        Assert.InRange(C(12).army2, 0, 20);          // a much weaker army loses 80-100%
        // The defender loses only 4 to 6 of its 1000 troops.
        Assert.InRange(C(13).army1, 994, 996);
    }

    // The same battle against a plain country and one with a perk, with the same luck.
    static long[] Battle(int perk, long attackers, long defenders)
    {
        Campaign();
        // The country's perks are replaced, so the two runs differ only in the perk.
        GlobalVars.dm.countries[40].perks = new[] { perk };
        C(12).army1 = attackers;
        C(40).army1 = defenders;
        Select(12);
        System.Action luck = () => Random.InitState(7);   // the same luck in every frame
        Engine.FrameEnded += luck;
        Attack(40);
        // The handler is removed so that later tests get normal luck.
        Engine.FrameEnded -= luck;
        // Returns the losses, the attackers' taken from army2 and the defenders' from army1.
        return new[] { attackers - C(12).army2, defenders - C(40).army1 };
    }

    [Fact]
    public void FortressAndDefensivePerksFavourTheDefender()
    {
        // The same armies fight the plain country and the fortress.
        long[] plain = Battle(4, 10000, 8000), fortress = Battle(1, 10000, 8000);
        Assert.InRange(fortress[0], plain[0] * 1.24, plain[0] * 1.26);  // attackers lose 25% more
        plain = Battle(4, 10000, 9000);
        long[] defensive = Battle(2, 10000, 9000);
        // With the same rolls, the defensive perk must lower the defender's losses and raise the
        // attacker's.
        Assert.True(defensive[1] < plain[1], $"defensive country lost {defensive[1]}, plain one {plain[1]}");
        Assert.True(defensive[0] > plain[0], $"attackers lost {defensive[0]} against the defensive country, {plain[0]} against the plain one");
    }

    [Fact]
    public void DuringTheTutorialTheAdvisorStopsHopelessFarAndScatteredAttacks()
    {
        World.NewGame();
        World.Pd.cmdPoints = 20;
        C(40).army1 = 500;
        string s = Select(12) + Do("click Country40 Clicked", "click Player ConfirmAction", "show QuestManager");
        Assert.Contains("bubble: Your troops are not stronger than the defenders", s);
        // The refused attack spends nothing: the troops return to army1 and CMD stays at 20.
        Assert.Equal(130, C(12).army1);
        Assert.Equal(20, World.Pd.cmdPoints);

        // Country 33 is weak but too far away for the advisor.
        C(33).army1 = 10;
        s = Select(12) + Do("click Country33 Clicked", "click Player ConfirmAction", "show QuestManager");
        Assert.Contains("bubble: That country is too far away", s);
        Assert.False(C(33).playerCountry);
        Assert.Equal(20, World.Pd.cmdPoints);

        C(40).army1 = 100;
        Select(12);
        Attack(40);
        // After the player starts on Saudi Arabia, the advisor holds them to it, so an attack on
        // Iran is refused.
        Do("wait 2", "click Player CancelMove");
        C(39).army1 = 10;
        s = Select(12) + Do("click Country39 Clicked", "click Player ConfirmAction", "show QuestManager");
        Assert.Contains("bubble: Finish what you started: keep attacking Saudi Arabia", s);
        Assert.False(C(39).playerCountry);
    }

    [Fact]
    public void AConquestPaysItsPerksAndWithFiveCountriesLeftTheRestFormNato()
    {
        Campaign();
        // 36 plus this conquest is 37; with the home country, 38 of the 43 countries are the
        // player's and five are left.
        World.Pd.countriesConquered = 36;
        GlobalVars.dm.countries[40].perks = new[] { 0, 8, 18 };
        C(40).army1 = 10;
        // 0.5 times 0.85 gives the 0.425 checked below.
        C(1).relation = 0.5f;
        // The pools are copied before the conquest changes them.
        int[] res = (int[])World.Pd.cardResources.Clone();
        int gain = C(40).cardResource, type = C(40).cardType;
        long before = C(1).army1;
        Select(12);
        Attack(40);
        for (int t = 0; t < 3; t++)                 // diverse: a fifth of it in the other resources too
            Assert.Equal(res[t] + (t == type ? gain : Mathf.RoundToInt(0.2f * gain)), World.Pd.cardResources[t]);
        Assert.Equal(0.425f, C(1).relation, 3);     // diplomatic: the others calm down
        Assert.True(C(40).hasBonusCmd);             // command post: bonus CMD for the player now
        Assert.Contains(World.Pd.events, e => e is BonusCMDEvent b && b.countryID == 40);
        string s = Do("wait 4", "show QuestManager");
        Assert.Contains("bubble: Only five countries are left", s);
        Assert.True(World.Pd.natoFormed);
        // Once NATO forms, New Zealand's army grows by 1.8 times, rounded.
        Assert.Equal(Mathf.RoundToInt(1.8f * before), C(1).army1);
        Assert.InRange(C(40).army1, 100, 130);       // the player's own troops do not grow
    }

    // ---- spy ----

    [Fact]
    public void SpyingOnACountryShowsItsEstimatedArmy()
    {
        World.NewGame();
        Do("click QuestManager Tutorial.Next");
        string s = Do("click Country13 Clicked", "show countryPanel");
        Assert.Contains("armyTxt: Army: ? (send a spy)", s);
        // The 1.1 s wait lets the spy report back.
        s = Do("click CanvasWorld Spy", "wait 1.1", "show");
        long army = C(13).army1, seen = C(13).spiedArmy;
        // One spy gives an estimate within 40% of the true army.
        Assert.InRange(seen, army * 0.6, army * 1.4);
        Assert.Contains("armyTxt: Army (spied): ~" + seen.ToString("N0"), s);
        Assert.Contains("Army13/ArmyText: ~" + seen.ToString("N0"), s);
        // The used spy is away for an hour: 59:5x on the text and 3590 to 3600 s in the cooldowns.
        Assert.Contains("spyCDsText0: 59:5", s);
        Assert.False(World.Pd.spyAvailable[0]);
        Assert.InRange(GlobalVars.eh.GetSpyCooldowns()[0], 3590, 3600);
    }

    [Fact]
    public void ThreeSpiesSharpenTheEstimateThenNoneIsLeftUntilOneReturns()
    {
        Campaign();
        C(13).army1 = 10000;
        // Three spies in a row raise the level to 3 and use them all up.
        Do("click Country13 Clicked", "click CanvasWorld Spy", "click CanvasWorld Spy", "click CanvasWorld Spy");
        Assert.Equal(3, C(13).spyLevel);
        Assert.InRange(C(13).spiedArmy, 9230, 10770);    // ±0.4/3^1.5
        Assert.False(GlobalVars.mc.spyBtn.interactable);
        // A fourth try with no spy left changes nothing.
        Do("click CanvasWorld Spy");
        Assert.Equal(3, C(13).spyLevel);

        // The spy events falling due bring the spies back.
        Due("spy");
        Assert.True(World.Pd.spyAvailable[0] && World.Pd.spyAvailable[2]);
        C(13).lastSpied = System.DateTime.Now.AddHours(-49).Ticks;  // old news: the level starts again
        C(13).effects.Add(new CountryEffect { id = 4, endTime = System.DateTime.Now.AddHours(1).Ticks });
        Do("wait 1.1", "click CanvasWorld Spy");
        Assert.Equal(1, C(13).spyLevel);
        // Effect 4 makes spying cost the country a tenth of its army, so 10000 becomes 9000.
        Assert.Equal(9000, C(13).army1);             // spying weakens it
        Assert.True(GlobalVars.mc.spyBtn.interactable);
    }

    // ---- AI and zombie attacks ----

    // Egypt and Saudi Arabia are the player's; Iran (whose nearest neighbour is Saudi Arabia) is hostile.
    static void Border(long iran, long saudi)
    {
        Campaign();
        Own(40, saudi);
        // 0.6 is hostile enough to attack, while the 0.2 in the grace test is not.
        C(39).relation = 0.6f;
        C(39).army1 = iran;
        World.Pd.chanceAIAttack = 1f;
    }

    // A wave of AI attacks falls due, with the given luck.
    static void Strike(int seed)
    {
        Random.InitState(seed);
        // Inserted at the front and due now, the event keeps the list in time order and runs in
        // the next frame.
        World.Pd.events.Insert(0, new AIAttackEvent { attackerID = 39, timeStamp = System.DateTime.Now.Ticks });
        Do("wait 1");
    }

    [Fact]
    public void AHostileNeighbourAttacksAfterTheAdvisorWarns()
    {
        Border(10000, 50);
        string s = "";
        // Up to 30 seeds are tried until one brings the warning; each round trains the AI, then
        // lets its attack fall due.
        for (int seed = 0; !s.Contains("Enemy attack!") && seed < 30; seed++)
        {
            Random.InitState(seed);
            Due("aitrain");
            Assert.Contains(World.Pd.events, e => e is AIAttackEvent a && a.attackerID == 39);
            Due("aiattack");
            s = Do("show QuestManager");
        }
        Assert.Contains("troops are marching on Saudi Arabia", s);
        Assert.Equal(50, C(40).army1);               // waits until the player has read it
        // Reading the warning lets the attack run, and 10000 against 50 takes Saudi Arabia.
        s = Do("click QuestManager Tutorial.Next", "wait 1", "show Player");
        Assert.Contains("countryTxt: Saudi Arabia lost!", s);
        Assert.False(C(40).playerCountry);
        // Losing the country takes back the conquest that Own counted.
        Assert.Equal(0, World.Pd.countriesConquered);
        Assert.DoesNotContain(World.Pd.events, e => e.type == "aiattack");
        Assert.True(GlobalVars.eh.GetSecondsOfEventType("aitrain") > 23 * 3600);  // the AI rests a day
    }

    [Fact]
    public void NoAttackInTheGracePeriodOnProtectedCountriesOrFromCalmOnes()
    {
        Border(1000, 1000);
        World.Pd.firstAIAttack = System.DateTime.Now.AddHours(-4).Ticks;
        int seed = 0;
        for (; C(40).army1 == 1000 && seed < 30; seed++) Strike(seed);
        Assert.True(C(40).army1 < 1000);            // a control: this luck makes Iran attack
        // The loop's increment ran once past the seed that hit, so this steps back to it.
        seed--;
        // Ten seconds let that attack settle before the same luck is replayed.
        Do("wait 10");
        void Unharmed()
        {
            C(40).army1 = 1000;
            Strike(seed);
            Assert.Equal(1000, C(40).army1);
        }
        World.Pd.firstAIAttack = System.DateTime.Now.AddHours(-2).Ticks;
        // Two hours after firstAIAttack, the same luck lands no attack, though four hours after it
        // did.
        Unharmed();
        World.Pd.firstAIAttack = System.DateTime.Now.AddHours(-4).Ticks;
        // Effect 0 protects Saudi Arabia.
        C(40).effects.Add(new CountryEffect { id = 0, endTime = System.DateTime.Now.AddHours(1).Ticks });
        Unharmed();
        C(40).effects.Clear();
        // A relation of 0.2 is too calm for an attack.
        C(39).relation = 0.2f;
        Unharmed();

        GlobalVars.eh.popupOpen = true;          // busy player: the attack waits
        Strike(seed);
        Assert.Contains(World.Pd.events, e => e is AIAttackEvent a && a.postponed);
        // The postponed attack comes back about 30 s later.
        Assert.InRange(GlobalVars.eh.GetSecondsOfEventType("aiattack"), 27, 30);
    }

    [Fact]
    public void AITrainsItsTroopsAndOnlyAttacksOnceThePlayerHasConquered()
    {
        Campaign();
        C(40).playerCountry = true;                 // Iran's neighbour, though no conquest is counted yet
        C(39).relation = 0.95f;
        C(30).income = 50;
        // An income of 50 with multiplier 1: 22% is 11 a turn, and three turns make 33.
        C(30).growthMultiplier = 1f;
        long turkey = C(30).army1;
        World.Pd.chanceAIAttack = 1f;
        Due("aitrain");
        Assert.Equal(turkey + 33, C(30).army1);     // 3 turns of 22% of its income
        Assert.DoesNotContain(World.Pd.events, e => e.type == "aiattack");
        World.Pd.countriesConquered = 1;
        World.Pd.chanceAIAttack = 0f;
        Due("aitrain");
        // Attacks are now allowed, but the chance of 0 fails the roll, so the chance rises by 0.1.
        Assert.Equal(0.1f, World.Pd.chanceAIAttack, 3);   // no luck this time: the chance grows
        Assert.DoesNotContain(World.Pd.events, e => e.type == "aiattack");
    }

    [Fact]
    public void ZombiesSpreadAndOverrunAWeaklyHeldInfectedCountry()
    {
        Campaign();
        Own(40, 20);
        C(12).army1 = 5000;
        C(33).infection = 1f;
        C(29).infection = 0.5f;
        // Country 33 fully infected, country 29 half infected, and Saudi Arabia infected and held
        // by only 20 troops.
        C(40).infection = 1f;
        World.Pd.firstAIAttack = System.DateTime.Now.AddHours(-1).Ticks;
        Due("aitrain");
        // In this round, the infection of country 29 grows by 0.1.
        Assert.Equal(0.6f, C(29).infection, 3);
        Assert.Equal(0.1f, C(36).infection, 3);     // Russia's nearest neighbour catches it
        Due("aiattack");
        string s = Do("wait 1", "show Player");
        Assert.Contains("countryAttacker: Zombies", s);
        Assert.Contains("countryTxt: Saudi Arabia lost!", s);
        Assert.True(C(40).zombieCountry);
        Assert.False(C(40).playerCountry);
    }

    // ---- country panel ----

    [Fact]
    public void TappingACountryOpensItsPanelWithFiguresPerksAndEffects()
    {
        Campaign();
        C(14).effects.Add(new CountryEffect { id = 1, endTime = System.DateTime.Now.AddMinutes(30).Ticks });
        // An income effect lasting 30 minutes, and a relation of 0.3, which shows as hostile.
        C(14).relation = 0.3f;
        string s = Do("click Country14 Clicked", "show countryPanel");
        Assert.Contains("nameTxt: Ethiopia", s);
        Assert.Contains("armyTxt: Army: ? (send a spy)", s);
        Assert.Contains("relationTxt: Relation: hostile", s);
        // The income text includes the 25% from effect 1.
        Assert.Contains("incomeTxt: Income: " + Mathf.RoundToInt(C(14).income * 1.25f) + "$", s);
        Assert.Contains("perksTxt: Fortress: attackers lose 25% more troops", s);
        Assert.Contains("effectsTxt: Income +25%: 29:5", s);
        Assert.Contains("buyCmdBtn: Buy 1 CMD for 20$", s);
        Assert.True(GlobalVars.mc.spyBtn.gameObject.activeSelf);
        // Build buttons show only for own countries, and the spy button only for others.
        Assert.False(GlobalVars.mc.buildBtns[0].gameObject.activeSelf);
        Do("click CanvasWorld CloseCountry");
        Assert.False(GlobalVars.mc.countryPanel.activeSelf);

        s = Do("click Country12 Clicked", "show countryPanel");
        Assert.Contains("armyTxt: Army: 130", s);
        Assert.Contains("relationTxt: Your country", s);
        Assert.Contains("perksTxt: Command post: bonus CMD", s);
        Assert.Contains("buildBtns0: Build Workshop | Cost 250$, income +5$, takes 05:00", s);
        Assert.False(GlobalVars.mc.spyBtn.gameObject.activeSelf);
        Assert.False(GlobalVars.mc.buildBtns[0].interactable);  // 110$ is not enough
    }

    [Fact]
    public void BuildingTakesCashAndTimeThenRaisesTheIncome()
    {
        Campaign();
        World.Pd.cash = 2000;
        Do("click Country12 Clicked", "click CanvasWorld Build 1");
        Assert.Equal(2000, World.Pd.cash);              // factories open after three workshops
        string s = Do("click CanvasWorld Build 0", "show countryPanel");
        Assert.Equal(1750, World.Pd.cash);
        // The workshop takes five minutes, and its button stays locked while it builds.
        Assert.Contains("buildTxt: Building Workshop: 04:5", s);
        Assert.False(GlobalVars.mc.buildBtns[0].interactable);
        Do("click CanvasWorld Build 0");
        Assert.Equal(1750, World.Pd.cash);               // one building at a time
        Due("build");
        Assert.Equal(1, C(12).buildingLevels[0]);
        // A workshop adds 5 to the income of 25.
        Assert.Equal(30, C(12).income);
        s = Do("wait 1", "show countryPanel");
        Assert.Contains("Cost 434$", s);                 // each one costs more
        Assert.True(GlobalVars.mc.buildBtns[0].interactable);

        World.Pd.cash = 100;
        Do("click CanvasWorld Build 0");
        // 100$ is short of the 434$ price, so nothing is spent.
        Assert.Equal(100, World.Pd.cash);
    }

    [Fact]
    public void BuyingCMDCostsFourFifthsOfTheIncome()
    {
        Campaign();
        World.Pd.cmdPoints = 0;
        Do("click Country12 Clicked", "click CanvasWorld BuyCMD");
        Assert.Equal(1, World.Pd.cmdPoints);
        // One CMD costs 20$, four fifths of the income of 25, so the cash goes from 110 to 90.
        Assert.Equal(90, World.Pd.cash);
        World.Pd.cash = 19;
        string s = Do("click CanvasWorld BuyCMD", "show Player");
        Assert.Equal(1, World.Pd.cmdPoints);
        // At 19$, one short of the price, nothing changes and the button turns off.
        Assert.Equal(19, World.Pd.cash);
        Assert.Contains("cmdText: 1/20", s);
        Assert.False(GlobalVars.mc.buyCmdBtn.interactable);
    }

    [Fact]
    public void APanThatEndsOnACountryOpensNoCountryPanel()
    {
        Campaign();
        Engine.SetMouse(new Vector3(100, 100, 0), true);
        GlobalVars.mc.StartDrag();
        Engine.Frame();
        Engine.SetMouse(new Vector3(200, 100, 0), true);
        Engine.Frame();
        // Pressed at (100,100), dragged 100 px right over two frames, then released, so the
        // following click on Ethiopia ends a pan rather than a tap.
        Engine.SetMouse(new Vector3(200, 100, 0), false);
        Do("click Country14 Clicked");
        Assert.False(GlobalVars.mc.countryPanel.activeSelf);
    }
}
