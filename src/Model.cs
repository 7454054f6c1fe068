/*
 * Keeps the game's economy and progress in static fields: coins, gems, subject and crate counts
 * for each level, store purchases and timers. It saves and loads them through
 * DORMEZOPlayerPrefsWrapperSc. Game events from EventManager reach handlers that change counts or
 * balances. Each change in subject count recalculates coinsPerSecond, and Update adds that income
 * to totalCoins every frame. State loads on the first RestoreState call, from Start or on resume,
 * and is saved on disable and on pause. On resume, the time since the saved timestamp can grant an
 * offline coin reward.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// All state is static, so other code queries it through the class name; the instance exists only
/// to receive Unity callbacks and EventManager events.
/// </summary>
public class Model : DORMEZOSingleton<Model> {

    /// <summary>
    /// Keyed by subject level (proto.level) and null until LoadGameData runs; most helpers below
    /// index it directly, so they need it loaded first.
    /// </summary>
    static Dictionary<int, ModelDTO> gamedb;
    static float lastPlayDate;
    /// <summary>
    /// Store item id to purchase state: RefreshPurchaseFlags treats values above zero as owned, and
    /// CheckUnibillPurchases treats values below zero as pending.
    /// </summary>
    public static Dictionary<string, int> purchases;

    void OnEnable() {
        SoundManager.Init();
        SoundManager.PlaySound(SoundEventType.Music, SoundLayer.Music, true);
        
        // Reset sets this flag and quits, so the wipe runs here on the next launch, before any
        // saved value is read.
        if(DORMEZOPlayerPrefsWrapperSc.GetValue("ResetEverything", 0) == 1) {
            DORMEZOPlayerPrefsWrapperSc.DeleteAll();
        }
        boughtAnything = DORMEZOPlayerPrefsWrapperSc.GetValue("BoughtAnything", 0);

        // Every store id starts at zero so handlers can index any item before RestoreState
        // replaces this dictionary with saved values.
        purchases = new Dictionary<string, int>();
        foreach(var purchase in Settings.StoreItemPrototypes) {
            purchases.Add(purchase.Key, 0);
        }

        // Each subscription here is paired with a removal in OnDisable; adding one without the
        // other leaves the handler attached after the object is disabled.
        EventManager.BuySubject  += HandleBuySubject;
        EventManager.BuySubjectWithGems += HandleBuySubjectGems;
        EventManager.CreateSubject += HandleCreateSubject;
        EventManager.CreateSubjectRandomPos += HandleCreateSubjectRand;
        EventManager.DeleteSubject += HandleDeleteSubject;
        EventManager.CreateCrate += HandleCreateCrate;
        EventManager.CrateOpened += HandleCrateOpen;
        EventManager.BoughtVaacum += HandleBuyVaacum;
        EventManager.BoughtCatOverTime += HandleBuyCatOverTime;
        EventManager.BoughtConstantCoinMultiplier += HandleBuyConstantCoinMultiplier;
        EventManager.BoughtCurrentCoinMultiplier += HandleCurrentCoinMultiplier;
        EventManager.BoughtDiamonds += HandleBuyDiamonds;
        EventManager.ReleaseSubject += HandleCreatePoop;
        EventManager.TouchUltimateBeing += HandleUltimateBeingTouch;

        EventManager.BoughtNoAds += DisableAds;
    }

    void OnDisable() {
        EventManager.BuySubject -= HandleBuySubject;
        EventManager.BuySubjectWithGems -= HandleBuySubjectGems;
        EventManager.CreateSubject -= HandleCreateSubject;
        EventManager.CreateSubjectRandomPos -= HandleCreateSubjectRand;
        EventManager.DeleteSubject -= HandleDeleteSubject;
        
        EventManager.CreateCrate -= HandleCreateCrate;
        EventManager.CrateOpened -= HandleCrateOpen;

        EventManager.BoughtVaacum -= HandleBuyVaacum;
        EventManager.BoughtCatOverTime -= HandleBuyCatOverTime;
        EventManager.BoughtConstantCoinMultiplier -= HandleBuyConstantCoinMultiplier;
        EventManager.BoughtCurrentCoinMultiplier -= HandleCurrentCoinMultiplier;
        EventManager.BoughtDiamonds -= HandleBuyDiamonds;
        EventManager.ReleaseSubject -= HandleCreatePoop;
        EventManager.TouchUltimateBeing -= HandleUltimateBeingTouch;
        EventManager.BoughtNoAds -= DisableAds;
        // Saving happens here, after the handlers are detached, so any disable of this object,
        // quitting included, writes the current state.
        SaveGameData();
    }

    /// <summary>
    /// RestoreState runs first so gamedb and balances exist before the stage-init event lets
    /// listeners query the model.
    /// </summary>
    void Start() {
        RestoreState();
        EventManager.RaiseStageInit();
        EventManager.RaiseStartTutorialStateOver();
    }

    /// <summary>
    /// Pausing saves state, including the LastPlayTS timestamp; resuming calls RestoreState, which
    /// skips reloading because gamedb is already set and only settles the offline reward for the
    /// time away.
    /// </summary>
    void OnApplicationPause(bool paused) {
        if(paused) {
            SaveGameData();
        } else {
            RestoreState();
        }
    }

    void Update() {
        // Income accrues every frame; for example, 5 coins per second over a 0.02 s frame adds 0.1
        // coins.
        totalCoins += Time.deltaTime * coinsPerSecond;
        if(isSpawningCats) {
            // The countdown runs only while a creatures-over-time purchase is owned; at zero it
            // restarts from timeBetweenCatsOverTime and raises a crate only if the level-0 stage
            // has room, so a full stage skips that interval instead of queuing a crate.
            crateSpawnTime -= Time.deltaTime;
            if(crateSpawnTime <= 0) {
                crateSpawnTime = timeBetweenCatsOverTime;
                if(CanAddSubjectToStage(0)) {
                    EventManager.RaiseCreateCrate();
                }
            }
        }
    }

    /// <summary>
    /// Deducts each price that is above zero, so an item priced in both currencies costs both; it
    /// does not check balances, and CanBuyItem is the matching query.
    /// </summary>
    public static void PayForItem(string id) {
        StoreItemPrototype proto = Settings.StoreItemPrototypes[id];
        if(proto.coinPrice > 0) {
            totalCoins -= proto.coinPrice;
        }
        if(proto.gemPrice > 0) {
            totalGems -= proto.gemPrice;
        }
    }

    void HandleBuyDiamonds(int obj) {
        totalGems += obj;
    }

    /// <summary>
    /// The price is read before purchasedAmt increments, so this purchase pays the old price. Any
    /// failed check raises the area-full popup. subjectQty is not changed here; it rises when the
    /// raised CreateSubjectRandomPos event reaches HandleCreateSubjectRand.
    /// </summary>
    static void HandleBuySubject(int pSubjLevel) {
        if(CanBuySubject(pSubjLevel) && CanAddSubjectToStage(pSubjLevel)) {
            totalCoins -= GetSubjPriceForLevel(pSubjLevel); 
            gamedb[pSubjLevel].purchasedAmt++;
            EventManager.RaiseCreateSubjectRandomPos(pSubjLevel);
        } else {
            EventManager.RaisePopupAreaFull(GetStageForSpecificLevel(pSubjLevel));
        }
    }

    /// <summary>
    /// Same flow as the coin purchase, but gated on the flat gem price, which does not rise with
    /// purchasedAmt.
    /// </summary>
    static void HandleBuySubjectGems(int pSubjLevel) {
        if(CanBuySubjectForGems(pSubjLevel) && CanAddSubjectToStage(pSubjLevel)) {
            totalGems -= int.Parse(GetSubjGemPriceForLevel(pSubjLevel).ToString());
            gamedb[pSubjLevel].purchasedAmt++;
            EventManager.RaiseCreateSubjectRandomPos(pSubjLevel);
        } else {
            EventManager.RaisePopupAreaFull(GetStageForSpecificLevel(pSubjLevel));
        }
    }

    /// <summary>
    /// RefreshPurchaseFlags sets vaacumTime to the largest owned offline item, and then the next
    /// line overwrites it with this item's param1.
    /// </summary>
    void HandleBuyVaacum(string obj) {
        StoreItemPrototype proto = Settings.StoreItemPrototypes[obj];
        purchases[obj] = 1;
        RefreshPurchaseFlags();
        vaacumTime = proto.param1;
    }

    /// <summary>
    /// A prototype whose param1 or param2 is zero leaves the current max level or spawn interval
    /// unchanged.
    /// </summary>
    void HandleBuyCatOverTime(string obj) {
        StoreItemPrototype proto = Settings.StoreItemPrototypes[obj];
        purchases[obj] = 1;
        if(proto.param1 > 0) {
            maxCatOverTimeLevel = (int)proto.param1;
        }
        if(proto.param2 > 0) {
            timeBetweenCatsOverTime = proto.param2;
        }
        RefreshPurchaseFlags();
    }

    /// <summary>
    /// Crates are always counted at level 0, and opening one takes from the same entry.
    /// </summary>
    void HandleCreateCrate() {
        ChangeCrateCount(0, 1);
    }

    void HandleCrateOpen(Crate obj) {
        ChangeCrateCount(0, -1);
    }

    void HandleCurrentCoinMultiplier(string obj) {
        // A one-time multiplication of the current balance, so 1000 coins with param1 2 becomes
        // 2000; income is not affected.
        totalCoins *= Settings.StoreItemPrototypes[obj].param1;
        purchases[obj] = 1;
    }

    void HandleBuyConstantCoinMultiplier(string obj) {
        // Replaces rather than stacks with earlier purchases, and reaches coinsPerSecond only at
        // the next RecalcCPS, because the rate is not recomputed here.
        ConstantCPSMultiplier = Settings.StoreItemPrototypes[obj].param1;
        purchases[obj] = 1;
        EventManager.RaiseUpdateGUI();
    }

    /// <summary>
    /// The position is ignored; the model tracks counts only.
    /// </summary>
    static void HandleCreateSubject(int pSubjLevel, Vector3 pPos) {
        ChangeSubjLevelCount(pSubjLevel, 1);
    }

    void HandleCreateSubjectRand(int obj) {
        HandleCreateSubject(obj, Vector3.zero);
    }

    static void HandleDeleteSubject(int pSubjLevel, Subject pSubject) {
        ChangeSubjLevelCount(pSubjLevel, -1);
    }

    void DisableAds() {
        boughtAnything = 1;
    }

    public static bool isInPlay = true;

    public static float CPSMultiplier = 1;
    public static float ConstantCPSMultiplier = 1;
    public static float timeBetweenCatsOverTime = 10f;

    public static float coinsPerSecond;
    public static float totalCoins;
    public static int totalGems;
    public static float crateSpawnTime;
    public static int crateLevel;
    public static int highestSubjectLevel;
    public static int totalMerges;
    public static int totalPurchases;
    /// <summary>
    /// Stored as an int 0/1 so it saves directly to prefs; the no-ads purchase sets it to 1.
    /// </summary>
    public static int boughtAnything = 0;

    public static float CPSMultiplierTimeLeft;

    /// <summary>
    /// Hours of offline income that can be collected, multiplied by 3600 in RestoreState;
    /// vaacumVault holds the pending reward until it is added to totalCoins.
    /// </summary>
    public static float vaacumTime;
    public static float vaacumVault;
    public static bool isVaacuming;
    public static int maxCatOverTimeLevel;

    public static bool isSpawningCats;
    public static int tutorialStageIndex;

    public static int numberOfUpMerges;
    public static int upMergeLevel1;
    public static int upMergeLevel2;
    public static int upMergeLevel3;

    public static int ultimateBeingLevel;


    /// <summary>
    /// Each coin purchase of a level adds 15% of its base price linearly: base 100 after 3
    /// purchases costs 100 * (1 + 0.15 * 3) = 145.
    /// </summary>
    static float subjPriceMult = 0.15f;

    /// <summary>
    /// Hours; when above zero, it replaces the measured offline time once and is then cleared.
    /// </summary>
    public static float debugTimePassed;

    /// <summary>
    /// Recomputes the flags from scratch, so they reflect only items owned now; vaacumTime ends as
    /// the largest param1 among owned offline-coin items, or 0 when none is owned.
    /// </summary>
    public static void RefreshPurchaseFlags() {
        isSpawningCats = false;
        isVaacuming = false;
        float time = 0;
        foreach(var p in purchases) {
            if(Settings.StoreItemPrototypes[p.Key].type == InAppStoreButton.Type.CreaturesOverTime && p.Value > 0) {
                isSpawningCats = true;
            }
            if(Settings.StoreItemPrototypes[p.Key].type == InAppStoreButton.Type.CoinsOffline && p.Value > 0) {
                isVaacuming = true;
                vaacumTime = Settings.StoreItemPrototypes[p.Key].param1;
                if(vaacumTime > time) {
                    time = vaacumTime;
                }
            }
        }            
        vaacumTime = time;
    }

    /// <summary>
    /// Levels at or beyond gamedb.Count count as the ultimate being, which assumes levels run
    /// 0..Count-1; with 10 prototypes, level 10 changes ultimateBeingLevel. Income is recalculated
    /// in both cases.
    /// </summary>
    public static void ChangeSubjLevelCount(int pLevel, int pDelta) {
        if(pLevel < gamedb.Count) {
            gamedb[pLevel].subjectQty += pDelta;
             UpdateHighestSubjectlevel();
        } else {
            ultimateBeingLevel += pDelta; 
        }
        
        RecalcCPS();
    }

    /// <summary>
    /// Crates earn nothing, so unlike subject changes this does not recalculate income.
    /// </summary>
    public static void ChangeCrateCount(int pLevel, int pDelta) {
        gamedb[pLevel].crateQty += pDelta;
        UpdateHighestSubjectlevel();
    }

    /// <summary>
    /// Rebuilt from the current store prototypes, so saved ids missing from Settings are dropped
    /// and new items start at 0; the flags are refreshed from the loaded values.
    /// </summary>
    static void RestorePurchases() {
        var s = string.Empty;
        purchases = new Dictionary<string, int>();
        foreach(var prototype in Settings.StoreItemPrototypes) {
            purchases.Add(prototype.Key, 0);
            purchases[prototype.Key] = DORMEZOPlayerPrefsWrapperSc.GetValue(prototype.Key, 0);
            if(purchases[prototype.Key] > 0) {
                s += "(" + prototype.Key + ":" + purchases[prototype.Key] + ")";
            }
        }
        RefreshPurchaseFlags();
    }
    
    /// <summary>
    /// Each item is saved under its store id as the prefs key, matching the keys RestorePurchases
    /// reads.
    /// </summary>
    static void SavePurchases() {
        var s = string.Empty;
        foreach(var purchase in purchases) {
            DORMEZOPlayerPrefsWrapperSc.SetValue(purchase.Key, purchase.Value);
            if(purchases[purchase.Key] > 0) {
                s += "(" + purchase.Key + ":" + purchases[purchase.Key] + ")";
            }
        }
    }

    static void RestoreState() {
        // Only the first call loads from prefs; later calls, such as on resume, keep the in-memory
        // state.
        if(gamedb == null) {
            LoadGameData();
        }
        // Income is recalculated before the offline reward so the reward uses the current rate.
        RecalcCPS();
        // With no saved timestamp, the default is now, so a first launch counts about zero seconds
        // away; the value is written and parsed with the current culture's date format.
        DateTime oldTime = System.DateTime.Parse(DORMEZOPlayerPrefsWrapperSc.GetValue("LastPlayTS", DateTime.Now.ToString()));
        float timeSinceLastPlay = float.Parse((DateTime.Now - oldTime).TotalSeconds.ToString());

        // Requires DebugMenuPanel.i to be set before this runs, since it is dereferenced
        // unconditionally.
        DebugMenuPanel.i.currentTime.text = DateTime.Now.ToString();
        DebugMenuPanel.i.lastTime.text = oldTime.ToString();

        if(debugTimePassed > 0) {
            timeSinceLastPlay = debugTimePassed * 3600;
            debugTimePassed = 0;
        }

        // Time away is taken off the multiplier timer, which can drop below zero.
        if(CPSMultiplierTimeLeft > 0) {
            CPSMultiplierTimeLeft -= timeSinceLastPlay;
        }
        
        DebugMenuPanel.i.rewardTime.text = timeSinceLastPlay.ToString();
        DebugMenuPanel.i.rewardTime.color = Color.red;
        if(isVaacuming) {
            // The reward needs an owned offline-coin item and more than 60 seconds away, and it is
            // capped at vaacumTime hours: with vaacumTime 2 and 10 coins per second, 3 hours away
            // pays 7200 * 10 = 72000, and 30 minutes pays 18000; blue marks a capped reward, green
            // an uncapped one.
            if(timeSinceLastPlay > 60) {
                if(timeSinceLastPlay > vaacumTime * 3600) {
                    DebugMenuPanel.i.rewardTime.text +=  "(" + (vaacumTime * 3600) + ")";
                    vaacumVault = (vaacumTime * 3600) * coinsPerSecond;
                    DebugMenuPanel.i.rewardTime.color = Color.blue;
                } else {
                    vaacumVault = timeSinceLastPlay * coinsPerSecond;
                    DebugMenuPanel.i.rewardTime.color = Color.green;
                }
                EventManager.RaisePopupVaacum(vaacumVault);
            }
        }
        // Clearing the vault after adding it keeps a later RestoreState from paying the same
        // reward twice.
        totalCoins += vaacumVault;
        vaacumVault = 0;
    }

    /// <summary>
    /// Prefs keys are read here by index i but written in SaveGameData by level key, so counts
    /// carry over only when each prototype's level equals its index.
    /// </summary>
    static void LoadGameData() {
        gamedb = new Dictionary<int, ModelDTO>();
        for(int i = 0; i < Settings.SubjectPrototypes.Count; i++) {
            SubjectPrototype proto = Settings.SubjectPrototypes[i];
            // holdingStage is computed before this entry is added, so GetStageForSpecificLevel
            // finds no entry yet and falls back to the stage level ranges.
            ModelDTO newDto = new ModelDTO {
                prot = proto,
                subjectQty = DORMEZOPlayerPrefsWrapperSc.GetValue("SubjectCountLvl:" + i, 0),
                crateQty = DORMEZOPlayerPrefsWrapperSc.GetValue("CrateCountLvl:" + i, 0),
                purchasedAmt = DORMEZOPlayerPrefsWrapperSc.GetValue("PurchaseAmtLvl:" + i, 0),
                holdingStage = GetStageForSpecificLevel(proto.level)
            };
            gamedb.Add(proto.level, newDto);
        }

        UpdateHighestSubjectlevel();
        PrintModelDBState();
        // A new player starts with 2500 coins.
        totalCoins = DORMEZOPlayerPrefsWrapperSc.GetValue("PlayerTotalCoins", 2500f);
        totalGems = DORMEZOPlayerPrefsWrapperSc.GetValue("TotalGems", 0);
        totalMerges = DORMEZOPlayerPrefsWrapperSc.GetValue("TotalMerges", 0);
        totalPurchases = DORMEZOPlayerPrefsWrapperSc.GetValue("TotalPurchases", 0);
        crateSpawnTime = DORMEZOPlayerPrefsWrapperSc.GetValue("CreatureSpawnTime", Settings.creatureSpawnTime);
        crateLevel = DORMEZOPlayerPrefsWrapperSc.GetValue("CrateLevel", 0);
        CPSMultiplierTimeLeft = DORMEZOPlayerPrefsWrapperSc.GetValue("CPSMultiplierTimeLeft", 0f);
        timeBetweenCatsOverTime = DORMEZOPlayerPrefsWrapperSc.GetValue("TimeBetweenCatsOverTime", 10f);
        maxCatOverTimeLevel = DORMEZOPlayerPrefsWrapperSc.GetValue("MaxCatOverTimeLevel", 0);
        ConstantCPSMultiplier = DORMEZOPlayerPrefsWrapperSc.GetValue("ConstantCPSMultiplier", 1f);
        tutorialStageIndex = DORMEZOPlayerPrefsWrapperSc.GetValue("TutorialStageIndex", 0);
        upMergeLevel1 = DORMEZOPlayerPrefsWrapperSc.GetValue("UpMergeLevel1", 0);
        upMergeLevel2 = DORMEZOPlayerPrefsWrapperSc.GetValue("UpMergeLevel2", 0);
        upMergeLevel3 = DORMEZOPlayerPrefsWrapperSc.GetValue("UpMergeLevel3", 0);
        ultimateBeingLevel = DORMEZOPlayerPrefsWrapperSc.GetValue("UltimateBeingLevel", 0);
        debugTimePassed = DORMEZOPlayerPrefsWrapperSc.GetValue("DTimePassed", 0f);
        numberOfUpMerges = DORMEZOPlayerPrefsWrapperSc.GetValue("NumberOfUpMerges", 0);

        boughtAnything = DORMEZOPlayerPrefsWrapperSc.GetValue("BoughtAnything", 0);
        // Purchases load last so RefreshPurchaseFlags sees the restored state.
        RestorePurchases();
    }

    public static void PrintModelDBState() {
        string debug = string.Empty;
        foreach (var d in gamedb) {
            if(d.Value.subjectQty > 0 || d.Value.crateQty > 0) {
                debug += "(" + d.Value.prot.level + ":" + d.Value.subjectQty + "," + d.Value.crateQty + ")";
            }
        }
    }
    
    /// <summary>
    /// Also writes LastPlayTS, which RestoreState uses to measure time away.
    /// </summary>
    static void SaveGameData() {
        Debug.Log("Saving data");
        foreach (var model in gamedb) {
            DORMEZOPlayerPrefsWrapperSc.SetValue("SubjectCountLvl:" + model.Key, model.Value.subjectQty);
            DORMEZOPlayerPrefsWrapperSc.SetValue("CrateCountLvl:" + model.Key, model.Value.crateQty);
            DORMEZOPlayerPrefsWrapperSc.SetValue("PurchaseAmtLvl:" + model.Key, model.Value.purchasedAmt);
        }
        PrintModelDBState();
        DORMEZOPlayerPrefsWrapperSc.SetValue("PlayerTotalCoins", totalCoins);
        DORMEZOPlayerPrefsWrapperSc.SetValue("TotalGems", totalGems);
        DORMEZOPlayerPrefsWrapperSc.SetValue("LastPlayTS", DateTime.Now.ToString());
        DORMEZOPlayerPrefsWrapperSc.SetValue("TotalMerges", totalMerges);
        DORMEZOPlayerPrefsWrapperSc.SetValue("CreatureSpawnTime", crateSpawnTime);
        DORMEZOPlayerPrefsWrapperSc.SetValue("CrateLevel", crateLevel);
        DORMEZOPlayerPrefsWrapperSc.SetValue("CPSMultiplierTimeLeft", CPSMultiplierTimeLeft);
        DORMEZOPlayerPrefsWrapperSc.SetValue("TimeBetweenCatsOverTime", timeBetweenCatsOverTime);
        DORMEZOPlayerPrefsWrapperSc.SetValue("MaxCatOverTimeLevel", maxCatOverTimeLevel);
        DORMEZOPlayerPrefsWrapperSc.SetValue("UpMergeLevel1", upMergeLevel1);
        DORMEZOPlayerPrefsWrapperSc.SetValue("UpMergeLevel2", upMergeLevel2);
        DORMEZOPlayerPrefsWrapperSc.SetValue("UpMergeLevel3", upMergeLevel3);
        DORMEZOPlayerPrefsWrapperSc.SetValue("ConstantCPSMultiplier", ConstantCPSMultiplier);
        DORMEZOPlayerPrefsWrapperSc.SetValue("TutorialStageIndex", tutorialStageIndex);
        DORMEZOPlayerPrefsWrapperSc.SetValue("UltimateBeingLevel", ultimateBeingLevel); 
        DORMEZOPlayerPrefsWrapperSc.SetValue("DTimePassed", debugTimePassed); 
        DORMEZOPlayerPrefsWrapperSc.SetValue("NumberOfUpMerges", numberOfUpMerges);
        DORMEZOPlayerPrefsWrapperSc.SetValue("BoughtAnything", boughtAnything);
        SavePurchases();
    }

    /// <summary>
    /// Example: two subjects earning 3 and one earning 10 give 16; with no ultimate being and
    /// ConstantCPSMultiplier 2, the rate is 32. Crates are ignored.
    /// </summary>
    static void RecalcCPS() {
        coinsPerSecond = 0f;
        foreach (ModelDTO model in gamedb.Values) {
            coinsPerSecond += (model.prot.subjIncome * model.subjectQty);
        }

        coinsPerSecond += ultimateBeingLevel * UltiBeing.baseCoinOutput * UltiBeing.coinMultiplier;
        coinsPerSecond *= ConstantCPSMultiplier;
        coinsPerSecond *= CPSMultiplier;
    }

    /// <summary>
    /// The first entry is always taken; after that, an entry replaces it only if its level is
    /// higher and it holds subjects. Any ultimate being then forces the top prototype level.
    /// </summary>
    static void UpdateHighestSubjectlevel() {
        ModelDTO higherLevel = null;
        foreach (var model in gamedb) {
            if (higherLevel == null || higherLevel.prot.level < model.Key && model.Value.subjectQty > 0) {
                higherLevel = model.Value;
            }
        }
        highestSubjectLevel = higherLevel.prot.level;

        if(ultimateBeingLevel > 0) {
            highestSubjectLevel = Settings.SubjectPrototypes.Count - 1;
        }
    }

    void HandleCreatePoop(Subject obj, Vector3 pos) {
        CreatePoop(obj);
    }

    void HandleUltimateBeingTouch() {
        totalCoins += UltiBeing.coinOnClick;

        EventManager.RaiseUpdateCoinLabel();
    }

    public static void CreatePoop(Subject obj) {
        // The coins come from a random draw on the subject's coinOdds; the pooped event is raised
        // before the balance changes.
        int coins = obj.prot.coinOdds.GetRandom();
        EventManager.RaiseSubjectPooped(obj, coins);

        totalCoins += coins;
        EventManager.RaiseUpdateCoinLabel();
    }

    public static bool CanBuySubject(int pSubjectLevel) {
       return GetSubjPriceForLevel(pSubjectLevel) <= totalCoins;
    }

    public static bool CanBuySubjectForGems(int level) {
        return GetSubjGemPriceForLevel(level) <= totalGems;
    }

    /// <summary>
    /// Free items always pass. Having enough of either priced currency is enough, even if the other
    /// currency falls short.
    /// </summary>
    public static bool CanBuyItem(string itemID) {
        if(!Settings.StoreItemPrototypes.ContainsKey(itemID)) {
            Debug.Log("<<CAN'T FIND STORE ITEM IN THE SETTINGS>> " + itemID);
        }
        StoreItemPrototype proto = Settings.StoreItemPrototypes[itemID];
        if(proto.coinPrice == 0 && proto.gemPrice == 0) {
            return true;
        }
        if(proto.coinPrice > 0 && totalCoins >= proto.coinPrice) {
            return true;
        }
        if(proto.gemPrice > 0 && totalGems >= proto.gemPrice) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Capacity counts both subjects and unopened crates on the stage; a level with no stage (-1)
    /// never fits.
    /// </summary>
    public static bool CanAddSubjectToStage(int pSubjectLevel) {
        int stageId = GetStageForSpecificLevel(pSubjectLevel);
        if(stageId == -1) {
            return false; 
        }
        StagePrototype proto = Settings.StagesPrototypes[stageId];
       
        int subjCount = GetSubjectCountPerStage(stageId);
        return subjCount < proto.maxSubjCount;
    }

    
    /// <summary>
    /// When the previous and resulting levels share a stage, the merge is allowed without a
    /// capacity check. When it crosses into a new stage, that stage needs room, except for the last
    /// prototype level.
    /// </summary>
    public static bool CanMergeSubjectToStage(int subjLevel) {
        int prevStageId = GetStageForSpecificLevel(subjLevel - 1);
        int curStageId = GetStageForSpecificLevel(subjLevel);

        if(prevStageId == -1) {
            return false; 
        }
        if(prevStageId == curStageId) {
            return true;
        }
        if(Settings.SubjectPrototypes.Count == subjLevel + 1) {
            return true;
        }
        return GetSubjectCountPerStage(curStageId) < Settings.StagesPrototypes[curStageId].maxSubjCount;
    }

    /// <summary>
    /// Lookup order: a level past the last prototype maps to the last stage index; a loaded entry
    /// uses its cached holdingStage; otherwise the first stage whose inclusive min/max range holds
    /// the level wins, else -1.
    /// </summary>
    public static int GetStageForSpecificLevel(int pSubjectLevel) {
        if(pSubjectLevel > Settings.SubjectPrototypes.Count-1) {
            return Settings.StagesPrototypes.Count-1;
        }
        if(gamedb != null && gamedb.ContainsKey(pSubjectLevel)) {
            return gamedb[pSubjectLevel].holdingStage;
        }
        foreach (var stageProto in Settings.StagesPrototypes) {
            if(pSubjectLevel >= stageProto.Value.stageMinLevel && pSubjectLevel <= stageProto.Value.stageMaxLevel) {
                return stageProto.Key;
            }
        }
        return -1;
    }

    public static float GetSubjPriceForLevel(int pLevel) {
        return gamedb[pLevel].prot.baseCoinPrice * (1f + subjPriceMult * gamedb[pLevel].purchasedAmt);
    }

    public static float GetSubjGemPriceForLevel(int pLevel) {
        return gamedb[pLevel].prot.baseGemPrice;
    }

    /// <summary>
    /// Sums the stages with ids above pStageId, assuming stage ids are consecutive integers.
    /// </summary>
    public static int GetHigherSubjectCount(int pStageId) {
        int count = 0;
        for(int i = pStageId + 1; i < Settings.StagesPrototypes.Count; i++) {
            count += GetSubjectCountPerStage(i);
        }
        return count;
    }

    public static int GetSubjectCountPerStage(int pStageId) {
        int count = 0;
        foreach (var model in gamedb.Values) {
            if (model.holdingStage == pStageId) {
                count += model.subjectQty + model.crateQty;
            }
        }

        return count;
    }

    public static int GetSubjectCountPerLevel(int pLevel) {
        if (gamedb.ContainsKey(pLevel)) {
            return gamedb[pLevel].subjectQty;
        }

        return 0;
    }

    /// <summary>
    /// Crates are stored only on the level-0 entry.
    /// </summary>
    public static int GetCrateCount() {
        return gamedb[0].crateQty;
    }

    public static int GetSubjectBoughtAmt(int pLevel) {
        if (gamedb != null && gamedb.ContainsKey(pLevel)) {
            return gamedb[pLevel].purchasedAmt;
        }
        
        return 0;
    }

    /// <summary>
    /// Keys are collected first and changed afterwards, because changing a Dictionary while
    /// enumerating it throws; pending entries the PSDK reports as bought become 1.
    /// </summary>
    static public void CheckUnibillPurchases() {
        var purchases2change = new List<string>();
        foreach(var purchase in purchases) {
            if(purchase.Value < 0 && PSDKManager.IsUnibillPurchased(Settings.StoreItemPrototypes[purchase.Key].unibillID)) {
                purchases2change.Add(purchase.Key);
            }
        }
        foreach(var key in purchases2change) {
            purchases[key] = 1;
        }
        EventManager.RaiseUpdateGUI();
    }

    /// <summary>
    /// NumericSuffixes must be ascending by threshold; the loop keeps the last threshold not above
    /// pCoins as divisor and label. Below the first threshold, the divisor stays 1 and no label is
    /// added, so 2400 prints as 2,400. Above one million, "N" adds the culture's default decimals.
    /// </summary>
    public static string GetFormattedCoinCount(float pCoins) {
        string formatedString;
        var roundValue = new KeyValuePair<float, string>(1f, string.Empty);
        foreach (var suffix in Settings.NumericSuffixes) {
            if (pCoins < suffix.Key) {
                break;
            }
            roundValue = suffix;
        }
        if (pCoins > 1000000) {
            formatedString = (pCoins / roundValue.Key).ToString("N");
        } else {
            formatedString = (pCoins / roundValue.Key).ToString("#,##0");
        }
        
        formatedString += roundValue.Value;
        return formatedString;
    }

    /// <summary>
    /// Only sets the flag and quits; the data is wiped in OnEnable on the next launch.
    /// </summary>
    public static void Reset() {
        DORMEZOPlayerPrefsWrapperSc.SetValue("ResetEverything", 1);
        Application.Quit();
    }
}

/// <summary>
/// One record per subject level: how many subjects and crates exist, how many were bought (which
/// drives the price), and the stage cached at load.
/// </summary>
public class ModelDTO {
    public SubjectPrototype prot;
    public int holdingStage;
    public int subjectQty;
    public int crateQty;
    public int purchasedAmt;
}
