/*
 * Drives the menu scene and its widgets through a frame-stepping engine host and asserts on UI
 * state, saved settings and scene loads. Most tests open the menu or a mission, tap buttons found
 * by menu name and object name, then advance frames or seconds before checking. Save data written
 * through SecurePlayerPrefs before the menu opens decides which level buttons and pages are
 * unlocked, so it has to come first. Widget tests build their objects from new GameObjects. The
 * loading-screen tests follow scene transitions, and the pad tests steer the pause menu with
 * simulated axis and key input.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>Menus, options, loading screen, widgets.</summary>
public class MenuTests : GameTest
{
    // helpers

    static MenuObjects Menu()
    {
        // Play.Menu loads the menu scene, and MenuScene.Last then points at that scene's objects,
        // so it must be read after the call.
        Play.Menu();
        return MenuScene.Last;
    }

    /// <summary>
    /// Checks done before each frame, so a condition that is already true costs no frame. After the
    /// frame budget (300 by default) it checks once more and fails with every collected script
    /// exception message, joined by "; ", to show why the state never came.
    /// </summary>
    static void RunUntil(Func<bool> done, int frames = 300)
    {
        for (int i = 0; i < frames; i++)
        {
            if (done())
                return;
            EngineHost.RunFrame();
        }
        // This final check covers the state after the last frame, which the loop itself never
        // tests.
        Assert.True(done(), string.Join("; ", EngineHost.ScriptExceptions.Select(e => e.Message)));
    }

    /// <summary>
    /// Searches under the menuObject of the first UIManager menu with that name and includes
    /// inactive children, so pages not yet shown are still found. First throws when the menu or the
    /// component is absent, rather than returning null.
    /// </summary>
    static T Find<T>(string menu, string name) where T : Component
    {
        GameObject root = UIManager.Instance.menus.First(m => m.name == menu).menuObject;
        return root.GetComponentsInChildren<T>(true).First(c => c.name == name);
    }

    static Button Tap(string menu, string name)
    {
        Button button = Find<Button>(menu, name);
        // Click returns false when the button does not accept the tap, so a non-interactable
        // button fails here with its name. The button is returned so that callers can inspect it
        // or click it again.
        Assert.True(button.Click(), name + " not tappable");
        return button;
    }

    /// <summary>
    /// The grid has one child per page, and each page holds the British column at child 0 and the
    /// other side at child 1. Any side other than "B" maps to child 1. With 5 missions per page,
    /// mission 7 is page (7-1)/5 = 1 and slot (7-1)%5 = 1, the second button on the second page.
    /// </summary>
    static UILevelSelectButton LevelButton(MenuObjects menu, string side, int number)
    {
        int perPage = menu.levelSelect.amountOfMissionsPerPage;
        Transform page = menu.levelSelect.pageGridObject.transform.GetChild((number - 1) / perPage);
        return page.GetChild(side == "B" ? 0 : 1).GetChild((number - 1) % perPage).GetComponent<UILevelSelectButton>();
    }

    /// <summary>
    /// Reads the overlay's own active flag, not its visibility in the hierarchy.
    /// </summary>
    static bool IsLocked(UIButtonSetVisualStatus status) => status.isLockedImage.gameObject.activeSelf;

    static bool IsSelected(UIButtonSetVisualStatus status) => status.isSelectedImage.gameObject.activeSelf;

    // Main menu

    [Fact]
    public void ComicIntroPlaysOnceThenThePlainMenu()
    {
        MenuObjects menu = Menu();
        Animator mainMenu = menu.uiManager.menus.First(m => m.name == "Menu").introAnimator;
        // Opening the scene for the first time in a run plays the opening-app state on animator
        // layer 0.
        Assert.Equal("Menu_OpeningApp", mainMenu.GetPlayingState(0));

        // Back to the menu scene in the same run: the plain menu, no intro
        LevelManager.Instance.StartLoadingScreen("menu");
        // Waits for a new MenuObjects instance, meaning the scene has reloaded. Without this, the
        // next poll could match the old scene's state.
        RunUntil(() => MenuScene.Last != menu);
        RunUntil(() => UIManager.Instance.currentState == "Menu" && !MenuScene.Last.loadingScreen.gameObject.activeSelf);
        Animator second = MenuScene.Last.uiManager.menus.First(m => m.name == "Menu").introAnimator;
        // A null state means nothing is playing on layer 0, so the intro was skipped.
        Assert.Null(second.GetPlayingState(0));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Small menu items

    [Fact]
    public void SoundsLinkBackVersionAndCameraField()
    {
        MenuObjects menu = Menu();
        AudioUIManager sounds = menu.uiManager.GetComponent<AudioUIManager>();
        Assert.Equal(Application.version, Find<Text>("Menu", "Version").text);
        Assert.Equal(50f, Camera.main.fieldOfView); // 16:9 is past the wide end

        Tap("Menu", "Facebook");
        // The page opened externally is observed through Application.LastOpenedURL, and the shared
        // press sound plays on the same tap.
        Assert.Equal("https://www.facebook.com/AcesOfTheGreatWar", Application.LastOpenedURL);
        Assert.True(sounds.buttonPress.isPlaying);

        Tap("Menu", "Options");
        Tap("Options", "Back");
        Assert.Equal("Menu", menu.uiManager.currentState);
        // Back has its own sound source, separate from buttonPress.
        Assert.True(sounds.buttonBack.isPlaying);

        // A muted (disabled) source stays silent
        sounds.buttonPress.Stop();
        // Stop clears the earlier play, so the next assert sees only the new tap. Disabling the
        // AudioSource component is what keeps isPlaying false.
        sounds.buttonPress.enabled = false;
        Tap("Menu", "Store");
        Assert.False(sounds.buttonPress.isPlaying);
    }

    [Fact]
    public void SquareScreenGetsTheSquareFieldOfView()
    {
        // The size is set before Menu(), so the camera sees a 4:3 aspect of 1024/768 = 1.333 when
        // the scene starts.
        Screen.width = 1024;
        Screen.height = 768;
        Menu();
        Assert.InRange(Camera.main.fieldOfView, 64.5f, 65f); // 4:3 is 1.333, just past the square end (1.33)
    }

    // Level select

    /// <summary>Missions 1–5 of both sides finished, 6 unlocked, the rest locked.</summary>
    static void SaveFirstPageFinished()
    {
        // Keys are "Level" plus the number plus the side letter, for example "Level3B", and they
        // hold the enum as an int. Missions 7 and up are written to neither side.
        for (int i = 1; i <= 6; i++)
        {
            SecurePlayerPrefs.SetInt("Level" + i + "B", (int)(i < 6 ? MissionState.FINISHED : MissionState.UNLOCKED));
            SecurePlayerPrefs.SetInt("Level" + i + "G", (int)(i < 6 ? MissionState.FINISHED : MissionState.UNLOCKED));
        }
    }

    [Fact]
    public void PagesOfButtonsSnapToTheHighestUnlockedPageAndWarnOnLockedOnes()
    {
        // Written before the menu loads, so level select builds its buttons from this save.
        SaveFirstPageFinished();
        MenuObjects menu = Menu();
        Tap("Menu", "Play");
        UILevelSelectPageController pages = menu.levelSelect;
        Assert.Equal(5, pages.pageGridObject.transform.childCount);

        // b6 is the first mission on page 2, and g7 is the second mission on page 2 for the other
        // side.
        UILevelSelectButton b2 = LevelButton(menu, "B", 2), b6 = LevelButton(menu, "B", 6), g7 = LevelButton(menu, "G", 7);
        Assert.Equal("2", b2.textNum.text);
        Assert.Equal("7", g7.textNum.text);
        Assert.Same(b2.britishSprite, b2.button.GetComponent<Image>().sprite);
        Assert.Same(g7.germanSprite, g7.button.GetComponent<Image>().sprite);
        Assert.Same(b2.missionIcons[(int)MissionType.ESCORT_ALLIES], b2.GameModeIcon.sprite);
        Assert.Same(b6.missionIcons[(int)MissionType.AIR_COMBAT], b6.GameModeIcon.sprite);
        Assert.True(IsSelected(b2.uIButtonSetVisualStatus));      // finished
        Assert.True(b6.button.interactable);                       // unlocked
        Assert.False(IsLocked(b6.uIButtonSetVisualStatus));
        Assert.True(IsLocked(g7.uIButtonSetVisualStatus));
        Assert.False(g7.button.interactable);

        // Snapped to page 2 (index 1), the grid slides there
        Assert.Equal(1, pages.uIButtonSnapThroughGrid.GetCurrentIndex());
        Assert.False(pages.canNotProgressWarning.activeSelf);
        // Three seconds lets the slide finish. The grid eases one page leftward and ends within 20
        // units of -1920.
        EngineHost.RunSeconds(3f);
        Assert.InRange(pages.pageGridObject.GetComponent<RectTransform>().anchoredPosition.x, -1920f, -1900f);

        // Next page is locked: the warning shows; back again hides it
        Tap("LevelSelect", "NextPage");
        Assert.True(pages.canNotProgressWarning.activeSelf);
        Tap("LevelSelect", "PreviousPage");
        Assert.False(pages.canNotProgressWarning.activeSelf);

        // A mission unlocked meanwhile: its button follows on the next frame
        LevelManager.Instance.SetMissionState(7, false, MissionState.UNLOCKED);
        EngineHost.RunFrame();
        Assert.True(g7.button.interactable);
    }

    [Fact]
    public void EndArrowsLockAtTheFirstAndLastPage()
    {
        MenuObjects menu = Menu();
        Tap("Menu", "Play");
        UIButtonSnapThroughGrid snap = menu.levelSelect.uIButtonSnapThroughGrid;
        // No save is written, so this is the fresh state.
        Assert.Equal(0, snap.GetCurrentIndex()); // a new save: only page 1
        Assert.True(IsLocked(snap.leftButtons[0]));
        // The left arrow shows its locked image on page 0 and refuses the click.
        Assert.False(Find<Button>("LevelSelect", "PreviousPage").Click());
        // Four taps go from index 0 to index 4, the last of the five pages. The arrows move past
        // pages with no unlocked mission; only the warning reacts.
        for (int i = 0; i < 4; i++)
            Tap("LevelSelect", "NextPage");
        Assert.Equal(4, snap.GetCurrentIndex());
        Assert.True(IsLocked(snap.rightButtons[0]));
        Assert.False(Find<Button>("LevelSelect", "NextPage").Click());
        Assert.True(menu.levelSelect.canNotProgressWarning.activeSelf);
    }

    [Fact]
    public void PickingAMissionSetsSideHangarAndTitles()
    {
        SaveFirstPageFinished();
        MenuObjects menu = Menu();
        Tap("Menu", "Play");
        LevelButton(menu, "G", 6).button.Click();
        // One frame lets the selection apply before the level and the UI state are read.
        EngineHost.RunFrame();

        // The level name is "Mission" plus the side letter plus the mission number.
        Assert.Equal("MissionG6", LevelManager.Instance.GetCurrentLevelName());
        Assert.False(LevelManager.Instance.GetIsBritishMission());
        Assert.Equal("PlaneSelect", menu.uiManager.currentState);
        // Every German hangar model is shown when the mission's side is German.
        Assert.All(menu.hangar.germanPlanes, p => Assert.True(p.modelToDisplayInStore.activeSelf));
        UIChangeSpriteBasedOnMissionTeam title = Find<UIChangeSpriteBasedOnMissionTeam>("PlaneSelect", "Title");
        // The title's sprite and both colours switch with the mission's side.
        Assert.Same(title.germanType.visualSprite, title.imageRenderer.sprite);
        Assert.Equal("German Mission #6", Find<Text>("PlaneSelect", "MissionName").text);
        Assert.Equal(title.germanType.visualColor, title.imageRenderer.color);
        Assert.Equal(title.germanType.visualColor, title.textRenderer.color);

        // Back, then a British one; a locked mission's button does nothing
        Tap("PlaneSelect", "Back");
        // B7 is locked, so its button refuses the click.
        Assert.False(LevelButton(menu, "B", 7).button.Click());
        LevelButton(menu, "B", 2).button.Click();
        Assert.Equal("MissionB2", LevelManager.Instance.GetCurrentLevelName());
        Assert.Same(title.britishType.visualSprite, title.imageRenderer.sprite);
        Assert.Equal("British Mission #2", Find<Text>("PlaneSelect", "MissionName").text);
        Assert.All(menu.hangar.britishPlanes, p => Assert.True(p.modelToDisplayInStore.activeSelf));
        Assert.Equal(title.britishType.visualColor, title.textRenderer.color);

        // Start: the comic loading screen names the side and the mission
        Tap("PlaneSelect", "Start");
        // The comic loading screen is checked a frame after Start.
        EngineHost.RunFrame();
        GameObject comic = menu.loadingScreen.comicLoadingScreen;
        Assert.True(comic.activeInHierarchy);
        Assert.Equal("British", comic.GetComponentsInChildren<Text>(true).First(t => t.name == "Side").text);
        Assert.Equal("British Mission #2", menu.loadingScreen.missionNameLabel.text);
    }

    // Options

    static UIOptionMenuController Options() => UIManager.Instance.menus.First(m => m.name == "Options").menuObject.GetComponent<UIOptionMenuController>();

    [Fact]
    public void OptionTabsSwitchPagesWithTheirTransitions()
    {
        Menu();
        Tap("Menu", "Options");
        UIOptionMenuController options = Options();
        Assert.True(options.optionsDisplay.activeSelf);
        // The tab of the page being shown is made non-interactable, so tapping it again does
        // nothing.
        Assert.False(options.optionsButton.interactable);
        Assert.False(options.optionsButton.Click()); // the shown page's tab is off

        Tap("Options", "DifficultyTab");
        Assert.True(options.difficultyModsDisplay.activeSelf);
        Assert.False(options.optionsDisplay.activeSelf);
        Assert.False(options.difficultyButton.interactable);
        // Animator state names give the target page and the page it came from. The first options
        // page appears as Graphics in these names.
        Assert.Equal("Intro_DifficultyPage_FromGraphics", options.animator.GetPlayingState(0));

        Tap("Options", "ControlsTab");
        Assert.True(options.controlsDisplay.activeSelf);
        Assert.False(options.difficultyModsDisplay.activeSelf);
        Assert.Equal("Intro_ControlsPage_FromDifficulty", options.animator.GetPlayingState(0));

        // Opening the options on a given page (with the pad remapping): taken once, by the intro's event
        Tap("Options", "GraphicsTab");
        Tap("Options", "Back");
        options.showGamepadMapping = true;
        // SetOverridePage only stores the request and leaves the state on Options. The page change
        // waits for ActivateOverridePage, which is the intro's event.
        options.SetOverridePage("Controls");
        Assert.Equal("Options", UIManager.Instance.currentState);
        options.ActivateOverridePage();
        Assert.True(options.controlsDisplay.activeSelf);
        Assert.Equal("Intro_ControlsPage_FromGraphics", options.animator.GetPlayingState(0));
        Assert.True(Find<RectTransform>("Options", "GamepadRemapping").gameObject.activeSelf);
        // The stored request is cleared once taken, so it applies only once.
        Assert.Equal(string.Empty, options.overrideState);
        options.GoToState("Graphics");
        // With nothing stored, the Graphics page set by GoToState stays.
        options.ActivateOverridePage(); // nothing asked any more
        Assert.True(options.optionsDisplay.activeSelf);
    }

    [Fact]
    public void DifficultyModsAddUpAndStickyAimToggles()
    {
        Menu();
        Tap("Menu", "Options");
        Tap("Options", "DifficultyTab");
        // One frame lets the page compute its total before the label is read.
        EngineHost.RunFrame();
        Text total = Find<Text>("Options", "TotalBonus");
        Assert.Equal("0%", total.text);

        // Mods are picked by enum value cast from an int, and each button is named "Mod" plus the
        // enum name.
        Button fewer = Tap("Options", "Mod" + (DifficultyModType)0);
        Tap("Options", "Mod" + (DifficultyModType)2);
        Assert.True(GameSettings.Instance.IsDifficultyModActive((DifficultyModType)0));
        Assert.True(GameSettings.Instance.IsDifficultyModActive((DifficultyModType)2));
        Assert.True(IsSelected(fewer.GetComponent<UIButtonSetVisualStatus>()));
        Assert.Equal("35%", total.text); // 25 + 10

        fewer.Click(); // off again
        Assert.False(GameSettings.Instance.IsDifficultyModActive((DifficultyModType)0));
        Assert.False(IsSelected(fewer.GetComponent<UIButtonSetVisualStatus>()));
        // Turning mod 0 off takes its share out of the 35 and leaves 10.
        Assert.Equal("10%", total.text);

        // Coming back to the page recounts the saved mods from zero
        Tap("Options", "GraphicsTab");
        Tap("Options", "DifficultyTab");
        // If the count kept adding on return, 10 would become 20. Recounting from zero keeps it at
        // 10.
        Assert.Equal("10%", total.text);

        UIDifficultyModsPageController sticky = Find<UIDifficultyModsPageController>("Options", "DifficultyPage");
        Assert.True(GameSettings.Instance.StickyAimEnabled);
        // The button colour follows the setting: the on colour while sticky aim is enabled, the
        // off colour after a toggle.
        Assert.Equal(sticky.optionOnColour, sticky.stickyAimButtonImage.color);
        Tap("Options", "StickyAim");
        Assert.False(GameSettings.Instance.StickyAimEnabled);
        Assert.Equal(sticky.optionOffColour, sticky.stickyAimButtonImage.color);
        Tap("Options", "StickyAim");
        Assert.True(GameSettings.Instance.StickyAimEnabled);
    }

    [Fact]
    public void CreditsAreHeldButNothingBuildsThem()
    {
        Menu();
        Tap("Menu", "Options");
        // Three frames give the options page time to start up before the credits are read.
        EngineHost.RunFrames(3);
        UICreditsController credits = Find<UICreditsController>("Options", "Credits");
        // The held list has exactly three entries in this order, while the container and the
        // parent have no built elements.
        Assert.Equal(new[] { CreditsElementType.CREDIT, CreditsElementType.SPACE, CreditsElementType.TEXT_BLOCK }, credits.credits.Select(c => c.elementType));
        Assert.Empty(credits.ElementContainer);
        Assert.Equal(0, credits.ElementParent.transform.childCount);
    }

    // Widgets

    static UIButtonSetVisualStatus Arrow(string name)
    {
        // Builds a minimal widget: a Button with a status component wired to it and a child locked
        // image. The new and selected images stay unset; callers that need them add them, as the
        // button-look test does.
        Button button = new GameObject(name).AddComponent<Button>();
        UIButtonSetVisualStatus status = button.gameObject.AddComponent<UIButtonSetVisualStatus>();
        status.button = button;
        status.isLockedImage = new GameObject("Locked").AddComponent<Image>();
        status.isLockedImage.transform.SetParent(button.transform, false);
        return status;
    }

    [Fact]
    public void ListScrollsBySnapsToPagesAndLocksItsEnds()
    {
        GameObject go = new GameObject("List");
        // Kept inactive while the fields are set, so the component's activation logic runs only
        // once the page count and arrows exist at SetActive(true).
        go.SetActive(false);
        go.AddComponent<RectTransform>();
        UIButtonScrollThoughList list = go.AddComponent<UIButtonScrollThoughList>();
        // A negative size moves the list 100 units left for each index: index 2 sits at -200.
        list.sizeToScrollThrough = -100f;
        list.pageCount = 3;
        list.SetPageCountManually = true;
        list.leftButtons = new[] { Arrow("Left") };
        list.rightButtons = new[] { Arrow("Right") };
        go.SetActive(true);
        RectTransform rect = go.GetComponent<RectTransform>();
        Assert.False(list.leftButtons[0].button.interactable);   // first page
        Assert.True(list.rightButtons[0].button.interactable);

        list.ScrollRight();
        list.ScrollRight();
        Assert.Equal(2, list.index);
        Assert.False(list.rightButtons[0].button.interactable);  // last page
        Assert.True(list.leftButtons[0].button.interactable);
        // ScrollRight animates, and after four seconds x is within 1 unit of -200.
        EngineHost.RunSeconds(4f);
        Assert.InRange(rect.anchoredPosition.x, -200f, -199f);

        list.ScrollLeft();
        // SnapToIndexNoMotion places the list at once: 1 × -100 gives exactly -100.
        list.SnapToIndexNoMotion(1);
        Assert.Equal(-100f, rect.anchoredPosition.x);
        Assert.True(list.rightButtons[0].button.interactable);
        // SnapToIndex updates the arrows at once but moves over time, so one frame later x has
        // left -100 but not yet reached 0.
        list.SnapToIndex(0);
        Assert.False(list.leftButtons[0].button.interactable);
        EngineHost.RunFrame();
        Assert.InRange(rect.anchoredPosition.x, -100f, -1f);    // slides, does not jump
    }

    [Fact]
    public void SnapScrollRectSettlesOnTheNearestCellOnceReleased()
    {
        Play.Menu();
        MenuActions.PickMission("B", 1);
        // The customize view shows the paint grid, whose content rect is the one that snaps.
        MenuScene.Last.hangar.GoToCustomizeView();        // the paint grid's content
        RectTransform rect = MenuScene.Last.hangar.uIPlaneCustomizeGrid[0].CustomizationGrid.GetComponent<RectTransform>();
        float cell = rect.GetComponent<GridLayoutGroup>().cellSize.x;
        EngineHost.RunFrame();

        // An offset of -1.3 cells is nearer -1 cell than -2, so release should settle on -cell.
        rect.anchoredPosition = new Vector2(-1.3f * cell, 0f); // dragged between cells 1 and 2
        // Snapping holds off while mouse button 0 is down.
        Input.SetMouseButton(0, true);
        EngineHost.RunSeconds(1f);
        Assert.Equal(-1.3f * cell, rect.anchoredPosition.x);  // held: left alone
        Input.SetMouseButton(0, false);
        EngineHost.RunSeconds(4f);
        Assert.InRange(rect.anchoredPosition.x, -cell - 1f, -cell + 1f);

        // A position past the end settles on the last cell. With 6 children that is -5 cells.
        rect.anchoredPosition = new Vector2(-100f * cell, 0f); // past the last cell
        EngineHost.RunSeconds(4f);
        Assert.InRange(rect.anchoredPosition.x, -(rect.childCount - 1) * cell - 1f, -(rect.childCount - 1) * cell + 1f);
    }

    [Fact]
    public void ButtonLooksAndAnimationEventHelpers()
    {
        UIButtonSetVisualStatus status = Arrow("Item");
        status.newItemImage = new GameObject("New").AddComponent<Image>();
        status.isSelectedImage = new GameObject("Selected").AddComponent<Image>();
        // SetNew shows the badge, hides the lock and keeps the button interactable.
        status.SetNew();
        Assert.True(status.newItemImage.gameObject.activeSelf);
        Assert.False(status.isLockedImage.gameObject.activeSelf);
        Assert.True(status.button.interactable);
        // SetSelected hides the new badge.
        status.SetSelected();
        Assert.True(status.isSelectedImage.gameObject.activeSelf);
        Assert.False(status.newItemImage.gameObject.activeSelf);
        status.SetLocked();
        Assert.True(status.isLockedImage.gameObject.activeSelf);
        Assert.False(status.button.interactable);
        // With this flag set, SetLocked shows the lock but leaves interactable as it was.
        status.dontDisableButtonWhenLocked = true; // a locked item that can still be previewed
        status.button.interactable = true;
        status.SetLocked();
        Assert.True(status.button.interactable);

        Play.Menu();                                // the loot-box flash clip's events
        // The loot-box flash clip calls these handlers to switch its target object on and off.
        UISetCanvasActiveFromAnimation flash = MenuScene.Last.lootboxEvents.FlashAnimator.GetComponent<UISetCanvasActiveFromAnimation>();
        Assert.False(flash.target.activeSelf);
        flash.SetCanvasEnabled();
        Assert.True(flash.target.activeSelf);
        flash.SetCanvasDisabled();
        Assert.False(flash.target.activeSelf);

        GameObject popup = new GameObject("Popup");
        // This animation-event handler deactivates the object it sits on.
        popup.AddComponent<DisableAfterAnimation>().SetObjectActive();
        Assert.False(popup.activeSelf);
    }

    // Loading screen

    static void RunUntilLoaded(string firstScene, string secondScene = null)
    {
        // Passes when scene 0 has the first name, the scene count is exactly 1 or 2, and scene 1
        // has the second name when one is given.
        RunUntil(() => SceneManager.GetSceneAt(0).name == firstScene && SceneManager.sceneCount == (secondScene == null ? 1 : 2)
            && (secondScene == null || SceneManager.GetSceneAt(1).name == secondScene));
    }

    [Fact]
    public void LoadingScreenTakesTheGameToMissionsAndBackToTheMenu()
    {
        SaveFirstPageFinished(); // ten missions finished: the between-levels ad always comes
        MenuObjects menu = Menu();
        Tap("Menu", "Play");
        LevelButton(menu, "B", 1).button.Click();
        Tap("PlaneSelect", "Start");
        Assert.True(menu.loadingScreen.gameObject.activeSelf);
        // The intro animation plays before anything loads, and no ad has shown yet.
        Assert.Equal("LoadingScreen_Intro", menu.loadingScreen.GetComponent<Animator>().GetPlayingState(0));
        Assert.Empty(Advertisement.ShownPlacements);

        // Cover closed: ad, then the core scene with the mission on top
        RunUntilLoaded("CORE", "MissionB1");
        // Exactly one ad is shown on the way into the mission.
        Assert.Single(Advertisement.ShownPlacements);
        UINotifyOnDisable cover = Object.FindObjectOfType<UINotifyOnDisable>();
        Assert.True(cover.gameObject.activeSelf);
        int closed = 0;
        // Distinct amounts show that each listener ran exactly once when the cover closed: 1 + 10
        // = 11.
        cover.AddOnDisabledListener(() => closed++);
        cover.AddOnDisabledListener(() => closed += 10);
        RunUntil(() => !cover.gameObject.activeSelf);
        Assert.Equal(11, closed);
        bool late = false;
        cover.AddOnDisabledListener(() => late = true); // already closed: told at once
        Assert.True(late);

        // Restart: the same mission again, a fresh core scene
        LevelManager.Instance.StartLoadingScreen("restartMission");
        // Waits for a new cover instance first, because the old CORE and mission scenes would
        // otherwise satisfy RunUntilLoaded at once.
        RunUntil(() => Object.FindObjectOfType<UINotifyOnDisable>() != cover);
        RunUntilLoaded("CORE", "MissionB1");
        // The restart shows another between-levels ad, for two in all.
        Assert.Equal(2, Advertisement.ShownPlacements.Count);
        // The cover is open again once no LoadLevelAfterAnimation remains.
        RunUntil(() => Object.FindObjectOfType<LoadLevelAfterAnimation>() == null); // cover open again

        // To the menu's level select
        LevelManager.Instance.StartLoadingScreen("menuLevelSelect");
        RunUntilLoaded("Menu");
        RunUntil(() => !MenuScene.Last.loadingScreen.gameObject.activeSelf);
        // A menuLevelSelect load lands on LevelSelect, not on the main menu.
        Assert.Equal("LevelSelect", UIManager.Instance.currentState);
        Assert.True(MenuScene.Last.levelSelect.gameObject.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Control settings

    [Fact]
    public void ControlSettingsAreSavedAndTheMissionTakesThem()
    {
        Menu();
        Tap("Menu", "Options");
        Tap("Options", "ControlsTab");
        EngineHost.RunFrame();
        UIControlsPageController page = Find<UIControlsPageController>("Options", "ControlsPage");
        // The page reads its values from GameSettings when it opens.
        Assert.Equal(0.5f, page.sensitivitySlider.value);       // read from the settings
        Assert.False(page.controlSchemeToggle.isOn);

        // Each set fires the control's handler, which writes to GameSettings at once.
        page.sensitivitySlider.value = 0.8f;
        page.contextJoystickResetSpeed.value = 0.2f;
        page.verticalInvertToggle.isOn = true;
        Assert.True(page.audioSource.isPlaying);                 // an inversion toggle clicks
        page.controlSchemeToggle.isOn = true;
        page.contextFixedJoystick.isOn = true;
        Assert.Equal(0.8f, GameSettings.Instance.ControlSensitivity);
        Assert.Equal(0.2f, GameSettings.Instance.JoystickResetSpeed);
        Assert.True(GameSettings.Instance.InvertVertical);
        Assert.False(GameSettings.Instance.InvertHorizontal);
        Assert.Equal(ControlScheme.NEW_SCHOOL, GameSettings.Instance.ControlScheme);
        Assert.True(GameSettings.Instance.FixedJoystick);
        // Sensitivity is reported to analytics as a whole percent: 0.8 becomes 80.
        Assert.Contains(GoogleAnalyticsV4.Calls, c => c.Action == "Sensitivity Changed" && c.Value == 80);
        Assert.Contains(GoogleAnalyticsV4.Calls, c => c.Action == "Simulator Controls Enabled");

        // In a mission: the options' Back refreshes the input components
        Play.Mission("B", 1);
        CoreObjects core = CoreScene.Last;
        UIJoystickController joystick = core.joystickZone.GetComponentInParent<UIJoystickController>();
        // The saved sensitivity is applied to both joystick axes when the mission loads.
        Assert.Equal(new Vector2(0.8f, 0.8f), joystick.sensitivity);
        core.pauseButton.Click();
        EngineHost.RunFrames(2);
        core.optionsButton.Click();
        EngineHost.RunFrames(2);
        UIControlsPageController inGame = Object.FindObjectOfType<UIControlsPageController>();
        inGame.sensitivitySlider.value = 0.3f;
        inGame.contextFixedJoystick.isOn = false;
        inGame.horizontalInvertToggle.isOn = true;
        Assert.True(inGame.audioSource.isPlaying);
        // In a mission the changes are saved, but the joystick components refresh only when the
        // options Back button runs.
        Assert.Equal(new Vector2(0.8f, 0.8f), joystick.sensitivity); // not before Back
        core.optionsBackButton.Click();
        Assert.Equal(new Vector2(0.3f, 0.3f), joystick.sensitivity);
        // With the fixed joystick off, the moveable touch zone is active and the fixed one is not.
        Assert.True(joystick.touchZoneMoveable.gameObject.activeSelf);
        Assert.False(joystick.touchZoneFixed.gameObject.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Gamepad navigation

    static void Stick(float vertical)
    {
        Input.SetAxis("joystick_axis_2", -vertical); // the pad's vertical axis is reversed
        // Two frames let the navigation read the axis and move the selection before the caller
        // checks it.
        EngineHost.RunFrames(2);
    }

    static void Press(KeyCode key)
    {
        // The key is held for two frames and released for two, so both the press and the release
        // are seen.
        Input.SetKey(key, true);
        EngineHost.RunFrames(2);
        Input.SetKey(key, false);
        EngineHost.RunFrames(2);
    }

    [Fact]
    public void StickMovesThePauseMenuSelectionAndConfirmPresses()
    {
        Play.Mission("B", 1);
        CoreObjects core = CoreScene.Last;
        // The pad name, the saved input type and the active implementation are all set before
        // pausing, so the pause menu opens in pad mode.
        Input.SetJoystickNames("Pad");
        PlayerPrefs.SetString("InputType", PlayerInputType.CONTROLLER.ToString());
        PlayerInputManager.Instance.SetActiveImplementation(PlayerInputType.CONTROLLER);
        core.pauseButton.Click();
        EngineHost.RunFrames(2);
        UIControllerNavigationNode resume = core.resumeButton.GetComponent<UIControllerNavigationNode>();
        UIControllerNavigationNode options = core.optionsButton.GetComponent<UIControllerNavigationNode>();
        // Two down links from Resume, through Options, reach Restart.
        UIControllerNavigationNode restart = resume.downElement.downElement;
        Assert.True(resume.isSelected); // pad mode: the start node

        Stick(1f);                       // up from the top: nowhere to go
        Assert.True(resume.isSelected);
        Stick(-1f);
        Assert.True(options.isSelected);
        // Navigation steps once per push, so the stick returns to 0 before each new step.
        Stick(-1f);                      // held: one step only
        Assert.True(options.isSelected);
        Stick(0f);
        Stick(-1f);
        Assert.True(restart.isSelected);
        Stick(0f);
        // Up then centre moves one step back, from Restart to Options.
        Stick(1f);
        Stick(0f);
        Assert.True(options.isSelected);

        Press(KeyCode.JoystickButton0);  // confirm
        Assert.Equal("Options", UIManager.Instance.currentState);
        core.optionsBackButton.Click();
        EngineHost.RunFrames(2);
        // On the pause menu, pad button 1 resumes the game.
        Press(KeyCode.JoystickButton1);  // Resume's shortcut
        Assert.False(GameManager.Instance.IsGamePaused());
        Assert.Empty(EngineHost.ScriptExceptions);
    }
}
