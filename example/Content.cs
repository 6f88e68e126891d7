// The content the game computes with (in Unity it lives in the scenes and prefabs): short plain tables.
using System.Collections.Generic;

public static class Content
{
    // Countries: continent (0 Oceania 4, 1 Latin America 6, 2 Africa 9, 3 Europe 12, 4 North America 2,
    // 5 Asia 10: the sizes MoveArmy.CheckContinents counts) | longitude | latitude | xp reward | perks.
    // The id is the index, the name key "country.<id>" (keys_en).
    public static readonly string[] Countries =
    {
        "0|134|-25|260|4,2", "0|172|-41|160|16", "0|118|-2|220|10,6", "0|145|-6|120|1",
        "1|-102|23|200|11", "1|-74|4|150|6", "1|-51|-10|280|4,16", "1|-75|-10|140|1",
        "1|-64|-34|200|2", "1|-71|-30|130|8",
        "2|-6|32|130|0", "2|3|28|160|10", "2|30|27|210|18", "2|8|9|190|6,11", "2|39|8|150|1",
        "2|22|-3|160|10,8", "2|38|0|140|16", "2|18|-12|140|6", "2|24|-29|220|4",
        "3|-2|54|260|3,18", "3|2|46|260|2", "3|-4|40|210|16", "3|10|51|280|4,3", "3|12|43|230|0",
        "3|19|52|180|2", "3|15|62|180|8", "3|9|61|160|6", "3|31|49|190|11", "3|25|46|150|10",
        "3|22|39|150|0", "3|35|39|220|7",
        "4|-98|39|400|3,4,18", "4|-106|58|260|1,8",
        "5|90|60|380|1,11,7", "5|67|48|170|6", "5|104|35|380|2,4", "5|103|46|130|1", "5|78|22|320|16,10",
        "5|69|30|200|11", "5|53|32|220|7", "5|45|24|230|4,18", "5|138|36|280|3,8", "5|128|36|220|2",
    };

    // Position on the map (CanvasWorld's local space, inside its rect of ±500 × ±340).
    public static float MapX(float lon) => lon * 2.7f;
    public static float MapY(float lat) => lat * 4.5f - 40f;

    // Cards 0..39 (names: keys_en's cards.name<id>): resType (0 red, 1 green, 2 blue) | cost | rarity | in booster | scenario.
    public static readonly string[] Cards =
    {
        "0|30|0|1|0", "2|25|0|1|0", "1|20|0|1|0", "1|60|0|1|0",
        "2|80|1|1|0", "0|90|1|1|0", "1|50|0|1|0", "2|40|0|1|0",
        "0|200|2|1|0", "0|40|0|1|0", "1|70|1|1|0", "0|50|0|1|0",
        "1|60|0|1|0", "2|50|0|1|0", "2|70|1|1|0", "0|40|0|1|0",
        "2|60|0|1|0", "1|80|1|1|0", "0|60|1|1|0", "2|30|0|1|0",
        "1|50|1|1|0", "0|0|2|0|0", "0|70|0|1|0", "2|40|0|1|0",
        "1|50|0|1|0", "0|150|2|1|0", "0|80|1|1|0", "1|120|2|1|0",
        "2|50|0|1|0", "1|40|0|1|0", "0|120|1|1|0", "1|60|0|1|2",
        "0|60|0|1|2", "2|90|1|1|0", "1|40|0|1|0", "2|20|0|1|0",
        "1|30|0|1|0", "0|150|2|1|0", "1|30|0|1|0", "2|50|1|1|0",
    };

    // Quests (QuestManager.questConfig, index == id): reward type (0 gold, 1 cash, 2 CMD, 3 spies, 4 the treasure hunt,
    // 5 boosters, 6 red, 7 green, 8 blue card resources, 9 all three) | amount | goal | next quest | random.
    // Tutorial chain 4 → 5 → 6 → 13 → 14 → 7 → 8 → end (6 → 7 outside the tutorial), then 15 → 16 → 17;
    // 0–3 are the random quests, 9–12 the treasure's ad quests.
    public static readonly int[][] Quests =
    {
        new[] {1, 1000, 3, 0, 1}, new[] {5, 1, 3, 0, 1}, new[] {2, 3, 3, 0, 1}, new[] {0, 10, 2, 0, 1},
        new[] {0, 20, 1, 5, 0}, new[] {1, 200, 1, 6, 0}, new[] {2, 5, 1, 13, 0}, new[] {1, 300, 1, 8, 0},
        new[] {0, 500, 1, -1, 0}, new[] {6, 100, 1, 0, 0}, new[] {7, 100, 1, 0, 0}, new[] {8, 100, 1, 0, 0},
        new[] {0, 20, 1, 0, 0}, new[] {2, 2, 1, 14, 0}, new[] {4, 1, 1, 7, 0}, new[] {0, 25, 5, 0, 0},
        new[] {9, 50, 5, 0, 0}, new[] {5, 2, 3, 0, 0},
    };

    // Shop items 0..10 (Shop.BuyItem; names and texts are keys_en's shop.name<id>/shop.desc<id>):
    // gold price (0: paid with cash, the price grows with the turn), has the flying-icon animation.
    public static readonly int[][] ShopItems =
    {
        new[] {0, 1}, new[] {10, 1}, new[] {50, 1}, new[] {20, 1}, new[] {80, 1}, new[] {30, 1},
        new[] {250, 1}, new[] {650, 1}, new[] {400, 0}, new[] {400, 0}, new[] {400, 0},
    };

    // The three unit types (DataManager.unitTypes): cost, income a turn, build time in seconds (the simulator counts
    // the first type's income at once, the second's an hour later, the third's three hours later).
    public static UnitData[] Units() => new[]
    {
        new UnitData { cost = 250f, income = 5, buildTime = 300 }, new UnitData { cost = 1000f, income = 25, buildTime = 3600 },
        new UnitData { cost = 4000f, income = 120, buildTime = 10800 },
    };

    // The balance simulator's inputs: a week, one step an hour, 30% of the income into troops, a night's sleep a day.
    public static void SimulatorInputs(Simulator s)
    {
        s.unitShare = 0.3f;
        s.simulationLength = 168;
        s.simDelay = 0.01f;
        s.cmdMiss = 0.25f;
        s.firstSleep = 16;
        s.sleepLength = 8;
        s.unitTypes = Units();
    }

    public static Quest[] QuestConfig()
    {
        var list = new List<Quest>();
        for (int i = 0; i < Quests.Length; i++)
        {
            int[] q = Quests[i];
            list.Add(new Quest { id = i, keyTitle = "quests.title" + i, keyDesc = "quests.desc" + i, rewardType = q[0],
                rewardAmount = q[1], progressGoal = q[2], nextQuestID = q[3], randomQuest = q[4] == 1 });
        }
        return list.ToArray();
    }

    public static ShopItem[] ShopConfig()
    {
        var list = new List<ShopItem>();
        for (int i = 0; i < ShopItems.Length; i++)
        {
            int[] s = ShopItems[i];
            list.Add(new ShopItem { itemID = i, itemNameKey = "shop.name" + i, itemDescKey = "shop.desc" + i, goldPrice = s[0],
                incPercPrice = s[0] == 0 ? 1f : 0f, hasAnimation = s[1] == 1, available = true });
        }
        return list.ToArray();
    }
}
