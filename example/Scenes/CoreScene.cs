/*
 * Builds the core gameplay scene in code and keeps the handles the host needs in CoreScene.Last.
 * CoreScene.Build runs one CoreBuilder, whose Build makes the plane prefabs, then the managers,
 * camera, player and UI, and finally the manager references. Each top-level object is made through
 * Root, which records it in roots, and all of them are switched on together at the end of Build.
 * The fields of CoreBuilder carry components from one step to the next, so the order matters:
 * BuildUI reads the player's controllers set in BuildPlayer, and WireManagers reads the banner and
 * result screen that BuildUI put in the result object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The core gameplay scene (build index 1, "CORE"): the managers, the player's plane, the main camera, the pools
/// with their prefabs, the controls of the three input methods (touch, tilt, gamepad), the HUD, the pause, options,
/// victory and game-over menus, the tutorial popup and the loading screen. A mission scene is loaded on top of it. Every scene carries its own managers: the menu's
/// are destroyed when this scene loads (the managers read the saved progress in their Start and LevelManager keeps
/// the chosen mission in static fields). Only the music object is kept across loads (DontDestoryOnlyOneInstance:
/// the copy each later scene brings is destroyed).
/// Objects are built inactive and switched on at the end, so that their Awake sees the inspector values.
/// </summary>
public static class CoreScene
{
    /// <summary>Objects of the last core scene built, for the example program and the tests.</summary>
    public static CoreObjects Last { get; private set; }

    /// <summary>
    /// Each call builds a whole new scene and replaces Last, so older handles belong to the
    /// previous scene.
    /// </summary>
    public static void Build()
    {
        Last = new CoreBuilder().Build();
    }
}

/// <summary>What the host reaches in the core scene (the player's fingers and eyes).</summary>
public class CoreObjects
{
    /// <summary>
    /// The player's root object. The host reads its model, position and health from it.
    /// </summary>
    public GameObject playerPlane;
    /// <summary>
    /// The touch canvas's shoot button, not the tilt canvas's one. Fly presses it directly with
    /// pointer events.
    /// </summary>
    public TouchInputHoldableButton shootButton;
    /// <summary>
    /// The pause button is on the HUD; the others are on the pause and options canvases.
    /// </summary>
    public Button pauseButton, resumeButton, optionsButton, touchControlsTab, optionsBackButton, pauseMenuButton;
    /// <summary>
    /// The floating joystick's moveable zone, 960 × 1080 pixels over the left half of the screen.
    /// </summary>
    public RectTransform joystickZone;
    public TutorialPopupController tutorialPopup;
    /// <summary>
    /// Continue and level-up close are on the victory canvas; the kill-cam skip is on the
    /// ClearGameplay canvas.
    /// </summary>
    public Button victoryContinueButton, skipKillCamButton, levelUpCloseButton;
    public Button gameOverMenuButton;
    /// <summary>
    /// The victory canvas's controller. Its animator's "Victory_Intro" state is what CountResults
    /// waits on.
    /// </summary>
    public UIResultScreenController resultScreen;
    /// <summary>
    /// The mission banner. Program's WatchMission reads its label and animator every frame.
    /// </summary>
    public UINotificationController notification;
}

/// <summary>
/// Builds one core scene. roots and result accumulate across its steps, and components are passed
/// between steps through its fields.
/// </summary>
class CoreBuilder
{
    /// <summary>
    /// Used as the size of every canvas and as the touch and tilt reference resolution, so all UI
    /// positions here are in 1920 × 1080 pixels.
    /// </summary>
    static readonly Vector2 ScreenSize = new Vector2(1920f, 1080f);
    /// <summary>
    /// The player's starting height. The camera sits 4 units above it.
    /// </summary>
    const float Altitude = 800f;

    /// <summary>
    /// Every top-level object, in creation order. Build activates them in that order.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    readonly CoreObjects result = new CoreObjects();
    /// <summary>
    /// Made first in Build, because the managers, the player and the UI all take prefabs from it.
    /// </summary>
    PlanePrefabs prefabs;

    // Managers
    LevelManager levelManager;
    MissionManager missionManager;
    PlaneManager planeManager;
    ExperienceManager experienceManager;
    GameManager gameManager;
    TutorialManager tutorialManager;
    /// <summary>
    /// PlayerInputManager and the three input implementations share one object. BuildControls gives
    /// each implementation its own canvas.
    /// </summary>
    PlayerInputManager inputManager;
    TouchInputImplementation touchInput;
    TiltInputImplementation tiltInput;
    ControllerInputImplementation controllerInput;
    GraphicsSettings graphicsSettings;
    /// <summary>
    /// Switches the HUD, control and tutorial canvases on at start and the menus off after init.
    /// Its lists are filled in BuildUI.
    /// </summary>
    CanvasActivator canvasActivator;
    UIManager uiManager;

    // Scene objects
    Camera mainCamera;
    /// <summary>
    /// Given to MissionManager in WireManagers.
    /// </summary>
    CameraFollowController cameraFollow;
    GameObject player;
    PlaneMovementController playerMovement;
    PlaneShootingController playerShooting;
    PlaneManeuverController playerManeuvers;
    PlaneFormationController playerFormation;
    HealthController playerHealth;

    // Canvases
    GameObject hud, touchCanvas, tiltCanvas, controllerCanvas, optionsMenu, pauseMenu, clearGameplay, victoryMenu, gameOverMenu, tutorialCanvas, loadingScreen;
    /// <summary>
    /// Shared by the swipe area and the joystick, which both convert screen pixels with it.
    /// </summary>
    CanvasScaler touchScaler;
    UIThrottleController throttle;
    CrosshairController crosshair;
    /// <summary>
    /// Index 0 is the left button and index 1 the right, matching the formation's wingman slots.
    /// </summary>
    UIWingmanButton[] wingmanButtons = new UIWingmanButton[2];
    GameObject outOfBoundsDisplay;
    Text outOfBoundsLabel;
    Animator criticalHitAnimator;
    ObjectPool xpDisplayPool;
    UILootboxController lootbox;
    /// <summary>
    /// Created in BuildVictory and then listed in BuildUI for turning off after init. BuildUI calls
    /// BuildVictory before it builds that list.
    /// </summary>
    GameObject levelUpPanel;

    public CoreObjects Build()
    {
        // The prefabs must exist before the managers, player and UI take from them.
        prefabs = PlanePrefabs.Build();

        Root("GoogleAnalytics").AddComponent<GoogleAnalyticsV4>();
        Root("TimeManager").AddComponent<TimeManager>();
        // The steps run in this order because later ones read what earlier ones stored. For
        // example, BuildVictory needs planeManager.planeTypeInfo from BuildManagers.
        BuildManagers();
        BuildCamera();
        BuildPlayer();
        BuildUI();
        // Runs after BuildUI because it needs the banner, the result screen and the graphics
        // settings.
        WireManagers();

        // Activation follows the order of the roots list, so managers are switched on before the
        // camera, player and UI.
        foreach (GameObject go in roots)
            go.SetActive(true);
        return result;
    }

    // ------------------------------------------------------------------ managers

    void BuildManagers()
    {
        // LevelManager gets both scene indexes so that it can load either the core scene or the
        // menu.
        levelManager = Root("LevelManager").AddComponent<LevelManager>();
        levelManager.CORESceneIndex = Scenes.CoreIndex;
        levelManager.menuSceneIndex = Scenes.MenuIndex;

        LanguageManager language = Root("LanguageManager").AddComponent<LanguageManager>();
        language.languageDictionaryFile = SceneKit.Data("Translations.xml");

        // The music object plays a looping clip. DontDestoryOnlyOneInstance keeps it across scene
        // loads.
        GameObject music = Root("MusicManager");
        AudioSource musicSource = music.AddComponent<AudioSource>();
        musicSource.loop = true;
        musicSource.clip = new AudioClip("GameplayMusic");
        music.AddComponent<MusicManager>().musicSource = musicSource;
        music.AddComponent<DontDestoryOnlyOneInstance>();

        AdsManager ads = Root("AdsManager").AddComponent<AdsManager>();
        ads.androidID = "1234567";
        ads.iOSID = "1234568";
        ads.dontPlayAdsBeforeLevelNum = 3;
        ads.alwaysPlayAdsAfterLevelNum = 10;

        gameManager = Root("GameManager").AddComponent<GameManager>();
        Root("SetMissionTeam").AddComponent<SetMissionTeam>();
        Root("PlaneTrackingManager").AddComponent<PlaneTrackingManager>();
        // The reward table is filled from GameData onto the new RewardManager.
        GameData.FillRewards(Root("RewardManager").AddComponent<RewardManager>());

        // Pools (TrackPlanePool is found by name; its icons are UI, placed in screen pixels)
        planeManager = Root("PlaneManager").AddComponent<PlaneManager>();
        // The effects and plane pools get no random prefabs, so Pool gives them an empty array.
        planeManager.effectsObjectPool = Pool("EffectsPool", null);
        planeManager.planeObjectPool = Pool("PlanePool", null);
        planeManager.aiPathPool = Pool("AIPathPool", prefabs.aiPaths);
        // The maneuver pool holds the loop and split-S maneuvers, the same two prefabs given to
        // the player's swipe maneuvers.
        planeManager.maneuverPool = Pool("ManeuverPool", new[] { prefabs.loopManeuver, prefabs.splitSManeuver });
        GameObject trackPool = Root("TrackPlanePool");
        // Sized to the screen so that the pooled icons' anchored positions are screen pixels.
        trackPool.AddComponent<RectTransform>().sizeDelta = ScreenSize;
        trackPool.AddComponent<ObjectPool>().prefabs = new[] { prefabs.trackIcon };

        // The AI plane prefab, model prefabs and XML data that PlaneManager uses to spawn and set
        // up planes.
        planeManager.aiPrefab = prefabs.aiPlane;
        planeManager.planeModelPrefabs = prefabs.models;
        planeManager.planeStatsXML = SceneKit.Data("PlaneStats.xml");
        planeManager.planeValuesXML = SceneKit.Data("PlaneValues.xml");
        // 100 score and 10 experience are the base values for an AI plane.
        planeManager.baseAIScore = 100;
        planeManager.baseAIExperience = 10;
        planeManager.planeTypeInfo = GameData.PlaneTypes();

        // The ExperienceManager object also carries its translation keys and the plane unlock
        // manager, which points back at the same ExperienceManager.
        GameObject xp = Root("ExperienceManager");
        experienceManager = xp.AddComponent<ExperienceManager>();
        experienceManager.xPAwards = GameData.XPAwards();
        experienceManager.difficultyMods = GameData.DifficultyMods();
        xp.AddComponent<LanguageScriptController>().translationKeys = GameData.XPTranslationKeys();
        PlaneUnlockManager unlocks = xp.AddComponent<PlaneUnlockManager>();
        unlocks.experienceManager = experienceManager;
        unlocks.planesToUnlock = GameData.PlaneUnlocks();

        // Its references are set later, by BuildGameOver and WireManagers.
        missionManager = Root("MissionManager").AddComponent<MissionManager>();

        // One object carries the input manager and all three input methods. PlayerInputManager
        // shows only the active method's canvas.
        GameObject input = Root("PlayerInputManager");
        inputManager = input.AddComponent<PlayerInputManager>();
        touchInput = input.AddComponent<TouchInputImplementation>();
        tiltInput = input.AddComponent<TiltInputImplementation>();
        controllerInput = input.AddComponent<ControllerInputImplementation>();
    }

    ObjectPool Pool(string _name, GameObject[] _randomPrefabs)
    {
        ObjectPool pool = Root(_name).AddComponent<ObjectPool>();
        // A null list becomes an empty array, so a pool never holds a null prefab list.
        pool.prefabs = _randomPrefabs ?? new GameObject[0];
        return pool;
    }

    // ------------------------------------------------------------------ camera and player

    void BuildCamera()
    {
        GameObject go = Root("Main Camera");
        // The "MainCamera" tag is what Unity's Camera.main looks up.
        go.tag = "MainCamera";
        // The camera starts 16 units behind and 4 units above the player's start point, tilted 8°
        // down.
        go.transform.position = new Vector3(0f, Altitude + 4f, -16f);
        go.transform.rotation = Quaternion.Euler(8f, 0f, 0f);
        mainCamera = go.AddComponent<Camera>();
        mainCamera.fieldOfView = 60f;
        // A 60° field of view, with nothing drawn beyond 2000 units.
        mainCamera.farClipPlane = 2000f;
        go.AddComponent<Animator>();
        cameraFollow = go.AddComponent<CameraFollowController>();
        CameraParticleEffects cloudEffects = go.AddComponent<CameraParticleEffects>();
        // Cloud fog particles on a child 2 units in front of the camera, handed to
        // CameraParticleEffects.
        cloudEffects.cloudParticles = new[] { PlanePrefabs.Child("CloudFog", go.transform, new Vector3(0f, 0f, 2f)).AddComponent<ParticleSystem>() };
    }

    void BuildPlayer()
    {
        player = Root("PlayerPlane");
        player.transform.position = new Vector3(0f, Altitude, 0f);
        Transform display;
        // The shared plane setup adds the movement, shooting, maneuver, health and effects
        // components that are fetched just below.
        PlanePrefabs.AddPlaneComponents(player, prefabs, out display);
        playerMovement = player.GetComponent<PlaneMovementController>();
        playerShooting = player.GetComponent<PlaneShootingController>();
        playerManeuvers = player.GetComponent<PlaneManeuverController>();
        playerHealth = player.GetComponent<HealthController>();
        // Sets the health controller's kill height to 300. Program's Steer climbs whenever the
        // plane is below 500.
        playerHealth.killPlaneYPosition = 300f;

        // The input controller's pulse strengths are 0.2 when shooting and 0.5 when hit. A down
        // swipe uses the split-S prefab and an up swipe uses the loop.
        PlayerInputController controller = player.AddComponent<PlayerInputController>();
        controller.shootingPulseStrength = 0.2f;
        controller.hitPulseStrength = 0.5f;
        controller.downSwipeManeuverPrefab = prefabs.splitSManeuver;
        controller.upSwipeManueverPrefab = prefabs.loopManeuver;

        player.AddComponent<PlayerCameraController>();
        PlayerOutOfBoundsController outOfBounds = player.AddComponent<PlayerOutOfBoundsController>();
        // The out-of-bounds controller gets a 10-second duration. Its display is set in BuildHUD.
        outOfBounds.outOfBoundsDuration = 10f;
        player.AddComponent<GrabBombController>(); // editor debug key b: the gravity bomb

        // Wingman slots left and right behind the player (trigger volumes that notice allies)
        playerFormation = player.AddComponent<PlaneFormationController>();
        // Two slots: index 0 on the left at x −18 and index 1 on the right at x +18, both 12 units
        // behind the player, with 20-unit trigger spheres. BuildHUD later links each slot to its
        // wingman button.
        playerFormation.wingmanControllers = new PlaneWingmanAreaController[2];
        for (int i = 0; i < 2; i++)
        {
            GameObject area = PlanePrefabs.Child(i == 0 ? "WingmanAreaLeft" : "WingmanAreaRight", player.transform, new Vector3(i == 0 ? -18f : 18f, 0f, -12f));
            area.layer = PlanePrefabs.PlaneTagLayer;
            area.AddComponent<SphereCollider>().radius = 20f;
            PlaneWingmanAreaController wingman = area.AddComponent<PlaneWingmanAreaController>();
            wingman.movementController = playerMovement;
            playerFormation.wingmanControllers[i] = wingman;
        }

        // Hiding in clouds: the wing and tail colliders tell PlaneHiddenController on the plane's root
        PlaneHiddenController hidden = player.AddComponent<PlaneHiddenController>();
        hidden.planeEffectsController = player.GetComponent<PlaneEffectsController>();
        hidden.planeAudioController = player.GetComponent<PlaneAudioController>();
        // Two 3-unit colliders: the wing one at the plane's centre and the tail one 4 units
        // behind. isWingCollider is true only for the first.
        for (int i = 0; i < 2; i++)
        {
            GameObject cloudCollider = PlanePrefabs.Child(i == 0 ? "WingCloudCollider" : "TailCloudCollider", player.transform, new Vector3(0f, 0f, i == 0 ? 0f : -4f));
            cloudCollider.layer = PlanePrefabs.PlaneTagLayer;
            cloudCollider.AddComponent<SphereCollider>().radius = 3f;
            cloudCollider.AddComponent<PlaneCloudCollisionController>().isWingCollider = i == 0;
        }

        PlaneEffectsController effects = player.GetComponent<PlaneEffectsController>();
        // One cloud-burst prefab is made here and shared with the AI plane prefab, so both kinds
        // of plane use the same object.
        effects.cloudBurstPrefab = CloudBurstPrefab();
        // The damage materials array holds one blank material.
        effects.damageMaterials = new[] { SceneKit.BlankMaterial() };   // the damage shader (_Cutoff)
        prefabs.aiPlane.GetComponent<PlaneEffectsController>().cloudBurstPrefab = effects.cloudBurstPrefab;

        result.playerPlane = player;
    }

    GameObject CloudBurstPrefab()
    {
        // Parented under the prefab holder, as the other prefabs are.
        GameObject go = PlanePrefabs.Prefab("CloudBurst", prefabs.holder);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleSystemRenderer>();
        go.AddComponent<ParticleBurstSetMaterial>();
        return go;
    }

    // ------------------------------------------------------------------ UI

    void BuildUI()
    {
        // Ten of the canvases are made before the steps that fill them. The loading screen makes
        // its own canvas in BuildLoadingScreen.
        hud = Canvas("HUD");
        touchCanvas = Canvas("TouchControls");
        tiltCanvas = Canvas("TiltControls");
        controllerCanvas = Canvas("ControllerControls");
        optionsMenu = Canvas("Options");
        pauseMenu = Canvas("Pause");
        clearGameplay = Canvas("ClearGameplay");
        victoryMenu = Canvas("Victory");
        gameOverMenu = Canvas("GameOver");
        tutorialCanvas = Canvas("TutorialCanvas");

        BuildControls();
        BuildHUD();
        BuildPause();
        BuildOptions();
        BuildVictory();
        BuildGameOver();
        BuildTutorial();
        BuildLoadingScreen();

        uiManager = Root("UIManager").AddComponent<UIManager>();
        // UIManager starts in the HUD state.
        uiManager.currentState = "HUD";
        // Only these six canvases are menus. The control canvases, the tutorial canvas and the
        // loading screen are not switched by UIManager.
        uiManager.menus = new[]
        {
            Menu("HUD", hud),
            Menu("Pause", pauseMenu),
            Menu("Options", optionsMenu),
            Menu("ClearGameplay", clearGameplay),
            Menu("Victory", victoryMenu),
            Menu("GameOver", gameOverMenu),
        };

        canvasActivator = Root("CanvasActivator").AddComponent<CanvasActivator>();
        // The HUD, the three control canvases and the tutorial canvas are switched on. The menus
        // and the level-up panel are turned off after init.
        canvasActivator.canvasesToActivate = new[] { hud, touchCanvas, tiltCanvas, controllerCanvas, tutorialCanvas };
        canvasActivator.ObjectToTurnOffAfterInit = new List<GameObject> { pauseMenu, optionsMenu, clearGameplay, victoryMenu, gameOverMenu, levelUpPanel };
    }

    static UIManager.UIMenu Menu(string _name, GameObject _object)
    {
        UIManager.UIMenu menu = new UIManager.UIMenu();
        menu.name = _name;
        menu.menuObject = _object;
        // Reads the canvas's Animator, so that component must already be on it when BuildUI
        // reaches this line.
        menu.introAnimator = _object.GetComponent<Animator>();
        // For example, "Victory" gives "Victory_Intro", the state CountResults waits for.
        menu.introStateName = _name + "_Intro";
        return menu;
    }

    /// <summary>
    /// The controls. Shared by the three input methods and shown with the HUD: the throttle slider and the swipe
    /// area. Each method's own canvas (PlayerInputManager shows only the active one): touch (floating joystick and
    /// buttons), tilt (buttons and the reset-tilt button) and gamepad (the "controller lost" notice).
    /// </summary>
    void BuildControls()
    {
        // The touch canvas's scaler works at the 1920 × 1080 reference resolution.
        touchScaler = touchCanvas.AddComponent<CanvasScaler>();
        touchScaler.referenceResolution = ScreenSize;

        // The swipe area sits on the HUD's right side: centred at (1440, 700), 960 × 760 pixels,
        // with a 120-pixel minimum swipe.
        UISwipeController swipe = UI("SwipeArea", hud.transform, new Vector2(1440f, 700f), new Vector2(960f, 760f)).AddComponent<UISwipeController>();
        swipe.minimumSwipeDistance = 120f;
        swipe.canvasScaler = touchScaler;

        // Throttle slider, moved to the right side (touch, gamepad) or the left (tilt)
        GameObject throttleObject = UI("Throttle", hud.transform, new Vector2(1800f, 400f), new Vector2(120f, 500f));
        Slider slider = throttleObject.AddComponent<Slider>();
        slider.value = 0.5f;
        throttle = throttleObject.AddComponent<UIThrottleController>();
        throttle.slider = slider;
        // A neutral speed of 0.5 matches the slider's starting value. With snapping on, the
        // throttle is given a 3-second activity timeout.
        throttle.neutralSpeed = 0.5f;
        throttle.playerMovement = playerMovement;
        throttle.planeFormationController = playerFormation;
        throttle.snapToDifferentSpeeds = true;
        throttle.activityTimeout = 3f;
        UISetLocationOfObject location = throttleObject.AddComponent<UISetLocationOfObject>();
        location.rectTransform = throttleObject.GetComponent<RectTransform>();
        location.rightSide.position = new Vector2(1800f, 400f);
        location.rightSide.widthHeigth = new Vector2(120f, 500f);
        location.rightSide.AnchorMin = new Vector2(1f, 0f);
        location.rightSide.AnchorMax = new Vector2(1f, 0f);
        location.leftSide.position = new Vector2(120f, 400f);
        location.leftSide.widthHeigth = new Vector2(120f, 500f);
        location.leftSide.AnchorMin = new Vector2(0f, 0f);
        location.leftSide.AnchorMax = new Vector2(0f, 0f);

        // Touch: floating joystick on the left half of the screen, buttons on the right
        GameObject joystickObject = UI("Joystick", touchCanvas.transform, new Vector2(480f, 540f), new Vector2(960f, 1080f));
        RectTransform zoneMoveable = UI("TouchZoneMoveable", joystickObject.transform, Vector2.zero, new Vector2(960f, 1080f)).GetComponent<RectTransform>();
        RectTransform zoneFixed = UI("TouchZoneFixed", joystickObject.transform, new Vector2(-230f, -290f), new Vector2(400f, 400f)).GetComponent<RectTransform>();
        RectTransform fixedTarget = UI("FixedJoystickTarget", joystickObject.transform, new Vector2(-230f, -290f), new Vector2(10f, 10f)).GetComponent<RectTransform>();
        RectTransform joystickParent = UI("JoystickParent", joystickObject.transform, new Vector2(-230f, -290f), new Vector2(200f, 200f)).GetComponent<RectTransform>();
        joystickParent.gameObject.AddComponent<Image>().sprite = SceneKit.BlankSprite();
        RectTransform knob = SceneKit.Picture("Knob", joystickParent).rectTransform;
        UIJoystickController joystick = joystickObject.AddComponent<UIJoystickController>();
        joystick.joystickResetSpeed = 300f;
        joystick.touchZoneMoveable = zoneMoveable;
        joystick.touchZoneFixed = zoneFixed;
        joystick.joystickDisplay = knob;
        joystick.joystickParent = joystickParent;
        joystick.joystickFixedTarget = fixedTarget;
        // A straight 0-to-1 ramp curve, so the joystick's response follows the drag distance
        // directly.
        joystick.rampCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        joystick.canvasScaler = touchScaler;
        // A maximum drag of 65 pixels, the same scale Program's JoystickOffset uses.
        joystick.maxMovement = 65f;
        result.joystickZone = zoneMoveable;
        // PlaneMovementController reads the same joystick that the touch input reads.
        playerMovement.joystickController = joystick;

        // The shoot button is created first, kept for the host, and placed first in the touch
        // button list.
        result.shootButton = HoldableButton(touchCanvas, "ShootButton", new Vector2(1650f, 180f), PlayerInputButtonType.GAMEPLAY_SHOOT);
        touchInput.InputCanvas = touchCanvas;
        touchInput.joystickController = joystick;
        touchInput.swipeController = swipe;
        touchInput.uIThrottleController = throttle;
        // The six touch buttons. The two squad areas pass their pointer events on to the swipe
        // area, and the pause area does not.
        touchInput.buttonControllers = new[]
        {
            result.shootButton,
            HoldableButton(touchCanvas, "ReloadButton", new Vector2(1500f, 120f), PlayerInputButtonType.GAMEPLAY_RELOAD),
            HoldableButton(touchCanvas, "BulletTimeButton", new Vector2(1650f, 360f), PlayerInputButtonType.GAMEPLAY_BULLETTIME),
            TouchArea("SquadLeftButton", new Vector2(100f, 600f), PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT, swipe),
            TouchArea("SquadRightButton", new Vector2(1820f, 600f), PlayerInputButtonType.GAMEPLAY_SQUAD_RIGHT, swipe),
            TouchArea("PauseButton", new Vector2(1850f, 1020f), PlayerInputButtonType.GAMEPLAY_PAUSE, null),
        };

        // Tilt: the same buttons; steering from the accelerometer
        tiltCanvas.AddComponent<CanvasScaler>().referenceResolution = ScreenSize;
        TiltController tilt = tiltCanvas.AddComponent<TiltController>();
        tilt.canvasScaler = tiltCanvas.GetComponent<CanvasScaler>();
        tiltInput.InputCanvas = tiltCanvas;
        tiltInput.tiltController = tilt;
        tiltInput.swipeController = swipe;
        tiltInput.uIThrottleController = throttle;
        Button resetTilt = SceneKit.Press("ResetTiltButton", tiltCanvas.transform);
        // The reset button clears the tilt offsets through TiltController.
        resetTilt.onClick.AddListener(tilt.ResetTiltOffsets);
        tiltInput.resetTiltButtonController = resetTilt.gameObject;
        // Tilt has its own shoot, reload and bullet-time buttons at the touch positions. They are
        // not kept in result, so the host presses only the touch ones.
        tiltInput.buttonControllers = new[]
        {
            HoldableButton(tiltCanvas, "ShootButton", new Vector2(1650f, 180f), PlayerInputButtonType.GAMEPLAY_SHOOT),
            HoldableButton(tiltCanvas, "ReloadButton", new Vector2(1500f, 120f), PlayerInputButtonType.GAMEPLAY_RELOAD),
            HoldableButton(tiltCanvas, "BulletTimeButton", new Vector2(1650f, 360f), PlayerInputButtonType.GAMEPLAY_BULLETTIME),
        };

        // Gamepad: nothing on screen but the notice shown while the pad is disconnected
        controllerInput.InputCanvas = controllerCanvas;
        // The gamepad input is also given the tilt controller, along with the shared swipe area
        // and throttle.
        controllerInput.tiltController = tilt;
        controllerInput.swipeController = swipe;
        controllerInput.uIThrottleController = throttle;
        controllerInput.disconnectedDisplay = UI("ControllerDisconnected", controllerCanvas.transform, ScreenSize * 0.5f, new Vector2(800f, 300f));
        Button ignore = SceneKit.Press("IgnoreButton", controllerInput.disconnectedDisplay.transform);
        ignore.onClick.AddListener(controllerInput.IgnoreDisconnect);
        // The disconnected notice starts hidden. Its Ignore button calls IgnoreDisconnect.
        controllerInput.disconnectedDisplay.SetActive(false);

        // The control canvases are listed in the order touch, tilt, gamepad.
        inputManager.inputCanvas = new[] { touchCanvas, tiltCanvas, controllerCanvas };

        // Pause button (top right)
        Button pause = SceneKit.Press("PauseButton", hud.transform);
        // The HUD pause button sits at the same position as the touch canvas's PauseButton area.
        pause.GetComponent<RectTransform>().anchoredPosition = new Vector2(1850f, 1020f);
        pause.onClick.AddListener(() => gameManager.SetPause(true));
        result.pauseButton = pause;
    }

    TouchInputHoldableButton HoldableButton(GameObject _canvas, string _name, Vector2 _position, PlayerInputButtonType _type)
    {
        // A 160 × 160 button with a blank image. The buttonType decides which input it reports.
        GameObject go = UI(_name, _canvas.transform, _position, new Vector2(160f, 160f));
        go.AddComponent<Image>().sprite = SceneKit.BlankSprite();
        TouchInputHoldableButton button = go.AddComponent<TouchInputHoldableButton>();
        button.buttonType = _type;
        return button;
    }

    /// <summary>
    /// A held button of the touch canvas laid over a HUD button (wingman, pause): an invisible area that catches the
    /// finger (UITouchableArea). On a squad area a swipe begun there and slid off goes on to the swipe controller.
    /// </summary>
    TouchInputHoldableButton TouchArea(string _name, Vector2 _position, PlayerInputButtonType _type, UISwipeController _swipe)
    {
        // The 120 × 120 area has no image. UITouchableArea catches the finger in its place.
        GameObject go = UI(_name, touchCanvas.transform, _position, new Vector2(120f, 120f));
        go.AddComponent<UITouchableArea>();
        TouchInputHoldableButton button = go.AddComponent<TouchInputHoldableButton>();
        button.buttonType = _type;
        if (_swipe != null)
        {
            // Both pointer-down and pointer-up are passed on to the swipe area's object.
            UIPointerEventForwarder forwarder = go.AddComponent<UIPointerEventForwarder>();
            forwarder.forwardDownEvents = true;
            forwarder.pointerDownObject = _swipe.gameObject;
            forwarder.pointerUpObject = _swipe.gameObject;
        }
        return button;
    }

    void BuildHUD()
    {
        Transform t = hud.transform;
        // The HUD's Animator is added here, before BuildUI reads it for the HUD menu.
        hud.AddComponent<Animator>();

        // Crosshair (follows the guns' aim point, locks onto enemies)
        // (anchored at the screen centre: CrosshairController places it relative to the centre)
        Transform crosshairCentre = UI("CrosshairCentre", t, ScreenSize * 0.5f, new Vector2(64f, 64f)).transform;
        GameObject crosshairObject = UI("Crosshair", crosshairCentre, Vector2.zero, new Vector2(64f, 64f));
        crosshairObject.AddComponent<Image>().sprite = SceneKit.BlankSprite();
        crosshairObject.AddComponent<CrosshairSetGraphics>();
        crosshair = crosshairObject.AddComponent<CrosshairController>();
        // Crosshair tuning: a 12-pixel sticky-aim radius, a 250-pixel movement radius and a follow
        // distance between 30 and 90.
        crosshair.maxStickyAimRadius = 12f;
        crosshair.movementRadius = 250f;
        crosshair.crosshairMoveSpeed = 10f;
        crosshair.targetFollowDistance = 30f;
        crosshair.maxFollowDistance = 90f;
        crosshair.maxFollowThrottle = 0.9f;
        crosshair.targetCamera = mainCamera;
        crosshair.targetObject = playerShooting;
        crosshair.movementController = playerMovement;
        crosshair.throttle = throttle;
        crosshair.maxLeadDivergence = 5f;
        // A LayerMask value has one bit per layer, so 1 << n selects layer n only.
        crosshair.stickyAimLayer.value = 1 << PlanePrefabs.StickyAimLayer;
        crosshair.shootingLayer.value = 1 << PlanePrefabs.EnemyShotLayer;
        crosshair.canvasRect = hud.GetComponent<RectTransform>();
        crosshair.idleColour = Color.white;
        crosshair.onTargetColour = new Color(1f, 0f, 0f, 1f);
        crosshair.minScale = 0.5f;
        crosshair.speedHoverDuration = 1f;
        crosshair.proSpeedHoverDuration = 2f;
        playerShooting.crosshairController = crosshair;
        // The crosshair and the guns both use the enemy-shot layer, and the shooting controller
        // and crosshair are linked to each other.
        playerShooting.shootingLayer.value = 1 << PlanePrefabs.EnemyShotLayer;
        playerManeuvers.crosshairDisplay = crosshairObject;

        // Plane counters
        GameObject counters = UI("AICount", t, new Vector2(960f, 1030f), new Vector2(400f, 60f));
        // Enemy, ally and escort counters, plus the escort and nations icons, share one animated
        // holder.
        AICountControllerView count = counters.AddComponent<AICountControllerView>();
        count.enemyCount = SceneKit.Label("EnemyCount", counters.transform);
        count.allyCount = SceneKit.Label("AllyCount", counters.transform);
        count.escortCount = SceneKit.Label("EscortCount", counters.transform);
        count.escortCounterImage = SceneKit.Picture("EscortIcon", counters.transform);
        count.disableIfEscortNationsIcon = SceneKit.Picture("NationsIcon", counters.transform).gameObject;
        count.animator = counters.AddComponent<Animator>();

        // Gauges
        GameObject health = UI("Health", t, new Vector2(200f, 1020f), new Vector2(300f, 40f));
        // The health bar's fill, label, low-health warning and animator.
        HealthControllerView healthView = health.AddComponent<HealthControllerView>();
        healthView.healthBarFill = SceneKit.Picture("Fill", health.transform);
        healthView.healthLabel = SceneKit.Label("Label", health.transform);
        healthView.lowHealthWarningObject = SceneKit.Picture("LowHealthWarning", health.transform).gameObject;
        healthView.animator = health.AddComponent<Animator>();

        GameObject ammo = UI("Ammo", t, new Vector2(200f, 970f), new Vector2(300f, 30f));
        AmmoControllerView ammoView = ammo.AddComponent<AmmoControllerView>();
        ammoView.ammoFill = SceneKit.Picture("Fill", ammo.transform);
        // The ammo view's reloading picture is a child of the crosshair, so it moves with the aim.
        ammoView.ammoCrosshairReloading = SceneKit.Picture("CrosshairReloading", crosshairObject.transform);

        GameObject maneuvers = UI("Maneuvers", t, new Vector2(200f, 930f), new Vector2(300f, 30f));
        ManeuversControllerView maneuversView = maneuvers.AddComponent<ManeuversControllerView>();
        maneuversView.barImage = SceneKit.Picture("Bar", maneuvers.transform);
        maneuversView.planeIconImage = SceneKit.Picture("PlaneIcon", maneuvers.transform);
        maneuversView.planeManeuverController = playerManeuvers;
        // Shows the maneuver bar's fill as a percentage label.
        FillRateNumToText maneuversPercent = maneuvers.AddComponent<FillRateNumToText>();
        maneuversPercent.fillImage = maneuversView.barImage;
        maneuversPercent.textDisplay = SceneKit.Label("Percent", maneuvers.transform);

        // The speed lines cover the whole screen. A canvas group and an animator are given to the
        // view.
        GameObject speedLines = UI("SpeedLines", t, ScreenSize * 0.5f, ScreenSize);
        SpeedLinesControllerView speedView = speedLines.AddComponent<SpeedLinesControllerView>();
        speedView.animator = speedLines.AddComponent<Animator>();
        speedView.canvasGroup = speedLines.AddComponent<CanvasGroup>();
        speedView.speedLinesObject = SceneKit.Picture("Lines", speedLines.transform).gameObject;

        GameObject bulletTime = UI("BulletTime", t, new Vector2(1650f, 360f), new Vector2(200f, 40f));
        UIBulletTimeView bulletTimeView = bulletTime.AddComponent<UIBulletTimeView>();
        bulletTimeView.chargeDisplay = UI("Charge", bulletTime.transform, Vector2.zero, new Vector2(200f, 40f));
        bulletTimeView.parentRect = bulletTimeView.chargeDisplay.GetComponent<RectTransform>();
        bulletTimeView.sparkleRect = SceneKit.Picture("Sparkle", bulletTimeView.chargeDisplay.transform).rectTransform;
        bulletTimeView.fillImage = SceneKit.Picture("Fill", bulletTimeView.chargeDisplay.transform);
        bulletTimeView.percentLabel = SceneKit.Label("Percent", bulletTimeView.chargeDisplay.transform);
        Button bulletTimeButton = SceneKit.Press("ActivateButton", bulletTime.transform);
        // Pressing the charge button calls ActivateBulletTime on the view.
        bulletTimeButton.onClick.AddListener(bulletTimeView.ActivateBulletTime);
        bulletTimeView.button = bulletTimeButton.gameObject;
        bulletTimeView.aniamtor = bulletTime.AddComponent<Animator>();

        // Mission banner (shown by MissionManager)
        GameObject banner = UI("Notification", t, new Vector2(960f, 800f), new Vector2(900f, 80f));
        UINotificationController notification = banner.AddComponent<UINotificationController>();
        notification.label = SceneKit.Label("Label", banner.transform);
        notification.animator = banner.AddComponent<Animator>();
        result.notification = notification;

        // Wingman buttons (GROUP UP / DISPERSE)
        for (int i = 0; i < 2; i++)
        {
            GameObject holder = UI(i == 0 ? "WingmanLeft" : "WingmanRight", t, new Vector2(i == 0 ? 100f : 1820f, 600f), new Vector2(120f, 120f));
            UIWingmanButton button = holder.AddComponent<UIWingmanButton>();
            button.button = SceneKit.Press("Button", holder.transform);
            button.groupUpIcon = SceneKit.Picture("GroupUpIcon", button.button.transform).gameObject;
            button.disperseIcon = SceneKit.Picture("DisperseIcon", button.button.transform).gameObject;
            // The keys "left" and "right" tell the two buttons apart.
            button.key = i == 0 ? "left" : "right";
            button.playerManeuvers = playerManeuvers;
            playerFormation.wingmanControllers[i].targetButton = button;
            wingmanButtons[i] = button;
        }
        PlayerInputController controller = player.GetComponent<PlayerInputController>();
        // The input controller gets the left and right buttons from the array filled above.
        controller.Button_LeftGroup = wingmanButtons[0];
        controller.Button_RightGroup = wingmanButtons[1];

        // Out of bounds warning
        outOfBoundsDisplay = UI("OutOfBounds", t, new Vector2(960f, 650f), new Vector2(600f, 120f));
        outOfBoundsLabel = SceneKit.Label("Seconds", outOfBoundsDisplay.transform);
        // The warning starts hidden. PlayerOutOfBoundsController gets its display, seconds label
        // and audio.
        outOfBoundsDisplay.SetActive(false);
        PlayerOutOfBoundsController outOfBounds = player.GetComponent<PlayerOutOfBoundsController>();
        outOfBounds.outOfBoundsDisplay = outOfBoundsDisplay;
        outOfBounds.outOfBoundsTimeLabel = outOfBoundsLabel;
        outOfBounds.outOfBoundsAudio = PlanePrefabs.Child("OutOfBoundsAudio", outOfBoundsDisplay.transform, Vector3.zero).AddComponent<AudioSource>();

        // The critical-hit animator is centred on the screen and given to the player's effects.
        criticalHitAnimator = UI("CriticalHit", t, ScreenSize * 0.5f, new Vector2(200f, 200f)).AddComponent<Animator>();
        player.GetComponent<PlaneEffectsController>().criticalHitAnimator = criticalHitAnimator;

        // XP popups ("<award> +<xp>")
        xpDisplayPool = UI("XPDisplayPool", t, new Vector2(960f, 700f), new Vector2(400f, 60f)).AddComponent<ObjectPool>();
        xpDisplayPool.prefabs = new[] { prefabs.xpPopup };
    }

    void BuildPause()
    {
        Transform t = pauseMenu.transform;
        // The pause menu's Animator is added before BuildUI reads it for the Pause menu.
        UnscaledAnimator(pauseMenu);
        Button resume = SceneKit.Press("ResumeButton", t);
        resume.onClick.AddListener(() => gameManager.SetPause(false));
        result.resumeButton = resume;
        Button options = SceneKit.Press("OptionsButton", t);
        // Options is opened through UIManager, so BuildOptions' Back can return to the previous
        // menu.
        options.onClick.AddListener(() => uiManager.ActivateUIMenu("Options"));
        result.optionsButton = options;
        Button restart = SceneKit.Press("RestartButton", t);
        // Restart and Menu both go through LevelManager's loading screen, with "restartMission"
        // and "menu" as keys.
        restart.onClick.AddListener(() => levelManager.StartLoadingScreen("restartMission"));
        Button menu = SceneKit.Press("MenuButton", t);
        menu.onClick.AddListener(() => levelManager.StartLoadingScreen("menu"));
        result.pauseMenuButton = menu;

        // Gamepad: the stick moves up and down the list from Resume, confirm presses, cancel resumes
        Button[] order = { resume, options, restart, menu };
        UIControllerNavigationNode[] nodes = new UIControllerNavigationNode[order.Length];
        for (int i = 0; i < order.Length; i++)
            nodes[i] = order[i].gameObject.AddComponent<UIControllerNavigationNode>();
        for (int i = 0; i < order.Length; i++)
        {
            nodes[i].upElement = i > 0 ? nodes[i - 1] : null;
            nodes[i].downElement = i < order.Length - 1 ? nodes[i + 1] : null;
        }
        nodes[0].startSelected = true;
        nodes[0].shortcutButton = PlayerInputButtonType.MENU_CANCEL;
    }

    /// <summary>In-game options: the controls page (input method, sensitivity, inversion) and the graphics quality.</summary>
    void BuildOptions()
    {
        Transform t = optionsMenu.transform;
        UnscaledAnimator(optionsMenu);
        // The refresh component sits on the options canvas and is called by Back below.
        RefreshInputInGame refresh = optionsMenu.AddComponent<RefreshInputInGame>();

        GameObject page = UI("Controls", t, new Vector2(960f, 600f), new Vector2(1200f, 600f));
        UIControlsPageController controls = page.AddComponent<UIControlsPageController>();
        // The controls page's sensitivity slider, invert toggles, scheme and fixed-joystick
        // toggles, reset-speed slider and click sound.
        controls.sensitivitySlider = UI("Sensitivity", page.transform, new Vector2(0f, 200f), new Vector2(400f, 40f)).AddComponent<Slider>();
        controls.horizontalInvertToggle = UI("InvertHorizontal", page.transform, new Vector2(-300f, 100f), new Vector2(60f, 60f)).AddComponent<Toggle>();
        controls.verticalInvertToggle = UI("InvertVertical", page.transform, new Vector2(-200f, 100f), new Vector2(60f, 60f)).AddComponent<Toggle>();
        controls.horizontalInvertToggle.onValueChanged.AddListener(controls.PlayerInvertSound);
        controls.verticalInvertToggle.onValueChanged.AddListener(controls.PlayerInvertSound);
        controls.controlSchemeToggle = UI("SimulatorControls", page.transform, new Vector2(-100f, 100f), new Vector2(60f, 60f)).AddComponent<Toggle>();
        controls.contextFixedJoystick = UI("FixedJoystick", page.transform, new Vector2(0f, 100f), new Vector2(60f, 60f)).AddComponent<Toggle>();
        controls.contextFixedJoystick.onValueChanged.AddListener(controls.OnFixedJoystickToggle);
        controls.contextJoystickResetSpeed = UI("JoystickResetSpeed", page.transform, new Vector2(0f, 0f), new Vector2(400f, 40f)).AddComponent<Slider>();
        controls.audioSource = PlanePrefabs.Child("ClickAudio", page.transform, Vector3.zero).AddComponent<AudioSource>();
        // The tabs sit at x −300, 0 and 300. InputTab puts each tab button at y 250 and its
        // settings panel at y −150.
        controls.touchInput = InputTab("Touch", page.transform, -300f);
        controls.tiltInput = InputTab("Tilt", page.transform, 0f);
        controls.gamepadInput = InputTab("Gamepad", page.transform, 300f);
        controls.touchInput.optionsButton.onClick.AddListener(controls.SetTouchInput);
        controls.tiltInput.optionsButton.onClick.AddListener(controls.SetTiltInput);
        controls.gamepadInput.optionsButton.onClick.AddListener(controls.SetControllerInput);
        // The host picks touch controls through this tab.
        result.touchControlsTab = controls.touchInput.optionsButton;

        // Graphics quality (PlaneManager reads it for the number of wrecks kept)
        GameObject graphics = UI("Graphics", t, new Vector2(960f, 200f), new Vector2(600f, 100f));
        graphicsSettings = graphics.AddComponent<GraphicsSettings>();
        graphicsSettings.qualityButtons = new Button[3];
        for (int i = 0; i < 3; i++)
        {
            // A copy is taken for each button, because a C# for-loop variable is shared by every
            // lambda. Without the copy, all three buttons would pass 3.
            int quality = i;
            graphicsSettings.qualityButtons[i] = SceneKit.Press("Quality" + i, graphics.transform);
            graphicsSettings.qualityButtons[i].onClick.AddListener(() => graphicsSettings.SetGraphicsSetting(quality));
        }

        // Back: the input changes take effect in the running mission, then the pause menu again
        Button back = SceneKit.Press("BackButton", t);
        // Listeners run in the order they were added, so the input is refreshed before the
        // previous menu comes back.
        back.onClick.AddListener(refresh.RefreshAllInput);
        back.onClick.AddListener(() => uiManager.ActivatePervousUIMenu());
        result.optionsBackButton = back;
    }

    static UIControlsPageController.InputType InputTab(string _name, Transform _page, float _x)
    {
        UIControlsPageController.InputType tab = new UIControlsPageController.InputType();
        tab.optionsButton = SceneKit.Press(_name + "Tab", _page);
        tab.optionsButton.GetComponent<RectTransform>().anchoredPosition = new Vector2(_x, 250f);
        // The tab's settings panel is 300 × 200 below its button.
        tab.contextControls = UI(_name + "Settings", _page, new Vector2(_x, -150f), new Vector2(300f, 200f));
        return tab;
    }

    void BuildVictory()
    {
        Transform t = victoryMenu.transform;
        // The victory canvas's unscaled Animator, stored as the result screen's animator below.
        Animator animator = UnscaledAnimator(victoryMenu);

        GameObject totals = UI("Results", t, new Vector2(960f, 540f), new Vector2(900f, 600f));
        UIResultScreenTotal total = totals.AddComponent<UIResultScreenTotal>();
        total.xPEarnedDuringMissionText = SceneKit.Label("XPEarned", totals.transform);
        total.xPTotalEarned = SceneKit.Label("XPTotal", totals.transform);
        total.uIPilotUpgradeLevelDisplayIcon = SceneKit.RankIcon("PilotLevel", totals.transform);
        total.PlayerLevelNext = SceneKit.Label("NextLevel", totals.transform);
        total.PlayerLevelProgressBar = SceneKit.Picture("LevelProgress", totals.transform);
        // A progress-bar goal of 1, a 0.5 s timer limit and a scroll speed of 1. The audio source
        // is given a 0.1 s tick clip.
        total.playerLevelProgressBarGoal = 1f;
        total.timerLimit = 0.5f;
        total.scrollSpeed = 1f;
        total.audioSource = PlanePrefabs.Child("CounterAudio", totals.transform, Vector3.zero).AddComponent<AudioSource>();
        total.audioSource.clip = new AudioClip("XPTick", 0.1f);
        total.textAccompObject = prefabs.resultRow;
        total.playerHealthController = playerHealth;
        total.totalBonusPercentTextDisplay = SceneKit.Label("BonusPercent", totals.transform);
        total.totalBonusXPTextDisplay = SceneKit.Label("BonusTotal", totals.transform);
        UIButtonScrollThoughList scroll = UI("AwardList", totals.transform, Vector2.zero, new Vector2(900f, 300f)).AddComponent<UIButtonScrollThoughList>();
        // The scroll distance of −900 equals the award list's width, and there are no scroll
        // buttons on either side.
        scroll.sizeToScrollThrough = -900f;
        scroll.rightButtons = new UIButtonSetVisualStatus[0];
        scroll.leftButtons = new UIButtonSetVisualStatus[0];
        total.uIButtonScrollThoughList = scroll;

        GameObject pilotMenu = UI("PilotMenuButton", t, new Vector2(300f, 100f), new Vector2(200f, 80f));
        GameObject lootboxCanvas = UI("LootBox", t, new Vector2(1600f, 100f), new Vector2(300f, 120f));
        // The loot box count display is also given to ExperienceManager later in this method.
        lootbox = lootboxCanvas.AddComponent<UILootboxController>();
        lootbox.lootBoxCountText = SceneKit.Label("Count", lootboxCanvas.transform);

        UIResultScreenController results = victoryMenu.AddComponent<UIResultScreenController>();
        results.canvasPilotMenu = pilotMenu;
        results.canvasLootBox = lootboxCanvas;
        results.playerInput = player.GetComponent<PlayerInputController>();
        results.mainCamera = mainCamera;
        results.uIResultScreenTotal = total;
        results.animator = animator;
        result.resultScreen = results;

        // Skip button of the kill cam (on the ClearGameplay canvas, up while the kill cam films)
        Button skip = SceneKit.Press("SkipKillCamButton", clearGameplay.transform);
        skip.onClick.AddListener(results.SkipKillCam);
        result.skipKillCamButton = skip;

        // Level-up popup (shown after the XP count when the pilot levelled up)
        levelUpPanel = UI("LevelUp", t, new Vector2(960f, 540f), new Vector2(700f, 500f));
        UILevelUpScreenController levelUp = levelUpPanel.AddComponent<UILevelUpScreenController>();
        levelUp.animator = UnscaledAnimator(levelUpPanel);
        levelUp.lootBoxRewardText = SceneKit.Label("LootBoxes", levelUpPanel.transform);
        levelUp.skillRewardText = SceneKit.Label("SkillPoints", levelUpPanel.transform);
        levelUp.planeUnlockedObject = UI("PlaneUnlocked", levelUpPanel.transform, Vector2.zero, new Vector2(300f, 200f));
        levelUp.planeUnlockedText = SceneKit.Label("Name", levelUp.planeUnlockedObject.transform);
        levelUp.planeUnlockedImage = SceneKit.Picture("Image", levelUp.planeUnlockedObject.transform);
        levelUp.uIPilotUpgradeLevelDisplayIcon = SceneKit.RankIcon("Rank", levelUpPanel.transform);
        // Sparkles (Play On Awake), run on real time while the results hold time still
        GameObject sparkles = UI("Sparkles", levelUpPanel.transform, Vector2.zero, new Vector2(700f, 500f));
        // The sparkle particles are started here. ParticleUnscaledTimeFix is added beside them.
        sparkles.AddComponent<ParticleSystem>().Play();
        sparkles.AddComponent<ParticleUnscaledTimeFix>();
        // One entry per plane model, skipping the first enum value. Entry i is model i + 1 and
        // takes its name from planeTypeInfo[i], so entry 0 is model 1 with the first name.
        // planeTypeInfo needs at least COUNT − 1 entries.
        levelUp.unlockPlaneDisplay = new UILevelUpScreenController.UnlockPlaneDisplay[(int)PlaneModelType.COUNT - 1];
        for (int i = 0; i < levelUp.unlockPlaneDisplay.Length; i++)
        {
            UILevelUpScreenController.UnlockPlaneDisplay plane = new UILevelUpScreenController.UnlockPlaneDisplay();
            plane.planeModelType = (PlaneModelType)(i + 1);
            plane.displayImage = SceneKit.BlankSprite();
            plane.planeName = planeManager.planeTypeInfo[i].displayName;
            levelUp.unlockPlaneDisplay[i] = plane;
        }
        // The outro's end event (DisableAfterAnimation) closes it
        DisableAfterAnimation hide = levelUpPanel.AddComponent<DisableAfterAnimation>();
        // Close first removes the level-up screen, then hands off to DisableAfterAnimation.
        Button close = SceneKit.Press("CloseButton", levelUpPanel.transform);
        close.onClick.AddListener(levelUp.RemoveLevelUpScreen);
        close.onClick.AddListener(hide.SetObjectActive);
        result.levelUpCloseButton = close;

        // ExperienceManager shows this panel and plays its animator when the pilot levels up.
        experienceManager.levelUpObject = levelUpPanel;
        experienceManager.levelUpAnimation = levelUp.animator;
        experienceManager.uILootboxController = lootbox;

        Button next = SceneKit.Press("ContinueButton", t);
        // Continue loads the menu through the loading screen, as the pause and game-over Menu
        // buttons do.
        next.onClick.AddListener(() => levelManager.StartLoadingScreen("menu"));
        result.victoryContinueButton = next;
    }

    void BuildGameOver()
    {
        Transform t = gameOverMenu.transform;
        UIGameOverScreenController gameOver = gameOverMenu.AddComponent<UIGameOverScreenController>();
        // The game-over canvas's Animator is added here, before BuildUI reads it for the GameOver
        // menu. timerWatchDeadPlayer is 3.
        gameOver.animator = UnscaledAnimator(gameOverMenu);
        gameOver.timerWatchDeadPlayer = 3f;
        Button retry = SceneKit.Press("RetryButton", t);
        retry.onClick.AddListener(() => levelManager.StartLoadingScreen("restartMission"));
        Button menu = SceneKit.Press("MenuButton", t);
        menu.onClick.AddListener(() => levelManager.StartLoadingScreen("menu"));
        result.gameOverMenuButton = menu;

        // MissionManager is given the game-over screen here rather than in WireManagers.
        missionManager.uIGameOverScreenController = gameOver;
    }

    void BuildTutorial()
    {
        Transform t = tutorialCanvas.transform;
        // The highlighter and the blocker each cover the full screen.
        GameObject highlighter = UI("Highlighter", t, ScreenSize * 0.5f, ScreenSize);
        highlighter.AddComponent<Image>().sprite = SceneKit.BlankSprite();
        GameObject blocker = UI("Blocker", t, ScreenSize * 0.5f, ScreenSize);

        GameObject popupObject = UI("Popup", t, ScreenSize * 0.5f, new Vector2(600f, 250f));
        TutorialPopupController popup = popupObject.AddComponent<TutorialPopupController>();
        popup.tutorialTextObject = SceneKit.Label("Text", popupObject.transform);
        popup.animator = UnscaledAnimator(popupObject);
        popup.TutorialParent = tutorialCanvas.GetComponent<RectTransform>();
        popup.ArrowList = new[]
        {
            SceneKit.Picture("ArrowUp", popupObject.transform), SceneKit.Picture("ArrowDown", popupObject.transform),
            SceneKit.Picture("ArrowLeft", popupObject.transform), SceneKit.Picture("ArrowRight", popupObject.transform),
        };
        // The popup object is itself a Button, so Program's CloseTutorialTips finds it and clicks
        // it to close the tip.
        Button close = popupObject.AddComponent<Button>();
        close.onClick.AddListener(popup.ClosePopup);
        result.tutorialPopup = popup;

        // TutorialManager is a root made here, after the popup it points to.
        tutorialManager = Root("TutorialManager").AddComponent<TutorialManager>();
        tutorialManager.Highlighter = highlighter.GetComponent<RectTransform>();
        // The highlight starts as a rectangle covering the whole screen, and it moves at a lerp
        // speed of 5.
        tutorialManager.HighlighterPosition = new Vector4(0f, 0f, ScreenSize.x, ScreenSize.y);
        tutorialManager.popup = popup;
        tutorialManager.Blocker = blocker;
        tutorialManager.HighlighterLerpSpeed = 5f;
        tutorialManager.HighlightShapes = new[] { SceneKit.BlankSprite(), SceneKit.BlankSprite() };
        tutorialManager.TutorialElements = GameData.Tutorials();
    }

    void BuildLoadingScreen()
    {
        // The loading screen gets its own root canvas. It is not a UIManager menu and is not in
        // the CanvasActivator lists.
        loadingScreen = Canvas("LoadingScreen");
        Transform t = loadingScreen.transform;
        // Program's IsLoading looks for this component type to tell whether a load is in progress.
        LoadLevelAfterAnimation loader = loadingScreen.AddComponent<LoadLevelAfterAnimation>();
        loadingScreen.AddComponent<UINotifyOnDisable>();
        loader.animator = loadingScreen.AddComponent<Animator>();
        loader.mainMenuName = "Menu";
        loader.tutorialMenuName = "";

        loader.genericLoadingScreen = UI("Generic", t, ScreenSize * 0.5f, ScreenSize);
        UILoadingScreenRandomFact fact = loader.genericLoadingScreen.AddComponent<UILoadingScreenRandomFact>();
        fact.planeDisplay = SceneKit.Picture("Plane", fact.transform);
        fact.planeName = SceneKit.Label("PlaneName", fact.transform);
        fact.factLabel = SceneKit.Label("Fact", fact.transform);
        fact.factFile = SceneKit.Data("Facts.xml");
        // One display per plane model, skipping the first enum value, as with the level-up unlock
        // list.
        fact.planeDisplayLoadingArray = new UILoadingScreenRandomFact.PlaneDisplayLoading[(int)PlaneModelType.COUNT - 1];
        for (int i = 0; i < fact.planeDisplayLoadingArray.Length; i++)
        {
            UILoadingScreenRandomFact.PlaneDisplayLoading plane = new UILoadingScreenRandomFact.PlaneDisplayLoading();
            plane.planeModelType = (PlaneModelType)(i + 1);
            plane.planeDisplayImage = SceneKit.BlankSprite();
            fact.planeDisplayLoadingArray[i] = plane;
        }
        loader.randomFact = fact;

        loader.comicLoadingScreen = UI("Comic", t, ScreenSize * 0.5f, ScreenSize);
        loader.comicImage = SceneKit.Picture("Panel", loader.comicLoadingScreen.transform);
        // 25 blank comic panels for each side.
        loader.britishComicPanels = SceneKit.BlankSprites(25);
        loader.germanComicPanels = SceneKit.BlankSprites(25);
        loader.missionNameLabel = SceneKit.Label("MissionName", loader.comicLoadingScreen.transform);

        // LevelManager drives the loading screen through this animator.
        levelManager.loadingScreen = loader.animator;
    }

    /// <summary>Menus that play while the game is paused or slowed down animate in real time.</summary>
    static Animator UnscaledAnimator(GameObject _object)
    {
        Animator animator = _object.AddComponent<Animator>();
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        return animator;
    }

    void WireManagers()
    {
        // Links that need objects from several earlier steps. It runs last, before anything is
        // switched on.
        levelManager.canvasActivator = canvasActivator;
        missionManager.mainCameraController = cameraFollow;
        missionManager.notification = result.notification;
        missionManager.uIResultScreenController = result.resultScreen;
        // An empty array for MissionManager's devPlanes.
        missionManager.devPlanes = new DevPlane[0];
        planeManager.graphicsSettings = graphicsSettings;
        experienceManager.uIXPDisplayPool = xpDisplayPool;
    }

    // ------------------------------------------------------------------ helpers

    GameObject Root(string _name)
    {
        // Made with no parent and inactive, then recorded so that Build switches it on with the
        // rest.
        GameObject go = SceneKit.Obj(_name, null, false);
        roots.Add(go);
        return go;
    }

    /// <summary>A canvas root at the screen origin: its children's anchoredPosition are screen pixels.</summary>
    GameObject Canvas(string _name)
    {
        GameObject go = Root(_name);
        // The canvas gets a screen-sized RectTransform, so its children's anchored positions are
        // screen pixels.
        go.AddComponent<RectTransform>().sizeDelta = ScreenSize;
        return go;
    }

    static GameObject UI(string _name, Transform _parent, Vector2 _position, Vector2 _size)
    {
        // Places a UI child by anchored position and size, in the pixels of its parent.
        GameObject go = SceneKit.UI(_name, _parent);
        RectTransform rect = go.GetComponent<RectTransform>();
        rect.anchoredPosition = _position;
        rect.sizeDelta = _size;
        return go;
    }
}
