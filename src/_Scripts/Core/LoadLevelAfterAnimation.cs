using UnityEngine;
using UnityEngine.UI;

//
// The loading screen. Each scene has one, active when the scene starts: it shows the cover, then plays the
// outro and turns itself off (UINotifyOnDisable on the same object tells the listeners that loading is over).
// LevelManager.StartLoadingScreen turns it on again: the intro closes the cover, and once it is closed
// LevelManager.AfterLoadTransition loads the next scene, whose own loading screen opens.
//
public class LoadLevelAfterAnimation : MonoBehaviour {

    //
    // Animation
    //
    public Animator animator; //the cover's animator; this object's when empty. Runs in unscaled time.
    public string introStateName = "LoadingScreen_Intro"; //closes the cover
    public string outroStateName = "LoadingScreen_Outro"; //opens the cover
    public float fallbackAnimationDuration = 1.0f; //seconds per state when there is no (enabled) animator

    //
    // Generic loading screen (menu destinations): a plane and a fact
    //
    public GameObject genericLoadingScreen;
    public UILoadingScreenRandomFact randomFact;

    //
    // Comic loading screen (missions)
    //
    public GameObject comicLoadingScreen;
    public Image comicImage;
    public Sprite[] britishComicPanels; //one per mission, mission 1 first
    public Sprite[] germanComicPanels;
    public Text missionNameLabel;
    public string britishMissionKey = "British Mission #";
    public string germanMissionKey = "German Mission #";

    //
    // Menu scene
    //
    public string mainMenuName = "Menu"; //opened after loading when no UIMenuComicAnimation is in the scene
    public string tutorialMenuName = "Tutorial"; //shown on the cover until the first-run tutorial is completed; empty = never

    // Internals
    private enum LoadingState { IDLE, SCENE_STARTED, TUTORIAL, INTRO, OUTRO }
    private LoadingState state = LoadingState.IDLE;
    private float stateTimer;
    private int sceneStartFrames;
    private bool goToMenu = true;
    private bool isShowingComic;
    private int comicMissionNum;
    private bool comicIsBritish;

