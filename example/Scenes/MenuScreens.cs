/*
 * Builds the menu canvas and every screen on it. BuildCanvas makes the canvas root and the
 * UIManager, then calls the Build* methods in a fixed order. Each menu goes through Menu, which
 * records a UIManager.UIMenu and its object; at the end the menus go to UIManager and the objects
 * to a CanvasActivator. The builders share state through fields: some set pilotUpgrade, options,
 * loadingNotify, randomFact, controllerMapping or result, and later builders read them. So the
 * call order in BuildCanvas matters. The code also needs the managers and the hangar rig to exist
 * already (planeManager, unlocks, experience, customizePool, hangarLoaders, prizeTexture,
 * prizeRig).
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu canvas: the menus that UIManager switches, the level-up popup, the loading screen and the tutorial
/// popup. Menus are built inactive; the CanvasActivator wakes them for the first frame.
/// </summary>
partial class MenuBuilder
{
    /// <summary>
    /// A hand-set count, not read from levelManager: it sizes the comic panel arrays and the
    /// level-select mode icon list, so it must agree with the page and per-page values that
    /// BuildLevelSelect copies from the LevelManager.
    /// </summary>
    const int MissionsPerSide = 25; // LevelManager.pageCount x missionsPerPageCount

    /// <summary>
    /// Parent of every menu and overlay; BuildCanvas sets it before any builder runs, and Menu and
    /// the overlay builders read it.
    /// </summary>
    Transform canvas;
    /// <summary>
    /// Kept so the hangar's rotate area (UIPlaneRotatePlane) can scale drags by the same reference
    /// resolution.
    /// </summary>
    CanvasScaler scaler;
    /// <summary>
    /// Filled by Menu in build order and copied once into uiManager.menus, so a Menu call after
    /// that copy would not be switchable by name.
    /// </summary>
    readonly List<UIManager.UIMenu> menus = new List<UIManager.UIMenu>();
    /// <summary>
    /// The objects the CanvasActivator wakes for the first frame and then turns off: every menu,
    /// plus the level-up popup, which is added by hand because it is not a UIManager menu.
    /// </summary>
    readonly List<GameObject> menuObjects = new List<GameObject>();

    // Shared widgets
    UIPilotUpgradeController pilotUpgrade;
    /// <summary>
    /// Each of these is set by one builder and read by a later one: options and controllerMapping
    /// by the tutorial menu, loadingNotify by the daily reward, randomFact by the tutorial pages.
    /// That is why BuildLoadingScreen, BuildOptions and BuildDailyReward come before
    /// BuildTutorialMenu.
    /// </summary>
    UIOptionMenuController options;
    UINotifyOnDisable loadingNotify;
    UILoadingScreenRandomFact randomFact;
    UIControllerMapping controllerMapping;

    /// <summary>
    /// Creates the canvas and the UIManager, builds each screen, then hands the gathered menus to
    /// UIManager and the CanvasActivator. It reads hangar fields, so BuildHangar has to run first.
    /// </summary>
    void BuildCanvas()
    {
        // Root builds it inactive and adds it to roots; MenuBuilder.Build switches it on with the
        // others, so the components added below see their fields set before Awake.
        GameObject root = Root("MenuCanvas");
        root.AddComponent<RectTransform>();
        scaler = root.AddComponent<CanvasScaler>();
        // Other widths in this file use the same 1920 units: the level-select page cells and the
        // store scroll step.
        scaler.referenceResolution = new Vector2(1920f, 1080f);
        canvas = root.transform;

        // The UIManager sits on its own root, not under the canvas. The two sound sources and the
        // UnbreakableButtonLinker on it are fetched back by GetComponent in BuildMainMenu,
        // BuildStore and BuildOptions.
        GameObject ui = Root("UIManager");
        uiManager = ui.AddComponent<UIManager>();
        uiManager.currentState = string.Empty; // the loading screen covers everything at the start
        AudioUIManager sounds = ui.AddComponent<AudioUIManager>();
        sounds.buttonPress = Sound("ButtonPress", ui.transform);
        sounds.buttonBack = Sound("ButtonBack", ui.transform);
        ui.AddComponent<UnbreakableButtonLinker>();
        result.uiManager = uiManager;

        // The order carries dependencies. The loading screen comes first because the plane select,
        // daily reward and tutorial read result.loadingScreen or loadingNotify. Pilot comes before
        // Menu because the Pilot button binds pilotUpgrade's method at once. LevelSelect comes
        // before PlaneSelect, which adds a listener to the mission button prefab. Options and
        // DailyReward come before Tutorial.
        BuildLoadingScreen();
        BuildLevelUpPopup();
        BuildPilotMenu();
        BuildMainMenu();
        BuildLevelSelect();
        BuildPlaneSelect();
        BuildLootBoxMenu();
        BuildStore();
        BuildOptions();
        BuildDailyReward();
        BuildTutorialMenu();
        BuildTutorialPopup();

        // After this copy, the UIManager's menus are Pilot, Menu, LevelSelect, PlaneSelect,
        // LootBox, Store, Options, DailyReward and Tutorial, in that order; the loading screen and
        // the popups are not among them.
        uiManager.menus = menus.ToArray();

        // Built inactive with no parent and not added to roots; MenuBuilder.Build activates it by
        // hand after the roots and before the LevelManager.
        canvasActivator = SceneKit.Obj("CanvasActivator", null, false).AddComponent<CanvasActivator>();
        canvasActivator.canvasesToActivate = menuObjects.ToArray();
        // The turn-off list is a separate List built from the same objects, so the activator can
        // change one collection without touching the other.
        canvasActivator.ObjectToTurnOffAfterInit = new List<GameObject>(menuObjects);
    }

    /// <summary>A menu canvas, switched by UIManager under this name; woken and turned off by the CanvasActivator.</summary>
    GameObject Menu(string name, string introState = null)
    {
        // Every menu starts inactive under the canvas; only the CanvasActivator wakes it for the
        // first frame.
        GameObject go = Node(name, canvas, false);
        UIManager.UIMenu menu = new UIManager.UIMenu();
        menu.name = name;
        menu.menuObject = go;
        // Each menu gets its own Animator here; BuildMainMenu, BuildPlaneSelect, BuildStore and
        // BuildOptions fetch it back with GetComponent<Animator>() instead of making a second one.
        menu.introAnimator = Anim(go);
        // A missing intro state becomes an empty name; only Options passes one ("Intro").
        menu.introStateName = introState ?? string.Empty;
        menus.Add(menu);
        menuObjects.Add(go);
        return go;
    }

    /// <summary>
    /// The lambda captures only the menu name and reads the uiManager field when clicked.
    /// </summary>
    UnityEngine.Events.UnityAction Open(string menu)
    {
        return () => uiManager.ActivateUIMenu(menu);
    }

    // ------------------------------------------------------------------ loading screen

    void BuildLoadingScreen()
    {
        // Built active and outside the menus list, so it covers the screen as soon as the canvas
        // root is switched on. This matches UIManager starting with no current state.
        GameObject go = Node("LoadingScreen", canvas);
        Anim(go);
        LoadLevelAfterAnimation loader = go.AddComponent<LoadLevelAfterAnimation>();
        // The daily reward window keeps this notifier (loadingNotify) so it can react when the
        // loading screen is switched off.
        loadingNotify = go.AddComponent<UINotifyOnDisable>();
        result.loadingScreen = loader;

        // The generic screen is shown while loading; its random-fact panel draws its facts from
        // Facts.xml.
        loader.genericLoadingScreen = Node("Generic", go.transform);
        randomFact = Node("Fact", loader.genericLoadingScreen.transform).AddComponent<UILoadingScreenRandomFact>();
        randomFact.planeDisplay = Pic("Plane", randomFact.transform);
        randomFact.planeName = Label("PlaneName", randomFact.transform);
        randomFact.factLabel = Label("FactText", randomFact.transform);
        randomFact.factFile = SceneKit.Data("Facts.xml");
        // Every plane, as on the other scenes' loading screens: the chosen plane and fact are kept in statics
        // across scenes, as indices into these arrays
        randomFact.planeDisplayLoadingArray = new UILoadingScreenRandomFact.PlaneDisplayLoading[(int)PlaneModelType.COUNT - 1];
        // There are COUNT - 1 entries because element i holds plane i + 1: element 0 is plane 1,
        // and plane value 0 gets no entry. The same mapping is used for the prize rig's store
        // data.
        for (int i = 0; i < randomFact.planeDisplayLoadingArray.Length; i++)
        {
            randomFact.planeDisplayLoadingArray[i] = new UILoadingScreenRandomFact.PlaneDisplayLoading();
            randomFact.planeDisplayLoadingArray[i].planeModelType = (PlaneModelType)(i + 1);
            randomFact.planeDisplayLoadingArray[i].planeDisplayImage = SceneKit.BlankSprite();
        }
        loader.randomFact = randomFact;

        // Starts hidden, unlike the generic screen; its panel image is picked from these arrays,
        // one sprite per mission of each side.
        loader.comicLoadingScreen = Node("Comic", go.transform, false);
        loader.comicImage = Pic("Panel", loader.comicLoadingScreen.transform);
        loader.britishComicPanels = SceneKit.BlankSprites(MissionsPerSide);
        loader.germanComicPanels = SceneKit.BlankSprites(MissionsPerSide);
        loader.missionNameLabel = Label("MissionName", loader.comicLoadingScreen.transform);
    }

    // ------------------------------------------------------------------ shared widgets

    /// <summary>A "new content" badge on a button (UIPlaneNewContentAvailable).</summary>
    static UIPlaneNewContentAvailable NewBadge(Button button, params RewardManager.TypeOfReward[] types)
    {
        // Status adds the visual-status component with its four images to the button's own object;
        // the badge drives that component for the given reward types.
        UIPlaneNewContentAvailable badge = button.gameObject.AddComponent<UIPlaneNewContentAvailable>();
        badge.uIButtonSetVisualStatus = Status(button.gameObject);
        badge.typeOfReward = types;
        return badge;
    }

    /// <summary>A list of customize buttons (skins, crosshairs or icons) filled from the RewardManager.</summary>
    UIPlaneCustomizeGrid CustomizeGrid(string name, Transform parent, RewardManager.TypeOfReward type, bool perPlane)
    {
        // A customize grid lives on its own node, with a Content child that holds the buttons
        // drawn from the shared customizePool.
        GameObject go = Node(name, parent);
        UIPlaneCustomizeGrid grid = go.AddComponent<UIPlaneCustomizeGrid>();
        grid.customizeButtonPool = customizePool;
        grid.CustomizationGrid = Node("Content", go.transform);
        grid.CustomizationGrid.AddComponent<GridLayoutGroup>().cellSize = new Vector2(200f, 200f);
        grid.CustomizationGrid.AddComponent<UISnapScrollRect>(); // a released drag settles on the nearest cell
        grid.typeOfReward = type;
        // True only for the hangar's skin grid; the crosshair and pilot-icon grids pass false.
        grid.isCustomPrePlane = perPlane;

        // Each grid gets its own button prefab under the inactive prefabs root; the reward type is
        // part of the name, so the skin, crosshair and icon prefabs are separate objects.
        GameObject prefab = SceneKit.UI("CustomizeButton_" + type, prefabs);
        prefab.AddComponent<Image>().sprite = SceneKit.BlankSprite();
        Button press = prefab.AddComponent<Button>();
        UIPlaneCustomizeButton button = prefab.AddComponent<UIPlaneCustomizeButton>();
        button.uIButtonSetVisualStatus = Status(prefab);
        button.uIButtonSetVisualStatus.dontDisableButtonWhenLocked = true; // a locked item is previewed
        // Each customize button sends its clicks to UIPlaneCustomizeButton.ButtonPressed through
        // the Button's onClick.
        press.onClick.AddListener(button.ButtonPressed);
        grid.CustomizationButton = prefab;
        return grid;
    }

    /// <summary>
    /// Makes four stat bars, one for each of the first four StatType values in enum order: bar i
    /// gets (StatType)i, so element 0 is StatType value 0.
    /// </summary>
    static UIPlaneStatsDisplay[] StatBars(Transform parent)
    {
        UIPlaneStatsDisplay[] bars = new UIPlaneStatsDisplay[4];
        for (int i = 0; i < bars.Length; i++)
        {
            UIPlaneStatsDisplay.StatType type = (UIPlaneStatsDisplay.StatType)i;
            GameObject go = Node("Stat" + type, parent);
            bars[i] = go.AddComponent<UIPlaneStatsDisplay>();
            bars[i].statType = type;
            bars[i].imageBar = Pic("Bar", go.transform);
        }
        return bars;
    }

    // ------------------------------------------------------------------ level-up popup

    void BuildLevelUpPopup()
    {
        // Built inactive and not registered as a UIManager menu; the ExperienceManager shows it
        // through levelUpObject and levelUpAnimation.
        GameObject go = Node("LevelUpPopup", canvas, false);
        menuObjects.Add(go); // awake for the first frame (Instance is found then), off afterwards
        UILevelUpScreenController levelUp = go.AddComponent<UILevelUpScreenController>();
        levelUp.animator = Anim(go);
        // The Continue button below calls this component's SetObjectActive after
        // RemoveLevelUpScreen, in listener order.
        DisableAfterAnimation hide = go.AddComponent<DisableAfterAnimation>();
        levelUp.lootBoxRewardText = Label("LootBoxes", go.transform);
        levelUp.skillRewardText = Label("SkillPoints", go.transform);
        levelUp.planeUnlockedObject = Node("PlaneUnlocked", go.transform);
        levelUp.planeUnlockedText = Label("PlaneName", levelUp.planeUnlockedObject.transform);
        levelUp.planeUnlockedImage = Pic("Plane", levelUp.planeUnlockedObject.transform);
        levelUp.uIPilotUpgradeLevelDisplayIcon = SceneKit.RankIcon("Rank", go.transform);
        // One display entry per plane in the unlock list, in the same order, so the popup can
        // match an unlocked plane to an image and a name.
        PlaneUnlockManager.PlaneToUnlock[] unlockable = unlocks.planesToUnlock;
        levelUp.unlockPlaneDisplay = new UILevelUpScreenController.UnlockPlaneDisplay[unlockable.Length];
        for (int i = 0; i < unlockable.Length; i++)
        {
            levelUp.unlockPlaneDisplay[i] = new UILevelUpScreenController.UnlockPlaneDisplay();
            levelUp.unlockPlaneDisplay[i].planeModelType = unlockable[i].planeModelType;
            levelUp.unlockPlaneDisplay[i].displayImage = SceneKit.BlankSprite();
            // planeTypeInfo is indexed from 0 for plane value 1. For example, a plane whose enum
            // value is 3 takes its display name from planeTypeInfo[2].
            levelUp.unlockPlaneDisplay[i].planeName = planeManager.planeTypeInfo[(int)unlockable[i].planeModelType - 1].displayName;
        }
        // The outro's end event (DisableAfterAnimation) closes it
        Btn("Continue", go.transform, levelUp.RemoveLevelUpScreen, hide.SetObjectActive);

        // Both references point into this popup, so the ExperienceManager can open it and play its
        // animation on a level-up.
        experience.levelUpObject = go;
        experience.levelUpAnimation = levelUp.animator;
    }

    // ------------------------------------------------------------------ pilot upgrades

    void BuildPilotMenu()
    {
        // Built before the main menu, whose Pilot button binds
        // pilotUpgrade.RefreshAllPilotUpgradeButtons directly and would otherwise bind on null.
        GameObject go = Menu("Pilot");
        pilotUpgrade = go.AddComponent<UIPilotUpgradeController>();
        pilotUpgrade.skillPointText = Label("SkillPoints", go.transform);
        pilotUpgrade.overwriteBarCosts = true;
        // With overwriteBarCosts set, these prices are used. Each bar below gets this same array
        // object as its priceArray, so the five levels cost 1 to 5 points on every skill.
        pilotUpgrade.upgradePrices = new[] { 1, 2, 3, 4, 5 };
        pilotUpgrade.respecButton = Btn("Respec", go.transform, pilotUpgrade.RespecSkillPoints);

        UIPilotSkillValueDisplay values = go.AddComponent<UIPilotSkillValueDisplay>();
        values.translator = language;
        // Suffix for each skill's shown value, by PilotSkillType index; there are six, so
        // endings[i] throws if PilotSkillType.COUNT is greater than six.
        string[] endings = { "%", "/s", "/s", "", "s", "%" };
        // One bar per PilotSkillType, in enum order; bar i is skill (PilotSkillType)i, and each
        // bar links back to the controller and the shared value display.
        pilotUpgrade.upgradeBars = new UIPilotUpgradeBar[(int)PilotSkillType.COUNT];
        for (int i = 0; i < pilotUpgrade.upgradeBars.Length; i++)
        {
            PilotSkillType skill = (PilotSkillType)i;
            GameObject row = Node("Skill" + skill, go.transform);
            UIPilotUpgradeBar bar = row.AddComponent<UIPilotUpgradeBar>();
            bar.skillType = skill;
            bar.progressBar = Pic("Progress", row.transform);
            bar.upgradeButton = Btn("Upgrade", row.transform, bar.SpendUpgrade);
            bar.priceOfUpgradeText = Label("Price", row.transform);
            bar.currentSkillpointText = Label("Value", row.transform);
            bar.priceUpgradeCompleteStarImage = Pic("MaxStar", row.transform);
            bar.uIPilotUpgradeController = pilotUpgrade;
            bar.uIPilotSkillDisplaySolver = values;
            bar.displayValueEnding = endings[i];
            bar.priceArray = pilotUpgrade.upgradePrices;
            pilotUpgrade.upgradeBars[i] = bar;
        }

        // The pilot level bar shows the current level, the next level, total XP and progress, all
        // under the PilotLevel node.
        GameObject levelBar = Node("PilotLevel", go.transform);
        UIPilotUpgradeLevelBar pilotLevel = levelBar.AddComponent<UIPilotUpgradeLevelBar>();
        pilotLevel.PlayerLevelCurrent = Label("Current", levelBar.transform);
        pilotLevel.PlayerLevelNext = Label("Next", levelBar.transform);
        pilotLevel.xPTotalEarned = Label("XP", levelBar.transform);
        pilotLevel.PlayerLevelProgressBar = Pic("Progress", levelBar.transform);
        pilotUpgrade.uIPilotUpgradeLevelBar = pilotLevel;

        // Pilot portraits (icon rewards)
        UIPlaneCustomizeGrid iconGrid = CustomizeGrid("PilotIcons", go.transform, RewardManager.TypeOfReward.icons, false);
        go.AddComponent<UIPilotUpgradeIconRefresh>().uIPlaneCustomizeGrid = iconGrid;
        go.AddComponent<UIPilotUpgradeIconApply>().pilotPhotoImage = Pic("PilotPhoto", go.transform);

        Btn("Back", go.transform, Open("Menu"));
    }

    // ------------------------------------------------------------------ main menu

    void BuildMainMenu()
    {
        GameObject go = Menu("Menu");
        // The comic animation component sits on the canvas root, but it drives the main menu's own
        // Animator made by Menu.
        canvas.gameObject.AddComponent<UIMenuComicAnimation>().animator = go.GetComponent<Animator>();

        AudioUIManager sounds = uiManager.GetComponent<AudioUIManager>();
        // Listeners run in the order given: the menu switch first, then the press sound.
        Button play = Btn("Play", go.transform, Open("LevelSelect"), sounds.PlayButtonPress);
        Translated("Label", play.transform, "play").gameObject.AddComponent<CapitalizeAllText>();
        Button store = Btn("Store", go.transform, Open("Store"), sounds.PlayButtonPress);
        Translated("Label", store.transform, "store");
        // This lambda reads the options field when clicked; BuildOptions sets it later in
        // BuildCanvas, so it is set by the time the button can be pressed. The options menu opens
        // on its Graphics page.
        Button optionsButton = Btn("Options", go.transform, Open("Options"), () => options.SetStartCurrentState("Graphics"), sounds.PlayButtonPress);
        Translated("Label", optionsButton.transform, "options");

        // result.lootbox is still null here, because BuildLootBoxMenu runs later, so both loot-box
        // calls go through lambdas that read it when clicked.
        Button lootbox = Btn("LootBoxes", go.transform, Open("LootBox"), () => result.lootbox.Refresh(), () => result.lootbox.UpdateNoLootBoxMessage(), sounds.PlayButtonPress);
        lootbox.gameObject.AddComponent<UILootboxAvailable>().uIButtonSetVisualStatus = Status(lootbox.gameObject);

        // pilotUpgrade is already built (BuildPilotMenu ran first), so its refresh method can be
        // bound directly.
        Button pilot = Btn("Pilot", go.transform, Open("Pilot"), pilotUpgrade.RefreshAllPilotUpgradeButtons, sounds.PlayButtonPress);
        UIPilotUpgradeLevelDisplay levelDisplay = pilot.gameObject.AddComponent<UIPilotUpgradeLevelDisplay>();
        levelDisplay.experienceManager = experience;
        levelDisplay.uIPilotUpgradeLevelDisplayIcon = SceneKit.RankIcon("Rank", pilot.transform);
        // The skill-point badge under the Pilot button shows the unspent count from pilotUpgrade,
        // with an image that can hide.
        UIPilotUpgradeSkillPointsDisplay points = Node("SkillPoints", pilot.transform).AddComponent<UIPilotUpgradeSkillPointsDisplay>();
        points.skillPointDisplay = Label("Count", points.transform);
        points.imageToHide = Pic("Badge", points.transform);
        points.uIPilotUpgradeController = pilotUpgrade;
        UIPilotUpgradeIconApply photo = Node("PilotPhoto", pilot.transform).AddComponent<UIPilotUpgradeIconApply>();
        photo.pilotPhotoImage = Pic("Photo", photo.transform);
        // The same button also carries a "new content" badge for icon rewards, which the photo
        // component is given.
        photo.uIPlaneNewContentAvailable = NewBadge(pilot, RewardManager.TypeOfReward.icons);

        GoToSocialURL social = go.AddComponent<GoToSocialURL>();
        Btn("Facebook", go.transform, () => social.OpenURLPage("https://www.facebook.com/AcesOfTheGreatWar"), sounds.PlayButtonPress);
        Button noAds = Btn("NoAds", go.transform);
        // The remove-ads component is added to the button's own object, and its method is bound as
        // the click listener.
        noAds.onClick.AddListener(noAds.gameObject.AddComponent<UIRemoveAdsButton>().OpenStoreToBuyNoAds);
        go.AddComponent<UIPrintVersionNumber>().textVersion = Label("Version", go.transform);

        // The game's logo is drawn per language; the news banner exists in each language
        LanguageImageController logo = Pic("Logo", go.transform).gameObject.AddComponent<LanguageImageController>();
        logo.targetImage = logo.GetComponent<Image>();
        // One logo sprite per LanguageType, so the array index is the language value.
        logo.languageSprites = SceneKit.BlankSprites((int)LanguageType.COUNT);
        LanguageObjectSwapper banner = go.AddComponent<LanguageObjectSwapper>();
        banner.englishObjects = new[] { Pic("BannerEnglish", go.transform).gameObject };
        banner.frenchObjects = new[] { Pic("BannerFrench", go.transform).gameObject };

        // Tips for the loot boxes and pilot points, once the player has some
        TutorialActivatior tips = go.AddComponent<TutorialActivatior>();
        tips.ActivateOnStart = true;
        tips.tutorialsToActivate = new[] { Tip(TutorialIdentifier.OpenLootboxMenu, lootbox), Tip(TutorialIdentifier.OpenPilotScreen, pilot) };
    }

    /// <summary>
    /// Packs a tutorial id and the RectTransform of the component's object into one
    /// activateListElement.
    /// </summary>
    static activateListElement Tip(TutorialIdentifier id, Component target)
    {
        activateListElement tip = new activateListElement();
        tip.identifier = id;
        tip.customTransform = target.GetComponent<RectTransform>();
        return tip;
    }

    // ------------------------------------------------------------------ level select

    void BuildLevelSelect()
    {
        GameObject go = Menu("LevelSelect");
        UILevelSelectPageController pages = go.AddComponent<UILevelSelectPageController>();
        // The page count and page size come from the LevelManager. MenuActions.PickMission divides
        // mission numbers by this same amountOfMissionsPerPage to find a page.
        pages.amountOfPages = levelManager.pageCount;
        pages.amountOfMissionsPerPage = levelManager.missionsPerPageCount;
        result.levelSelect = pages;

        UILevelSelectGameModeIconList icons = go.AddComponent<UILevelSelectGameModeIconList>();
        // The loop makes MissionsPerSide + 1 entries (26) per side. Indices 2, 5, 8 … 23 are
        // escort missions, where i % 3 == 2, and the others are air combat.
        for (int i = 0; i <= MissionsPerSide; i++) // element 0 is not mission 1
        {
            MissionType type = i % 3 == 2 ? MissionType.ESCORT_ALLIES : MissionType.AIR_COMBAT;
            icons.BrittishMissions.Add(type);
            icons.GermanMissions.Add(type);
        }
        pages.GameModeIconList = icons;

        // Each cell is one full reference-resolution screen, so one page fills the view.
        GameObject grid = Node("Pages", go.transform);
        grid.AddComponent<GridLayoutGroup>().cellSize = new Vector2(1920f, 1080f);
        UIButtonSnapThroughGrid snap = grid.AddComponent<UIButtonSnapThroughGrid>();
        snap.uILevelSelectPageController = pages;
        pages.pageGridObject = grid;
        pages.uIButtonSnapThroughGrid = snap;
        Button previous = Btn("PreviousPage", go.transform, snap.ScrollRight);
        Button next = Btn("NextPage", go.transform, snap.ScrollLeft);
        snap.leftButtons = new[] { Status(previous.gameObject) };
        snap.rightButtons = new[] { Status(next.gameObject) };
        // Shown when the player tries to move past a page they have not unlocked yet.
        pages.canNotProgressWarning = Label("LockedPageWarning", go.transform, "Finish the previous missions first").gameObject;

        // The page prefab's child 0 is British and child 1 is German; PickMission picks a column
        // by this child index, so the order must stay.
        GameObject page = SceneKit.UI("Page", prefabs);
        Node("British", page.transform);
        Node("German", page.transform);
        pages.pageObject = page;

        // The template for each mission button: number label, side sprites, mode icon and
        // locked/selected looks.
        GameObject buttonPrefab = SceneKit.UI("MissionButton", prefabs);
        buttonPrefab.AddComponent<Image>().sprite = SceneKit.BlankSprite();
        Button press = buttonPrefab.AddComponent<Button>();
        UILevelSelectButton button = buttonPrefab.AddComponent<UILevelSelectButton>();
        button.button = press;
        button.textNum = Label("Number", buttonPrefab.transform);
        button.britishSprite = SceneKit.BlankSprite();
        button.germanSprite = SceneKit.BlankSprite();
        button.uIButtonSetVisualStatus = Status(buttonPrefab);
        button.GameModeIcon = Pic("GameMode", buttonPrefab.transform);
        button.missionIcons = SceneKit.BlankSprites(3); // by MissionType
        // The first click listener; BuildPlaneSelect adds RefreshModel after it, so a mission
        // press selects the mission and then refreshes the hangar model.
        press.onClick.AddListener(button.SetButtonPressed);
        pages.buttonObject = buttonPrefab;

        Btn("Back", go.transform, Open("Menu"));
    }

    // ------------------------------------------------------------------ plane select (hangar)

    void BuildPlaneSelect()
    {
        // The hangar menu: it links the UI to the 3D slots and camera rig built by BuildHangar.
        GameObject go = Menu("PlaneSelect");
        UIPlaneDisplayController hangar = go.AddComponent<UIPlaneDisplayController>();
        result.hangar = hangar;
        // The mission button's second persistent call: the hangar shows (and caches) the side's plane
        result.levelSelect.buttonObject.GetComponent<Button>().onClick.AddListener(hangar.RefreshModel);
        // One store-data entry per plane of each side's hangar list, in the same order; each
        // slot's model is loaded by the controller.
        hangar.britishPlanes = HangarPlanes(BritishHangar);
        hangar.germanPlanes = HangarPlanes(GermanHangar);
        hangar.originalMaterial = SceneKit.BlankMaterial();
        hangar.uIAnimator = go.GetComponent<Animator>();
        hangar.planeUnlockManager = unlocks;
        // These arrays come from BuildHangar and have one element per slot, so they must exist
        // before this runs.
        hangar.planeModelLoaders = hangarLoaders;
        hangar.planeAnchors = planeAnchors;
        hangar.cameraParent = cameraRig;
        hangar.cameraFollow = cameraSpot;
        hangar.cameraTransform = hangarCamera.transform;
        hangar.crosshairStoreDisplay = crosshairPreview;
        hangar.planeUnlockedParticles = unlockParticles;

        // Side and mission titles
        Image title = Pic("Title", go.transform);
        // The title swaps sprite and tint by the mission's side: British in blue, German in grey.
        UIChangeSpriteBasedOnMissionTeam titleSide = title.gameObject.AddComponent<UIChangeSpriteBasedOnMissionTeam>();
        titleSide.imageRenderer = title;
        titleSide.britishType.visualSprite = SceneKit.BlankSprite();
        titleSide.germanType.visualSprite = SceneKit.BlankSprite();
        // The chained assignment turns tinting on for both sides.
        titleSide.britishType.changeTint = titleSide.germanType.changeTint = true;
        titleSide.britishType.visualColor = new Color(0.2f, 0.3f, 0.8f, 1f);
        titleSide.germanType.visualColor = new Color(0.5f, 0.5f, 0.5f, 1f);
        titleSide.textRenderer = Label("Side", title.transform);
        // The side's name is written once, by Start: on the comic loading screen, first shown after the pick
        GameObject comic = result.loadingScreen.comicLoadingScreen;
        // Added to the comic loading screen, not to this menu: that screen is first shown after
        // the side is chosen.
        UIChangeTextBasedOnMissionTeam sideText = comic.AddComponent<UIChangeTextBasedOnMissionTeam>();
        sideText.displayText = Label("Side", comic.transform);
        sideText.britishText = "British";
        sideText.germanText = "German";
        // The mission name label is translated through the LanguageManager and handed to the
        // hangar controller.
        UIDisplayMissionName missionName = go.AddComponent<UIDisplayMissionName>();
        missionName.displayText = Label("MissionName", title.transform);
        missionName.languageManager = language;
        hangar.uIDisplayMissionName = missionName;

        // Plane name, stats, arrows, start / locked buttons
        hangar.displayHolder = Node("PlaneNameHolder", go.transform);
        // The hangar gets an array holding a single name label.
        hangar.planeNameTexts = new[] { Label("PlaneName", hangar.displayHolder.transform) };
        hangar.uIPlaneStatsDisplay = StatBars(Node("Stats", go.transform).transform);
        Btn("LeftArrow", go.transform, hangar.LeftArrow);
        Btn("RightArrow", go.transform, hangar.RightArrow);
        // Start goes through the LevelManager's loading screen with "newMission".
        // MenuActions.StartMission clicks this button and can be refused when the plane is not
        // owned.
        hangar.startButton = Btn("Start", go.transform, () => levelManager.StartLoadingScreen("newMission")).gameObject;
        // Shown in place of Start for a plane the player lacks; it opens the store, and its rank
        // icon shows the level needed.
        Button locked = Btn("PlaneLocked", go.transform, hangar.OpenStoreForLockedPlane);
        hangar.planeNotUnlockedButton = locked.gameObject;
        hangar.uIPilotUpgradeLevelDisplayIcon = SceneKit.RankIcon("LevelRequired", locked.transform);
        Btn("NoAds", go.transform, hangar.OpenStoreForNoAds).gameObject.AddComponent<UIRemoveAdsButton>();
        Btn("Back", go.transform, Open("LevelSelect"));

        // Drag area that turns the hangar view through the camera's CameraFollow.
        GameObject rotate = Node("RotateArea", go.transform);
        UIPlaneRotatePlane rotatePlane = rotate.AddComponent<UIPlaneRotatePlane>();
        rotatePlane.cameraFollow = hangarCamera;
        rotatePlane.canvasScaler = scaler;

        // Customize view: paint (skins of this plane) and crosshair lists
        GameObject customize = Node("Customize", go.transform);
        // The customize button sits outside the Customize node, so it stays usable while that
        // panel is hidden.
        Button customizeButton = Btn("CustomizeButton", go.transform, hangar.GoToCustomizeView);
        Btn("ExitCustomize", customize.transform, hangar.ExitCustomizeView);
        hangar.rewardNameText = Label("RewardName", customize.transform);
        hangar.tintOfTitleBackground = Pic("RewardTitle", customize.transform);
        hangar.displayUnlockThroughtLootBoxes = Label("UnlockThroughLootBoxes", customize.transform, "Win it in loot boxes").gameObject;
        hangar.lockWarning = Pic("LockWarning", customize.transform).gameObject;

        // Switching category moves the camera and shows one scroll pane; the controller and hangar
        // hold references to each other.
        UIPlaneCategoryController categories = customize.AddComponent<UIPlaneCategoryController>();
        categories.uIPlaneDisplayController = hangar;
        hangar.uIPlaneCategoryController = categories;
        // Both panes start inactive, and the chosen category state activates one.
        GameObject paintScroll = Node("PaintScroll", customize.transform, false);
        GameObject crosshairScroll = Node("CrosshairScroll", customize.transform, false);
        UIPlaneCustomizeGrid skins = CustomizeGrid("Skins", paintScroll.transform, RewardManager.TypeOfReward.skins, true);
        UIPlaneCustomizeGrid crosshairs = CustomizeGrid("Crosshairs", crosshairScroll.transform, RewardManager.TypeOfReward.crosshairs, false);
        hangar.uIPlaneCustomizeGrid = new[] { skins, crosshairs };
        Button paintTab = Btn("PaintTab", customize.transform, categories.SetPaintState);
        Button crosshairTab = Btn("CrosshairTab", customize.transform, categories.SetCrosshairState);
        // The default view has no scroll pane or tab (null); paint and crosshair each use their
        // own camera spot, and crosshair also uses its own look target.
        categories.defaultState = Category(cameraSpot, lookAt, null, null);
        categories.paintState = Category(paintSpot, lookAt, paintScroll, paintTab);
        categories.crosshairState = Category(crosshairSpot, crosshairLook, crosshairScroll, crosshairTab);
        // The customize button badges both skins and crosshairs, and each tab badges only its own
        // type.
        hangar.uIPlaneNewContentAvailable = new[]
        {
            NewBadge(customizeButton, RewardManager.TypeOfReward.skins, RewardManager.TypeOfReward.crosshairs),
            NewBadge(paintTab, RewardManager.TypeOfReward.skins),
            NewBadge(crosshairTab, RewardManager.TypeOfReward.crosshairs)
        };
    }

    /// <summary>
    /// Turns two transforms into the camera's position and look-at targets; scroll and tab may be
    /// null, as in the default state.
    /// </summary>
    static UIPlaneCategoryController.CategoryState Category(Transform position, Transform target, GameObject scroll, Button tab)
    {
        UIPlaneCategoryController.CategoryState state = new UIPlaneCategoryController.CategoryState();
        state.cameraTargetPos = position.gameObject;
        state.cameraTargetLookat = target.gameObject;
        state.scrollToSetActive = scroll;
        state.categoryButton = tab;
        return state;
    }

    // ------------------------------------------------------------------ loot boxes

    void BuildLootBoxMenu()
    {
        // The loot-box menu: box, tap animations, flash, prize window and duplicate XP panel, all
        // under one menu.
        GameObject go = Menu("LootBox");
        UILootboxController box = go.AddComponent<UILootboxController>();
        result.lootbox = box;
        Transform t = go.transform;

        box.lootBoxCountText = Label("Count", t);
        box.LootboxBackgroundImage = Pic("Background", t);
        // Two background sprites for the box screen.
        box.LootboxBackgroundSprites = SceneKit.BlankSprites(2);
        box.noLootBoxAvailable = Label("NoLootBox", t, "No loot boxes").gameObject;
        box.NoLootboxFadeAnimator = Anim(box.noLootBoxAvailable);
        box.audioSource = Sound("XPCounter", t);

        GameObject chest = Node("LootBox3D", t);
        box.openLootBoxAnimator = Anim(chest);
        // The tap clips play on the chest's Animator before the final open clip.
        box.tapLootBoxAnimationName = new[] { "LootBox_Tap1", "LootBox_Tap2" };
        box.finalTapLootBoxAnimationName = "LootBox_Open";
        box.openBoxButton = Btn("Open", t, box.TappedLootBox);
        box.backButton = Btn("Back", t, Open("Menu"));
        Btn("BuyMore", t, box.OpenStoreToBuyALootBoxes);

        GameObject flash = Node("Flash", t);
        // The white flash clip's first and last events show and hide the white screen
        UISetCanvasActiveFromAnimation white = flash.AddComponent<UISetCanvasActiveFromAnimation>();
        white.target = Pic("White", flash.transform).gameObject;
        // Hidden until the flash clip's first event shows it. MenuActions.OpenLootBox calls
        // SetCanvasEnabled and SetCanvasDisabled itself.
        white.target.SetActive(false);
        white.disableObjectAfterAnimation = true;
        // The animation-event component sits on the chest, whose Animator plays the opening clips,
        // and it knows both the box controller and the flash's Animator.
        UILootboxAnimationEvent events = chest.AddComponent<UILootboxAnimationEvent>();
        events.uILootboxController = box;
        events.FlashAnimator = Anim(flash);
        result.lootboxEvents = events;

        // Prize window
        GameObject prize = Node("Prize", t);
        // The prize window has its own reveal Animator, separate from the chest's.
        box.prizeRevealedAnimator = Anim(prize);
        Transform p = prize.transform;
        box.itemDisplayNameText = Label("ItemName", p);
        box.itemDisplayPlaneText = Label("ItemType", p);
        box.dupilcateText = Label("DuplicateLabel", p);
        box.itemDisplayImage = Pic("Item", p);
        box.planeDisplayShine = Pic("Shine", p);
        // Shows the same RenderTexture that BuildHangar assigned to the prize rig, so the prize
        // camera's renders appear here.
        box.planeDisplayImage = Node("PlaneRender", p).AddComponent<RawImage>();
        box.planeDisplayImage.texture = prizeTexture;
        box.uILootboxRenderPlaneReward = prizeRig;
        box.imageBackground = Pic("RarityBackground", p);
        box.animatorRareity = Anim(box.imageBackground.gameObject);
        // The rarity tint is applied to these two images and to the item name label.
        box.arrayOfImagesToTint = new[] { box.imageBackground, Pic("RarityFrame", p) };
        box.arrayOfTextToTint = new[] { box.itemDisplayNameText };
        // One colour, sprite and sound per rarity: common, rare, epic, legendary.
        box.commonColor = Color.white;
        box.rareColor = new Color(0.3f, 0.5f, 1f, 1f);
        box.epicColor = new Color(0.6f, 0.2f, 0.9f, 1f);
        box.legendaryColor = new Color(1f, 0.7f, 0.1f, 1f);
        box.commonImage = SceneKit.BlankSprite();
        box.rareImage = SceneKit.BlankSprite();
        box.epicImage = SceneKit.BlankSprite();
        box.legendaryImage = SceneKit.BlankSprite();
        box.commonAudio = Sound("Common", p);
        box.rareAudio = Sound("Rare", p);
        box.epicAudio = Sound("Epic", p);
        box.legendaryAudio = Sound("Legendary", p);
        box.equipeItemButton = Btn("Equip", p, box.EquipItem);
        Btn("Close", p, box.ClosePrizeViewWindow);
        Button buyPlane = Btn("BuyPlane", p);
        // The buy-plane component is added to the button's own object and bound as its listener,
        // and the object is handed to the box controller.
        buyPlane.onClick.AddListener(buyPlane.gameObject.AddComponent<UIBuyPlaneFromLootBox>().ButtonPressed);
        box.buyPlaneButton = buyPlane.gameObject;
        box.uIPilotUpgradeLevelDisplayIconBuyPlane = SceneKit.RankIcon("LevelRequired", buyPlane.transform);

        // Duplicate: XP given back, shown on a pilot level bar
        box.duplicateObject = Node("Duplicate", p);
        // The duplicate panel shows the XP given back and a pilot level bar.
        Transform d = box.duplicateObject.transform;
        box.duplicateTextDisplay = Label("XP", d);
        box.xPEarnedDuringMissionText = Label("XPEarned", d);
        box.uIPilotUpgradeLevelDisplayIcon = SceneKit.RankIcon("Rank", d);
        box.PlayerLevelNext = Label("NextLevel", d);
        box.xPTotalEarned = Label("XPTotal", d);
        box.PlayerLevelProgressBar = Pic("Progress", d);
    }

    // ------------------------------------------------------------------ store

    void BuildStore()
    {
        // The store: a main page with product cards, plus British, German and loot-box pages, each
        // with a grid and scrolling list.
        GameObject go = Menu("Store");
        UIStoreController store = go.AddComponent<UIStoreController>();
        store.menuAnimator = go.GetComponent<Animator>();
        Transform t = go.transform;

        store.mainScrollRoot = Node("Main", t);
        // The main list scrolls through 2 pages, and each plane list through 4.
        store.uIButtonScrollThoughListMainMenu = ScrollList("MainList", store.mainScrollRoot.transform, 2);
        Btn("BritishPlanes", store.mainScrollRoot.transform, store.GoToBritishPlanes);
        Btn("GermanPlanes", store.mainScrollRoot.transform, store.GoToGermanPlanes);
        Btn("LootBoxes", store.mainScrollRoot.transform, store.GoToLootBox);
        // Remove-ads and combo are built in the scene as non-plane cards.
        store.removeAdsButton = Card(Node("RemoveAds", store.mainScrollRoot.transform), false, IAPType.RemoveAds);
        store.comboButton = Card(Node("Combo", store.mainScrollRoot.transform), false, IAPType.Combo);
        Button restore = Btn("Restore", store.mainScrollRoot.transform);
        restore.onClick.AddListener(restore.gameObject.AddComponent<RestorePurchasesController>().RestorePurchases);

        // One card template per kind, kept under the prefabs root; the store items below share it
        // and carry their own IAP type.
        GameObject planeCard = SceneKit.UI("PlaneCard", prefabs);
        Card(planeCard, true, IAPType.BristolUnlock);
        GameObject lootCard = SceneKit.UI("LootBoxCard", prefabs);
        Card(lootCard, false, IAPType.LootBoxTier1);

        store.britishRoot = Node("BritishPlanes", t);
        store.britishGrid = Node("Grid", store.britishRoot.transform);
        store.uIButtonScrollThoughListBritish = ScrollList("List", store.britishRoot.transform, 4);
        // Each side sells the four hangar planes after its first; the first planes of
        // BritishHangar and GermanHangar are not listed.
        store.britishPlanesButtons = new[]
        {
            StoreItem(planeCard, IAPType.PupUnlock, PlaneModelType.SOPWITH_PUP),
            StoreItem(planeCard, IAPType.NieuportUnlock, PlaneModelType.NIEUPORT_17),
            StoreItem(planeCard, IAPType.TriplaneUnlock, PlaneModelType.SOPWITH_TRIPLANE),
            StoreItem(planeCard, IAPType.BristolUnlock, PlaneModelType.BRISTOL)
        };
        store.germanRoot = Node("GermanPlanes", t);
        store.germanGrid = Node("Grid", store.germanRoot.transform);
        store.uIButtonScrollThoughListGerman = ScrollList("List", store.germanRoot.transform, 4);
        store.germanPlanesButtons = new[]
        {
            StoreItem(planeCard, IAPType.HalberstadtUnlock, PlaneModelType.HALBERSTADT_D_II),
            StoreItem(planeCard, IAPType.AlbatrosIUnlock, PlaneModelType.ALBATROS_I),
            StoreItem(planeCard, IAPType.AlbatrosIIUnlock, PlaneModelType.ALBATROS_II),
            StoreItem(planeCard, IAPType.AlbatrosIIIUnlock, PlaneModelType.ALBATROS_III)
        };
        store.lootboxRoot = Node("LootBoxes", t);
        store.lootboxGrid = Node("Grid", store.lootboxRoot.transform);
        // Loot-box items carry no plane (NONE) and share the loot-box card template.
        store.lootboxButtons = new[]
        {
            StoreItem(lootCard, IAPType.LootBoxTier1, PlaneModelType.NONE),
            StoreItem(lootCard, IAPType.LootBoxTier2, PlaneModelType.NONE),
            StoreItem(lootCard, IAPType.LootBoxTier3, PlaneModelType.NONE),
            StoreItem(lootCard, IAPType.LootBoxTier4, PlaneModelType.NONE)
        };
        Btn("ClosePage", t, store.CloseCurrentMenu);

        // Hidden until a purchase completes.
        store.purchaseCompleteFeedback = Label("PurchaseComplete", t, "Purchase complete").gameObject;
        store.purchaseCompleteFeedback.SetActive(false);
        store.purchaseCompleteAudio = Sound("PurchaseComplete", t);
        // Back returns to whichever menu opened the store, through the UIManager's
        // UnbreakableButtonLinker.
        Btn("Back", store.mainScrollRoot.transform, uiManager.GetComponent<UnbreakableButtonLinker>().ReturnToPreviousMenu);
    }

    /// <summary>A product card (IAPRequestController): labels, image, buy button, and stat bars for a plane.</summary>
    static IAPRequestController Card(GameObject go, bool plane, IAPType type)
    {
        // Translation keys used by the card's script text.
        go.AddComponent<LanguageScriptController>().translationKeys = new[] { "loot_boxes", "not_available" };
        IAPRequestController card = go.AddComponent<IAPRequestController>();
        card.iapType = type;
        card.priceLabel = Label("Price", go.transform);
        // Remove-ads and combo cards get no name label, and only plane cards get a nickname label.
        card.nameLabel = type == IAPType.RemoveAds || type == IAPType.Combo ? null : Label("Name", go.transform);
        card.nickNameLabel = plane ? Label("NickName", go.transform) : null;
        card.descriptionLabel = Label("Description", go.transform);
        card.displayImage = Pic("Image", go.transform);
        card.purchaseButton = Btn("Buy", go.transform, card.StartPurchase);
        // Non-plane cards get an empty array, not null, so code that loops over the bars finds
        // nothing to do.
        card.uIPlaneStatsDisplay = plane ? StatBars(go.transform) : new UIPlaneStatsDisplay[0];
        return card;
    }

    /// <summary>
    /// Describes one store entry: the card template to copy, the product and its plane.
    /// </summary>
    static UIStoreController.ItemToPurchasePlaneButton StoreItem(GameObject prefab, IAPType type, PlaneModelType plane)
    {
        UIStoreController.ItemToPurchasePlaneButton item = new UIStoreController.ItemToPurchasePlaneButton();
        item.storePlanePrefab = prefab;
        item.iAPType = type;
        item.planeModelType = plane;
        item.displayImage = SceneKit.BlankSprite();
        return item;
    }

    static UIButtonScrollThoughList ScrollList(string name, Transform parent, int pages)
    {
        GameObject go = Node(name, parent);
        UIButtonScrollThoughList list = go.AddComponent<UIButtonScrollThoughList>();
        // Each page step is one reference-resolution width, with a negative sign. The page count
        // is set by hand instead of being counted.
        list.sizeToScrollThrough = -1920f;
        list.pageCount = pages;
        list.SetPageCountManually = true;
        Button previous = Btn("Previous", go.transform, list.ScrollLeft);
        Button next = Btn("Next", go.transform, list.ScrollRight);
        list.leftButtons = new[] { Status(previous.gameObject) };
        list.rightButtons = new[] { Status(next.gameObject) };
        return list;
    }

    // ------------------------------------------------------------------ options

    void BuildOptions()
    {
        // Options is the only menu given an intro state name.
        GameObject go = Menu("Options", "Intro");
        options = go.AddComponent<UIOptionMenuController>();
        options.animator = go.GetComponent<Animator>();
        Transform t = go.transform;
        UnbreakableButtonLinker linker = uiManager.GetComponent<UnbreakableButtonLinker>();

        // Graphics page: quality, language, tutorials
        options.optionsDisplay = Node("GraphicsPage", t);
        Transform g = options.optionsDisplay.transform;
        GraphicsSettings graphics = options.optionsDisplay.AddComponent<GraphicsSettings>();
        // The buttons pass quality levels 0, 1 and 2 to GraphicsSettings.SetGraphicsSetting.
        graphics.qualityButtons = new[]
        {
            Btn("Low", g, () => graphics.SetGraphicsSetting(0)),
            Btn("Medium", g, () => graphics.SetGraphicsSetting(1)),
            Btn("High", g, () => graphics.SetGraphicsSetting(2))
        };
        // The PlaneManager is handed the graphics settings built on this page.
        planeManager.graphicsSettings = graphics;
        UISetLanguageOptions languages = options.optionsDisplay.AddComponent<UISetLanguageOptions>();
        languages.englishButton = Btn("English", g, languages.SetEnglish);
        languages.frenchButton = Btn("French", g, languages.SetFrench);
        StaticLabel(languages.englishButton.transform, LanguageType.ENGLISH);  // each language named in itself
        StaticLabel(languages.frenchButton.transform, LanguageType.FRENCH);
        result.languageOptions = languages;
        // The tutorial reset goes through the UnbreakableButtonLinker on the UIManager object.
        Btn("ResetTutorials", g, linker.ResetAllTutorials);

        // Credits: the list and its element prefabs (nothing in the game builds the list from them)
        GameObject credits = Node("Credits", g);
        // Three sample entries: a credit, a space and a translated text block.
        UICreditsController creditList = credits.AddComponent<UICreditsController>();
        creditList.ElementParent = Node("Content", credits.transform).GetComponent<RectTransform>();
        creditList.CreditElementRefrence = SceneKit.UI("CreditElement", prefabs);
        creditList.TextBlockElementRefrence = SceneKit.UI("TextBlockElement", prefabs);
        creditList.SpaceElementRefrence = SceneKit.UI("SpaceElement", prefabs);
        creditList.credits.Add(new CreditsElement { elementType = CreditsElementType.CREDIT, creditName = "A. Pilot", creditJob = "Game design" });
        creditList.credits.Add(new CreditsElement { elementType = CreditsElementType.SPACE, isSpace = true });
        creditList.credits.Add(new CreditsElement { elementType = CreditsElementType.TEXT_BLOCK, textBlockString = "Thanks for playing", translationKey = "thanks" });

        // Difficulty page: sticky aim and the difficulty mods
        options.difficultyModsDisplay = Node("DifficultyPage", t, false);
        // The difficulty and controls pages start hidden; the tab buttons switch pages through
        // GoToState.
        Transform dp = options.difficultyModsDisplay.transform;
        UIDifficultyModsPageController stickyAim = options.difficultyModsDisplay.AddComponent<UIDifficultyModsPageController>();
        stickyAim.stickyAimButton = Btn("StickyAim", dp);
        stickyAim.stickyAimButtonImage = stickyAim.stickyAimButton.GetComponent<Image>();
        stickyAim.optionOnColour = Color.white;
        stickyAim.optionOffColour = Color.gray;
        DifficultyModController mods = options.difficultyModsDisplay.AddComponent<DifficultyModController>();
        mods.totalPercentText = Label("TotalBonus", dp);
        // One button per DifficultyModType, in enum order, each with its own click sound and
        // locked/selected looks.
        mods.difficultyModButtons = new DifficultyModButton[(int)DifficultyModType.COUNT];
        for (int i = 0; i < mods.difficultyModButtons.Length; i++)
        {
            Button press = Btn("Mod" + (DifficultyModType)i, dp);
            DifficultyModButton mod = press.gameObject.AddComponent<DifficultyModButton>();
            Status(press.gameObject);
            mod.difficultyModType = (DifficultyModType)i;
            mod.difficultyModController = mods;
            mod.expericenManager = experience;
            mod.audioSource = Sound("Click", press.transform);
            // The label's translation key is the mod's enum name in lower case.
            Translated("Label", press.transform, mod.difficultyModType.ToString().ToLowerInvariant());
            press.onClick.AddListener(mod.ButtonPressed);
            mods.difficultyModButtons[i] = mod;
        }

        // Controls page: sliders and toggles, input method tabs, gamepad remapping
        options.controlsDisplay = Node("ControlsPage", t, false);
        // The sliders and toggles are handed to UIControlsPageController, and both invert toggles
        // play its invert sound.
        Transform c = options.controlsDisplay.transform;
        UIControlsPageController controls = options.controlsDisplay.AddComponent<UIControlsPageController>();
        controls.sensitivitySlider = Node("Sensitivity", c).AddComponent<Slider>();
        controls.contextJoystickResetSpeed = Node("JoystickResetSpeed", c).AddComponent<Slider>();
        controls.horizontalInvertToggle = Node("InvertHorizontal", c).AddComponent<Toggle>();
        controls.verticalInvertToggle = Node("InvertVertical", c).AddComponent<Toggle>();
        controls.horizontalInvertToggle.onValueChanged.AddListener(controls.PlayerInvertSound);
        controls.verticalInvertToggle.onValueChanged.AddListener(controls.PlayerInvertSound);
        controls.controlSchemeToggle = Node("SimulatorControls", c).AddComponent<Toggle>();
        controls.contextFixedJoystick = Node("FixedJoystick", c).AddComponent<Toggle>();
        controls.contextFixedJoystick.onValueChanged.AddListener(controls.OnFixedJoystickToggle);
        controls.audioSource = Sound("Toggle", c);
        // The input-method tabs switch PlayerInputManager's input, which lives in the gameplay scene: not wired here
        controls.touchInput = InputTab("Touch", c);
        // Each tab pairs a button with a hidden settings node.
        controls.tiltInput = InputTab("Tilt", c);
        controls.gamepadInput = InputTab("Gamepad", c);
        // Kept in a field for the tutorial menu, which needs the remapping panel.
        controllerMapping = options.controlsDisplay.AddComponent<UIControllerMapping>();
        controllerMapping.remappingMenu = Node("GamepadRemapping", c, false);

        options.optionsButton = Btn("GraphicsTab", t, () => options.GoToState("Graphics"));
        // The difficulty tab also refreshes all mod buttons after switching page.
        options.difficultyButton = Btn("DifficultyTab", t, () => options.GoToState("Difficulty"), mods.RefreshAll);
        options.controlsButton = Btn("ControlsTab", t, () => options.GoToState("Controls"));
        Translated("Label", Btn("Back", t, linker.ReturnToPreviousMenu, uiManager.GetComponent<AudioUIManager>().PlayBackButtonPress).transform, "back");

    }

    /// <summary>
    /// Labels a language button with "language_name" in that button's own language, whatever
    /// language is chosen.
    /// </summary>
    static void StaticLabel(Transform button, LanguageType language)
    {
        LanguageStaticTextController label = Label("Label", button).gameObject.AddComponent<LanguageStaticTextController>();
        label.targetLabel = label.GetComponent<Text>();
        label.translationKey = "language_name";
        label.language = language;
    }

    /// <summary>
    /// Makes the tab button and its inactive settings panel for one input method.
    /// </summary>
    static UIControlsPageController.InputType InputTab(string name, Transform parent)
    {
        UIControlsPageController.InputType tab = new UIControlsPageController.InputType();
        tab.optionsButton = Btn(name + "Tab", parent);
        tab.contextControls = Node(name + "Settings", parent, false);
        return tab;
    }

    // ------------------------------------------------------------------ daily reward

    void BuildDailyReward()
    {
        // The daily reward window: seven days of rewards and a day-icon prefab.
        GameObject go = Menu("DailyReward");
        UIDailyRewardSystem daily = go.AddComponent<UIDailyRewardSystem>();
        result.dailyReward = daily;
        // Day by day: 50 XP, 1 box, 100 XP, 1 box, 150 XP, 2 boxes, 3 boxes. Day index 6 is even
        // but not below 6, so it is a loot box.
        int[] values = { 50, 1, 100, 1, 150, 2, 3 };
        for (int i = 0; i < values.Length; i++)
        {
            DailyReward reward = new DailyReward();
            reward.rewardType = i % 2 == 0 && i < 6 ? DailyRewardType.EXPERIENCE : DailyRewardType.LOOTBOX;
            reward.value = values[i];
            // Suffix shown after the value: "XP" for experience, "x" for a loot-box count.
            reward.TextToAdd = reward.rewardType == DailyRewardType.EXPERIENCE ? "XP" : "x";
            reward.RewardIcon_Small = SceneKit.BlankSprite();
            daily.rewardList.Add(reward);
        }
        // The notifier on the loading screen built first in BuildCanvas.
        daily.LoadingScreen = loadingNotify;
        daily.rewardIconContainer = Node("Days", go.transform).GetComponent<RectTransform>();
        daily.DisplayPageAnimator = Anim(Node("TodaysReward", go.transform));
        daily.TodaysRewardText = Label("Text", daily.DisplayPageAnimator.transform);
        daily.TodaysRewardIcon = Pic("Icon", daily.DisplayPageAnimator.transform);
        // Closing shows the level-up popup if the reward levelled the pilot up, then the main menu
        daily.Okay = Btn("Okay", go.transform, daily.showLevelUpScreen, daily.PlayOutro);

        // The template for one day's icon; its XP and loot-box labels start hidden.
        GameObject icon = SceneKit.UI("DayIcon", prefabs);
        UIDailyRewardIcon day = icon.AddComponent<UIDailyRewardIcon>();
        day.animator = Anim(icon);
        day.DisplayImage = Pic("Image", icon.transform);
        day.DisplayValueXP = Label("XP", icon.transform);
        day.DisplayValueXP.gameObject.SetActive(false);
        day.DisplayValueLootBox = Label("LootBoxes", icon.transform);
        day.DisplayValueLootBox.gameObject.SetActive(false);
        day.DisplayDay = Label("Day", icon.transform);
        day.DisplayDay.gameObject.AddComponent<LanguageScriptController>().translationKeys = new[] { "day" };
        daily.rewardIconObject = icon;
    }

    // ------------------------------------------------------------------ first-run tutorial and tutorial popup

    void BuildTutorialMenu()
    {
        // The first-run tutorial slideshow. It needs the options controller, the controller
        // mapping and the loading screen, so it is built after those.
        GameObject go = Menu("Tutorial");
        TutorialReset reset = go.AddComponent<TutorialReset>();
        result.tutorial = reset;
        reset.optionMenuController = options;
        reset.controllerMapping = controllerMapping;
        reset.loadingState = result.loadingScreen.gameObject;

        // Page 0 has two animated panels, and page 1 has one plus the language, done and gamepad
        // buttons.
        TutorialPageActivator first = TutorialPage("Page1", go.transform, true, 0, "Controls", "Shooting");
        TutorialPageActivator last = TutorialPage("Page2", go.transform, false, 1, "Missions");
        first.nextTutorialPage = last.gameObject;
        last.prevTutorialPage = first.gameObject;
        Btn("English", last.transform, last.SetLanuageFromTutorialEnglish);
        Btn("French", last.transform, last.SetLanuageFromTutorialFrench);
        Btn("Done", last.transform, reset.ActivateOutroAnimation);
        Btn("Gamepad", last.transform, reset.ShowGamepadMappingScreen);
        // The remapping panel's close button, wired to the hidden slideshow (UnbreakableButtonLinker.CloseGamepadMappingScreen
        // looks for an active TutorialReset and finds none once ShowGamepadMappingScreen has hidden it)
        Btn("CloseRemapping", controllerMapping.remappingMenu.transform, reset.hideGamepadMappingScreen);
        // Only the first page starts visible; the next button switches pages.
        last.gameObject.SetActive(false);
        reset.tutorialPages = new[] { first, last };
    }

    /// <summary>
    /// Builds one tutorial page whose panels each raise an event back to the page. It reads
    /// result.languageOptions, randomFact, result.loadingScreen and result.dailyReward, so those
    /// must already be built.
    /// </summary>
    TutorialPageActivator TutorialPage(string name, Transform parent, bool isFirst, int number, params string[] panels)
    {
        GameObject go = Node(name, parent);
        TutorialPageActivator page = go.AddComponent<TutorialPageActivator>();
        page.isFirstPage = isFirst;
        page.pageNumber = number;
        page.tutorialAnimations = new Animator[panels.Length];
        for (int i = 0; i < panels.Length; i++)
        {
            GameObject panel = Node(panels[i], go.transform);
            page.tutorialAnimations[i] = Anim(panel);
            panel.AddComponent<TutorialActivateEvent>().Page = page;
        }
        Button next = Btn("Next", go.transform, page.AdvanceTutorial);
        // On a later page, the Next button is switched off when the page ends; the first page has
        // nothing to switch off.
        page.ObjeectsToDeactivateOnEndOfPage = isFirst ? new GameObject[0] : new[] { next.gameObject };
        if (!isFirst)
            Btn("Previous", go.transform, page.prevPage);
        page.uISetLanguageOptions = result.languageOptions;
        page.uILoadingScreenRandomFact = randomFact;
        page.loadLevelAdfterAnimation = result.loadingScreen;
        page.uIDailyRewardSystem = result.dailyReward;
        return page;
    }

    /// <summary>
    /// The tutorial popup layer is built active and is not a menu. Its TutorialManager highlights
    /// targets and blocks input through these images.
    /// </summary>
    void BuildTutorialPopup()
    {
        GameObject layer = Node("Tutorials", canvas);
        TutorialManager manager = layer.AddComponent<TutorialManager>();
        manager.TutorialElements = GameData.Tutorials();
        // Two highlight shapes.
        manager.HighlightShapes = SceneKit.BlankSprites(2);
        manager.Highlighter = Pic("Highlighter", layer.transform).rectTransform;
        manager.Blocker = Pic("Blocker", layer.transform).gameObject;

        GameObject go = Node("Popup", layer.transform);
        TutorialPopupController popup = go.AddComponent<TutorialPopupController>();
        popup.animator = Anim(go);
        popup.tutorialTextObject = Label("Text", go.transform);
        popup.TutorialParent = layer.GetComponent<RectTransform>();
        // The arrow images in order: up, down, left, right.
        popup.ArrowList = new[] { Pic("ArrowUp", go.transform), Pic("ArrowDown", go.transform), Pic("ArrowLeft", go.transform), Pic("ArrowRight", go.transform) };
        // Closing plays the outro (once the intro has played), whose end event lets the next tip come
        Btn("Close", go.transform, popup.ClosePopup);
        // The manager shows tips through this popup, which is also exposed in result.
        manager.popup = popup;
        result.tutorialPopup = popup;
    }
}
