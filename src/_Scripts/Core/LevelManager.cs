using UnityEngine;
using UnityEngine.SceneManagement;

//
// Loads/unloads levels based on the menu directives.
//
public class LevelManager : MonoBehaviour {

    // Singleton
    private static LevelManager instance;

    //
    // Public Indexing Systems
    //
    private int totalAmountOfLevelsInGame = 27; //number of these in game
    /// <summary>
    /// Build index of the core gameplay scene; every mission scene is loaded on top of it
    /// additively.
    /// </summary>
    public int CORESceneIndex = 1;
    public int menuSceneIndex;
    /// <summary>
    /// Prefix of mission scene names; a full name is prefix + "B" or "G" + number, e.g.
    /// "MissionB3".
    /// </summary>
    public string nameOfMissionToLoadString = "Mission";
    public int pageCount = 5;
    public int missionsPerPageCount = 5;

    //
    // Cached References
    //
    public CanvasActivator canvasActivator;
    public UIPlaneDisplayController uiPlaneDisplayController;
    public Animator loadingScreen;
    public GameObject levelSelectObject;

    // Internals
    private string currentLevelSelection; //the level we are going to 
    /// <summary>
    /// These are static so the selection survives the single-mode scene loads that replace this
    /// component; the next LevelManager reads the same values.
    /// </summary>
    private static int missionNumToLoad;
    private static bool isBritishMission;
    /// <summary>
    /// Set just before the menu loads, and read and cleared once by the new menu LevelManager in
    /// Start.
    /// </summary>
    private static bool snapToLevelSelect;

    // Internal Cached References
    private string loadingDestination; //if we are going to new Mission or Menu
    private LoadLevelAfterAnimation loadLevelAfterAnimation;
    private TimeManager timeManager;
    private MissionState[] britishMissionStates;
    private MissionState[] germanMissionStates;
    private UIPlaneDisplayController planeDisplayController;

    /// <summary>
    /// Access point to the level manager. 
    /// </summary>
    public static LevelManager Instance
    {
        get
        {
            if (instance == null)
            {
                // Assigning through the property rather than the field also runs LoadStates.
                Instance = FindObjectOfType<LevelManager>();
            }
            //Check if the level states have been laoded yet. 
            if(instance.britishMissionStates == null)
            {
                // Covers an instance assigned straight to the field, as Start does, whose states
                // were never read.
                instance.LoadStates();
            }

            return instance;
        }

        //Setters
        set {
            instance = value;
            // Every assignment rereads all mission states from storage.
            instance.LoadStates();
        }
    }

    /// <summary>
    /// Called by the instance when the instance is set or created. 
    /// </summary>
    private void LoadStates()
    {
        // Missions per side, e.g. 5 pages * 5 missions = 25. Both arrays are allocated before
        // reading because SetMissionState checks its range against britishMissionStates.Length.
        int totalLevels = pageCount * missionsPerPageCount;
        britishMissionStates = new MissionState[totalLevels];
        germanMissionStates = new MissionState[totalLevels];

        //First load all the states from disk (secure player prefs);
        for (int i = 0; i < totalLevels; i++)
        {
            // Keys are 1-based: slot 0 is stored as "Level1B", and its German twin as "Level1G".
            britishMissionStates[i] = (MissionState)SecurePlayerPrefs.
                GetInt("Level" + (i + 1) + "B");
            // A COMPATIBILITY_BUFFER value is rewritten as UNLOCKED, both in the array and in
            // storage.
            if(britishMissionStates[i] == MissionState.COMPATIBILITY_BUFFER)
            {
                SetMissionState(i + 1, true, MissionState.UNLOCKED);
            }

            germanMissionStates[i] = (MissionState)SecurePlayerPrefs.
                GetInt("Level" + (i + 1) + "G");
            if (germanMissionStates[i] == MissionState.COMPATIBILITY_BUFFER)
            {
                SetMissionState(i + 1, false, MissionState.UNLOCKED);
            }
        }

        //Now go through the list and update any inconsistant mission states (back fill). 
        for (int i = 0; i < totalLevels; i++)
        {
            //If THIS mission has been unlocked (by definition all mission prior to missions we are unlocking have been unlocked)
            if (britishMissionStates[i] == MissionState.UNLOCKED)
            {
                //And if THIS is not the last mission, and NOT the end of the campaign
                //And the NEXT mission is no longer locked. 
                if (i < (totalLevels - 1) && britishMissionStates[i+1] != MissionState.LOCKED)
                {
                    //Then Set this one as FINISHED. 
                    SetMissionState(i + 1, true, MissionState.FINISHED);
                }
            }
            //Repeat for german states. 
            if (germanMissionStates[i] == MissionState.UNLOCKED)
            {
                // This second pass runs only after the first has read every state, since it looks
                // at i + 1. The bound keeps i + 1 inside the array, so the last mission is never
                // promoted to FINISHED here.
                if (i < (totalLevels - 1) && germanMissionStates[i + 1] != MissionState.LOCKED)
                {
                    SetMissionState(i + 1, false, MissionState.FINISHED);
                }
            }

        }
    }

