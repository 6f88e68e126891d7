/*
 * A plain serializable record of one player's saved game, with no methods. It holds server and
 * campaign identifiers, cash, gold, income, experience and talents, and command points. It also
 * holds scenario and country progress, several long timestamps, and spy, treasure and quest
 * arrays. The last camera position is kept as three floats, and there is a list of events. Its
 * arrays and lists have no initializers, so they stay null until code or a deserializer assigns
 * them.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Player_Data_v2
{
    public string userServerID;
    public string playerName;
    public string campaignID;

    public long cash;
    public int gold;
    public int overallIncome;
    public int xp;
    public int[] talents;
    public int turn;

    public int cmdPoints;
    public int cmdMax;
    public float cmdChance;
    public int[] cardResources;

    public int startCountryID;
    public int currentScenario;
    public List<int> scenarioUnlocked;
    public int countriesConquered;
    public bool[] countriesWon;
    public int countWins;
    public bool natoFormed;

    public long campaignStarted;
    public long onlineCampaignStarted;
    public long firstAIAttack;
    public float chanceAIAttack;
    public long lastLogout;
    public long adTimestamp;
    public long shopOfferTimestamp;
    public long lastNewsDate;
    public int dailyGoldBonus;

    public bool[] spyAvailable;
    public bool treasureAvailable;
    public bool treasureActive;
    public int treasureLevel;
    public bool bermudaUnlocked;

    public int[] currentQuests;
    public int[] questProgres;
    public bool[] rewardAvailable;

    public float lastCamX;
    public float lastCamY;
    public float lastCamZ;

    public List<BaseEvent> events;
}
