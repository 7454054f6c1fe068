// Unity's part of the game: the prefabs and the scene with their inspector values and button
// wiring, as the game's scene would hold them.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>An animation clip's end event: calls the prefab's method once its length has played.</summary>
class AnimationEnd : MonoBehaviour
{
    /// <summary>
    /// Seconds the clip is taken to last, counted from the object's first Update, which already
    /// adds one frame.
    /// </summary>
    public float length = 1;
    public UnityEvent onEnd = new UnityEvent();
    /// <summary>
    /// Time played so far; it stops growing once it reaches length, so onEnd fires only once.
    /// </summary>
    float played;

    void Update()
    {
        // With the default length 1 and frames of 1/30 s the sum reaches 1 at about the thirtieth
        // Update; the first test keeps later frames from adding more or invoking again.
        if (played < length && (played += Time.deltaTime) >= length) onEnd.Invoke();
    }
}

public static class Scene
{
    /// <summary>
    /// Makes a game object with the given types as components; listing RectTransform swaps the
    /// plain Transform for a RectTransform instead of adding a second one.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] types)
    {
        GameObject go = new GameObject(name, Array.IndexOf(types, typeof(RectTransform)) >= 0 ? new[] { typeof(RectTransform) } : new Type[0]);
        // Parented before any component is added and with worldPositionStays false, so the object
        // keeps a local position of zero and, under an inactive parent, its scripts do not wake
        // yet.
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (Type t in types)
        {
            if (t != typeof(RectTransform)) go.AddComponent(t);
        }
        return go;
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        // Always made with a RectTransform, the layout type of UI objects.
        return Make(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    static Button AddButton(string name, Transform parent, UnityAction click)
    {
        Button b = Add<Button>(name, parent);
        // The listener is a method bound to one instance, so a click calls that object's method.
        b.onClick.AddListener(click);
        return b;
    }

    static Text AddText(string name, Transform parent, string text = "")
    {
        Text t = Add<Text>(name, parent);
        t.text = text;
        return t;
    }

    static void RegisterPrefabs()
    {
        // Prefabs are registered under the paths the game loads them from; SoundManagerPlayer, for
        // one, loads Settings.DisposableSoundPath and takes its AudioSource.
        GameObject crate = Resources.Register(Settings.cratePrefabPath, typeof(Crate), typeof(SpriteRenderer), typeof(BoxCollider2D));
        crate.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("Sprites/Mound");

        GameObject poopGo = Resources.Register(Settings.PoopPrefabPath, typeof(Poop), typeof(AnimationEnd));
        Poop poop = poopGo.GetComponent<Poop>();
        // The furball renderer is a child of the prefab, so Host.Clone points each copy's Poop at
        // the copy's own child.
        poop.currentFurball = Make("Furball", poopGo.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
        poop.furBalls = new Sprite[5];
        // Loads Sprites/Furball0 to Sprites/Furball4, one per array slot.
        for (int i = 0; i < poop.furBalls.Length; i++) poop.furBalls[i] = Resources.Load<Sprite>("Sprites/Furball" + i);
        poop.coinText = AddText("CoinText", poopGo.transform);
        poop.coinTextShadow = AddText("CoinTextShadow", poopGo.transform);
        // The end event points at the prefab's own Poop; when a copy is made, Host.Clone passes
        // the event through UnityEvent.Copy with its map from originals to copies.
        poopGo.GetComponent<AnimationEnd>().onEnd.AddListener(poop.DestroyOnAnimationEnd);

        GameObject growth = Resources.Register("GeneratedObjects/MergeGrowth", typeof(MergeGrowth), typeof(SpriteRenderer), typeof(AnimationEnd));
        // AnimDestroy is called once the AnimationEnd length, 1 s by default, has played.
        growth.GetComponent<AnimationEnd>().onEnd.AddListener(growth.GetComponent<MergeGrowth>().AnimDestroy);

        Resources.Register("MergePoofParticle", typeof(ParticleSystem), typeof(Renderer), typeof(ParticleSystemAutoDestroy));
        Resources.Register(Settings.DisposableSoundPath, typeof(AudioSource), typeof(SoundInstance));
    }

    /// <summary>
    /// The script and its Button share one object; click receives the new script, so a lambda such
    /// as a =&gt; a.ChangeStage binds the listener to that instance.
    /// </summary>
    static T AddButton<T>(string name, Transform parent, Func<T, UnityAction> click) where T : Component
    {
        T c = Add<T>(name, parent);
        c.gameObject.AddComponent<Button>().onClick.AddListener(click(c));
        return c;
    }

    /// <summary>Builds the scene inactive, then shows it, so every script wakes with its inspector values set.</summary>
    public static void Build()
    {
        // Prefabs come first, so every path exists before any script wakes.
        RegisterPrefabs();
        Transform scene = new GameObject("Scene").transform;
        scene.gameObject.SetActive(false);

        // Scripts wake in the order their objects are made here, each object's components first
        // and then its children, so Settings and Model wake before the stores under MainCanvas,
        // the PSDKManager and the StageController.
        Make("Main Camera", scene, typeof(Camera));
        Make("Settings", scene, typeof(Settings));
        Make("Model", scene, typeof(Model));
        Make("Tutorial", scene, typeof(Tutorial));
        Make("Test", scene, typeof(Test));
        // Set while the scene is still inactive, so TouchInputManager's Awake already sees true.
        Make("TouchInputManager", scene, typeof(TouchInputManager)).GetComponent<TouchInputManager>().isActive = true;

        Transform canvas = Make("MainCanvas", scene, typeof(RectTransform), typeof(MainCanvas)).transform;
        Make("DynamicCanvas", scene, typeof(RectTransform), typeof(DynamicCanvas));
        Make("DisabledCanvas", scene, typeof(RectTransform), typeof(DisabledCanvas));
        // This container is the one banners resize (psdk.containersResizedByBanners), and
        // Program.Show prints its offsetMax.y as "ui offset".
        Transform ui = Add<RectTransform>("UI", canvas);

        DebugMenuPanel debug = Add<DebugMenuPanel>("DebugMenuPanel", canvas);
        debug.currentTime = AddText("CurrentTime", debug.transform);
        debug.lastTime = AddText("LastTime", debug.transform);
        debug.rewardTime = AddText("RewardTime", debug.transform);

        PSDKManager psdk = Add<PSDKManager>("PSDKManager", scene);
        psdk.containersResizedByBanners = new[] { ui.gameObject };
        psdk.movedByBanner = new GameObject[0];
        // Program's click command finds each button by the name given here, so renaming one
        // changes the command.
        AddButton("MoreApps", ui, psdk.OpenMoreApps);
        // changeDelta is set right after the component is made and before anything wakes: -1 goes
        // back a stage, 1 forward.
        AddButton<StageArrow>("PrevStage", ui, a => a.ChangeStage).changeDelta = -1;
        AddButton<StageArrow>("NextStage", ui, a => a.ChangeStage).changeDelta = 1;
        AddButton<ResetButton>("Reset", ui, r => r.MurderAllCats);

        BuildCreatureStore(ui, psdk);
        BuildItemStore(ui, psdk);
        BuildPopups(canvas);
        BuildSettings(ui);

        StageController controller = Make("StageController", scene, typeof(StageController)).GetComponent<StageController>();
        // Filled here, so the list holds the four stages in id order.
        controller.stages = new List<Stage>();
        for (int i = 0; i < 4; i++)
        {
            Stage stage = Make("Stage" + i, scene, typeof(Stage)).GetComponent<Stage>();
            // Stages stand 20 units apart at x = 20, 40, 60 and 80, wider than their 6-unit bounds
            // of ±3 around each centre, so no two areas overlap.
            stage.transform.position = new Vector3(20 * (i + 1), 0);
            stage.stageId = i;
            stage.maxMergeRange = 1;
            stage.stageBoundsSprite = Make("Bounds", stage.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            // A sprite made directly, with bounds 6 by 6 centred on the stage.
            stage.stageBoundsSprite.sprite = new Sprite { name = "StageBounds", bounds = new Bounds(Vector3.zero, new Vector3(6, 6)) };
            controller.stages.Add(stage);
        }
        // Placed on the last stage (id 3, x = 80) at local (0, 4), which puts it at world (80, 4).
        GameObject ulti = Make("UltiBeing", controller.stages[3].transform, typeof(UltiBeing), typeof(SpriteRenderer), typeof(BoxCollider2D));
        ulti.transform.localPosition = new Vector3(0, 4);
        ulti.GetComponent<BoxCollider2D>().size = new Vector2(2, 1.5f);
        controller.stages[3].ultimateBeing = ulti.GetComponent<UltiBeing>();

        // Activating the root sends Awake then OnEnable through the whole tree; objects set
        // inactive before this, such as the store rows and the popup overlay, stay asleep.
        scene.gameObject.SetActive(true);
    }

    /// <summary>A panel that its close button hides and its open button shows.</summary>
    static T AddPanel<T>(string name, Transform ui) where T : Component
    {
        T panel = Add<T>(name, ui);
        // The close button sits inside the panel and is told which object to hide.
        AddButton<ClosePanelButton>("Close" + name, panel.transform, c => c.ClosePanel).panel = panel.gameObject;
        // The open button goes on ui, outside the panel, so it is still found while the panel is
        // hidden; the lambda captures this panel.
        AddButton("Open" + name, ui, () => panel.gameObject.SetActive(true));
        return panel;
    }

    static void BuildCreatureStore(Transform ui, PSDKManager psdk)
    {
        SubjectStoreCont store = AddPanel<SubjectStoreCont>("CreatureStore", ui);
        store.buttons = new List<SubjStoreBtnCont>();
        store.buttonContainer = Add<RectTransform>("Content", store.transform);
        SubjStoreBtnCont row = Add<SubjStoreBtnCont>("CreatureRow", store.buttonContainer);
        // The row is the only one built here and the store keeps it as origStoreButt.
        store.origStoreButt = (RectTransform)row.transform;
        // Stored as the row's height; in this stub it is also what the row's rect.height reports.
        store.origStoreButt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 100);
        row.subjName = AddText("Name", row.transform);
        row.subjCoinPrice = AddText("CoinPrice", row.transform);
        row.subjGemPrice = AddText("GemPrice", row.transform);
        row.subjBoughtAmt = AddText("BoughtAmt", row.transform);
        row.CPSAmount = AddText("CPS", row.transform);
        row.subjIcon = Add<Image>("Icon", row.transform);
        // Both buy buttons call methods of this row.
        row.buyCoinsButton = AddButton("BuyCoins", row.transform, row.BuyWithCoins);
        row.buyGemsButton = AddButton("BuyGems", row.transform, row.BuyWithGems);
        row.newItemNotification = Add<Image>("New", row.transform);
        // freeVideoIcon holds the button's game object, not the Button.
        row.freeVideoIcon = AddButton("WatchCatVideo", row.transform, psdk.OpenCatRewardVideo).gameObject;
        // Hidden after all its fields are set, so the row does not wake at scene start, and
        // FindObjectsOfType and the click command skip its buttons.
        row.gameObject.SetActive(false);
    }

    static void BuildItemStore(Transform ui, PSDKManager psdk)
    {
        InAppStoreCont store = AddPanel<InAppStoreCont>("ItemStore", ui);
        store.buttons = new List<InAppStoreButton>();
        store.buttonContainer = Add<RectTransform>("Content", store.transform);
        InAppStoreButton row = Add<InAppStoreButton>("ItemRow", store.buttonContainer);
        store.buttonTemplate = (RectTransform)row.transform;
        // The item row is 90 high.
        store.buttonTemplate.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, 90);
        row.title = AddText("Title", row.transform);
        row.description = AddText("Description", row.transform);
        row.icon = Add<Image>("Icon", row.transform);
        // All three price buttons call the same Buy on the row.
        row.CoinsBuyBtn = AddButton("BuyWithCoins", row.transform, row.Buy);
        row.coinPrice = AddText("CoinPrice", row.CoinsBuyBtn.transform);
        row.GemsBuyBtn = AddButton("BuyWithGems", row.transform, row.Buy);
        row.gemPrice = AddText("GemPrice", row.GemsBuyBtn.transform);
        row.MoneyBuyBtn = AddButton("BuyWithMoney", row.transform, row.Buy);
        row.moneyPrice = AddText("MoneyPrice", row.MoneyBuyBtn.transform);
        // The free-video button calls the PSDK manager, not the row.
        row.FreeVidBuyBtn = AddButton("WatchDiamondVideo", row.transform, psdk.OpenDiamondRewardVideo);
        row.BoughtMarker = AddText("Bought", row.transform, "Bought").gameObject;
        row.gameObject.SetActive(false);
    }

    /// <summary>The dim overlay holds both popups; either close button closes it. The vacuum popup's script stays awake outside it to hear the offline coins.</summary>
    static void BuildPopups(Transform canvas)
    {
        BlackFullScreenFlah flah = Add<BlackFullScreenFlah>("BlackFullScreenFlah", canvas);
        flah.blackFlah = Add<RectTransform>("BlackFlah", flah.transform).gameObject;
        Transform areaFull = Add<RectTransform>("AreaFullPopup", flah.blackFlah.transform);
        AddText("Message", areaFull, "This area is full!");
        AddButton<ClosePanelButton>("CloseAreaFull", areaFull, c => c.ClosePanel).panel = flah.blackFlah;
        Transform vaacum = Add<RectTransform>("VaacumPopup", flah.blackFlah.transform);
        flah.gameObject.AddComponent<VaacumPopup>().coins = AddText("Coins", vaacum);
        AddButton<ClosePanelButton>("CloseVaacum", vaacum, c => c.ClosePanel).panel = flah.blackFlah;
        // Hidden only after both popups are built, so neither popup's scripts wake at scene start.
        flah.blackFlah.SetActive(false);
    }

    static void BuildSettings(Transform ui)
    {
        // This order must match SettingsButton.Type, since i is cast to that enum, and the clicks
        // array below; change all three together.
        string[] names = { "SFX", "Music", "Notifications", "RestorePurchases" };
        for (int i = 0; i < names.Length; i++)
        {
            SettingsButton setting = Add<SettingsButton>(names[i] + "Setting", ui);
            setting.type = (SettingsButton.Type)i;
            // RestorePurchases is a plain action and gets no on and off icons.
            if (setting.type != SettingsButton.Type.RestorePurchases)
            {
                setting._enabledIcon = (RectTransform)AddText("On", setting.transform, "on").transform;
                setting._disabledIcon = (RectTransform)AddText("Off", setting.transform, "off").transform;
            }
            UnityAction[] clicks = { setting.ToggleEffects, setting.ToggleSound, setting.ToggleNotifications, setting.RestorePurchases };
            // Each setting's button calls the method at the same index, e.g. i = 1 gives Music and
            // ToggleSound.
            AddButton(names[i], setting.transform, clicks[i]);
        }
    }
}
