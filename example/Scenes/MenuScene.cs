using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;
using UnityEngine.UI;

/// <summary>
/// The main-menu scene (build index 0 = LevelManager.menuSceneIndex): the managers, the menus that UIManager
/// switches (Menu, LevelSelect, PlaneSelect, Store, Options, DailyReward, Tutorial, LootBox, Pilot), the level-up
/// popup, the loading screen, the tutorial popup, the 3D hangar and the loot-box prize rig. Each scene carries its
/// own managers; only the music object (DontDestoryOnlyOneInstance) is kept across scene loads.
/// Objects are built inactive and switched on at the end, so that their Awake sees the inspector values; the
/// CanvasActivator wakes the menus, which it turns off again after the first frame.
/// Buttons are wired as the inspector's persistent calls would be.
/// </summary>
public static class MenuScene
{
    /// <summary>Objects of the last menu scene built, for MenuActions, the example program and the tests.</summary>
    public static MenuObjects Last { get; private set; }

    public static void Build()
    {
        Last = new MenuBuilder().Build();
    }
}

/// <summary>What the host reaches in the menu scene.</summary>
public class MenuObjects
{
    public UIManager uiManager;
    public LevelManager levelManager;
    public UILevelSelectPageController levelSelect;
    public UIPlaneDisplayController hangar;
    public LoadLevelAfterAnimation loadingScreen;
    public UIDailyRewardSystem dailyReward;
    public UILootboxController lootbox;
    public UILootboxAnimationEvent lootboxEvents;
    public UISetLanguageOptions languageOptions;
    public TutorialReset tutorial;
    public TutorialPopupController tutorialPopup;
}

/// <summary>
/// Menu actions a player performs by tapping, as thin calls to the game's own button handlers.
/// </summary>
public static class MenuActions
{
    /// <summary>
    /// Taps the level-select button of a mission ("B" or "G", number from 1): opens the level select first, as the
    /// main menu's Play button does, if another menu is showing. The buttons exist after the scene's first frame.
    /// </summary>
    public static void PickMission(string side, int number)
    {
        MenuObjects menu = Scene();
        UILevelSelectPageController pages = menu.levelSelect;
        int perPage = pages.amountOfMissionsPerPage;
        Transform grid = pages.pageGridObject.transform;
        int page = (number - 1) / perPage;
        if (number < 1 || page >= grid.childCount)
            throw new System.InvalidOperationException("No level-select button for mission " + side + number + " (has a frame run yet?)");
        Transform column = grid.GetChild(page).GetChild(side == "B" ? 0 : 1);
        UILevelSelectButton button = column.GetChild((number - 1) % perPage).GetComponent<UILevelSelectButton>();
        if (menu.uiManager.currentState != "LevelSelect")
            menu.uiManager.ActivateUIMenu("LevelSelect");
        button.button.onClick.Invoke();
    }

    /// <summary>
    /// Taps the hangar's start button: the loading screen closes, then the core and mission scenes load. Hidden on a
    /// plane the player doesn't own, it refuses the tap (false).
    /// </summary>
    public static bool StartMission()
    {
        return Scene().hangar.startButton.GetComponent<Button>().Click();
    }

    /// <summary>The hangar's arrows, steps times (negative: left). Shows and selects the plane flown in the mission.</summary>
    public static void BrowsePlanes(int steps)
    {
        UIPlaneDisplayController hangar = Scene().hangar;
        for (int i = 0; i < System.Math.Abs(steps); i++)
        {
            if (steps > 0)
                hangar.RightArrow();
            else
                hangar.LeftArrow();
        }
    }

    /// <summary>A menu button that opens a menu by name (UIManager).</summary>
    public static void OpenMenu(string name)
    {
        UIManager.Instance.ActivateUIMenu(name);
    }

    /// <summary>The options' language buttons.</summary>
    public static void ChangeLanguage(LanguageType language)
    {
        if (language == LanguageType.FRENCH)
            Scene().languageOptions.SetFrench();
        else
            Scene().languageOptions.SetEnglish();
    }

    /// <summary>The first-run tutorial's last button: the tutorial is completed and the loading screen opens.</summary>
    public static void FinishTutorial()
    {
        Scene().tutorial.ActivateOutroAnimation();
    }

    /// <summary>
    /// The daily reward window's Okay button (shown by the window's animation): the level-up popup if the reward
    /// levelled the pilot up, then the main menu.
    /// </summary>
    public static void CloseDailyReward()
    {
        UIDailyRewardSystem daily = Scene().dailyReward;
        daily.showLevelUpScreen();
        daily.PlayOutro();
    }