    //Update is called once per frame
    private void Update () {
        //If the first mission is not unlocked, yet its locked (meaning there was an issue with last as of this updated
        if (GetMissionState(1, true) == MissionState.LOCKED)
        {
            //Then unlock the first mission.  We need to do this late because mission initializes after save file is loaded. 
            SetMissionState(1, true, MissionState.UNLOCKED);
        }
        if (GetMissionState(1, false) == MissionState.LOCKED)
        {
            //Same as above for german missions
            SetMissionState(1, false, MissionState.UNLOCKED);
        }

    }
    

    // Use this for initialization
    void Start () {
        //FIrst set singleton as instance. 
        instance = this;

        //We need to look up the load level after animation.
        //We cannot do it through the inspector for whatever reason.
      loadLevelAfterAnimation = FindObjectOfType<LoadLevelAfterAnimation>();
      planeDisplayController = FindObjectOfType<UIPlaneDisplayController>();
      timeManager = TimeManager.Instance;


        //Snap to the level select when returning to the menu
        if (isInMenu() && snapToLevelSelect)
        {
            // Runs only in the menu after GoToMainMenuLevelSelect. Clearing the flag keeps later
            // menu loads on the main page.
            UIManager.Instance.ActivateUIMenu("LevelSelect");
            loadLevelAfterAnimation.UnsetGoToMenu();
            // Taking it off the activator's list keeps the level select visible after the canvas
            // initialises.
            canvasActivator.ObjectToTurnOffAfterInit.Remove(levelSelectObject);
            snapToLevelSelect = false;
        }
        
	}
    
    /// <summary>
    /// Called when the game first starts
    /// </summary>
    public void InitStartingLevels()
    {

        //if our states in the arrays are not unlocked, but they are LOCKED, then we need to unlock them
        //this lets us start the game with the first level unlocked. 
        if (GetMissionState(1, true) == MissionState.LOCKED)
        {
            SetMissionState(1, true, MissionState.UNLOCKED);
        }

        if (GetMissionState(1, false) == MissionState.LOCKED)
        {
            SetMissionState(1, false, MissionState.UNLOCKED);
        }
    }

    /// <summary>
    /// Sets the current level selection.
    /// </summary>
    public void SetCurrentLevelSelection(int MissionNumToLoad, string MissionType)
    {
        // E.g. (3, "B") gives "MissionB3". Any type other than "B" is treated as German.
        this.currentLevelSelection = nameOfMissionToLoadString + MissionType + MissionNumToLoad;
        missionNumToLoad = MissionNumToLoad;
        if (MissionType == "B")
        {
            isBritishMission = true;
            uiPlaneDisplayController.SetBritishPlanes();
        }
        else
        {
            isBritishMission = false;
            uiPlaneDisplayController.SetGermanPlanes();
        }
    }

