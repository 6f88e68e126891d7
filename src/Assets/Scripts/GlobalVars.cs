/*
 * Static registry where components publish themselves, as GooglePlayManager and FirstLoaded do, so
 * other scripts can reach them without scene lookups. It also holds shared constants: relationship
 * thresholds, card and faction colors, talent tables, the level cap and the scenario order.
 */
using UnityEngine;
using UnityEngine.UI;

public static class GlobalVars
{
    /// <summary>
    /// Thresholds rise from 0.05 to 0.9 across the five constants.
    /// </summary>
    public const float rel_anxious = 0.05f;
    public const float rel_troubled = 0.15f;
    public const float rel_bad = 0.25f;
    public const float rel_cat = 0.5f;
    public const float rel_nemesis = 0.9f;
    public static GooglePlayManager gpl;
    public static DataManager dm;
    public static Player pl;

    public static EventHandler eh;
    public static MoveArmy ma;
    public static ManageCountry mc;
    public static AIAttack ai;
    public static FirstLoaded fl;
    public static PlayMusic pm;
    public static NotificationHandler nh;
    public static Purchaser iap;
    public static HQ hq;
    public static CountBermuda bermuda;
    public static CardManager cm;
    public static MainMenu mm;
    public static Tutorial tut;
    public static TreasureHunter treasure;
    public static Shop currentShop;
    public static CommunicationManager com;
    public static QuestManager qm;

    public static StartUp start;

    public static Text debugLoading;

    public static Color32 cardRed = new Color32(251, 116, 116, 255);
    public static Color32 cardGreen = new Color32(146, 231, 153, 255);
    public static Color32 cardBlue = new Color32(156, 134, 244, 255);

    /// <summary>
    /// Channels are divided by 256, not 255, so each one lands slightly below its byte value:
    /// 168/256 gives 0.65625, stored as 167 when the Color converts to Color32.
    /// </summary>
    public static Color32 playerColor = new Color(168f / 256f, 203f / 256f, 227f / 256f);
    public static Color32 enemyColor = new Color(176f / 256f, 8f / 256f, 8f / 256f);
    public static Color32 zombieColor = new Color(93f / 256f, 151f / 256f, 47f / 256f);

    /// <summary>
    /// Same length as talentValues: both hold 11 entries.
    /// </summary>
    public static int[] talentLimits = { 3, 5, 5, 4, 3, 3, 3, 3, 4, 5, 1 };

    public static int[] talentValues = { 3, 2, 5, 30, 5, 5, 5, 1, 5, 3, 30 };
    public static int maxLevel = 40;

    /// <summary>
    /// Maps a dropdown position to a scenario id; the permutation is its own inverse (0 and 3 swap,
    /// 1 and 2 stay), so Highscore can also index it with a scenario id to get a position.
    /// </summary>
    public static int[] scenarioOrder = { 3, 1, 2, 0 };
    public static string serverURL;
}