    /// <summary>
    /// Taps the loot box in the loot-box menu (opened first); when a box opens, runs the opening animation's events
    /// (flash shown, prize shown, rarity, duplicate XP, flash hidden), which the engine stand-in does not fire by itself.
    /// </summary>
    public static void OpenLootBox()
    {
        MenuObjects menu = Scene();
        if (menu.uiManager.currentState != "LootBox")
            menu.uiManager.ActivateUIMenu("LootBox");
        int opened = GameSettings.Instance.LootboxOpenedCount;
        menu.lootbox.TappedLootBox();
        if (GameSettings.Instance.LootboxOpenedCount == opened)
            return;
        UISetCanvasActiveFromAnimation flash = menu.lootboxEvents.FlashAnimator.GetComponent<UISetCanvasActiveFromAnimation>();
        menu.lootboxEvents.DisplayScreenFlash();
        flash.SetCanvasEnabled();
        menu.lootboxEvents.DisplayPrizeResult();
        menu.lootboxEvents.DisplayRareity();
        menu.lootboxEvents.DisplayIsDuplicate();
        flash.SetCanvasDisabled();
    }

    static MenuObjects Scene()
    {
        if (MenuScene.Last == null || MenuScene.Last.uiManager == null)
            throw new System.InvalidOperationException("The menu scene is not loaded");
        return MenuScene.Last;
    }
}

/// <summary>Builds the menu scene; the menus are in MenuScreens.cs, the 3D hangar in MenuHangar.cs.</summary>
partial class MenuBuilder
{
    readonly List<GameObject> roots = new List<GameObject>();
    readonly MenuObjects result = new MenuObjects();
    Transform prefabs;

    // Managers
    LevelManager levelManager;
    PlaneManager planeManager;
    PlaneUnlockManager unlocks;
    ExperienceManager experience;
    LanguageManager language;
    IAPController iap;
    UIManager uiManager;
    CanvasActivator canvasActivator;
    ObjectPool planePool, effectsPool, customizePool, xpPool;

    public MenuObjects Build()
    {
        prefabs = SceneKit.Obj("Prefabs", null, false).transform;

        BuildManagers();
        BuildHangar();
        BuildCanvas();
        WireManagers();

        // The CanvasActivator wakes the menus once the managers are up; the LevelManager comes last, so that its
        // Start, which may switch to the level select (back from a mission), runs after the menus' Starts.
        foreach (GameObject go in roots)
        {
            if (go != levelManager.gameObject)
                go.SetActive(true);
        }
        canvasActivator.gameObject.SetActive(true);
        levelManager.gameObject.SetActive(true);
        return result;
    }

    // ------------------------------------------------------------------ managers

    void BuildManagers()
    {
        Root("GoogleAnalytics").AddComponent<GoogleAnalyticsV4>();
        Root("TimeManager").AddComponent<TimeManager>();
        Root("SetMissionTeam").AddComponent<SetMissionTeam>();

        // The background music plays on across scenes; a later scene's copy is dropped (and restarts it)
        GameObject music = Root("Music");
        music.AddComponent<DontDestoryOnlyOneInstance>();
        AudioSource musicSource = music.AddComponent<AudioSource>();
        musicSource.loop = true;
        musicSource.clip = new AudioClip("MenuMusic", 120f);
        music.AddComponent<MusicManager>().musicSource = musicSource;

        levelManager = Root("LevelManager").AddComponent<LevelManager>();
        levelManager.menuSceneIndex = Scenes.MenuIndex;
        levelManager.CORESceneIndex = Scenes.CoreIndex;
        result.levelManager = levelManager;

        language = Root("LanguageManager").AddComponent<LanguageManager>();
        language.languageDictionaryFile = SceneKit.Data("Translations.xml");

        GameData.FillRewards(Root("RewardManager").AddComponent<RewardManager>());

        AdsManager ads = Root("AdsManager").AddComponent<AdsManager>();
        ads.androidID = "1234567";
        ads.iOSID = "1234568";
        ads.dontPlayAdsBeforeLevelNum = 3;
        ads.alwaysPlayAdsAfterLevelNum = 10;

        Transform pools = Root("Pools").transform;
        planePool = Pool("PlanePool", pools);
        effectsPool = Pool("EffectsPool", pools);
        customizePool = Pool("CustomizeButtonPool", pools);
        xpPool = Pool("XPDisplayPool", pools, XPPopupPrefab());

        planeManager = Root("PlaneManager").AddComponent<PlaneManager>();
        planeManager.planeStatsXML = SceneKit.Data("PlaneStats.xml");
        planeManager.planeValuesXML = SceneKit.Data("PlaneValues.xml");
        planeManager.planeTypeInfo = GameData.PlaneTypes();
        planeManager.planeObjectPool = planePool;
        planeManager.effectsObjectPool = effectsPool;

        unlocks = Root("PlaneUnlockManager").AddComponent<PlaneUnlockManager>();
        unlocks.planesToUnlock = GameData.PlaneUnlocks();

        GameObject xp = Root("ExperienceManager");
        experience = xp.AddComponent<ExperienceManager>();
        experience.xPAwards = GameData.XPAwards();
        experience.difficultyMods = GameData.DifficultyMods();
        experience.uIXPDisplayPool = xpPool;
        xp.AddComponent<LanguageScriptController>().translationKeys = GameData.XPTranslationKeys();
        unlocks.experienceManager = experience;

        iap = Root("IAPController").AddComponent<IAPController>();
        iap.GooglePlayPublicKey = "MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEA";
        iap.planeUnlockManager = unlocks;
        iap.iaps = new IAP[(int)IAPType.COUNT];
        for (int i = 0; i < iap.iaps.Length; i++)
        {
            string id = ((IAPType)i).ToString().ToLowerInvariant();
            iap.iaps[i] = new IAP();
            iap.iaps[i].playStoreID = "com.aceswings." + id;
            iap.iaps[i].appStoreID = "com.aceswings.ios." + id;
            iap.iaps[i].type = i <= (int)IAPType.LootBoxTier4 ? ProductType.Consumable : ProductType.NonConsumable;
        }
    }