    /// <summary>
    /// Determines if mission is in game, use to check 27th mission
    /// </summary>
    public bool IsLevelInGame(int MissionNumToLoad, string MissionType)
    {
        // True only when a scene with that name is in the build, so a mission number with no scene
        // reads as not in game.
        if(Application.CanStreamedLevelBeLoaded(
            nameOfMissionToLoadString + MissionType + MissionNumToLoad))
        {
            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Handles going to the main menu. 
    /// </summary>
    private void GoToMainMenu()
    {
        SceneManager.LoadScene(menuSceneIndex, LoadSceneMode.Single);
    }

    private void GoToMainMenuLevelSelect()
    {
        snapToLevelSelect = true;
        GoToMainMenu();
    }

    /// <summary>
    /// Handles going to mission. 
    /// </summary>
    private void GoToGamePlayMission()
    {
        AdsManager.Instance.ShowBetweenLevelsAd();
        // Single mode unloads every other scene, and the mission is added after it. That leaves
        // the core at scene index 0 and the mission at 1, which isInMenu, isMissionSceneMissing
        // and ReloadCurrentGamePlayMission rely on.
        SceneManager.LoadScene(CORESceneIndex, LoadSceneMode.Single);
        SceneManager.LoadScene(currentLevelSelection, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Returns the name of the current level.
    /// </summary>
    public string GetCurrentLevelName()
    {
        return currentLevelSelection;
    }

    /// <summary>
    /// Reloads the current mission the player selected.
    /// </summary>
    private void ReloadCurrentGamePlayMission()
    {
        AdsManager.Instance.ShowBetweenLevelsAd();
        // The mission name is read before the single-mode load replaces the scenes.
        string currentMission = SceneManager.GetSceneAt(1).name;
        SceneManager.LoadScene(CORESceneIndex, LoadSceneMode.Single);
        SceneManager.LoadScene(currentMission, LoadSceneMode.Additive);
    }

    /// <summary>
    /// Returns if we are in main menu.
    /// </summary>
    public bool isInMenu()
    {
        // Scene 0 is the first loaded scene: either the menu or the core scene.
        if (SceneManager.GetSceneAt(0).buildIndex == menuSceneIndex)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true if a scene that is not the mission core is missing.
    /// </summary>
    public bool isMissionSceneMissing()
    {
        //This means the player got into the mission scene without going through the menu. 
        if(SceneManager.sceneCount == 1)
        {
            // Only the core is loaded, with no additive mission scene.
            return true;
        }

        return false;
    }

    /// <summary>
    /// Called by the LeadLevelsAfterAnimation when we are ready to do an asset load.
    /// </summary>
    public void AfterLoadTransition()
    {
        // Time is unfrozen before the next scene loads.
        timeManager.SetTimeUnFreeze();
        Resources.UnloadUnusedAssets();
        //Check if we are going from one level to another, or if we are going to main menu.
        if (loadingDestination == "newMission")
        {
            // Destinations are matched as exact strings; any other value loads nothing.
            GoToGamePlayMission(); 
        }
        if (loadingDestination == "menu")
        {
            GoToMainMenu();
        }
        if (loadingDestination == "menuLevelSelect")
        {
            GoToMainMenuLevelSelect();
        }
        if (loadingDestination == "restartMission")
        {
            ReloadCurrentGamePlayMission();
        }
    }

    /// <summary>
    /// Starts off a standard or comic loading screen.
    /// </summary>
    public void StartLoadingScreen(string LoadingDestination)
    {
        // Stored before the animation starts, because AfterLoadTransition reads it when the
        // animation ends.
        this.loadingDestination = LoadingDestination;
        loadLevelAfterAnimation.gameObject.SetActive(true);
        loadLevelAfterAnimation.PlayLoadingIntro();

        //If we are changing missions.
        if (loadingDestination == "newMission")
        {
            loadLevelAfterAnimation.PlayComicLoadingScreen(missionNumToLoad,
                isBritishMission);
        }

        //Going to the menu uses the generic loading screen
        if (loadingDestination == "menu")
        {
            loadLevelAfterAnimation.GenericLoadingScreen();
        }

        if (loadingDestination == "menuLevelSelect")
        {
            loadLevelAfterAnimation.GenericLoadingScreen();
        }

        //Restarting a mission.
        if (loadingDestination == "restartMission")
        {
            loadLevelAfterAnimation.PlayComicLoadingScreen(missionNumToLoad,
                isBritishMission);
        }
    }

    /// <summary>
    /// Returns the current loading destination.
    /// </summary>
    public string GetLoadingDestination()
    {
        return this.loadingDestination;
    }

    /// <summary>
    /// Used to restart the same mission once done. 
    /// </summary>
    public void StartComicLoadingScreen(string LoadingDestination)
    {
        // Plane usage for the current level is reported first. Unlike StartLoadingScreen, this
        // neither activates the loader object nor plays the intro.
        planeDisplayController.ReportPlaneUsage(currentLevelSelection);
        this.loadingDestination = LoadingDestination;
        loadLevelAfterAnimation.PlayComicLoadingScreen(missionNumToLoad, isBritishMission);
    }

    /// <summary>
    /// Returns if we are flying a british mission or german
    /// </summary>
    public bool GetIsBritishMission()
    {
        return isBritishMission;
    }

    /// <summary>
    /// Returns the current mission num
    /// </summary>
    public int GetCurrentMissionNum()
    {
        return missionNumToLoad;
    }
    
    //
    // Level Select Handling. 
    //
    
    /// <summary>
    /// Converts a boolean to a British B or German G
    /// </summary>
    public string MissionBoolToString(bool _MissionType)
    {
        if (_MissionType)
        {
            return "B";
        } else
        {
            return "G";
        }
    }

    /// <summary>
    /// Returns the state of the given mission.
    /// </summary>
    public MissionState GetMissionState(int _missionNum, bool _isBritishMission)
    {
        // _missionNum is 1-based; 0 or a number past the mission count throws
        // IndexOutOfRangeException.
        if(_isBritishMission)
        {
            return britishMissionStates[_missionNum - 1];
        } else
        {
            return germanMissionStates[_missionNum - 1];
        }
    }

    /// <summary>
    /// Sets the state of the given mission.
    /// </summary>
    public void SetMissionState(int _missionNum, bool _isBritishMission, MissionState _state)
    {
        //Check if mission num is in range.
        if (_missionNum > 0 && _missionNum <= britishMissionStates.Length)
        {
            // Both arrays have the same length, so the British length bounds both sides.
            // Out-of-range numbers are ignored and nothing is saved.
            if (_isBritishMission)
            {
                britishMissionStates[_missionNum - 1] = _state;
                SecurePlayerPrefs.SetInt("Level" + _missionNum + "B", (int)_state);
            }
            else
            {
                germanMissionStates[_missionNum - 1] = _state;
                SecurePlayerPrefs.SetInt("Level" + _missionNum + "G", (int)_state);
            }
            // Every change is saved at once, so a bulk update saves once per mission.
            SecurePlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Gets the level manager to set that the last mission was completed.
    /// </summary>
    public void SetLevelCompleted()
    {
        //Mark this mission as completed. 
        SetMissionState(missionNumToLoad, GetIsBritishMission(),
            MissionState.FINISHED);

        //If this isn't the last mission
        if (missionNumToLoad < britishMissionStates.Length && GetMissionState(missionNumToLoad + 1, GetIsBritishMission()) == MissionState.LOCKED)
        {
            //Set the next one to unlocked.
            SetMissionState(missionNumToLoad + 1, GetIsBritishMission(),
                MissionState.UNLOCKED);
        }
    }

    /// <summary>
    /// Returns if the given page is unlocked
    /// </summary>
    public bool IsPageUnlocked(int _pageNum)
    {
        //First page is always unlocked
        if(_pageNum == 0)
        {
            //If the first mission is not unlocked, yet its locked (meaning there was an issue with last as of this updated
            if (GetMissionState(1, true) == MissionState.LOCKED)
            {
                //Then unlock the first mission.  We need to do this late because mission initializes after save file is loaded. 
                SetMissionState(1, true, MissionState.UNLOCKED);
            }
            if (GetMissionState(1, false) == MissionState.LOCKED)
            {
                //Same as above for german missions
                SetMissionState(1, false, MissionState.UNLOCKED);
            }
            // For other pages, which are 0-based, page p starts at mission p *
            // missionsPerPageCount + 1. E.g. page 2 with 5 per page starts at mission 11, and the
            // page opens only when that mission is unlocked on both sides.
            return true;
        }
        //If the first mission on the given page is unlocked, then we are unlocked. 
        return GetMissionState(missionsPerPageCount * _pageNum + 1, true) != MissionState.LOCKED &&
            GetMissionState(missionsPerPageCount * _pageNum + 1, false) != MissionState.LOCKED;
    }

    /// <summary>
    /// This function will look at all levels, and count how many levels finished.
    /// </summary>
    public int HowManyLevelsPlayerCompleted()
    {
        int count = 0;
        // Counts both sides, so with 25 missions per side the result runs from 0 to 50.
        for(int mission = 0; mission < (pageCount*missionsPerPageCount); mission++)
        {
            if(GetMissionState(mission+1, true) == MissionState.FINISHED)
            {
                count++;
            }
            if (GetMissionState(mission + 1, false) == MissionState.FINISHED)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Cheat that unlocks every mission for both sides.
    /// </summary>
    public void CheatUnlockAllLevels()
    {
        //Unlock every mission for both sides. 
        for (int mission = 0; mission < (pageCount * missionsPerPageCount); mission++)
        {
            // This overwrites FINISHED missions with UNLOCKED, and each call saves.
            SetMissionState(mission + 1, true, MissionState.UNLOCKED);
            SetMissionState(mission + 1, false, MissionState.UNLOCKED);
        }
        //Then go to the main menu. 
        GoToMainMenuLevelSelect();
    }
}
