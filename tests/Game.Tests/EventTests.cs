/*
 * Checks the campaign's timed events: each turn's CMD, cash and troops, the hourly perk events of
 * owned countries, a beaten country's army recovery, and the treasure, quest, gold bonus and
 * Cthulhu timers. Most tests start with MapTests.Campaign. MapTests.Due then moves the wanted
 * events' timestamps into the past so that one frame runs them. The tests then read the player
 * data and the seconds left until each event type falls due again. One test saves, starts again
 * from the data directory and checks that the time spent away is paid out as whole turns.
 */
using System;
using System.Linq;
using LocalNotifications;
using UnityEngine;
using Xunit;

// The timed events (EventHandler), offline time caught up on load, the CMD notification.
public class EventTests
{
    /// <summary>
    /// Shorthand for a country's data by its index in World.
    /// </summary>
    static Country_Data C(int id) => World.C(id);
    static EventHandler Eh => GlobalVars.eh;
    /// <summary>
    /// Seconds left until the next event of the given type falls due, used to see how far each
    /// handler pushed its event forward.
    /// </summary>
    static int Seconds(string type) => Eh.GetSecondsOfEventType(type);

    [Fact]
    public void EachTurnBringsCMDCashAndTroops()
    {
        MapTests.Campaign();
        // Starting from 0 CMD, the single turn shows as 1/20 on the CMD text.
        World.Pd.cmdPoints = 0;
        MapTests.Due("cmd");
        // The 135$ is the campaign's 110$ plus one income of 25, and the 136 troops are 130 plus
        // 6.
        string s = World.Do("wait 1", "show");
        Assert.Contains("cmdText: 1/20", s);
        Assert.Contains("cashText: 135$", s);
        Assert.Contains("Army12/ArmyText: 136", s);     // 22% of the income enlists
        // A turn lasts 1200 s, so 19:5x is left just after it fell due.
        Assert.Contains("nextTurnTxt: 19:5", s);
        Assert.Equal(1, World.Pd.turn);
    }

    [Fact]
    public void CardEffectsShapeATurnAndCMDStopsAtTheMaximum()
    {
        MapTests.Campaign();
        long end = DateTime.Now.AddHours(1).Ticks;
        foreach (int id in new[] { 1, 5, 6 }) C(12).effects.Add(new CountryEffect { id = id, endTime = end });
        // At the maximum of 20, the turn adds no CMD.
        World.Pd.cmdPoints = 20;
        MapTests.Due("cmd");
        Assert.Equal(20, World.Pd.cmdPoints);
        Assert.Equal(110 + 2 * 31, World.Pd.cash);        // +25% income, paid twice
        Assert.Equal(130 + 11, C(12).army1);             // twice the troops
        // The income of 25 raised by a quarter is 31.25, shown as 31.
        Assert.Equal(31, World.Pd.overallIncome);
    }

    [Fact]
    public void OfflineTimeIsCaughtUpOnLoadAndTheCMDNotificationScheduled()
    {
        MapTests.Campaign();
        World.Pd.cmdPoints = 0;
        // With 1200 s turns, turns fell due 2410, 1210 and 10 s ago, so three are paid and the
        // next one is about 1190 s ahead.
        World.Pd.events.First(e => e.type == "cmd").timeStamp = DateTime.Now.AddSeconds(-2410).Ticks;
        World.Dm.SaveData();
        // Starting again from the same data directory loads the save just written, and the load
        // catches up the time since the timestamp.
        World.Start(World.DataDir);
        Assert.Equal(3, World.Pd.turn);
        Assert.Equal(3, World.Pd.cmdPoints);
        // The cash is 110$ plus three incomes of 25, and the 148 troops are 130 plus three times
        // 6.
        Assert.Equal(185, World.Pd.cash);
        Assert.Equal(148, C(12).army1);
        Assert.InRange(Seconds("cmd"), 1180, 1190);
        var notice = NotificationService.Pending.Single(n => n.id == 1);   // at 12 CMD, the settings' default
        // Going from 3 CMD to 12 takes nine turns: the first in about 1190 s, then eight more of
        // 1200 s each.
        Assert.InRange((notice.fireTime - DateTime.Now).TotalSeconds, 8 * 1200 + 1180, 8 * 1200 + 1190);
    }