    void Awake()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }
        if (animator != null)
        {
            //Loading happens while the game may be paused.
            animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        }
    }

    void Start()
    {
        //Active when the scene starts: the cover is up, show what the last scene's loading screen showed.
        if (state == LoadingState.IDLE)
        {
            state = LoadingState.SCENE_STARTED;
            stateTimer = 0.0f;
            sceneStartFrames = 0;
            ShowSceneStartPanel();
        }
    }

    void Update()
    {
        stateTimer += Time.unscaledDeltaTime;

        switch (state)
        {
            case LoadingState.SCENE_STARTED:
                //Wait a frame after the scene's Starts (LevelManager may unset going to the menu) and after
                //CanvasActivator has turned its canvases off, so that the menu opened here stays on.
                sceneStartFrames++;
                if (sceneStartFrames < 2)
                {
                    break;
                }

                if (ShouldHoldForTutorial())
                {
                    UIManager.Instance.ActivateUIMenu(tutorialMenuName);
                    state = LoadingState.TUTORIAL;
                }
                else
                {
                    PlayLoadingOutro();
                }
                break;

            case LoadingState.TUTORIAL:
                if (PlayerPrefs.GetInt("HasCompletedTutorial") != 0)
                {
                    PlayLoadingOutro();
                }
                break;

            case LoadingState.INTRO:
                if (IsAnimationFinished())
                {
                    CoverClosed();
                }
                break;

            case LoadingState.OUTRO:
                if (IsAnimationFinished())
                {
                    state = LoadingState.IDLE;
                    gameObject.SetActive(false);
                }
                break;
        }
    }

    /// <summary>
    /// Starts closing the cover; the next scene is loaded once it is closed.
    /// </summary>
    public void PlayLoadingIntro()
    {
        gameObject.SetActive(true);
        goToMenu = true;
        state = LoadingState.INTRO;
        stateTimer = 0.0f;
        PlayState(introStateName);

        TimeManager timeManager = TimeManager.Instance;
        if (timeManager != null)
        {
            timeManager.SetTimeFreeze(); //LevelManager.AfterLoadTransition lifts it
        }
    }

    /// <summary>
    /// Shows the comic panel of a mission on the cover (closing it first if it is not closing yet).
    /// </summary>
    public void PlayComicLoadingScreen(int _missionNum, bool _isBritish)
    {
        EnsureCovering();

        isShowingComic = true;
        comicMissionNum = _missionNum;
        comicIsBritish = _isBritish;
        ShowComicPanel();
    }

    /// <summary>
    /// Shows the generic panel (a plane and a fact) on the cover (closing it first if it is not closing yet).
    /// </summary>
    public void GenericLoadingScreen()
    {
        EnsureCovering();

        isShowingComic = false;
        ShowGenericPanel();
    }

    /// <summary>
    /// After loading, stay on the menu LevelManager chose instead of opening the main menu.
    /// </summary>
    public void UnsetGoToMenu()
    {
        goToMenu = false;
    }

    /// <summary>
    /// Translates the texts this script wrote again, in the active language.
    /// </summary>
    public void ManuallyChangeLanguage()
    {
        if (isShowingComic)
        {
            SetMissionName();
        }
    }

    //
    // Flow
    //

    private void EnsureCovering()
    {
        if (!gameObject.activeSelf || state != LoadingState.INTRO)
        {
            PlayLoadingIntro();
        }
    }

    /// <summary>
    /// The cover is closed: let the level manager load the destination.
    /// </summary>
    private void CoverClosed()
    {
        state = LoadingState.IDLE; //once, even if the load throws

        LevelManager levelManager = GetLevelManager();
        if (levelManager != null)
        {
            levelManager.AfterLoadTransition();
        }
        else if (TimeManager.Instance != null)
        {
            TimeManager.Instance.SetTimeUnFreeze();
        }

        //If this screen outlived the load (nothing loaded, or it is kept across scenes), open it again.
        if (this != null && gameObject.activeInHierarchy)
        {
            PlayLoadingOutro();
        }
    }

    private void PlayLoadingOutro()
    {
        state = LoadingState.OUTRO;
        stateTimer = 0.0f;
        PlayState(outroStateName);

        if (goToMenu)
        {
            OpenMainMenu();
        }
    }

    /// <summary>
    /// In the menu scene the main menu opens under the cover, unless the daily reward window will
    /// (UIDailyRewardSystem shows it when this screen turns off, and opens the main menu when it closes).
    /// </summary>
    private void OpenMainMenu()
    {
        LevelManager levelManager = GetLevelManager();
        if (levelManager == null || !levelManager.isInMenu() || UIDailyRewardSystem.GetShowWindow())
        {
            return;
        }

        UIMenuComicAnimation comicAnimation = FindObjectOfType<UIMenuComicAnimation>();
        if (comicAnimation != null)
        {
            comicAnimation.PlayComicIntro();
        }
        else if (UIManager.Instance != null && UIManager.Instance.HasUIMenu(mainMenuName))
        {
            UIManager.Instance.ActivateUIMenu(mainMenuName);
        }
    }

    private bool ShouldHoldForTutorial()
    {
        if (!goToMenu || string.IsNullOrEmpty(tutorialMenuName) || PlayerPrefs.GetInt("HasCompletedTutorial") != 0)
        {
            return false;
        }

        LevelManager levelManager = GetLevelManager();
        return levelManager != null && levelManager.isInMenu() &&
            UIManager.Instance != null && UIManager.Instance.HasUIMenu(tutorialMenuName);
    }

    //
    // Panels
    //

    /// <summary>
    /// A new scene's loading screen shows the panel of the kind that covered the last one:
    /// generic into the menu, the mission's comic into a mission.
    /// </summary>
    private void ShowSceneStartPanel()
    {
        LevelManager levelManager = GetLevelManager();
        if (levelManager != null && !levelManager.isInMenu() && levelManager.GetCurrentMissionNum() > 0)
        {
            isShowingComic = true;
            comicMissionNum = levelManager.GetCurrentMissionNum();
            comicIsBritish = levelManager.GetIsBritishMission();
            ShowComicPanel();
        }
        else
        {
            isShowingComic = false;
            ShowGenericPanel();
        }
    }

    private void ShowGenericPanel()
    {
        if (comicLoadingScreen != null)
        {
            comicLoadingScreen.SetActive(false);
        }
        if (genericLoadingScreen != null)
        {
            genericLoadingScreen.SetActive(true);
        }
        if (randomFact != null)
        {
            randomFact.DisplayPlaneAndFact();
        }
    }

    private void ShowComicPanel()
    {
        if (genericLoadingScreen != null)
        {
            genericLoadingScreen.SetActive(false);
        }
        if (comicLoadingScreen != null)
        {
            comicLoadingScreen.SetActive(true);
        }

        Sprite[] panels = comicIsBritish ? britishComicPanels : germanComicPanels;
        if (comicImage != null && panels != null && comicMissionNum > 0 && comicMissionNum <= panels.Length)
        {
            comicImage.sprite = panels[comicMissionNum - 1];
        }

        SetMissionName();
    }

    private void SetMissionName()
    {
        if (missionNameLabel == null)
        {
            return;
        }

        string key = comicIsBritish ? britishMissionKey : germanMissionKey;
        string missionName = null;
        if (LanguageManager.Instance != null)
        {
            missionName = LanguageManager.Instance.GetTranslation(key);
        }
        if (missionName == null)
        {
            missionName = key;
        }

        missionNameLabel.text = missionName + comicMissionNum;
    }

    //
    // Helpers
    //

    private void PlayState(string _stateName)
    {
        if (animator != null && !string.IsNullOrEmpty(_stateName))
        {
            animator.Play(_stateName, 0, 0f);
        }
    }

    private bool IsAnimationFinished()
    {
        if (animator != null && animator.enabled && animator.gameObject.activeInHierarchy)
        {
            return animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f;
        }
        return stateTimer >= fallbackAnimationDuration;
    }

    /// <summary>
    /// The scene's level manager, or null (LevelManager.Instance throws when there is none).
    /// </summary>
    private LevelManager GetLevelManager()
    {
        if (FindObjectOfType<LevelManager>() == null)
        {
            return null;
        }
        return LevelManager.Instance;
    }
}