    /// <summary>References from the managers to the scene's menus and hangar.</summary>
    void WireManagers()
    {
        levelManager.canvasActivator = canvasActivator;
        levelManager.uiPlaneDisplayController = result.hangar;
        levelManager.loadingScreen = result.loadingScreen.GetComponent<Animator>();
        levelManager.levelSelectObject = result.levelSelect.gameObject;

        experience.uILootboxController = result.lootbox;
        iap.lootboxController = result.lootbox;
    }

    GameObject XPPopupPrefab()
    {
        GameObject go = SceneKit.UI("XPPopup", prefabs);
        go.AddComponent<ComponentReferenceHolder>().childObject = Label("Label", go.transform).gameObject;
        Anim(go);
        return go;
    }

    // ------------------------------------------------------------------ kit

    /// <summary>A scene root, built inactive and switched on at the end.</summary>
    GameObject Root(string name)
    {
        GameObject go = SceneKit.Obj(name, null, false);
        roots.Add(go);
        return go;
    }

    static GameObject Node(string name, Transform parent, bool active = true)
    {
        return SceneKit.UI(name, parent, active);
    }

    static GameObject Thing(string name, Transform parent, Vector3 localPosition, bool active = true)
    {
        GameObject go = SceneKit.Obj(name, parent, active);
        go.transform.localPosition = localPosition;
        return go;
    }

    static Text Label(string name, Transform parent, string text = "")
    {
        Text label = SceneKit.Label(name, parent);
        label.text = text;
        return label;
    }

    /// <summary>A label that follows the language (LanguageTextController).</summary>
    static Text Translated(string name, Transform parent, string key)
    {
        Text label = Label(name, parent, key);
        LanguageTextController controller = label.gameObject.AddComponent<LanguageTextController>();
        controller.targetLabel = label;
        controller.translationKey = key;
        return label;
    }

    static Image Pic(string name, Transform parent)
    {
        return SceneKit.Picture(name, parent);
    }

    static Button Btn(string name, Transform parent, params UnityAction[] clicks)
    {
        Button button = SceneKit.Press(name, parent);
        foreach (UnityAction click in clicks)
            button.onClick.AddListener(click);
        return button;
    }

    static Animator Anim(GameObject go)
    {
        Animator animator = go.AddComponent<Animator>();
        animator.runtimeAnimatorController = new RuntimeAnimatorController();
        return animator;
    }

    static AudioSource Sound(string name, Transform parent)
    {
        AudioSource source = SceneKit.Obj(name, parent).AddComponent<AudioSource>();
        source.clip = new AudioClip(name, 0.5f);
        return source;
    }

    /// <summary>Locked / new / selected looks of a button (UIButtonSetVisualStatus) with its thumbnail.</summary>
    static UIButtonSetVisualStatus Status(GameObject go)
    {
        UIButtonSetVisualStatus status = go.AddComponent<UIButtonSetVisualStatus>();
        status.button = go.GetComponent<Button>();
        status.displayImage = Pic("Thumbnail", go.transform);
        status.newItemImage = Pic("New", go.transform);
        status.isLockedImage = Pic("Locked", go.transform);
        status.isSelectedImage = Pic("Selected", go.transform);
        return status;
    }

    static ObjectPool Pool(string name, Transform parent, params GameObject[] pooled)
    {
        ObjectPool pool = SceneKit.Obj(name, parent).AddComponent<ObjectPool>();
        pool.prefabs = pooled;
        return pool;
    }
}
