/*
 * Holds the game's tuning tables as public static data: spawn timing, prefab paths, store product
 * ID strings, per-level subject stats, per-stage level ranges and capacities, store item
 * definitions, number suffix tables and a notification preference. Every member is public and
 * static, so other code reads it through the class name and can also overwrite it at runtime. The
 * product ID strings feed the unibillID of the real-money store items, which ties the declaration
 * order of those two groups together. Only the notification property reads or writes persistent
 * storage, through PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Settings derives from TTUSingleton&lt;Settings&gt;, but every member below is static, so callers
/// use the class name and need no instance.
/// </summary>
public class Settings : TTUSingleton<Settings> {
    /// <summary>
    /// A plain mutable static float of 10; any assignment elsewhere changes it for every later
    /// reader.
    /// </summary>
    public static float creatureSpawnTime = 10;
    /// <summary>
    /// The three prefab paths are slash-separated relative strings under GeneratedObjects with no
    /// file extension, so moving or renaming those assets means editing these strings.
    /// </summary>
    public static string cratePrefabPath = "GeneratedObjects/Crate";
    public static string PoopPrefabPath = "GeneratedObjects/Poop";
    public static string DisposableSoundPath = "GeneratedObjects/DynamicSoundObject";

    /// <summary>
    /// The eight product ID strings share one reverse-domain prefix and differ only in the last
    /// segment. StoreItemPrototypes reads them to set unibillID, so they must stay declared above
    /// it: static field initializers run in textual order, and a field declared later would still
    /// be null when the store table reads it. The item copies the string reference at that moment,
    /// so reassigning a field here afterwards does not change an already built item.
    /// </summary>
    public static string diamond60 = "com.norsano.evolution.diamond60";
    public static string diamond200 = "com.norsano.evolution.diamond200";
    public static string diamond500 = "com.norsano.evolution.diamond500";
    public static string diamond1200 = "com.norsano.evolution.diamond1200";
    /// <summary>
    /// perma2 and perma3 back the two ConstantCoinMultiplier items, whose param1 values 2 and 3
    /// match the digit in the field name.
    /// </summary>
    public static string perma2 = "com.norsano.evolution.permadouble";
    public static string perma3 = "com.norsano.evolution.permatriple";
    /// <summary>
    /// insta2 backs the doublecoins item of type CurrentCoinsMultiplier, which has param1 = 2.
    /// </summary>
    public static string insta2 = "com.norsano.evolution.instantdouble";
    /// <summary>
    /// removeAds backs the RemoveAds item, the only money-priced entry that sets no param1.
    /// </summary>
    public static string removeAds = "com.norsano.evolution.removeads";

    /// <summary>
    /// Maps subject levels 0–17 to their stats; each key from 1 up equals the level it sets, while
    /// entry 0 leaves level at SubjectPrototype's default. From level 2 on, subjIncome slightly
    /// more than doubles per level (187.5 to 379). baseCoinPrice grows about 2.8 times per level
    /// after the first step (12290 / 4390 ≈ 2.8). baseGemPrice is level / 2 + 1 in integer division
    /// (level 9 gives 5). Level 8 onward uses float e-notation prices; a float keeps about seven
    /// significant digits, so 2.2380268e10f is stored only approximately. coinOdds pairs two
    /// index-aligned arrays, moving weight toward the larger values 1, 10, 100, 1000, 10000 as
    /// levels rise.
    /// </summary>
    public static Dictionary<int,SubjectPrototype> SubjectPrototypes = new Dictionary<int, SubjectPrototype> {
        {
            0,
            new SubjectPrototype()
            {
                name = "Itty Bitty Kitty",
                subjIncome = 0.5f,
                baseCoinPrice = 500,
                baseGemPrice = 1,
                storeIcon = "SubjectStoreIcons/Cat_0",
                prefab = "SubjectsGraphicPrefabs/lvl0",
                coinOdds = new PercentGroup(new[] {100}, new[] {1})
            }
        },
        {
            1,
            new SubjectPrototype()
            {
                level = 1,
                name = "Grown Kitty",
                subjIncome = 1.5f,
                baseCoinPrice = 1570,
                baseGemPrice = 1,
                storeIcon = "SubjectStoreIcons/Cat_1",
                prefab = "SubjectsGraphicPrefabs/lvl1",
                coinOdds = new PercentGroup(new[] {90, 10}, new[] {1, 10})
            }
        },
        {
            2,
            new SubjectPrototype
            {
                level = 2,
                name = "EvoCat",
                subjIncome = 4,
                baseCoinPrice = 4390,
                baseGemPrice = 2,
                storeIcon = "SubjectStoreIcons/Cat_2",
                prefab = "SubjectsGraphicPrefabs/lvl2",
                coinOdds = new PercentGroup(new[] {80, 20}, new[] {1, 10})
            }
        },
        {
            3,
            new SubjectPrototype
            {
                level = 3,
                name = "PurrPuff",
                subjIncome = 9.5f,
                baseCoinPrice = 12290,
                baseGemPrice = 2,
                storeIcon = "SubjectStoreIcons/Cat_3",
                prefab = "SubjectsGraphicPrefabs/lvl3",
                coinOdds = new PercentGroup(new[] {70, 30}, new[] {1, 10})
            }
        },
        {
            4,
            new SubjectPrototype
            {
                level = 4,
                name = "Fluttercat",
                subjIncome = 21,
                baseCoinPrice = 34420,
                baseGemPrice = 3,
                storeIcon = "SubjectStoreIcons/Cat_4",
                prefab = "SubjectsGraphicPrefabs/lvl4",
                coinOdds = new PercentGroup(new[] {60, 30, 10}, new[] {1, 10, 100})
            }
        },
        {
            5,
            new SubjectPrototype
            {
                level = 5,
                name = "MewThree",
                subjIncome = 44.5f,
                baseCoinPrice = 96380,
                baseGemPrice = 3,
                storeIcon = "SubjectStoreIcons/Cat_5",
                prefab = "SubjectsGraphicPrefabs/lvl5",
                coinOdds = new PercentGroup(new[] {50, 35, 15}, new[] {1, 10, 100})
            }
        },
        {
            6,
            new SubjectPrototype
            {
                level = 6,
                name = "Scratchling",
                subjIncome = 92,
                baseCoinPrice = 269850,
                baseGemPrice = 4,
                storeIcon = "SubjectStoreIcons/Cat_6",
                prefab = "SubjectsGraphicPrefabs/lvl6",
                coinOdds = new PercentGroup(new[] {40, 40, 20}, new[] {1, 10, 100})
            }
        },
        {
            7,
            new SubjectPrototype
            {
                level = 7,
                name = "Purrjamas",
                subjIncome = 187.5f,
                baseCoinPrice = 755580,
                baseGemPrice = 4,
                storeIcon = "SubjectStoreIcons/Cat_7",
                prefab = "SubjectsGraphicPrefabs/lvl7",
                coinOdds = new PercentGroup(new[] {20, 60, 20, 10}, new[] {1, 10, 100, 1000})
            }
        },
        {
            8,
            new SubjectPrototype
            {
                level = 8,
                name = "Catlas",
                subjIncome = 379,
                baseCoinPrice = 2.11564e6f,
                baseGemPrice = 5,
                storeIcon = "SubjectStoreIcons/Cat_8",
                prefab = "SubjectsGraphicPrefabs/lvl8",
                coinOdds = new PercentGroup(new[] {10, 50, 30, 10}, new[] {1, 10, 100, 1000})
            }
        },
        {
            9,
            new SubjectPrototype
            {
                level = 9,
                name = "Tubby Tabby",
                subjIncome = 762.5f,
                baseCoinPrice = 5.9238e6f,
                baseGemPrice = 5,
                storeIcon = "SubjectStoreIcons/Cat_9",
                prefab = "SubjectsGraphicPrefabs/lvl9",
                coinOdds = new PercentGroup(new[] {10, 45, 35, 10}, new[] {1, 10, 100, 1000})
            }
        },
        {
            10,
            new SubjectPrototype
            {
                level = 10,
                name = "Blossomew",
                subjIncome = 1530,
                baseCoinPrice = 1.658666e7f,
                baseGemPrice = 6,
                storeIcon = "SubjectStoreIcons/Cat_10",
                prefab = "SubjectsGraphicPrefabs/lvl10",
                coinOdds = new PercentGroup(new[] {10, 35, 40, 15}, new[] {1, 10, 100, 1000})
            }
        },
        {
            11,
            new SubjectPrototype
            {
                level = 11,
                name = "XOXO Kitty",
                subjIncome = 3065,
                baseCoinPrice = 4.644265e7f,
                baseGemPrice = 6,
                storeIcon = "SubjectStoreIcons/Cat_11",
                prefab = "SubjectsGraphicPrefabs/lvl11",
                coinOdds = new PercentGroup(new[] {10, 25, 45, 20}, new[] {1, 10, 100, 1000})
            }
        },
        {
            12,
            new SubjectPrototype
            {
                level = 12,
                name = "Antennyan",
                subjIncome = 6137,
                baseCoinPrice = 1.3003944e8f,
                baseGemPrice = 7,
                storeIcon = "SubjectStoreIcons/Cat_12",
                prefab = "SubjectsGraphicPrefabs/lvl12",
                coinOdds = new PercentGroup(new[] {10, 20, 55, 25}, new[] {1, 10, 100, 1000})
            }
        },
        {
            13,
            new SubjectPrototype
            {
                level = 13,
                name = "Swingcat",
                subjIncome = 12280.5f,
                baseCoinPrice = 3.641e8f,
                baseGemPrice = 7,
                storeIcon = "SubjectStoreIcons/Cat_13",
                prefab = "SubjectsGraphicPrefabs/lvl13",
                coinOdds = new PercentGroup(new[] {10, 10, 30, 40, 10}, new[] {1, 10, 100, 1000, 10000})
            }
        },
        {
            14,
            new SubjectPrototype
            {
                level = 14,
                name = "Aristocat",
                subjIncome = 24568,
                baseCoinPrice = 1.01950925e9f,
                baseGemPrice = 8,
                storeIcon = "SubjectStoreIcons/Cat_14",
                prefab = "SubjectsGraphicPrefabs/lvl14",
                coinOdds = new PercentGroup(new[] {10, 10, 20, 45, 15}, new[] {1, 10, 100, 1000, 10000})
            }
        },
        {
            15,
            new SubjectPrototype
            {
                level = 15,
                name = "Moonkitty",
                subjIncome = 49143.5f,
                baseCoinPrice = 2.854626e9f,
                baseGemPrice = 8,
                storeIcon = "SubjectStoreIcons/Cat_15",
                prefab = "SubjectsGraphicPrefabs/lvl15",
                coinOdds = new PercentGroup(new[] {5, 5, 10, 50, 30}, new[] {1, 10, 100, 1000, 10000})
            }
        },
        {
            16,
            new SubjectPrototype
            {
                level = 16,
                name = "Star Siamese",
                subjIncome = 98295,
                baseCoinPrice = 7.992953e9f,
                baseGemPrice = 9,
                storeIcon = "SubjectStoreIcons/Cat_16",
                prefab = "SubjectsGraphicPrefabs/lvl16",
                coinOdds = new PercentGroup(new[] {5, 5, 10, 40, 40}, new[] {1, 10, 100, 1000, 10000})
            }
        },
        {
            17,
            new SubjectPrototype
            {
                level = 17,
                name = "DragonCat",
                subjIncome = 196598.5f,
                baseCoinPrice = 2.2380268e10f,
                baseGemPrice = 9,
                storeIcon = "SubjectStoreIcons/Cat_17",
                prefab = "SubjectsGraphicPrefabs/lvl17",
                coinOdds = new PercentGroup(new[] {5, 5, 10, 20, 60}, new[] {1, 10, 100, 1000, 10000})
            }
        }
    };

    /// <summary>
    /// Maps stage index 0–3 to the subject level range it covers. The ranges meet end to end: up to
    /// 5, then 6–11, 12–17 and 18–19. Stage 0 leaves stageId and stageMinLevel at StagePrototype's
    /// defaults instead of setting them. Stages 0 to 2 each span six levels and cap subjects at 16,
    /// while stage 3 spans two levels and raises maxSubjCount to 200. Moving one stage's bound
    /// without its neighbour's leaves a gap or an overlap in levels.
    /// </summary>
    public static Dictionary<int, StagePrototype> StagesPrototypes = new Dictionary<int, StagePrototype>
    {
        {
            0,
            new StagePrototype
            {
                stageMaxLevel = 5,
                maxSubjCount = 16
            }
        },
        {
            1,
            new StagePrototype
            {
                stageId = 1,
                stageMinLevel = 6,
                stageMaxLevel = 11,
                maxSubjCount = 16
            }
        },
        {
            2,
            new StagePrototype
            {
                stageId = 2,
                stageMinLevel = 12,
                stageMaxLevel = 17,
                maxSubjCount = 16
            }
        },
        {
            3,
            new StagePrototype
            {
                stageId = 3,
                stageMinLevel = 18,
                stageMaxLevel = 19,
                maxSubjCount = 200
            }
        }
    };

    /// <summary>
    /// Maps each store item id to its definition; each key equals the id set inside, so both must
    /// change together. prerequisites name other keys and form two chains: kittylitter unlocks
    /// kittylitterfast and kittylitterbig, and vaacum leads to vaacumplus, then robovac, then
    /// robovac3k. Each item sets at most one of coinPrice, gemPrice or moneyPrice, and freediamond
    /// sets none. The param values follow the descriptions: vacuum param1 equals the stated hours
    /// (2, 4, 5, 6), kittylitterfast's param2 of 5 is half of kittylitter's 10, and diamond items
    /// give their count. Only money-priced items carry a non-empty unibillID.
    /// </summary>
    public static Dictionary<string, StoreItemPrototype> StoreItemPrototypes = new Dictionary<string, StoreItemPrototype>
    {
        {
            "kittylitter",
            new StoreItemPrototype()
            {
                id = "kittylitter",
                title = "Kitty Litter",
                iconPath = "InAppStoreIcon/KittyLitter",
                prerequisites = new List<string>(),
                description = "Creates a baby cat in the litterbox every 10 seconds!",
                coinPrice = 99,
                type = InAppStoreButton.Type.CreaturesOverTime,
                unibillID = string.Empty,
                param1 = 1,
                param2 = 10

            }
        },
        {
            "kittylitterfast",
            new StoreItemPrototype()
            {
                id = "kittylitterfast",
                title = "Quicker Kitties",
                iconPath = "InAppStoreIcon/QuickerKitties",
                prerequisites = new List<string>()
                {
                    "kittylitter"
                },
                description = "Halves the time it takes baby cats to appear",
                coinPrice = 1000000000,
                type = InAppStoreButton.Type.CreaturesOverTime,
                unibillID = string.Empty,
                param2 = 5

            }
        },
        {
            "kittylitterbig",
            new StoreItemPrototype()
            {
                id = "kittylitterbig",
                title = "Litter Upgrade",
                iconPath = "InAppStoreIcon/BiggerLitter",
                prerequisites = new List<string>()
                {
                    "kittylitter"
                },
                description = "Litter will have a chance to spawn an adult cat",
                gemPrice = 10,
                type = InAppStoreButton.Type.CreaturesOverTime,
                unibillID = string.Empty,
                param1 = 2


            }
        },
        {
            "vaacum",
            new StoreItemPrototype()
            {
                id = "vaacum",
                title = "Vaacum",
                iconPath = "InAppStoreIcon/Vacuum",
                prerequisites = new List<string>(),
                description = "Collects coins while you're away. Must be emptied after 2h",
                coinPrice = 5000,
                type = InAppStoreButton.Type.CoinsOffline,
                unibillID = string.Empty,
                param1 = 2


            }
        },
        {
            "vaacumplus",
            new StoreItemPrototype()
            {
                id = "vaacumplus",
                title = "Vaacum +",
                iconPath = "InAppStoreIcon/Vacuum+",
                prerequisites = new List<string>()
                {
                    "vaacum"
                },
                description = "Increase vacuum collection time to 4 hours",
                coinPrice = 1000000,
                type = InAppStoreButton.Type.CoinsOffline,
                unibillID = string.Empty,
                param1 = 4


            }
        },
        {
            "robovac",
            new StoreItemPrototype()
            {
                id = "robovac",
                title = "RoboVac",
                iconPath = "InAppStoreIcon/RoboVac",
                prerequisites = new List<string>()
                {
                    "vaacumplus"
                },
                description = "Increase vacuum collection time to 5 hours",
                gemPrice = 10,
                type = InAppStoreButton.Type.CoinsOffline,
                unibillID = string.Empty,
                param1 = 5


            }
        },
        {
            "robovac3k",
            new StoreItemPrototype()
            {
                id = "robovac3k",
                title = "RoboVac 3000",
                iconPath = "InAppStoreIcon/RoboVac3000",
                prerequisites = new List<string>()
                {
                    "robovac"
                },
                description = "Increase vacuum collection time to 6 hours",
                gemPrice = 20,
                type = InAppStoreButton.Type.CoinsOffline,
                unibillID = string.Empty,
                param1 = 6


            }
        },
        {
            "freediamond",
            new StoreItemPrototype()
            {
                id = "freediamond",
                title = "Free Diamond!",
                iconPath = "InAppStoreIcon/NO",
                prerequisites = new List<string>(),
                description = "Free diamond.",
                type = InAppStoreButton.Type.DiamondPurchase,
                unibillID = string.Empty,
                param1 = 1

            }
        },
        {
            "doublecoins",
            new StoreItemPrototype()
            {
                id = "doublecoins",
                title = "Double Current Coins",
                iconPath = "InAppStoreIcon/InstantDouble",
                prerequisites = new List<string>(),
                description = "Doubles your current coins!",
                moneyPrice = 1,
                type = InAppStoreButton.Type.CurrentCoinsMultiplier,
                unibillID = insta2,
                param1 = 2
            }
        },
        {
            "doublepermaboost",
            new StoreItemPrototype()
            {
                id = "doublepermaboost",
                title = "Double Coins Forever",
                iconPath = "InAppStoreIcon/PermaDouble",
                prerequisites = new List<string>(),
                description = "Doubles your coin gain forever!",
                moneyPrice = 1,
                type = InAppStoreButton.Type.ConstantCoinMultiplier,
                unibillID =  perma2,
                param1 = 2
            }
        },
        {
            "triplepermaboost",
            new StoreItemPrototype()
            {
                id = "triplepermaboost",
                title = "TRIPLE Coins Forever",
                iconPath = "InAppStoreIcon/PermaTriple",
                prerequisites = new List<string>(),
                description = "TRIPLES your coin gain forever!",
                moneyPrice = 1,
                type = InAppStoreButton.Type.ConstantCoinMultiplier,
                unibillID =  perma3,
                param1 = 3
            }
        },
        {
            "removeads",
            new StoreItemPrototype()
            {
                id = "removeads",
                title = "Remove Ads",
                iconPath = "InAppStoreIcon/NO",
                prerequisites = new List<string>(),
                description = "Any other purchase will also remove ads",
                moneyPrice = 1,
                type = InAppStoreButton.Type.RemoveAds,
                unibillID = removeAds
            }
        },
        {
            "diamond60",
            new StoreItemPrototype()
            {
                id = "diamond60",
                title = "60 Diamonds",
                iconPath = "InAppStoreIcon/Diamond60",
                prerequisites = new List<string>(),
                description = "Instant 60 diamonds!",
                moneyPrice = 1,
                type = InAppStoreButton.Type.DiamondPurchase,
                unibillID = diamond60,
                param1 = 60


            }
        },
        {
            "diamond200",
            new StoreItemPrototype()
            {
                id = "diamond200",
                title = "200 Diamonds",
                iconPath = "InAppStoreIcon/Diamond200",
                prerequisites = new List<string>(),
                description = "Instant 200 diamonds!",
                moneyPrice = 1,
                type = InAppStoreButton.Type.DiamondPurchase,
                unibillID = diamond200,
                param1 = 200


            }
        },
        {
            "diamond500",
            new StoreItemPrototype()
            {
                id = "diamond500",
                title = "500 Diamonds",
                iconPath = "InAppStoreIcon/Diamond500",
                prerequisites = new List<string>(),
                description = "Instant 500 diamonds!",
                moneyPrice = 1,
                type = InAppStoreButton.Type.DiamondPurchase,
                unibillID = diamond500,
                param1 = 500


            }
        },
        {
            "diamond1200",
            new StoreItemPrototype()
            {
                id = "diamond1200",
                title = "1200 Diamonds",
                iconPath = "InAppStoreIcon/Diamond1200",
                prerequisites = new List<string>(),
                description = "Instant 1200 diamonds!",
                moneyPrice = 1,
                type = InAppStoreButton.Type.DiamondPurchase,
                unibillID = diamond1200,
                param1 = 1200


            }
        }
    };

    /// <summary>
    /// Pairs powers of a thousand with short suffixes, from 1e6f for M up to 1e15f for Qd. There is
    /// no entry below 1e6f, unlike the store table.
    /// </summary>
    public static Dictionary<float, string> NumericSuffixes = new Dictionary<float, string>()
    {
        {1e6f, "M"},
        {1e9f, "B"},
        {1e12f, "T"},
        {1e15f, "Qd"}
    };
    /// <summary>
    /// Differs from NumericSuffixes only by the extra 1e3f to K entry at the start.
    /// </summary>
    public static Dictionary<float, string> NumericSuffixesForStore = new Dictionary<float, string>()
    {
        {1e3f, "K"},
        {1e6f, "M"},
        {1e9f, "B"},
        {1e12f, "T"},
        {1e15f, "Qd"}
    };

    /// <summary>
    /// Notification preference kept in PlayerPrefs as an int under the key gettingNotif. It is read
    /// fresh on every get rather than cached.
    /// </summary>
    public static bool isGettingNotifications
    {
        // A missing key reads as the default 1, so notifications count as on until turned off. Any
        // stored value other than 1 reads as off.
        get { return PlayerPrefs.GetInt("gettingNotif", 1) == 1; }
        // Writes 1 for true and 0 for false without calling PlayerPrefs.Save, so the value reaches
        // disk when PlayerPrefs is next saved.
        set { PlayerPrefs.SetInt("gettingNotif", value == true ? 1 : 0); }
    }
}
