/*
 * Checks the first-run slideshow, tip popups and their reset, cheats and starting set-ups, cloud
 * fading, the XML data helpers, the mission authoring checks and the editor-only debug keys.
 * FirstRun and MainMenu load the menu scene by index and run frames through RunUntil until
 * UIManager reaches a state; a frame cap makes the test fail instead of hang. Animation events are
 * fired by calling their methods by hand around each tap, in the intro, tap, outro order the
 * popups follow. Tip progress is read from the "seenTutorials" flags in PlayerPrefs. The
 * mission-check tests capture ValidateMission's console output through Validate and look for its
 * messages.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TutorialAndToolsTests : GameTest
{
    /// <summary>Loads the menu scene on a new save and runs frames until the first-run slideshow shows.</summary>
    static MenuObjects FirstRun()
    {
        // Scenes are registered so that loading by index resolves. Without a saved completion
        // flag, the menu goes to the "Tutorial" state.
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);
        RunUntil(() => UIManager.Instance.currentState == "Tutorial");
        return MenuScene.Last;
    }

    /// <summary>
    /// Checks done before each frame, so no frame runs if it is already true. Fails once cap frames
    /// (600 by default) have passed.
    /// </summary>
    static void RunUntil(Func<bool> done, int cap = 600)
    {
        for (int i = 0; !done(); i++)
        {
            Assert.True(i < cap, "gave up waiting");
            EngineHost.RunFrame();
        }
    }

    /// <summary>The button of that name under root (the first found).</summary>
    static Button Btn(Component root, string name)
    {
        // Searches inactive buttons too and returns the first match in hierarchy order.
        foreach (Button button in root.GetComponentsInChildren<Button>(true))
        {
            if (button.name == name)
                return button;
        }
        throw new InvalidOperationException("no button " + name);
    }

    [Fact]
    public void SlideshowPagesAdvanceAndGoBackThenTheLastSavesCompletion()
    {
        TutorialReset tutorial = FirstRun().tutorial;
        // The slideshow has these two pages; the first page has two animated panels, controls and
        // then shooting.
        TutorialPageActivator first = tutorial.tutorialPages[0], last = tutorial.tutorialPages[1];
        Animator controls = first.tutorialAnimations[0], shooting = first.tutorialAnimations[1];
        Assert.True(first.gameObject.activeInHierarchy);
        Assert.False(shooting.gameObject.activeSelf);

        Btn(first, "Next").Click(); // the first panel's intro has not ended: nothing
        Assert.Null(controls.GetPlayingState(0));
        // Fires the controls intro's end event by hand. Next works only after this event.
        controls.GetComponent<TutorialActivateEvent>().AnimationFinshed(); // intro ended
        Btn(first, "Next").Click();
        Assert.Equal("Controls_Outro", controls.GetPlayingState(0));
        Btn(first, "Next").Click(); // tapped again during the outro: ignored
        // The outro's end shows the shooting panel and starts its intro.
        controls.GetComponent<TutorialActivateEvent>().AnimationFinshed(); // outro ended
        Assert.True(shooting.gameObject.activeSelf);
        Assert.Equal("Shooting_Intro", shooting.GetPlayingState(0));
        shooting.GetComponent<TutorialActivateEvent>().AnimationFinshed();
        // With the shooting intro over, Next leaves the first page for the last one.
        Btn(first, "Next").Click();
        Assert.False(first.gameObject.activeSelf);
        Assert.True(last.gameObject.activeSelf);

        // Previous returns to the first page reset to its first panel: controls shown, shooting
        // hidden.
        Btn(last, "Previous").Click();
        Assert.True(first.gameObject.activeSelf);
        Assert.True(controls.gameObject.activeSelf);
        Assert.False(shooting.gameObject.activeSelf);
        // nextPage moves straight to the last page. Completion is not saved until Done is pressed.
        first.nextPage();
        Assert.Equal(0, PlayerPrefs.GetInt("HasCompletedTutorial"));

        // Done saves HasCompletedTutorial as 1 and plays the slideshow's Outro. The main menu
        // follows some frames later.
        Btn(last, "Done").Click();
        Assert.Equal(1, PlayerPrefs.GetInt("HasCompletedTutorial"));
        Assert.Equal("Outro", tutorial.GetComponent<Animator>().GetPlayingState(0));
        RunUntil(() => UIManager.Instance.currentState == "Menu");
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    /// <summary>Loads the menu scene with the first-run slideshow done and runs frames until the main menu shows.</summary>
    static MenuObjects MainMenu()
    {
        // The flag is set before loading so the slideshow is skipped. The wait also covers the
        // loading screen hiding.
        PlayerPrefs.SetInt("HasCompletedTutorial", 1);
        Scenes.RegisterAll();
        SceneManager.LoadScene(Scenes.MenuIndex);
        RunUntil(() => UIManager.Instance.currentState == "Menu" && !MenuScene.Last.loadingScreen.gameObject.activeSelf);
        return MenuScene.Last;
    }

    static Transform MenuObject(string name)
    {
        // Finds a UIManager menu entry by name. An unknown name makes Array.Find return null, and
        // the member access then throws.
        return Array.Find(UIManager.Instance.menus, m => m.name == name).menuObject.transform;
    }

    [Fact]
    public void TipsShowOnceInTurnWithTextArrowAndSlowedTimeThenTimeComesBack()
    {
        MenuObjects menu = MainMenu();
        TutorialManager tips = TutorialManager.Instance;
        TutorialPopupController popup = menu.tutorialPopup;
        RectTransform target = Btn(MenuObject("Menu"), "Options").GetComponent<RectTransform>();
        // Two tips are queued in a row; only the first shows, and the second waits until the
        // popup's outro ends.
        tips.ShowTutorial(TutorialIdentifier.Health);
        tips.ShowTutorial(TutorialIdentifier.SelectPlane, target);
        EngineHost.RunFrame();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("This is your health. Avoid enemy fire!", popup.tutorialTextObject.text);
        Assert.True(tips.Highlighter.gameObject.activeSelf);
        // A tip's flag is OR-ed into seenTutorials as soon as the tip shows.
        Assert.Equal((int)TutorialIdentifier.Health, PlayerPrefs.GetInt("seenTutorials"));
        EngineHost.RunFrames(30);
        Assert.True(Time.timeScale < 0.2f, "slowed: " + Time.timeScale);
        Assert.Equal("This is your health. Avoid enemy fire!", popup.tutorialTextObject.text); // the next one waits

        popup.ClosePopup(); // tapped before the intro ended: stays
        Assert.Equal("Popup_Intro", popup.animator.GetPlayingState(0));
        // Once the intro has ended, ClosePopup plays the outro. allowNextTutorialToPlay, the
        // outro's end event, lets the queued tip show on the next frame.
        popup.SetIntroFinished();
        popup.ClosePopup();
        Assert.Equal("Popup_Outro", popup.animator.GetPlayingState(0));
        popup.allowNextTutorialToPlay();
        EngineHost.RunFrame();
        Assert.Equal("Choose your plane.", popup.tutorialTextObject.text);
        // The highlighter position's z is the target's width plus 20; for example, a width of 160
        // gives 180.
        Assert.Equal(target.sizeDelta.x + 20, tips.HighlighterPosition.z);
        // A tip with a target shows exactly one arrow.
        Assert.Single(popup.ArrowList, arrow => arrow.enabled);
        Assert.Equal((int)(TutorialIdentifier.Health | TutorialIdentifier.SelectPlane), PlayerPrefs.GetInt("seenTutorials"));

        popup.SetIntroFinished();
        // This time the tip is closed through the popup's own button. After the outro's end and 60
        // frames, the popup and highlighter are hidden and time runs at normal speed.
        Btn(popup, "Close").Click();
        popup.allowNextTutorialToPlay(); // the outro's end
        EngineHost.RunFrames(60);
        Assert.False(popup.gameObject.activeSelf);
        Assert.False(tips.Highlighter.gameObject.activeSelf);
        Assert.Equal(1f, Time.timeScale);

        tips.ShowTutorial(TutorialIdentifier.Health); // seen: not again
        EngineHost.RunFrame();
        Assert.False(popup.gameObject.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void AScreenQueuesItsTipsOnceEnoughMissionsAreDone()
    {
        GameSettings.Instance.LootboxCount = 2; // the main menu's tips: loot boxes and pilot points
        GameSettings.Instance.CurrentSkillPoints = 5;
        // One British mission is finished, so screens that need one mission queue their tips.
        SecurePlayerPrefs.SetInt("Level1B", (int)MissionState.FINISHED);
        MenuObjects menu = MainMenu();
        TutorialPopupController popup = menu.tutorialPopup;
        // Fires the intro's end event, taps Close and fires the outro's end event, then runs 2
        // frames so the next queued tip can appear.
        Action close = () => { popup.SetIntroFinished(); Btn(popup, "Close").Click(); popup.allowNextTutorialToPlay(); EngineHost.RunFrames(2); };
        RunUntil(() => popup.gameObject.activeSelf);
        Btn(popup, "Close").Click();               // during the intro: the tip stays
        EngineHost.RunFrames(2);
        // The loot-box tip shows first and the pilot-screen tip second, in the order they were
        // queued.
        Assert.Equal("You have a loot box! Open it to win new rewards.", popup.tutorialTextObject.text);
        close();                                   // the intro's and outro's end events round the tap
        Assert.Equal("Open the pilot screen to improve your skills.", popup.tutorialTextObject.text);
        close();
        Assert.False(popup.gameObject.activeSelf);

        TutorialActivatior later = ScreenWithTip(TutorialIdentifier.SelectPlane, 2); // one mission done, two needed
        // This screen needs only one finished mission, so it queues its tip as soon as it starts.
        ScreenWithTip(TutorialIdentifier.Customize, 1);
        EngineHost.RunFrames(2);
        Assert.Equal("Customise your plane with the rewards you have won.", popup.tutorialTextObject.text);
        close();
        Assert.False(popup.gameObject.activeSelf);
        // Only the three tips that were shown are flagged; SelectPlane is not.
        Assert.Equal((int)(TutorialIdentifier.OpenLootboxMenu | TutorialIdentifier.OpenPilotScreen | TutorialIdentifier.Customize), PlayerPrefs.GetInt("seenTutorials"));

        later.ActiaveTutorials(); // called by hand, it queues regardless
        EngineHost.RunFrame();
        Assert.Equal("Choose your plane.", popup.tutorialTextObject.text);
    }

    /// <summary>
    /// The object is built inactive and configured, then activated, so its start-up runs with these
    /// settings already in place. The code writes into slot 0 of tutorialsToActivate, so the array
    /// must already have at least one slot.
    /// </summary>
    static TutorialActivatior ScreenWithTip(TutorialIdentifier id, int missions)
    {
        GameObject go = new GameObject("Screen", typeof(RectTransform));
        go.SetActive(false);
        TutorialActivatior activator = go.AddComponent<TutorialActivatior>();
        activator.ActivateOnStart = true;
        activator.numberOfMissionsActive = missions;
        activator.tutorialsToActivate[0] = new activateListElement();
        activator.tutorialsToActivate[0].identifier = id;
        go.SetActive(true);
        return activator;
    }

    [Fact]
    public void GamepadMappingFromTheSlideshowHoldsTheDailyRewardThenCompletesTheTutorial()
    {
        // An unlock day of yesterday and a count of 1 make a daily reward due when the menu loads.
        SecurePlayerPrefs.SetString("DailyRewardsUnlockDay", DateTime.Now.AddDays(-1).ToLongDateString());
        SecurePlayerPrefs.SetInt("currentDailyRewardCount", 1); // a daily reward is due
        MenuObjects menu = FirstRun();
        TutorialReset tutorial = menu.tutorial;
        UIOptionMenuController options = MenuObject("Options").GetComponent<UIOptionMenuController>();
        GameObject remapping = options.GetComponentInChildren<UIControllerMapping>(true).remappingMenu;
        tutorial.tutorialPages[0].nextPage(); // the button is on the last page
        // The Gamepad button hides the tutorial, opens the options menu with the remapping menu
        // shown, and plays the options Intro.
        Btn(tutorial, "Gamepad").Click();
        Assert.False(tutorial.gameObject.activeSelf);
        Assert.True(options.gameObject.activeSelf);
        Assert.True(remapping.activeSelf);
        Assert.Equal("Intro", options.animator.GetPlayingState(0));
        options.ActivateOverridePage(); // the intro's event
        // After the intro's event, the controls display is shown instead of the options display.
        Assert.True(options.controlsDisplay.activeSelf);
        Assert.False(options.optionsDisplay.activeSelf);
        Assert.True(remapping.activeInHierarchy);
        Assert.False(menu.loadingScreen.gameObject.activeSelf);
        EngineHost.RunFrames(30);
        // After 30 frames the state is still "Tutorial", and completion is not yet saved.
        Assert.Equal("Tutorial", UIManager.Instance.currentState); // the daily reward waits
        Assert.Equal(0, PlayerPrefs.GetInt("HasCompletedTutorial"));

        // Closing the remapping returns to the tutorial, hides the options menu, shows the loading
        // screen and saves completion. The daily reward follows.
        Btn(remapping.transform, "CloseRemapping").Click();
        Assert.True(tutorial.gameObject.activeSelf);
        Assert.False(options.gameObject.activeSelf);
        Assert.False(remapping.activeSelf);
        Assert.True(menu.loadingScreen.gameObject.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("HasCompletedTutorial"));
        RunUntil(() => UIManager.Instance.currentState == "DailyReward");

        tutorial.ShowGamepadMappingScreen(); // out of the tutorial: nothing
        Assert.False(options.gameObject.activeSelf);
        // The daily-reward system does not report the gamepad screen as open.
        Assert.False(UIDailyRewardSystem.GamepadTutorialOpen);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void ResetAllTutorialsShowsEveryTipAgain()
    {
        MenuObjects menu = MainMenu();
        TutorialManager tips = TutorialManager.Instance;
        // The tip is shown once and closed. Asking again shows nothing, because its flag is saved.
        tips.ShowTutorial(TutorialIdentifier.SelectPlane);
        EngineHost.RunFrame();
        menu.tutorialPopup.SetIntroFinished();
        Btn(menu.tutorialPopup, "Close").Click();
        menu.tutorialPopup.allowNextTutorialToPlay(); // the outro's end
        tips.ShowTutorial(TutorialIdentifier.SelectPlane);
        EngineHost.RunFrame();
        Assert.False(menu.tutorialPopup.gameObject.activeSelf);

        MenuActions.OpenMenu("Options");
        // ResetTutorials clears seenTutorials to 0, so the same tip shows again.
        Assert.True(Btn(MenuObject("Options"), "ResetTutorials").Click());
        Assert.Equal(0, PlayerPrefs.GetInt("seenTutorials"));
        tips.ShowTutorial(TutorialIdentifier.SelectPlane);
        EngineHost.RunFrame();
        Assert.True(menu.tutorialPopup.gameObject.activeSelf);
    }

    [Fact]
    public void CheatsAndStartingSetUpsDoWhatTheySay()
    {
        MainMenu();
        LevelManager levels = LevelManager.Instance;
        GameSettings settings = GameSettings.Instance;
        // The boolean argument picks the side: mission 1 is unlocked on both sides, and mission 2
        // is still locked.
        Assert.Equal(1, settings.CurrentPlayerLevel); // a new save's set-ups
        Assert.Equal(MissionState.UNLOCKED, levels.GetMissionState(1, true));
        Assert.Equal(MissionState.UNLOCKED, levels.GetMissionState(1, false));
        Assert.Equal(MissionState.LOCKED, levels.GetMissionState(2, true));

        ExperienceManager.Instance.CheatPlayerXP();
        int level = settings.CurrentPlayerLevel;
        Assert.True(level > 5, "level " + level);
        // Five skill points per level past 1; for example, level 6 gives 25.
        Assert.Equal((level - 1) * 5, settings.TotalSkillPoints);
        ExperienceManager.Instance.CheatPlayerLootBoxes();
        // One box per level past 1, plus 100; for example, level 6 gives 105.
        Assert.Equal(level - 1 + 100, settings.LootboxCount);

        levels.CheatUnlockAllLevels();
        // Every mission from 1 to 25 is unlocked on both sides.
        for (int n = 1; n <= 25; n++)
        {
            Assert.Equal(MissionState.UNLOCKED, levels.GetMissionState(n, true));
            Assert.Equal(MissionState.UNLOCKED, levels.GetMissionState(n, false));
        }
        // After the unlock the menu reaches "LevelSelect", and the level and unlocks carry over.
        RunUntil(() => UIManager.Instance.currentState == "LevelSelect" && !MenuScene.Last.loadingScreen.gameObject.activeSelf);
        Assert.Equal(level, GameSettings.Instance.CurrentPlayerLevel); // the set-ups do not run again
        Assert.Equal(MissionState.UNLOCKED, LevelManager.Instance.GetMissionState(25, false));

        // the pilot screen's inspector overrides: all earned points back, its own price table
        UIPilotUpgradeBar[] bars = MenuObject("Pilot").GetComponentsInChildren<UIPilotUpgradeBar>(true);
        settings.CurrentSkillPoints = 1;
        // The object stays inactive until its flags and arrays are set, so they apply when the
        // controller starts.
        GameObject go = new GameObject("PilotScreen");
        go.SetActive(false);
        UIPilotUpgradeController pilot = go.AddComponent<UIPilotUpgradeController>();
        pilot.overrideStartPoints = true;
        pilot.overwriteBarCosts = true;
        pilot.upgradePrices = new[] { 2, 4, 6 };
        pilot.upgradeBars = bars;
        go.SetActive(true);
        // All earned points come back, the cap reads 3 with the three-price table, and the bars
        // share the same array instance.
        Assert.Equal(settings.TotalSkillPoints, settings.CurrentSkillPoints);
        Assert.Equal(3, settings.PilotSkillLevelCap);
        Assert.Same(pilot.upgradePrices, bars[0].priceArray);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void CloudFaderHidesTheCloudsBetweenThePlaneAndAPoint()
    {
        Play.Mission("B", 1);
        LODGroup inTheWay = GameObject.Find("Cloud0").GetComponentInChildren<LODGroup>();
        LODGroup around = GameObject.Find("Cloud1").GetComponentInChildren<LODGroup>();
        LODGroup beyondReach = GameObject.Find("Cloud2").GetComponentInChildren<LODGroup>();
        CloudFaderRaycast fader = new GameObject("Plane").AddComponent<CloudFaderRaycast>();
        // Only layer 30 is given as the cloud layer.
        fader.cloudLayer = 1 << 30;
        GameObject target = new GameObject("Target");
        // The plane sits 80 units in front of Cloud0 and the target 200 units beyond it, so the
        // line between them passes through the cloud.
        fader.transform.position = inTheWay.transform.position + new Vector3(0f, 0f, -80f);
        target.transform.position = inTheWay.transform.position + new Vector3(0f, 0f, 200f);
        fader.RaycastHitCloudsAndDisipate(target);
        fader.transform.position = around.transform.position; // the plane is inside it
        fader.RaycastHitCloudsAndDisipate(target);
        fader.transform.position = beyondReach.transform.position + new Vector3(0f, 0f, -150f); // its edge past cloudFadeDistance (100)
        target.transform.position = beyondReach.transform.position;
        fader.RaycastHitCloudsAndDisipate(target);
        // The first two clouds are turned off; the third, being out of reach, stays on.
        Assert.False(inTheWay.gameObject.activeSelf);
        Assert.False(around.gameObject.activeSelf);
        Assert.True(beyondReach.gameObject.activeSelf);
        Assert.True(GameObject.Find("Cloud0").GetComponentInChildren<SphereCollider>().gameObject.activeInHierarchy); // the player still hides in it
    }

    [Fact]
    public void DataFileHelpersReadAndWriteTheirXml()
    {
        PlaneStatsXmlLoader stats = PlaneStatsXmlLoader.Load(System.IO.Path.Combine(SceneKit.DataFolder, "PlaneStats.xml"));
        int count = stats.data.Length;
        string second = stats.data[1].name;
        // One plane is appended and then the first is removed, so the length is back to count. The
        // old second plane is now at 0 and the new one at count - 1; for example, with 8 planes
        // the new one goes to index 8 and then moves to 7.
        stats.AddPlane();
        stats.data[count].name = "Test Plane";
        stats.data[count].levelToUnlock = 9;
        stats.RemovePlaneAtIndex(0);
        // Written into this test's saveFolder.
        string file = System.IO.Path.Combine(saveFolder, "PlaneStats.xml");
        stats.Save(file);
        PlaneStatsXmlLoader back = PlaneStatsXmlLoader.Load(file);
        Assert.Equal(count, back.data.Length);
        Assert.Equal(second, back.data[0].name);
        Assert.Equal("Test Plane", back.data[count - 1].name);
        Assert.Equal(9, back.data[count - 1].levelToUnlock);
        byte[] bytes = new byte[0]; // saved into an array: it then holds just the XML, which loads back
        back.Save(ref bytes);
        Assert.Equal(9, PlaneStatsXmlLoader.Load(bytes).data[count - 1].levelToUnlock);
        // The same array is reused for a PlaneValues document.
        new PlaneValues { reloadDuration = 2f }.Save(ref bytes);
        Assert.Equal(2f, PlaneValues.Load(bytes).reloadDuration);
        PlaneStatsXmlLoader single = new PlaneStatsXmlLoader();
        single.RemovePlaneAtIndex(0); // the last plane stays
        Assert.Single(single.data);

        LanguageXMLLoader language = new LanguageXMLLoader();
        System.Collections.Generic.Dictionary<string, string[]> source = new System.Collections.Generic.Dictionary<string, string[]>();
        source["hello"] = new[] { "Hello", "Bonjour" };
        // "bye" has one translation where "hello" has two.
        source["bye"] = new[] { "Bye" };
        language.Populate(source);
        System.IO.MemoryStream written = new System.IO.MemoryStream();
        new System.Xml.Serialization.XmlSerializer(typeof(LanguageXMLLoader)).Serialize(written, language);
        // The loader is serialized to XML and the bytes are read back through a TextAsset into a
        // LanguageDictionary.
        LanguageDictionary dictionary = new LanguageDictionary(new TextAsset(written.ToArray()));
        Assert.Equal(new[] { "Hello", "Bonjour" }, dictionary.translations["hello"]);
        Assert.Equal(2, dictionary.translations["bye"].Length); // padded to both languages
        Assert.Equal("Bye", dictionary.translations["bye"][0]);

        // Reads the revision attribute and each String under ContextStrings, in order.
        ContextXMLLoader contexts = ContextXMLLoader.Load(System.Text.Encoding.UTF8.GetBytes(
            "<Contexts revision=\"3\"><ContextStrings><String>menu</String><String>mission</String></ContextStrings></Contexts>"));
        Assert.Equal(3, contexts.revision);
        Assert.Equal(new[] { "menu", "mission" }, contexts.contexts);
    }

    /// <summary>A mission scene opened on its own, as in the editor (no frame runs), and its authoring checks' log.</summary>
    static MissionCreationManager OpenMission(string name)
    {
        Scenes.RegisterAll();
        SceneManager.LoadScene(name);
        return UnityEngine.Object.FindObjectOfType<MissionCreationManager>();
    }

    static string Validate(MissionCreationManager checks)
    {
        // Console.Out is redirected only while ValidateMission runs, and restored in finally even
        // if it throws.
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = Console.Out;
        Console.SetOut(log);
        try { checks.ValidateMission(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }

    [Fact]
    public void MissionChecksPassTheExampleMissionsAndNameTheEscortTargets()
    {
        MissionCreationManager checks = OpenMission("MissionB2");
        // The example mission passes with nothing logged but the green line.
        Assert.Equal("<color=green> ALL GREEN, MISSION CHECKS OUT </color>", Validate(checks).Trim());
        MissionTypeController mission = UnityEngine.Object.FindObjectOfType<MissionTypeController>();
        GameObject first = mission.escortTargets[0], second = mission.escortTargets[1];
        second.name = "A"; // sorted by name: the second waypoint comes first
        Application.isEditor = true;   // edit mode: the checks' Update renames the escort targets in order
        Application.isPlaying = false;
        EngineHost.RunFrame();
        // After one edit-mode frame the targets are ordered by name and renamed to EscortTarget0
        // and EscortTarget1.
        Assert.Equal(new[] { second, first }, mission.escortTargets);
        Assert.Equal("EscortTarget0", second.name);
        Assert.Equal("EscortTarget1", first.name);
        GameObject[] more = new GameObject[9];   // eleven targets: "EscortTarget10" stays after "EscortTarget2"
        for (int i = 0; i < more.Length; i++)
            (more[i] = new GameObject("EscortTarget" + (i + 2))).AddComponent<EscortTargetController>();
        EngineHost.RunFrame();
        Assert.Equal(more, System.Linq.Enumerable.Skip(mission.escortTargets, 2));
    }

    [Fact]
    public void MissionChecksReportEachFault()
    {
        MissionCreationManager checks = OpenMission("MissionB1");
        DevPlane[] planes = UnityEngine.Object.FindObjectsOfType<DevPlane>();
        DevPlane enemy = Array.Find(planes, p => p.aiPlaneType == AIPlaneType.ENEMY && p.waveNum == 1);
        // The wave-1 enemy is moved 5000 units along x out of the play area, and one more plane is
        // marked as the player.
        enemy.transform.position += new Vector3(5000f, 0f, 0f);
        Array.Find(planes, p => !p.isPlayer).isPlayer = true;
        string log = Validate(checks);
        Assert.Contains(enemy.name + " IS OUT OF PLAY AREA", log);
        Assert.Contains("MORE THAN ONE PLAYER IN SCENE", log);
        Assert.DoesNotContain("ALL GREEN", log);

        foreach (DevPlane plane in planes)
        {
            // Turning every wave-0 enemy into an ally leaves no plane in wave 0.
            if (plane.aiPlaneType == AIPlaneType.ENEMY && plane.waveNum == 0)
                plane.aiPlaneType = AIPlaneType.ALLY;
        }
        Assert.Contains("MISSING WAVE NUM 0", Validate(checks));
        foreach (DevPlane plane in planes)
        {
            // With every plane an ally and none the player, both the enemies and the player are
            // reported missing.
            plane.aiPlaneType = AIPlaneType.ALLY;
            plane.isPlayer = false;
        }
        log = Validate(checks);
        Assert.Contains("MISSING ENEMIES", log);
        Assert.Contains("MISSING PLAYER IN MISSION SCENE", log);
    }

    static void Press(string key)
    {
        // The key is held for one frame and released for one frame.
        Input.SetKey(key, true);
        EngineHost.RunFrame();
        Input.SetKey(key, false);
        EngineHost.RunFrame();
    }

    /// <summary>The player taps away a tip on screen (its intro event first); true to go on waiting.</summary>
    static bool TapTipsAway()
    {
        TutorialPopupController popup = TutorialManager.Instance.popup;
        // Any tip on screen is dismissed with its intro event, close and outro event. Always
        // returning true makes RunUntil depend only on the condition after &&.
        if (popup.gameObject.activeSelf)
        {
            popup.SetIntroFinished();
            popup.ClosePopup();
            popup.allowNextTutorialToPlay();
        }
        return true;
    }

    static int AllyHomeAwards()
    {
        // Returns the count of the AllyHome award earned in this game, or 0 if it has not been
        // earned yet.
        ExperienceManager.XPAwardEarned award = ExperienceManager.Instance.xPAwardsEarnedInGame.Find(a => a.xPAward.xPAwardType == ExperienceManager.XPAwardsType.AllyHome);
        return award == null ? 0 : award.count;
    }

    [Fact]
    public void EditorKeysWorkOnlyInTheEditor()
    {
        Play.Mission("B", 1);
        System.Collections.Generic.List<AIPlaneEntity> enemies = PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY);
        HealthController ally = PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ALLY)[0].GetComponent<HealthController>();
        int health = ally.GetCurrentHealth();
        foreach (string key in new[] { "u", "t", "y", "b", "o", "l" })
            Press(key); // a player's device: no debug keys
        Assert.Equal(0, AllyHomeAwards());
        Assert.Equal(health, ally.GetCurrentHealth());
        Assert.All(enemies, e => Assert.True(e.GetComponent<HealthController>().IsAlive()));
        Assert.False(MissionManager.Instance.GetMissionComplete());

        Application.isEditor = true; // as the editor runs it
        // Two presses of u give two AllyHome awards.
        Press("u");
        Press("u");
        Assert.Equal(2, AllyHomeAwards());

        Transform player = CoreScene.Last.playerPlane.transform;
        float range = player.GetComponent<GrabBombController>().bombRange;
        // Waits up to 1200 frames, dismissing tips, until an enemy is within bomb range less 100
        // units. Those enemies are captured before b is pressed, and each must die within 300
        // frames.
        RunUntil(() => TapTipsAway() && enemies.Exists(e => Vector3.Distance(e.transform.position, player.position) < range - 100f), 1200);
        System.Collections.Generic.List<AIPlaneEntity> near = enemies.FindAll(e => Vector3.Distance(e.transform.position, player.position) < range - 100f);
        Press("b");
        RunUntil(() => near.TrueForAll(e => !e.GetComponent<HealthController>().IsAlive()), 300);
        Assert.Empty(EngineHost.ScriptExceptions);

        // t leaves the ally at 1 health, and y takes it to 0.
        Press("t");
        Assert.Equal(1, ally.GetCurrentHealth());
        Press("y");
        Assert.Equal(0, ally.GetCurrentHealth());
        // l completes the mission, and the game moves on to "Victory".
        Press("l");
        Assert.True(MissionManager.Instance.GetMissionComplete());
        RunUntil(() => UIManager.Instance.currentState == "Victory", 600);
    }

    [Fact]
    public void EditorFailKeyEndsTheMissionInDefeat()
    {
        Play.Mission("G", 1);
        Application.isEditor = true;
        // o completes the mission too, but the game ends in "GameOver".
        Press("o");
        Assert.True(MissionManager.Instance.GetMissionComplete());
        RunUntil(() => TapTipsAway() && UIManager.Instance.currentState == "GameOver", 600);
    }
}