    [Fact]
    public void PerksOfOwnCountriesTickEveryHourUntilTheCountryIsLost()
    {
        MapTests.Campaign();
        World.Pd.cmdPoints = 0;
        int level = C(12).incomeLevel;
        // The bonus CMD event is already there from the campaign's start; these two calls add the
        // other hourly perk events for country 12.
        Eh.AddDevelopmentEvent(12);
        Eh.AddTroopLossEvent(12);
        foreach (string t in new[] { "bonusCMD", "develop", "trooploss" }) MapTests.Due(t);
        Assert.Equal(1, World.Pd.cmdPoints);
        // Development adds 1 to the 25 income and one income level, and the troop loss takes 4 of
        // the 130 troops.
        Assert.Equal(26, C(12).income);
        Assert.Equal(level + 1, C(12).incomeLevel);
        Assert.Equal(126, C(12).army1);
        // Each handler re-arms its event one hour ahead.
        Assert.All(new[] { "bonusCMD", "develop", "trooploss" }, t => Assert.InRange(Seconds(t), 3590, 3600));

        // Once the country is no longer the player's, the next firing pays nothing and drops all
        // three events.
        C(12).playerCountry = false;
        foreach (string t in new[] { "bonusCMD", "develop", "trooploss" }) MapTests.Due(t);
        Assert.Equal(1, World.Pd.cmdPoints);
        Assert.Equal(26, C(12).income);
        Assert.False(C(12).hasBonusCmd);
        Assert.DoesNotContain(World.Pd.events, e => e.type is "bonusCMD" or "develop" or "trooploss");
    }

    [Fact]
    public void ABeatenCountryRecoversATenthOfItsArmyEachTurn()
    {
        MapTests.Campaign();
        C(40).startArmy1 = 1000;
        // One recovery turn is left, and half of the start army is lost.
        C(40).startArmyTurns = 1;
        C(40).army1 = 500;
        Eh.AddStartArmyEvent(40, DateTime.Now.Ticks);
        MapTests.Due("startarmy");
        // 500 plus a tenth of 1000 gives 600, and the event comes back one turn of 1200 s later.
        Assert.Equal(600, C(40).army1);
        Assert.InRange(Seconds("startarmy"), 1190, 1200);
        C(40).army1 = 950;
        MapTests.Due("startarmy");
        // 950 plus 100 would pass 1000, so the army stops at its start strength, the counter reads
        // 0 and the event is gone.
        Assert.Equal(1000, C(40).army1);
        Assert.Equal(0, C(40).startArmyTurns);
        Assert.DoesNotContain(World.Pd.events, e => e.type == "startarmy");
    }

    [Fact]
    public void TreasureQuestGoldBonusAndCthulhuTimersFallDue()
    {
        MapTests.Campaign();
        World.Pd.treasureAvailable = false;
        Eh.AddTreasureEvent();
        // Slot 1 holds a quest and slot 2 is free (-1).
        World.Pd.currentQuests[1] = 0;
        World.Pd.currentQuests[2] = -1;
        // Each base event gets its own period in seconds, and the asserts below find the quest and
        // gold bonus re-armed that far ahead.
        Eh.AddBaseEvent("quest", DateTime.Now.Ticks, 10800);
        World.Pd.dailyGoldBonus = 10;
        Eh.AddBaseEvent("goldbonus", DateTime.Now.Ticks, 86400);
        Eh.AddBaseEvent("cthulhu", DateTime.Now.Ticks, 3600);
        int gold = World.Pd.gold;
        foreach (string t in new[] { "treasure", "quest", "goldbonus", "cthulhu" }) MapTests.Due(t);
        Assert.True(World.Pd.treasureAvailable);
        Assert.InRange(World.Pd.currentQuests[2], 1, 3);     // another random quest fills the free slot
        Assert.InRange(Seconds("quest"), 10790, 10800);
        // When the quest timer falls due, it schedules notification 2.
        Assert.Contains(NotificationService.Pending, n => n.id == 2);
        Assert.Equal(gold + 10, World.Pd.gold);
        Assert.InRange(Seconds("goldbonus"), 86390, 86400);
        Assert.True(World.Dm.data.cardD.cthulhuPlayedEarly);   // woke while most of the world stood against the player

        // With 30 countries conquered, the same wake-up no longer counts as early.
        World.Pd.countriesConquered = 30;
        Eh.AddBaseEvent("cthulhu", DateTime.Now.Ticks, 3600);
        MapTests.Due("cthulhu");
        Assert.False(World.Dm.data.cardD.cthulhuPlayedEarly);
    }
}
