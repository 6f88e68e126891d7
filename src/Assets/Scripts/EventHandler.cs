/*
 * StartHandler seeds the recurring events once a start country exists. From then on, ProcessEvents
 * takes every due event off the front of the ordered list and Apply dispatches on its type string.
 * Recurring events are put back with Reschedule, counted from their own due time rather than from
 * now. The per-type Add methods let other components create events; Schedule keeps the list
 * ordered, and SortEvents restores the order after timestamps are changed in place. After each
 * non-empty batch, countries, the player display, spy cooldowns and quests are refreshed and the
 * data is saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game's clock: the timed events in playerD.events, kept in order of their timeStamp (DateTime ticks when
/// they fall due). Each due event is applied in Update and, where it recurs, scheduled again from its own time,
/// so time that passed while the game was closed is caught up event by event.
/// </summary>
public class EventHandler : MonoBehaviour
{
    private const int turnSeconds = 1200;          // one CMD every 1200 s (Player.RefreshNotifications)
    private const int aiTrainSeconds = 3600;       // AI training: an hour, three turns (Simulator's hour)
    private const int perkSeconds = 3600;          // develop, trooploss, bonusCMD
    private const int spySeconds = 3600;           // a spy's rest after a mission
    private const int treasureSeconds = 3600;      // the treasure hunt's rest after a find
    private const int questSeconds = 10800;        // QuestManager.RewardQuest
    private const int goldBonusSeconds = 86400;    // Purchaser: daily gold bonus
    private const float troopsPerIncome = 0.22f;   // troops a turn's income trains (Simulator)
    private const float aiChanceStart = 0.1f;      // DataManager.ResetData
    private const float aiChanceStep = 0.1f;
    private const int aiAttackSpread = 600;        // the attacks of a wave come within 10 minutes
    private const int aiAttackWait = 30;           // an attack waits while the player is busy

    /// <summary>
    /// Set by StartHandler; until then Update applies nothing.
    /// </summary>
    public bool active;
    /// <summary>
    /// While set, a due AI attack is queued again aiAttackWait seconds later instead of starting.
    /// </summary>
    public bool popupOpen;
    /// <summary>
    /// Recomputed by CheckWeakPlayer at start and after every turn.
    /// </summary>
    public bool weakPlayer;

    private DataManager dm => GlobalVars.dm;
    /// <summary>
    /// Raised by AddCmd during a batch so ProcessEvents calls ChangeCmdPoints; both flags are
    /// cleared once the batch is refreshed.
    /// </summary>
    private bool cmdChanged;
    private bool questChanged;

    private void Awake()
    {
        GlobalVars.eh = this;
    }

    /// <summary>
    /// Creates the list when the save holds none, so every caller can use the result without a null
    /// check.
    /// </summary>
    private List<BaseEvent> Events()
    {
        if (dm.data.playerD.events == null)
        {
            dm.data.playerD.events = new List<BaseEvent>();
        }
        return dm.data.playerD.events;
    }

    public void StartHandler()
    {
        active = true;
        Player_Data_v2 pd = dm.data.playerD;
        // Without a start country the handler counts as active but seeds nothing, and Update skips
        // processing too.
        if (pd.startCountryID == -1)
        {
            return;
        }

        long now = DateTime.Now.Ticks;
        if (Find("cmd") == null)
        {
            CMDEvent cmd = new CMDEvent();
            cmd.addPoints = 1;
            // The first turn falls due one turn length from now; TurnSeconds shortens that by
            // talent 3.
            cmd.timeStamp = now + TurnSeconds() * TimeSpan.TicksPerSecond;
            Schedule(cmd);
        }
        if (Find("aitrain") == null)
        {
            AddBaseEvent("aitrain", now, aiTrainSeconds);
        }
        if (pd.dailyGoldBonus > 0 && Find("goldbonus") == null)
        {
            AddBaseEvent("goldbonus", now, goldBonusSeconds);
        }
        // Only when the treasure is taken and no treasure event is pending, so a restart does not
        // queue a second one.
        if (!pd.treasureAvailable && Find("treasure") == null)
        {
            AddTreasureEvent();
        }
        // spies that are away without a mission to come back from (a new campaign) report at once
        for (int i = 0; i < 3; i++)
        {
            if (!pd.spyAvailable[i] && FindSpy(i) == null)
            {
                AddSpyEvent(i, 0);
            }
        }
        // The build timestamps and weak flag are prepared before the catch-up batch; ProcessEvents
        // refreshes them again if anything applied.
        RefreshBuildTimestamps();
        CheckWeakPlayer();
        ProcessEvents();
    }

    private void Update()
    {
        if (active && dm != null && dm.data != null && dm.data.playerD.startCountryID != -1)
        {
            ProcessEvents();
        }
    }

    private void ProcessEvents()
    {
        List<BaseEvent> events = Events();
        long now = DateTime.Now.Ticks;
        Dictionary<string, int> applied = new Dictionary<string, int>();
        // Because the list is sorted, only its front is checked. A recurring event rescheduled
        // into the past returns to the front and is applied again in this loop. Example: cmd due
        // at T, game reopened at T+3000 s with 1200 s turns, applied at T, T+1200 and T+2400, then
        // it stops at T+3600.
        while (events.Count > 0 && events[0].timeStamp <= now)
        {
            BaseEvent e = events[0];
            // Removed before Apply so that Reschedule can insert the same object again.
            events.RemoveAt(0);
            Apply(e, now);
            // These counts only feed the log line below.
            applied[e.type] = applied.ContainsKey(e.type) ? applied[e.type] + 1 : 1;
        }
        // Nothing was due: no refresh and no save.
        if (applied.Count == 0)
        {
            return;
        }

        Debug.Log("Events applied: " + string.Join(", ", applied.Select(a => a.Key + " x" + a.Value)));
        RefreshBuildTimestamps();
        foreach (Country c in dm.countries)
        {
            c.RefreshDisplay();
        }
        Player pl = GlobalVars.pl;
        if (cmdChanged)
        {
            pl.ChangeCmdPoints(0); // refreshes the CMD notification and the display
        }
        else
        {
            pl.RefreshDisplay();
        }
        pl.RefreshSpyCDs();
        if (questChanged)
        {
            GlobalVars.qm.RefreshButtons();
        }
        cmdChanged = false;
        questChanged = false;
        // While GlobalVars.ma.selected is set the save is skipped; the next batch that applies
        // something saves again.
        if (!GlobalVars.ma.selected)
        {
            dm.SaveData();
        }
    }

    /// <summary>
    /// One-shot types (build, spy, treasure, cthulhu) are gone once applied. Perk events stop
    /// recurring once the country is no longer the player's, and a type with no case here is
    /// dropped silently.
    /// </summary>
    private void Apply(BaseEvent e, long now)
    {
        Player_Data_v2 pd = dm.data.playerD;
        switch (e.type)
        {
            case "cmd":
                Turn((CMDEvent)e);
                // The interval is read anew each turn, so a change of talent 3 affects the next
                // turn only.
                Reschedule(e, TurnSeconds());
                break;
            case "build":
                FinishBuild((BuildEvent)e);
                break;
            case "develop":
                {
                    Country_Data cd = dm.data.countryD[((DevelopmentEvent)e).countryID];
                    // A perk of a country the player lost is simply not rescheduled.
                    if (cd.playerCountry)
                    {
                        cd.incomeLevel++;
                        cd.income++;
                        Reschedule(e, perkSeconds);
                    }
                }
                break;
            case "trooploss":
                {
                    Country_Data cd = dm.data.countryD[((TroopLossEvent)e).countryID];
                    if (cd.playerCountry)
                    {
                        // 3 % of army1 per hour, rounded: 1000 troops lose 30; army2 is untouched.
                        cd.army1 -= Mathf.RoundToInt(cd.army1 * 0.03f);
                        Reschedule(e, perkSeconds);
                    }
                }
                break;
            case "bonusCMD":
                {
                    Country_Data cd = dm.data.countryD[((BonusCMDEvent)e).countryID];
                    if (cd.playerCountry)
                    {
                        AddCmd(1);
                        Reschedule(e, perkSeconds);
                    }
                    else
                    {
                        // Clears the flag that AddBonusCMDEvent set, since this event ends here.
                        cd.hasBonusCmd = false;
                    }
                }
                break;
            case "startarmy":
                RecoverArmy((StartArmyEvent)e);
                break;
            case "spy":
                pd.spyAvailable[((SpyEvent)e).id] = true;
                break;
            case "treasure":
                pd.treasureAvailable = true;
                break;
            case "quest":
                NewQuest();
                Reschedule(e, questSeconds);
                // Reschedule has already advanced timeStamp, so the notification is set for the
                // next quest, not this one.
                GlobalVars.nh.ScheduleQuestNotification(e.timeStamp);
                break;
            case "goldbonus":
                // Once dailyGoldBonus is 0 the event ends; StartHandler adds a new one if the
                // bonus is positive again.
                if (pd.dailyGoldBonus > 0)
                {
                    GlobalVars.pl.ChangeGold(pd.dailyGoldBonus);
                    Reschedule(e, goldBonusSeconds);
                }
                break;
            case "aitrain":
                // The event's own due time is passed, not now, so attacks from a caught-up hour
                // are spread from that hour.
                AITrain(e.timeStamp);
                Reschedule(e, aiTrainSeconds);
                break;
            case "aiattack":
                AIAttackDue((AIAttackEvent)e, now);
                break;
            case "cthulhu":
                // the hour after Cthulhu woke is over: it counts as early while more than half the world is against the player
                dm.data.cardD.cthulhuPlayedEarly = dm.CountriesLeft() > dm.countries.Length / 2;
                Debug.Log("Cthulhu played early: " + dm.data.cardD.cthulhuPlayedEarly);
                break;
        }
    }

    // one turn: CMD, income, troops of the player's countries, turn counter (Player.RefreshDisplay shows the income)
    private void Turn(CMDEvent e)
    {
        Player_Data_v2 pd = dm.data.playerD;
        AddCmd(e.addPoints);

        // Troops per unit of base income: 0.22, raised by talent 1 as a percentage, times the
        // enlist bonus; with income 10 and no bonuses that is 2.2, rounded to 2.
        float growth = troopsPerIncome * (1f + pd.talents[1] * GlobalVars.talentValues[1] / 100f) * GlobalVars.cm.GetEnlistBonus();
        long earned = 0;
        foreach (Country c in dm.countries)
        {
            if (c.data.playerCountry)
            {
                float factor = 1f;
                // Effects are judged at the turn's due time, so a caught-up turn after an effect
                // ended gets no boost. Effect 1 adds 25 %: income 10 gives 12.5, which
                // Mathf.RoundToInt rounds to the even 12.
                if (HasEffect(c.data, 1, e.timeStamp))
                {
                    factor += 0.25f;
                }
                int income = Mathf.RoundToInt(c.data.income * factor);
                // Effect 6 doubles the already raised income.
                earned += HasEffect(c.data, 6, e.timeStamp) ? 2 * income : income;

                // Troops come from the base income, not the raised one; effect 5 doubles them.
                float troops = c.data.income * growth;
                if (HasEffect(c.data, 5, e.timeStamp))
                {
                    troops *= 2f;
                }
                c.data.army1 += Mathf.RoundToInt(troops);
            }
        }
        pd.cash += earned;
        pd.turn++;
        CheckWeakPlayer();
    }

    private void AddCmd(int points)
    {
        Player_Data_v2 pd = dm.data.playerD;
        // The cap is cmdMax plus talent 7. At or above the cap nothing changes and cmdChanged
        // stays false; otherwise the sum is clamped, so 9 points plus 2 with a cap of 10 gives 10.
        int max = pd.cmdMax + pd.talents[7] * GlobalVars.talentValues[7];
        if (pd.cmdPoints < max)
        {
            pd.cmdPoints = Mathf.Min(pd.cmdPoints + points, max);
            cmdChanged = true;
        }
    }

    private int TurnSeconds()
    {
        return turnSeconds - dm.data.playerD.talents[3] * GlobalVars.talentValues[3];
    }

    private static bool HasEffect(Country_Data cd, int id, long ticks)
    {
        // An effect counts while its endTime lies strictly after ticks; a null list means no
        // effects.
        return cd.effects != null && cd.effects.Any(ef => ef.id == id && ef.endTime > ticks);
    }

    // the player is weak while his troops are fewer than an average enemy country's
    private void CheckWeakPlayer()
    {
        long own = 0;
        long enemy = 0;
        int enemies = 0;
        foreach (Country_Data cd in dm.data.countryD)
        {
            if (cd.playerCountry)
            {
                // The player's two armies are compared with only army1 of the others, averaged
                // with integer division: enemy armies of 100, 200 and 301 average 200, so 199 own
                // troops make the player weak.
                own += cd.army1 + cd.army2;
            }
            else
            {
                enemy += cd.army1;
                enemies++;
            }
        }
        // With no enemy countries left the player is never weak.
        weakPlayer = enemies > 0 && own < enemy / enemies;
    }

    private void FinishBuild(BuildEvent b)
    {
        Country_Data cd = dm.data.countryD[b.countryID];
        // A build that finishes after the country was lost is discarded.
        if (!cd.playerCountry)
        {
            return;
        }
        UnitData unit = dm.unitTypes[b.unitID];
        cd.buildingLevels[b.unitID]++;
        cd.income += unit.income;
        Debug.Log("Built " + b.unitID + " in " + b.countryID);
    }

    // a country hurt in battle grows back a tenth of its former army each turn
    private void RecoverArmy(StartArmyEvent s)
    {
        Country_Data cd = dm.data.countryD[s.countryID];
        // A country the player owns, or one whose recovery already ended (startArmyTurns 0), stops
        // here without rescheduling.
        if (cd.playerCountry || cd.startArmyTurns == 0)
        {
            return;
        }
        if (cd.army1 < cd.startArmy1)
        {
            // Adds a tenth of startArmy1, at least 1, capped at it: a start of 1000 cut to 400
            // becomes 500, then reaches 1000 after five more turns.
            cd.army1 = Math.Min(cd.startArmy1, cd.army1 + Mathf.Max(1, Mathf.RoundToInt(cd.startArmy1 * 0.1f)));
        }
        if (cd.army1 >= cd.startArmy1)
        {
            cd.startArmyTurns = 0;
        }
        else
        {
            cd.startArmyTurns++;
            // Uses the constant turnSeconds, so talent 3 does not speed up this recovery.
            Reschedule(s, turnSeconds);
        }
    }

    private void NewQuest()
    {
        Player_Data_v2 pd = dm.data.playerD;
        // The first slot holding -1 is free. Only random quests not already current are offered;
        // with no free slot or quest nothing changes, but the quest event still recurs.
        int slot = Array.IndexOf(pd.currentQuests, -1);
        List<Quest> free = GlobalVars.qm.questConfig.Where(q => q.randomQuest && !pd.currentQuests.Contains(q.id)).ToList();
        if (slot != -1 && free.Count > 0)
        {
            pd.currentQuests[slot] = free[UnityEngine.Random.Range(0, free.Count)].id;
            pd.questProgres[slot] = 0;
            pd.rewardAvailable[slot] = false;
            questChanged = true;
        }
    }

    // the AI countries train; the plague spreads; angry neighbours of the player may attack
    private void AITrain(long ticks)
    {
        Player_Data_v2 pd = dm.data.playerD;
        Country[] countries = dm.countries;
        List<Country> spread = new List<Country>();
        List<int> attackers = new List<int>();
        foreach (Country c in countries)
        {
            if (!c.data.playerCountry)
            {
                // aiTrainSeconds / turnSeconds is integer division (3600 / 1200 = 3), so the hour
                // trains three turns' troops: income 10 with multiplier 1 gives 6.6, rounded to 7.
                c.data.army1 += Mathf.RoundToInt(aiTrainSeconds / turnSeconds * c.data.income * troopsPerIncome * c.data.growthMultiplier);
            }
            if (c.data.infection >= 1f)
            {
                // A fully infected country marks one country from Utility.SortCountryDistance's
                // result; if the player owns it, it also becomes an attacker.
                spread.Add(Utility.SortCountryDistance(countries, c.countryID)[1]);
                if (c.data.playerCountry)
                {
                    attackers.Add(c.countryID);
                }
            }
            else if (c.data.infection > 0f)
            {
                // Infection grows by 0.1 per hour up to 1, so a country at 0.1 is fully infected
                // nine hours later.
                c.data.infection = Mathf.Min(c.data.infection + 0.1f, 1f);
            }
        }
        foreach (Country c in spread)
        {
            // Marking happens after the growth loop, so a newly infected country starts at 0.1 and
            // only grows from the next hour; ones already infected are not reset.
            if (c.data.infection == 0f)
            {
                c.data.infection = 0.1f;
            }
        }

        // No new wave while an aiattack is pending or while CountriesLeft is at least one below
        // the country count; returning here also drops the attackers gathered above.
        if (Find("aiattack") != null || dm.CountriesLeft() >= countries.Length - 1)
        {
            return;
        }
        List<int> angry = new List<int>();
        foreach (Country c in countries)
        {
            // Candidates are AI countries not fully infected, with relation at or above
            // GlobalVars.rel_bad, whose entry at index 1 of the distance sort belongs to the
            // player.
            if (!c.data.playerCountry && c.data.infection < 1f && c.data.relation >= GlobalVars.rel_bad
                && Utility.SortCountryDistance(countries, c.countryID)[1].data.playerCountry)
            {
                angry.Add(c.countryID);
            }
        }
        if (angry.Count > 0)
        {
            // The chance rises by 0.1 per hour without an attack and falls back to 0.1 after one,
            // so it reaches 1.0 after nine misses.
            if (UnityEngine.Random.Range(0f, 1f) < pd.chanceAIAttack)
            {
                pd.chanceAIAttack = aiChanceStart;
                Utility.Shuffle(angry);
                // At most three of the shuffled angry countries attack in one wave.
                attackers.AddRange(angry.Take(3));
            }
            else
            {
                pd.chanceAIAttack += aiChanceStep;
            }
        }
        foreach (int id in attackers)
        {
            AIAttackEvent a = new AIAttackEvent();
            a.attackerID = id;
            // Each attack falls due at a random second within 10 minutes of the hour's timestamp;
            // during catch-up it may already be due and run in the same loop.
            a.timeStamp = ticks + UnityEngine.Random.Range(0, aiAttackSpread) * TimeSpan.TicksPerSecond;
            Schedule(a);
        }
    }

    private void AIAttackDue(AIAttackEvent a, long now)
    {
        Country_Data attacker = dm.data.countryD[a.attackerID];
        // If the player has taken the attacker meanwhile and it is not fully infected, the attack
        // is dropped.
        if (attacker.playerCountry && attacker.infection < 1f)
        {
            return;
        }
        AIAttack ai = GlobalVars.ai;
        // While the player is busy or attacks are still queued, the same event returns 30 s from
        // now, marked postponed.
        if (popupOpen || GlobalVars.ma.selected || !GlobalVars.pl.loadFinished || ai.aiAttackList.Count > 0)
        {
            a.postponed = true;
            a.timeStamp = now + aiAttackWait * TimeSpan.TicksPerSecond;
            Schedule(a);
            return;
        }
        Debug.Log("AI attack from " + a.attackerID);
        ai.StartAIAttack(new List<int> { a.attackerID });
        // Recorded once, and only if StartAIAttack actually queued an attack.
        if (dm.data.playerD.firstAIAttack == 0 && ai.aiAttackList.Count > 0)
        {
            dm.data.playerD.firstAIAttack = now;
        }
    }

    // ---- the event list ----

    private void Schedule(BaseEvent e)
    {
        List<BaseEvent> events = Events();
        // Inserts before the first strictly later event, so equal timestamps keep their insertion
        // order; this relies on the list already being sorted.
        int i = events.FindIndex(o => o.timeStamp > e.timeStamp);
        events.Insert(i == -1 ? events.Count : i, e);
    }

    private void Reschedule(BaseEvent e, int seconds)
    {
        // Counted from the event's own due time, not from now, which keeps recurring events on
        // their grid.
        e.timeStamp += seconds * TimeSpan.TicksPerSecond;
        Schedule(e);
    }

    private BaseEvent Find(string type)
    {
        return Events().FirstOrDefault(e => e.type == type);
    }

    private SpyEvent FindSpy(int spyID)
    {
        return Events().OfType<SpyEvent>().FirstOrDefault(e => e.id == spyID);
    }

    /// <summary>
    /// Event types without a country give -1, so RemoveEventsForCountry leaves them alone.
    /// </summary>
    private static int CountryOf(BaseEvent e)
    {
        switch (e)
        {
            case BuildEvent b: return b.countryID;
            case DevelopmentEvent d: return d.countryID;
            case TroopLossEvent t: return t.countryID;
            case BonusCMDEvent c: return c.countryID;
            case StartArmyEvent s: return s.countryID;
        }
        return -1;
    }

    private void RefreshBuildTimestamps()
    {
        foreach (Country c in dm.countries)
        {
            // Rebuilt from the list each time, so it has to run after any build event is added,
            // applied or removed.
            c.buildTimestamp = Events().OfType<BuildEvent>().Where(b => b.countryID == c.countryID).Select(b => b.timeStamp).ToList();
        }
    }

    public void SortEvents()
    {
        // OrderBy is stable, so events with equal times keep their relative order; needed after
        // timestamps change in place.
        List<BaseEvent> sorted = Events().OrderBy(e => e.timeStamp).ToList();
        Events().Clear();
        Events().AddRange(sorted);
        RefreshBuildTimestamps();
    }

    public int GetSecondsOfEventType(string type)
    {
        return SecondsLeft(Find(type));
    }

    public int[] GetSpyCooldowns()
    {
        int[] cds = new int[3];
        for (int i = 0; i < 3; i++)
        {
            cds[i] = SecondsLeft(FindSpy(i));
        }
        return cds;
    }

    // seconds until the event falls due, 0 when it is due or there is none
    private static int SecondsLeft(BaseEvent e)
    {
        // Whole seconds are truncated and past times give 0: 1.9 s left reports 1.
        return e == null ? 0 : (int)Math.Max(0, (e.timeStamp - DateTime.Now.Ticks) / TimeSpan.TicksPerSecond);
    }

    public BuildEvent GetBuildEventByCountry(int countryID)
    {
        return Events().OfType<BuildEvent>().FirstOrDefault(b => b.countryID == countryID);
    }

    /// <summary>
    /// The due time counts from startTicks, not from now, so callers can backdate it.
    /// </summary>
    public void AddBaseEvent(string type, long startTicks, int durationSeconds)
    {
        BaseEvent e = new BaseEvent();
        e.type = type;
        e.timeStamp = startTicks + durationSeconds * TimeSpan.TicksPerSecond;
        Schedule(e);
    }

    public void AddBuildEvent(int countryID, int unitID, int durationSeconds)
    {
        BuildEvent e = new BuildEvent();
        e.countryID = countryID;
        e.unitID = unitID;
        e.building = true;
        e.timeStamp = DateTime.Now.Ticks + durationSeconds * TimeSpan.TicksPerSecond;
        Schedule(e);
        RefreshBuildTimestamps();
    }

    public void AddBonusCMDEvent(int countryID, long startTicks)
    {
        BonusCMDEvent e = new BonusCMDEvent();
        e.countryID = countryID;
        e.timeStamp = startTicks + perkSeconds * TimeSpan.TicksPerSecond;
        Schedule(e);
        dm.data.countryD[countryID].hasBonusCmd = true;
    }

    public void AddDevelopmentEvent(int countryID)
    {
        DevelopmentEvent e = new DevelopmentEvent();
        e.countryID = countryID;
        e.timeStamp = DateTime.Now.Ticks + perkSeconds * TimeSpan.TicksPerSecond;
        Schedule(e);
    }

    public void AddTroopLossEvent(int countryID)
    {
        TroopLossEvent e = new TroopLossEvent();
        e.countryID = countryID;
        e.timeStamp = DateTime.Now.Ticks + perkSeconds * TimeSpan.TicksPerSecond;
        Schedule(e);
    }

    public void AddSpyEvent(int spyID)
    {
        AddSpyEvent(spyID, spySeconds);
    }

    public void AddSpyEvent(int spyID, int durationSeconds)
    {
        SpyEvent e = new SpyEvent();
        e.id = spyID;
        e.timeStamp = DateTime.Now.Ticks + durationSeconds * TimeSpan.TicksPerSecond;
        Schedule(e);
    }

    /// <summary>
    /// Keeps at most one StartArmyEvent per country; a new call restarts recovery one turn after
    /// startTicks.
    /// </summary>
    public void AddStartArmyEvent(int countryID, long startTicks)
    {
        Events().RemoveAll(e => e is StartArmyEvent s && s.countryID == countryID);
        StartArmyEvent a = new StartArmyEvent();
        a.countryID = countryID;
        a.timeStamp = startTicks + turnSeconds * TimeSpan.TicksPerSecond;
        Schedule(a);
    }

    public void AddTreasureEvent()
    {
        AddBaseEvent("treasure", DateTime.Now.Ticks, treasureSeconds);
    }

    public void RemoveAllEvents(string type)
    {
        Events().RemoveAll(e => e.type == type);
    }

    // the player lost the country: its buildings in progress and its perks' events end
    public void RemoveEventsForCountry(int countryID)
    {
        // Also clears hasBonusCmd, since the bonus CMD event goes with the other country events.
        Events().RemoveAll(e => CountryOf(e) == countryID);
        dm.data.countryD[countryID].hasBonusCmd = false;
        RefreshBuildTimestamps();
    }

    /// <summary>
    /// Shifts every event of the type by seconds (a negative value brings them forward), then
    /// re-sorts.
    /// </summary>
    public void PostponeEventsOfType(string type, int seconds)
    {
        foreach (BaseEvent e in Events().Where(e => e.type == type))
        {
            e.timeStamp += seconds * TimeSpan.TicksPerSecond;
        }
        SortEvents();
    }

    /// <summary>
    /// Every event of the type gets the same due time, then the list is re-sorted.
    /// </summary>
    public void SetRemainingTimeOfType(string type, int seconds)
    {
        long due = DateTime.Now.Ticks + seconds * TimeSpan.TicksPerSecond;
        foreach (BaseEvent e in Events().Where(e => e.type == type))
        {
            e.timeStamp = due;
        }
        SortEvents();
    }
}
