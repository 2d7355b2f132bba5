/*
 * Stands in for the engine loop and the player for one mission. Main reads the arguments,
 * registers the scenes and loads the menu scene. PlayMission then chains LoadMission, Fly,
 * CountResults (only on victory) and the trip back to the menu. Every wait goes through RunUntil,
 * which advances one frame at a time through RunFrames until a condition holds or a cap passes.
 * After each frame, Watch compares what is on screen with the static last* fields and seenPlanes
 * so that only changes are printed, and it resets that shared state whenever the set of loaded
 * scenes changes. The process exits with 0 only when every mission step succeeded and no script
 * exception was recorded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays Unity's part for one mission: loads the menu scene and runs frames, then does what a player does
/// (picks the mission, starts it from the hangar, flies it holding the fire button down, lets the results count,
/// goes back to the menu) and prints what happens.
/// Usage: dotnet run --project example -- [B|G] [mission number] [--save &lt;folder&gt;]   (default B 1;
/// the save folder defaults to $ACES_SAVE_DIR or ~/.aces-wings-save).
/// </summary>
public static class Program
{
    /// <summary>
    /// Fly compares this against the larger of elapsed game seconds and a third of elapsed real
    /// seconds. A flight whose game clock stalls still ends after 900 real seconds.
    /// </summary>
    const float FlightTimeCap = 300f;      // seconds of game time before the player gives up
    /// <summary>
    /// The real-seconds cap for every wait outside the flight, except the level-up popup, which
    /// gets its own 10 s.
    /// </summary>
    const float StepTimeCap = 60f;         // real seconds for any other step (menus, loading, results)

    /// <summary>
    /// The last menu state printed. It is cleared on a scene change so that the first menu of the
    /// new scene is printed even if it has the same name.
    /// </summary>
    static string lastMenu;
    /// <summary>
    /// The loaded scene names from the previous frame, joined with " + ". Any difference counts as
    /// a scene change and resets the other watch fields.
    /// </summary>
    static string lastScenes;
    /// <summary>
    /// The banner text seen on the previous frame. It is updated every frame, whether or not the
    /// banner was printed.
    /// </summary>
    static string lastNotification;
    /// <summary>
    /// The banner animator's normalized time on the previous frame. If the time goes backwards, the
    /// clip restarted, so a repeated banner with the same text is printed again. Starting at -1
    /// means the first check can only pass through the text comparison.
    /// </summary>
    static float lastNotificationClock = -1f;
    /// <summary>
    /// The AI planes already announced. HashSet.Add returns true only the first time it sees a
    /// plane, which is how a new spawn is recognised.
    /// </summary>
    static readonly HashSet<AIPlaneEntity> seenPlanes = new HashSet<AIPlaneEntity>();
    /// <summary>
    /// Goes up by one for each frame in which at least one new enemy appears, and is reset to 0 on
    /// a scene change.
    /// </summary>
    static int waveCount;
    /// <summary>
    /// Keeps the player's death line to one per scene, because the health check runs on every frame
    /// after the death.
    /// </summary>
    static bool playerDeathReported;
    /// <summary>
    /// The PlaneManager instance the kill listener was added to. A new instance, such as after a
    /// scene reload, gets the listener once.
    /// </summary>
    static PlaneManager listenedPlaneManager;
    /// <summary>
    /// The pilot level read just before the hangar Start, which CountResults compares against to
    /// detect a level-up.
    /// </summary>
    static int levelBeforeMission;

    public static int Main(string[] args)
    {
        string side = "B";
        int number = 1;
        List<string> rest = new List<string>();
        // "--save <folder>" is taken as a pair and skipped past with ++i. A "--save" with nothing
        // after it falls through as a positional argument.
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--save" && i + 1 < args.Length)
                EngineHost.SaveFolder = args[++i];
            else
                rest.Add(args[i]);
        }
        // The side is upper-cased, so "g" is accepted as "G".
        if (rest.Count > 0)
            side = rest[0].ToUpperInvariant();
        if (rest.Count > 1)
            number = int.Parse(rest[1]);
        // Exit code 2 marks a usage error, kept apart from 1 for a run that failed.
        if (side != "B" && side != "G")
        {
            Console.WriteLine("usage: [B|G] [mission number] [--save <folder>]");
            return 2;
        }

        Console.WriteLine("Save folder: " + EngineHost.SaveFolder);
        // The scenes must be registered before the menu scene can be loaded by its index.
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);

        bool ok = PlayMission(side, number);

        // Counts script exceptions over the whole run. For example, a victory with 2 exceptions
        // prints "Done, 2 script exception(s)." and still returns 1.
        int errors = EngineHost.ScriptExceptions.Count;
        Console.WriteLine(errors == 0 ? "Done, no script exception." : "Done, " + errors + " script exception(s).");
        return ok && errors == 0 ? 0 : 1;
    }

    static bool PlayMission(string _side, int _number)
    {
        if (!LoadMission(_side, _number))
            return false;

        bool finished = Fly();

        // Results are counted only after Fly reached an end screen and that screen is Victory.
        if (finished && UIManager.Instance.currentState == "Victory")
            CountResults();

        Console.WriteLine("Player: goes back to the menu");
        // The way back to the menu depends on the end state. When neither end screen is up, for
        // example after the time cap, the player pauses and uses the pause menu's Menu button; the
        // three frames let the pause menu open before that button is clicked.
        if (UIManager.Instance.currentState == "Victory")
            CoreScene.Last.victoryContinueButton.Click();
        else if (UIManager.Instance.currentState == "GameOver")
            CoreScene.Last.gameOverMenuButton.Click();
        else
        {
            CoreScene.Last.pauseButton.Click();
            RunFrames(3);
            CoreScene.Last.pauseMenuButton.Click();
        }

        // Waits first for LevelManager to report the menu, then for the main menu itself,
        // including any daily reward window.
        if (!RunUntil(() => LevelManager.Instance.isInMenu(), StepTimeCap, "the menu scene") || !ReachMainMenu())
            return false;
        // Printed after returning to the menu so that it shows what the mission saved.
        PrintMissionStates("Mission states saved", _side, _number);
        Console.WriteLine("Pilot: level " + GameSettings.Instance.CurrentPlayerLevel + ", " + GameSettings.Instance.CurrentXP + " XP, "
            + GameSettings.Instance.LootboxCount + " loot box(es), " + GameSettings.Instance.CurrentSkillPoints + " skill point(s)");
        return true;
    }

    /// <summary>From the menu scene to the mission in flight: the steps a player takes before the fight (tests reuse them).</summary>
    public static bool LoadMission(string _side, int _number)
    {
        if (!ReachMainMenu())
            return false;
        PrintMissionStates("Saved mission states", _side, _number);
        // The scene's existence is checked before its lock state, so a side or number with no
        // scene gets the list of mission scenes instead of "locked".
        if (!LevelManager.Instance.IsLevelInGame(_number, _side))
        {
            Console.WriteLine("There is no scene Mission" + _side + _number + " (scenes: " + string.Join(", ", Scenes.MissionNames) + ")");
            return false;
        }
        // GetMissionState takes true for the British side and false for the German side.
        if (LevelManager.Instance.GetMissionState(_number, _side == "B") == MissionState.LOCKED)
        {
            Console.WriteLine("Mission " + _side + _number + " is locked: win the mission before it first");
            return false;
        }

        Console.WriteLine("Player: picks " + (_side == "B" ? "British" : "German") + " mission " + _number + " on the level-select page");
        MenuActions.PickMission(_side, _number);
        // Five frames let the level-select page react to the pick before the hangar's Start is
        // pressed.
        RunFrames(5);
        Console.WriteLine("Player: starts the mission from the hangar");
        // Read before starting, because the level can only rise once the mission's results are
        // counted.
        levelBeforeMission = GameSettings.Instance.CurrentPlayerLevel;
        if (!MenuActions.StartMission())
        {
            Console.WriteLine("The hangar shows a plane the player doesn't own: no Start button");
            return false;
        }

        // The mission counts as ready when MissionManager exists, its play area centre is set and
        // no loading-screen object remains.
        if (!RunUntil(() => MissionManager.Instance != null && MissionManager.Instance.GetCenterOfPlayArea() != null && !IsLoading(), StepTimeCap, "the mission"))
            return false;
        // Runs once the mission is up, because the input options live in the mission's pause menu.
        ChooseTouchControls();
        return true;
    }

    // ------------------------------------------------------------------ the menu

    /// <summary>
    /// Waits for the loading screen to open on the main menu. On a new save the first-run tutorial comes first (the
    /// player pages through it and taps its last button), and on a new day the daily reward window (Okay).
    /// </summary>
    public static bool ReachMainMenu()
    {
        // Stays at -1 until the daily reward is first seen. Setting it to float.MaxValue after
        // Okay makes the elapsed-time test negative, so Okay is tapped once.
        float dailyRewardShown = -1f;
        bool tutorialDone = false;
        return RunUntil(() =>
        {
            string menu = UIManager.Instance != null ? UIManager.Instance.currentState : null;
            // The local flag limits the tutorial run-through to one per call, even if the state
            // stays "Tutorial" for several frames.
            if (menu == "Tutorial" && PlayerPrefs.GetInt("HasCompletedTutorial") == 0 && !tutorialDone)
            {
                tutorialDone = true;
                Console.WriteLine("Player: goes through the first-run tutorial and taps its last button");
                MenuActions.FinishTutorial();
            }
            // The window is left up for more than 2 real seconds before Okay is tapped.
            if (menu == "DailyReward")
            {
                if (dailyRewardShown < 0f)
                    dailyRewardShown = EngineHost.RealTime;
                else if (EngineHost.RealTime - dailyRewardShown > 2f)
                {
                    Console.WriteLine("Player: taps Okay on the daily reward");
                    MenuActions.CloseDailyReward();
                    dailyRewardShown = float.MaxValue;
                }
            }
            return menu == "Menu" && !IsLoading();
        }, StepTimeCap, "the main menu");
    }

    // ------------------------------------------------------------------ the flight

    /// <summary>
    /// On a new save no input method is chosen yet: the player pauses, opens the options' controls page, picks
    /// touch controls, goes back (the mission's input refreshes) and resumes.
    /// </summary>
    static void ChooseTouchControls()
    {
        // Nothing is done when the saved InputType already names touch.
        if (PlayerPrefs.GetString("InputType") == PlayerInputType.TOUCH.ToString())
            return;
        // Uses the handles of the most recently built core scene.
        CoreObjects core = CoreScene.Last;
        Console.WriteLine("Player: no control method chosen yet - pauses, opens the options and picks touch controls");
        // Each click is followed by three frames so that the menu it opens is active before the
        // next click.
        core.pauseButton.Click();
        RunFrames(3);
        core.optionsButton.Click();
        RunFrames(3);
        core.touchControlsTab.Click();
        RunFrames(3);
        core.optionsBackButton.Click();
        RunFrames(3);
        core.resumeButton.Click();
        RunFrames(3);
        Console.WriteLine("Controls: " + PlayerInputManager.Instance.ActiveInputType());
    }


    /// <summary>
    /// Flies until victory or defeat (or the time cap): the right thumb holds the fire button, the left thumb
    /// steers with the joystick toward the nearest enemy (or back toward the middle of the play area).
    /// </summary>
    public static bool Fly()
    {
        // Each flight reads the current core scene, because a mission load builds a new one.
        CoreObjects core = CoreScene.Last;
        Console.WriteLine("Player: flies the " + core.playerPlane.GetComponent<PlaneModelLoader>().planeModel + " and holds the fire button down");
        // The fire button gets a single pointer-down here and stays held until the pointer-up
        // after the loop.
        core.shootButton.OnPointerDown(new PointerEventData(core.shootButton.transform.position));

        // The left thumb touches down at (300, 300) pixels. That point lies in the floating
        // joystick's zone, which covers the left half of the screen.
        Vector2 thumbStart = new Vector2(300f, 300f);
        // Touch 0 is the steering thumb and touch 1 rests on the shoot button, matching the
        // pointer-down above.
        Input.SetTouches(new Touch(0, thumbStart), new Touch(1, core.shootButton.transform.position));
        float flightStart = EngineHost.GameTime;
        float realStart = EngineHost.RealTime;
        // Status lines are printed at 0, 10, 20 … game seconds of flight.
        float nextStatus = 0f;
        bool finished = RunUntil(() =>
        {
            // Completion is checked before steering, so the frame that ends the mission moves
            // nothing.
            if (MissionManager.Instance.GetMissionComplete())
                return true;
            if (EngineHost.GameTime - flightStart >= nextStatus)
            {
                PrintStatus(EngineHost.GameTime - flightStart);
                nextStatus += 10f;
            }
            Vector2 stick = Steer(core.playerPlane.transform);
            // The thumb is moved from its touch-down point by the offset for this frame's stick,
            // every frame.
            Input.SetTouches(new Touch(0, thumbStart + JoystickOffset(stick)), new Touch(1, core.shootButton.transform.position));
            return false;
        }, FlightTimeCap, null, () => Math.Max(EngineHost.GameTime - flightStart, (EngineHost.RealTime - realStart) / 3f));

        // Lifting all touches and sending the pointer-up releases both thumbs before the end
        // screens are awaited.
        Input.SetTouches();
        core.shootButton.OnPointerUp(new PointerEventData(core.shootButton.transform.position));
        if (!finished)
        {
            Console.WriteLine("Time cap: " + FlightTimeCap + " s of flight without an outcome");
            return false;
        }

        // Victory or defeat: let MissionManager start the end sequence
        if (!RunUntil(() => UIManager.Instance.currentState == "Victory" || UIManager.Instance.currentState == "GameOver", StepTimeCap, "the victory or game-over screen"))
            return false;
        Console.WriteLine(UIManager.Instance.currentState == "Victory" ? "VICTORY" : "DEFEAT");
        return true;
    }

    /// <summary>
    /// The escort count is added only on escort missions.
    /// </summary>
    static void PrintStatus(float _seconds)
    {
        PlaneManager planes = PlaneManager.Instance;
        GameObject player = planes.GetPlayerPlane();
        HealthController health = player.GetComponent<HealthController>();
        Vector3 p = player.transform.position;
        Console.WriteLine("[" + _seconds.ToString("0") + " s] player health " + health.GetCurrentHealth() + "/" + health.startingHealth
            + " at (" + p.x.ToString("0") + ", " + p.y.ToString("0") + ", " + p.z.ToString("0") + "), enemies " + planes.GetActivePlanesOfTypeCount(AIPlaneType.ENEMY)
            + ", allies " + planes.GetActivePlanesOfTypeCount(AIPlaneType.ALLY) + (MissionManager.Instance.GetMissionType() == MissionType.ESCORT_ALLIES ? ", escorts " + planes.GetActivePlanesOfTypeCountEscort() : ""));
    }

    /// <summary>Stick input (-1..1) that turns the plane toward the nearest enemy, else toward the play area's centre.</summary>
    static Vector2 Steer(Transform _plane)
    {
        // The target starts at the play area's centre and is replaced by the nearest living enemy,
        // if any.
        Vector3 target = MissionManager.Instance.GetCenterOfPlayArea().position;
        float best = float.MaxValue;
        foreach (AIPlaneEntity enemy in PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY))
        {
            // Squared distances compare in the same order as distances without a square root. The
            // distance is computed even for planes that are not alive, but only living planes can
            // win.
            float distance = (enemy.transform.position - _plane.position).sqrMagnitude;
            if (enemy.IsAlive() && distance < best)
            {
                best = distance;
                target = enemy.transform.position;
            }
        }
        // Below 500 units of height, the target is raised to at least 200 above the plane, so a
        // low plane climbs even toward a low enemy.
        if (_plane.position.y < 500f)
            target.y = Mathf.Max(target.y, _plane.position.y + 200f);

        // The target offset is rotated into the plane's own frame, so x is to the right, y is up
        // and z is forward.
        Vector3 local = Quaternion.Inverse(_plane.rotation) * (target - _plane.position);
        // Yaw is the angle right of the nose and pitch is the angle above the wings' plane, both
        // in degrees.
        float yaw = (float)(Math.Atan2(local.x, local.z) * 180.0 / Math.PI);
        float pitch = (float)(Math.Atan2(local.y, new Vector2(local.x, local.z).magnitude) * 180.0 / Math.PI);
        // A full stick takes 30° or more. For example, a target 15° to the right and 45° up gives
        // (0.5, 1).
        return new Vector2(Mathf.Clamp(yaw / 30f, -1f, 1f), Mathf.Clamp(pitch / 30f, -1f, 1f));
    }

    /// <summary>Thumb offset from where it touched down that gives the stick input (floating joystick).</summary>
    static Vector2 JoystickOffset(Vector2 _stick)
    {
        // Sensitivity is floored at 0.05 so that the division below stays bounded.
        float sensitivity = Mathf.Max(GameSettings.Instance.ControlSensitivity, 0.05f);
        Vector2 pixels = Vector2.zero;
        // Each axis has a 0.02 dead zone. Outside it, the offset is (|stick| × 65 + 5) /
        // sensitivity pixels: a stick of 0.5 at sensitivity 1 moves the thumb 37.5 px, and at
        // sensitivity 0.5 it moves 75 px.
        if (Mathf.Abs(_stick.x) > 0.02f)
            pixels.x = Mathf.Sign(_stick.x) * (Mathf.Abs(_stick.x) * 65f + 5f) / sensitivity;
        if (Mathf.Abs(_stick.y) > 0.02f)
            pixels.y = Mathf.Sign(_stick.y) * (Mathf.Abs(_stick.y) * 65f + 5f) / sensitivity;
        return pixels;
    }

    // ------------------------------------------------------------------ results

    public static void CountResults()
    {
        CoreObjects core = CoreScene.Last;
        ExperienceManager xp = ExperienceManager.Instance;

        // The end of the "Victory_Intro" clip starts the XP counter (an animation event in the game)
        Animator victory = core.resultScreen.animator;
        // Waiting for the intro clip's end stands in for the animation event. The result is not
        // checked, so the counting below goes ahead even if the wait times out.
        RunUntil(() => victory.GetPlayingState(0) == "Victory_Intro" && victory.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f, StepTimeCap, "the victory screen");
        Console.WriteLine("Results:");
        // One line per award earned in the mission, with its count when above 1 and its XP from
        // ExperienceManager.
        foreach (ExperienceManager.XPAwardEarned award in xp.xPAwardsEarnedInGame)
            Console.WriteLine("  " + award.xPAward.xPAwardType + (award.count > 1 ? " x" + award.count : "") + "  +" + xp.CalculateXpForAward(award) + " XP");
        Console.WriteLine("  total +" + xp.CalculateTotalXpEarned() + " XP");
        // Started by hand, since the clip's end event is not played.
        core.resultScreen.StartResultCounter();

        // The counter has finished when the displayed XP and level have caught up with the real
        // ones.
        RunUntil(() => xp.currentXPVisual == xp.currentXP && xp.currentPlayerLevelVisual == xp.currentPlayerLevel, StepTimeCap, "the XP count");
        Console.WriteLine("XP counted: pilot level " + xp.currentPlayerLevel + ", " + xp.currentXP + "/" + xp.GetNextLevelReqXP(xp.currentPlayerLevel) + " XP");
        // A level above the one read before the hangar Start means the level-up popup is on its
        // way.
        if (xp.currentPlayerLevel > levelBeforeMission)
        {
            Console.WriteLine("LEVEL UP: " + levelBeforeMission + " -> " + xp.currentPlayerLevel);
            UILevelUpScreenController levelUp = UILevelUpScreenController.Instance;
            // This wait has its own 10 s cap, and the popup is closed only if its intro reached
            // its end.
            if (RunUntil(() => levelUp.animator.GetPlayingState(0) == "LevelUp_Intro" && levelUp.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f, 10f, "the level-up popup"))
            {
                Console.WriteLine("[level-up popup] loot boxes " + levelUp.lootBoxRewardText.text + ", skill points " + levelUp.skillRewardText.text
                    + (levelUp.planeUnlockedObject.activeSelf ? ", plane unlocked: " + levelUp.planeUnlockedText.text : "") + " - the player closes it");
                core.levelUpCloseButton.Click();
            }
        }
        // The player reads the screen (and taps away the tips it shows)
        RunFrames(90);
    }

    // ------------------------------------------------------------------ frames and what they show

    public static bool RunUntil(Func<bool> _done, float _cap, string _what, Func<float> _clock = null)
    {
        // Without a custom clock, the cap is measured in real seconds from this call.
        float start = EngineHost.RealTime;
        Func<float> clock = _clock ?? (() => EngineHost.RealTime - start);
        // The condition is tested before any frame, so one that already holds returns true without
        // running a frame.
        while (!_done())
        {
            // The cap is checked before each frame. A null _what gives up silently, which Fly uses
            // so that it can print its own time-cap line.
            if (clock() > _cap)
            {
                if (_what != null)
                    Console.WriteLine("Gave up waiting for " + _what + " after " + _cap + " s");
                return false;
            }
            RunFrames(1);
        }
        return true;
    }

    public static void RunFrames(int _count)
    {
        for (int i = 0; i < _count; i++)
        {
            // Watch runs after every frame, so every wait prints what changed during it.
            EngineHost.RunFrame();
            Watch();
        }
    }

    static bool IsLoading()
    {
        // Any LoadLevelAfterAnimation object found counts as a load in progress.
        LoadLevelAfterAnimation loading = UnityEngine.Object.FindObjectOfType<LoadLevelAfterAnimation>();
        return loading != null;
    }

    /// <summary>After each frame: prints scene changes, menus opened, banners, waves, kills; closes tutorial tips.</summary>
    static void Watch()
    {
        // Builds the scene list, for example "Menu" or "CORE + MissionB1".
        string scenes = "";
        for (int i = 0; i < SceneManager.sceneCount; i++)
            scenes += (i > 0 ? " + " : "") + SceneManager.GetSceneAt(i).name;
        // A new scene list resets every per-scene watch field, so waves, the death report and
        // menus start over.
        if (scenes != lastScenes)
        {
            Console.WriteLine("[scene] " + scenes);
            lastScenes = scenes;
            lastMenu = null;
            lastNotification = null;
            seenPlanes.Clear();
            waveCount = 0;
            playerDeathReported = false;
        }

        UIManager ui = UIManager.Instance;
        // An empty or null state is never printed and does not replace the last one.
        if (ui != null && ui.currentState != lastMenu && !string.IsNullOrEmpty(ui.currentState))
        {
            Console.WriteLine("[menu] " + ui.currentState);
            lastMenu = ui.currentState;
        }

        // Mission watching needs the mission manager, the core scene's handles and its banner all
        // present.
        if (MissionManager.Instance != null && CoreScene.Last != null && CoreScene.Last.notification != null)
            WatchMission();
        // Tips are checked every frame, because a tip blocks play until it is tapped away.
        CloseTutorialTips();
    }

    static void WatchMission()
    {
        UINotificationController banner = CoreScene.Last.notification;
        Animator bannerAnimator = banner.animator;
        // Normalized time grows from 0 through 1 over one play of the clip.
        float clock = bannerAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
        // Printed only while the banner is shown and playing its alert clip, and only when the
        // text changed or the clip restarted.
        if (banner.gameObject.activeInHierarchy && bannerAnimator.GetPlayingState(0) == "Notification_Alert"
            && (banner.label.text != lastNotification || clock < lastNotificationClock))
            Console.WriteLine("[banner] " + banner.label.text);
        lastNotification = banner.label.text;
        lastNotificationClock = clock;

        PlaneManager planes = PlaneManager.Instance;
        if (planes == null)
            return;
        // One listener per PlaneManager instance, so each kill is printed once.
        if (planes != listenedPlaneManager)
        {
            planes.AddPlaneKilledListener(OnPlaneKilled);
            listenedPlaneManager = planes;
        }

        // New enemies and allies are collected first, then escorts. An escort already seen in the
        // ally list is not added twice, because seenPlanes rejects it.
        List<AIPlaneEntity> spawned = new List<AIPlaneEntity>();
        foreach (AIPlaneType type in new[] { AIPlaneType.ENEMY, AIPlaneType.ALLY })
            foreach (AIPlaneEntity ai in planes.GetActivePlanesOfType(type))
                if (seenPlanes.Add(ai))
                    spawned.Add(ai);
        foreach (AIPlaneEntity ai in planes.GetAllEscortPlanes())
            if (seenPlanes.Add(ai))
                spawned.Add(ai);
        // A wave is any frame with a new enemy. Two enemies appearing on the same frame make one
        // wave, and allies appearing alone are printed under the current wave number.
        if (spawned.Exists(ai => ai.planeType == AIPlaneType.ENEMY))
            waveCount++;
        if (spawned.Count > 0)
        {
            List<string> names = spawned.ConvertAll(Describe);
            Console.WriteLine("[wave " + waveCount + "] " + string.Join(", ", names));
        }

        GameObject player = planes.GetPlayerPlane();
        // The flag stops the death line from repeating on later frames while the player stays
        // dead.
        if (player != null && !playerDeathReported && !player.GetComponent<HealthController>().IsAlive())
        {
            playerDeathReported = true;
            Console.WriteLine("[kill] the player is shot down by " + ShooterName(player.GetComponent<HealthController>().GetLatestShooter()));
        }
    }

    /// <summary>PlaneManager's OnPlaneKilled listener: the game tells who went down.</summary>
    static void OnPlaneKilled(AIPlaneEntity _ai)
    {
        // The shooter is read from the downed plane's HealthController.
        Console.WriteLine("[kill] " + Describe(_ai) + " shot down by " + ShooterName(_ai.GetComponent<HealthController>().GetLatestShooter()));
    }

    static string Describe(AIPlaneEntity _ai)
    {
        // The escort flag is checked first, so an escort is never called an ally or an enemy.
        string role = _ai.isEscortPlane ? "escort" : _ai.planeType == AIPlaneType.ENEMY ? "enemy" : "ally";
        return _ai.name + " (" + role + " " + _ai.GetComponent<PlaneModelLoader>().planeModel + (_ai.isAce ? ", ace" : "") + ")";
    }

    static string ShooterName(GameObject _shooter)
    {
        // With no latest shooter, the loss is reported as a crash or leaving the bounds.
        if (_shooter == null)
            return "nobody (crash or out of bounds)";
        // The player's plane is the one that carries PlayerInputController.
        if (_shooter.GetComponent<PlayerInputController>() != null)
            return "the player";
        AIPlaneEntity ai = _shooter.GetComponent<AIPlaneEntity>();
        // A shooter that is neither the player nor an AI plane is named by its object name.
        return ai != null ? Describe(ai) : _shooter.name;
    }

    /// <summary>
    /// A tutorial tip on screen: the player taps it once its intro has played. The clip ends call the popup's
    /// animation events (SetIntroFinished, allowNextTutorialToPlay), as the game's animations do.
    /// </summary>
    static void CloseTutorialTips()
    {
        // Returns when there is no tutorial manager, no popup, or the popup is hidden.
        TutorialPopupController popup = TutorialManager.Instance != null ? TutorialManager.Instance.popup : null;
        if (popup == null || !popup.gameObject.activeInHierarchy)
            return;
        Animator animator = popup.animator;
        string state = animator.GetPlayingState(0);
        // A clip counts as ended once its normalized time reaches 1.
        bool ended = animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f;
        // When the intro has ended, SetIntroFinished stands in for its end event. The tap goes to
        // a Button on the popup or its children, and ClosePopup is called directly only when there
        // is none.
        if (state == "Popup_Intro" && ended)
        {
            Console.WriteLine("[tutorial] \"" + popup.tutorialTextObject.text.Replace("\n", " ") + "\" - the player taps it away");
            popup.SetIntroFinished();
            UnityEngine.UI.Button tap = popup.GetComponentInChildren<UnityEngine.UI.Button>();
            if (tap != null)
                tap.Click();
            else
                popup.ClosePopup();
        }
        else if (state == "Popup_Outro" && ended)
        {
            animator.Play("Idle");
            popup.allowNextTutorialToPlay();
        }
    }

    // ------------------------------------------------------------------ saves

    static void PrintMissionStates(string _title, string _side, int _number)
    {
        LevelManager levels = LevelManager.Instance;
        List<string> states = new List<string>();
        // Lists missions 1 to the larger of 3 and the chosen number + 1. Mission 1 shows 1–3, and
        // mission 5 shows 1–6.
        for (int i = 1; i <= Math.Max(3, _number + 1); i++)
            states.Add(_side + i + "=" + levels.GetMissionState(i, _side == "B"));
        Console.WriteLine(_title + ": " + string.Join(", ", states));
    }
}
