/*
 * Runs one mission at play time. On the first Update it gathers every DevPlane in the loaded
 * scenes, moves the player's plane onto the one flagged as player, groups the others by waveNum,
 * picks an air-combat or escort controller from the scene's MissionTypeController, and spawns wave
 * 0. Later frames ask that controller whether the current wave is done, whether the next wave
 * should spawn, and whether the mission failed or succeeded, and they open the matching end screen
 * once. Between waves the plane object pool grows by one object per second, so the next wave's
 * planes exist before they are needed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MissionManager : MonoBehaviour
{

    // Singleton
    private static MissionManager instance;

    // Editor References
    public CameraFollowController mainCameraController;
    /// <summary>
    /// Any value set in the inspector is replaced in Init by the result of FindObjectsOfType, so at
    /// run time this holds the DevPlanes found in the loaded scenes.
    /// </summary>
    public DevPlane[] devPlanes;
    public UINotificationController notification;

    // Cached References
    private PlaneManager planeManager;
    private LevelManager levelManager;
    public UIResultScreenController uIResultScreenController;
    public UIGameOverScreenController uIGameOverScreenController;
    /// <summary>
    /// Only the first element is used, for the play-area centre and the AI area, so the mission
    /// scene needs at least one PlayAreaController.
    /// </summary>
    private PlayAreaController[] playAreaControllers;
    private Transform playAreaCenter;
    private Transform aiArea;
    private MissionTypeController missionTypeController;
    private AICountControllerView aICountControllerView;

    // Internal
    private bool hasInit;
    /// <summary>
    /// Latches after the first success or failure, so the end screen and the duration report fire
    /// only once, and it stops all further wave logic in Update.
    /// </summary>
    private bool missionComplete;
    /// <summary>
    /// Set when only one scene is loaded, meaning the mission scene itself is absent, and it
    /// switches off the per-frame mission block.
    /// </summary>
    private bool missionSceneMissing;
    /// <summary>
    /// Indexed by the current wave number; Update uses 0 whenever the wave index runs past the end
    /// of this array.
    /// </summary>
    private int[] AiWavesOfPlanesSpawnThreshold;
    private MissionController missionController;
    /// <summary>
    /// Maps a wave number to the non-player DevPlanes of that wave; keys come straight from the
    /// placed planes, so they need not be contiguous.
    /// </summary>
    private Dictionary<int, List<DevPlane>> AIWavesDevPlanes = new Dictionary<int, List<DevPlane>>();
    /// <summary>
    /// Seconds counted since Init or StartTimer, reported in milliseconds when the mission ends.
    /// </summary>
    private float timer;

    /// <summary>
    /// Paces pool pre-generation in Update at one object per second, and is reset whenever a wave
    /// actually spawns.
    /// </summary>
    private float timeSinceLastSpawn;
    /// <summary>
    /// Holds the next wave's plane counts, indexed by PlaneModelType cast to int; index 0 is
    /// skipped by the per-model top-up in Update.
    /// </summary>
    private int[] nextWaveSpawnCount;
    /// <summary>
    /// The total number of planes in the next wave, used as the target pool size for the generic AI
    /// prefab.
    /// </summary>
    private int sizeForNextWave;

    /// <summary>
    /// Lazily finds the scene's MissionManager; Start later overwrites the field with this
    /// instance.
    /// </summary>
    public static MissionManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<MissionManager>();
            }
            return instance;
        }
    }

    void Start()
    {
        instance = this;
    }

    /// <summary>
    /// Reads LevelManager.Instance, so LevelManager must be present and able to load its state when
    /// the first Update runs.
    /// </summary>
    void Init()
    {
        planeManager = PlaneManager.Instance;
        levelManager = LevelManager.Instance;
        aICountControllerView = FindObjectOfType<AICountControllerView>();
        nextWaveSpawnCount = new int[4 * 4]; //4 plane types, * 4 (including player plane)

        //If the scene is missing we just pretend we are ready
        if(levelManager.isMissionSceneMissing())
        {
            // Returning here leaves missionController null, so the mission block in Update never
            // runs and GetCenterOfPlayArea and GetAIArea return null.
            missionSceneMissing = true;
            return;
        }
        //Get references
        playAreaControllers = FindObjectsOfType<PlayAreaController>();
        playAreaCenter = playAreaControllers[0].transform;
        aiArea = playAreaControllers[0].aiArea;
        devPlanes = FindObjectsOfType<DevPlane>();
        //Determine how many escort planes there are
        int escortPlanes = 0;
        int waveNum = 0;
        // Counts escort-flagged planes and sets waveNum to the highest waveNum plus one, with the
        // player's plane included. For example, planes in waves 0, 1 and 3 give waveNum 4.
        for (int i = 0; i < devPlanes.Length; i++)
        {
            //Escort Value
            if (devPlanes[i].escortPlane)
            {
                escortPlanes++;
            }

            //Waves
            if(devPlanes[i].waveNum + 1 > waveNum)
            {
                waveNum = devPlanes[i].waveNum + 1;
            }
        }
        //Refer to mission dictatior
        missionTypeController = FindObjectOfType<MissionTypeController>();
        //Determine which mission controller to use
        if (missionTypeController.missionType == MissionType.AIR_COMBAT)
        {
            // Any mission type other than the two handled here leaves missionController null,
            // which disables the per-frame mission block.
            missionController = new AirCombatMissionController(waveNum);
            notification.DisplayNotification(LanguageManager.Instance.
                GetTranslation("eliminate_enemy_planes"));
        } else if (missionTypeController.missionType == MissionType.ESCORT_ALLIES)
        {
            // The escort controller receives one less than the computed wave count, together with
            // the escort count and the scene's ordered escort targets.
            missionController = new EscortMissionController(waveNum - 1, escortPlanes,
                missionTypeController.escortTargets);
            notification.DisplayNotification(LanguageManager.Instance.
                GetTranslation("escort_your_allies"));
            TutorialManager.Instance.ShowTutorial(TutorialIdentifier.EscortWaypoint);
            TutorialManager.Instance.ShowTutorial(TutorialIdentifier.EscortProtectAllies);
        }
        AiWavesOfPlanesSpawnThreshold = missionTypeController.spawnWavesThreshold;
        //We go through the list of planes, and decide who is the player
        //and who gets spawned over time. 
        for (int i = 0; i < devPlanes.Length; i++)
        {
            //If the plane if designed to be the player.
            if (devPlanes[i].isPlayer)
            {
                // The player's dev plane only supplies a position, rotation and wingmen; the
                // actual plane comes from PlaneManager.
                SetupPlayerPlane(devPlanes[i].gameObject, planeManager.GetPlayerPlane());
            }
            else
            {
                //Otherwise the plane must be an AI, in which case it gets assigned to a wave. 
                if (!AIWavesDevPlanes.ContainsKey(devPlanes[i].waveNum))
                {
                    AIWavesDevPlanes.Add(devPlanes[i].waveNum, new List<DevPlane>());
                }
                // Every AI plane, wingmen included, is grouped by its own waveNum, and
                // SpawnWingMan spawns each wingman again alongside its leader.
                AIWavesDevPlanes[devPlanes[i].waveNum].Add(devPlanes[i]);
            }
            //Turn off the dev planes regardless
            devPlanes[i].gameObject.SetActive(false);
        }
        // Spawns wave 0 at once and also computes the plane counts for wave 1, which the pool
        // top-up in Update works toward.
        SpawnWaveOfPlanes(0);
        timer = 0.0f;

    }

    /// <summary>
    /// Restarts only the duration timer; wave pacing and timeSinceLastSpawn are left as they are.
    /// </summary>
    public void StartTimer()
    {
        timer = 0.0f;
    }

    /// <summary>
    /// Uses the wave threshold to determine if we need to start a new wave. 
    /// </summary>
    void Update()
    {
        if (!hasInit)
        {
            Init();
            // Set after Init returns, including its early return, so Init runs exactly once.
            hasInit = true;
        }

        //Check if we are editing the scene
        if (
            missionController != null &&
            !missionComplete &&
            !missionSceneMissing)
        {
            //Check the wave to see if the defeat threshold has been hit. 
            int spawnWaveThreshold = 0;
            timer += Time.deltaTime;
            // Example: with two thresholds and the controller on wave 2, the check fails and the
            // threshold passed on stays 0.
            if (AiWavesOfPlanesSpawnThreshold.Length > missionController.GetCurrentWave())
            {
                spawnWaveThreshold = AiWavesOfPlanesSpawnThreshold[missionController.GetCurrentWave()];
            }
           
            if (missionController.CheckForWaveCompletion(spawnWaveThreshold))
            {
                missionController.AdvanceWave();
            }
            //Check for check point spawning
            missionController.CheckForCheckPointWaveSpawn();

            //Check for mission failure state, then check for success state. 
            if (missionController.CheckForFailure()
                || (Input.GetKeyDown("o") && Application.isEditor))
            {
                StartCoroutine(uIGameOverScreenController.BeginGameOver());
                missionComplete = true;
                // Reports the last loaded scene whose name contains "Mission", or an empty name if
                // none does, with the timer in milliseconds: 95.5 s becomes 95500.
                if (GoogleAnalyticsV4.instance != null)
                {
                    string sceneName = string.Empty;
                    for (int j = 0; j < SceneManager.sceneCount; j++)
                    {
                        if (SceneManager.GetSceneAt(j).name.Contains("Mission"))
                        {
                            sceneName = SceneManager.GetSceneAt(j).name;
                        }
                    }
                    GoogleAnalyticsV4.instance.LogTiming("Level Duration", (long)(timer * 1000), sceneName, "Failure");
                }
            }
            else if (missionController.CheckForSuccess() 
                || (Input.GetKeyDown("l") && Application.isEditor))
            {
                // Bullet time is switched off before the result screen opens; the editor-only "l"
                // key forces this success path.
                TimeManager.Instance.SetBulletTime(false);
                uIResultScreenController.BeginEndOfLevel();
                missionComplete = true;
                if (GoogleAnalyticsV4.instance != null)
                {
                    string sceneName = string.Empty;
                    for (int j = 0; j < SceneManager.sceneCount; j++)
                    {
                        if (SceneManager.GetSceneAt(j).name.Contains("Mission"))
                        {
                            sceneName = SceneManager.GetSceneAt(j).name;
                        }
                    }
                    GoogleAnalyticsV4.instance.LogTiming("Level Duration", (long)(timer*1000), sceneName, "Victory");
                }
            }

            //If need to spawn next wave
            if (missionController.ShouldSpawnWave())
            {
                SpawnWaveOfPlanes(missionController.GetCurrentWave());
                // Clearing the flag right after spawning keeps the same wave from spawning again
                // on the next frame.
                missionController.ClearShouldSpawnWaveFlag();
            }
            
            timeSinceLastSpawn += Time.deltaTime;
            // Pre-generation continues only while the current wave is below the number of wave
            // groups. For example, with three groups it stops once the controller reaches wave 3.
            if (timeSinceLastSpawn >= 1.0f && missionController.GetCurrentWave() < AIWavesDevPlanes.Count)
            {
                //If we can still supply the wave with generics
                if (planeManager.planeObjectPool.GetObjectCount(planeManager.aiPrefab)
                    < sizeForNextWave)
                {
                    planeManager.planeObjectPool.GenerateObjectOfType(planeManager.aiPrefab, false);
                }
                else
                {
                    for (int j = 1/*start at 1 since 0 is generic*/; 
                        j < nextWaveSpawnCount.Length; j++)
                    {
                        if(planeManager.planeObjectPool.GetObjectCount(planeManager.planeModelPrefabs[j]) 
                            < nextWaveSpawnCount[j])
                        {
                            planeManager.planeObjectPool.GenerateObjectOfType(
                                planeManager.planeModelPrefabs[j], false);
                            break;
                        }
                    }
                }
                // Resetting here makes the next pool object wait at least another full second.
                timeSinceLastSpawn = 0;
            }
        }

        // Editor-only debug key that grants an XP award directly.
        if (Input.GetKeyDown("u") && Application.isEditor)
        {
            ExperienceManager.Instance.AddXPAwardEarned(ExperienceManager.XPAwardsType.AllyHome,
                false, AIDifficulty.LEVEL_1, true);
        }
    }

    /// <summary>
    /// A negative wave number, or one with no planes placed, does nothing at all, and
    /// timeSinceLastSpawn is not reset.
    /// </summary>
    private void SpawnWaveOfPlanes(int WaveToSpawn)
    {
        if (WaveToSpawn >= 0
            && AIWavesDevPlanes.ContainsKey(WaveToSpawn))
        {
            //Reset the time since last spawn when we actually spawn a wave. 
            timeSinceLastSpawn = 0;

            //Play an incoming wave announcementif its not the first wave. 
            if (WaveToSpawn > 0)
            {
                SetWaveIncomeNotification();
            }

            //Go through the list of planes, and actually spawn them. 
            for (int i = 0; i < AIWavesDevPlanes[WaveToSpawn].Count; i++)
            {
                SpawnAIPlane(AIWavesDevPlanes[WaveToSpawn][i]);
            }

            //Then go through to the next wave, and get a count of planes
            //needed for next wave
            if (AIWavesDevPlanes.ContainsKey(WaveToSpawn + 1))
            {
                //First clear the wave spawn count
                for(int i = 0; i < nextWaveSpawnCount.Length; i++)
                {
                    nextWaveSpawnCount[i] = 0;
                }
                sizeForNextWave = 0;
                //Now go through the list of planes, and add their counts. 
                for (int i = 0; i < AIWavesDevPlanes[WaveToSpawn + 1].Count; i++)
                {
                    // Example: a next wave with two planes whose model type casts to 3 leaves
                    // nextWaveSpawnCount[3] at 2 and sizeForNextWave at 2.
                    nextWaveSpawnCount[(int)AIWavesDevPlanes[WaveToSpawn + 1][i].planeModelType]++;
                    sizeForNextWave++;
                }
            }


        }
    }

    public void SetWaveIncomeNotification()
    {
        notification.DisplayNotification(LanguageManager.Instance.
            GetTranslation("wave_incoming"));
    }

    /// <summary>
    /// Takes a plane from PlaneManager at the dev plane's pose, copies the dev settings onto it,
    /// loads its model and resets it, updates the ally or enemy counters, applies the start state,
    /// registers escorts, and then spawns its wingmen through this same method.
    /// </summary>
    public AIPlaneEntity SpawnAIPlane(DevPlane _DevPlane)
    {
        //Spawn plane, and get plane entity. 
        AIPlaneEntity _AIPlane = (planeManager.SpawnAI(
            _DevPlane.transform.position,
            _DevPlane.transform.rotation)).
            GetComponent<AIPlaneEntity>();
        //Set values
        _AIPlane.planeType = _DevPlane.aiPlaneType;
        _AIPlane.difficulty = _DevPlane.difficulty;
        _AIPlane.isEscortPlane = _DevPlane.escortPlane;
        _AIPlane.isAce = _DevPlane.isAce;
        // With the MoreAce difficulty mod active, planes marked isAceForHardMode become aces even
        // when isAce is false.
        if(GameSettings.Instance.IsDifficultyModActive(DifficultyModType.MoreAce)
            && _DevPlane.isAceForHardMode)
        {
            _AIPlane.isAce = true;
        }
        _DevPlane.SetPlaneItHasSpawned(_AIPlane.gameObject);
        (_AIPlane.GetComponent<PlaneModelLoader>()).LoadModel(_DevPlane.planeModelType, true, true);
        _AIPlane.Load();
        _AIPlane.ResetValues();
        if (_AIPlane.planeType == AIPlaneType.ENEMY)
        {
            aICountControllerView.EnemySpawned();
        }
        if (_AIPlane.planeType == AIPlaneType.ALLY)
        {
            aICountControllerView.AllySpawned();
        }

        // A state transition is requested only when the configured start state is something other
        // than FOLLOWING.
        if(_DevPlane.planeStartState != AIPlaneState.FOLLOWING)
        {
            _AIPlane.TransitionStates(_DevPlane.planeStartState);
        }
        // The cast requires an escort mission controller, so escort-flagged planes are only valid
        // in escort missions.
        if (_AIPlane.isEscortPlane)
        {
            ((EscortMissionController)missionController).RegisterEscortPlane(_AIPlane);
        }
        SpawnWingMan(_DevPlane, _AIPlane.gameObject);
        return _AIPlane;
    }

    /// <summary>
    /// Wingman j is spawned through SpawnAIPlane, so it can have wingmen of its own. It is attached
    /// to the leader's formation slot j only when the leader has a PlaneFormationController, which
    /// then needs at least as many slots as the dev plane has wingmen.
    /// </summary>
    private void SpawnWingMan(DevPlane _DevPlane, GameObject LeaderPlane)
    {
        //Spawn wingman that are attached. 
        for (int j = 0; j < _DevPlane.wingManPlanes.Length; j++)
        {
            AIPlaneEntity WingmanPlane;
            WingmanPlane = SpawnAIPlane(_DevPlane.wingManPlanes[j].GetComponent<DevPlane>());
            if (LeaderPlane.GetComponent<PlaneFormationController>() != null)
            {
                LeaderPlane.GetComponent<PlaneFormationController>()
                    .wingmanControllers[j].AddWingMan(WingmanPlane);
            }
        }
    }

    /// <summary>
    /// Set up the player planes.
    /// </summary>
    private void SetupPlayerPlane(GameObject devPlane, GameObject GameplayPlane)
    {
        //Record camera offset (in the camera's own space)
        Vector3 CameraOffset = Quaternion.Inverse(mainCameraController.transform.rotation) *
            (mainCameraController.transform.position - GameplayPlane.transform.position);
        //Record camera rotation
        Quaternion CameraRotationOffset = Quaternion.Inverse(GameplayPlane.transform.rotation) * mainCameraController.transform.rotation;
        //Adjust main plane
        GameplayPlane.transform.position = devPlane.transform.position;
        // The camera offsets captured above, before the plane moved, let the camera be placed
        // after the move with the same position and rotation relative to the plane.
        GameplayPlane.transform.rotation = Quaternion
            .Euler(devPlane.transform.eulerAngles.x,
            devPlane.transform.eulerAngles.y,
            devPlane.transform.eulerAngles.z);
        //Reset the aiming
        GameplayPlane.GetComponent<PlaneMovementController>().ResetRotation(false);

        //Load the plane model
        PlaneModelLoader loader;
        loader = GameplayPlane.GetComponent<PlaneModelLoader>();
        loader.UnloadModel();
        // The current model is unloaded first; a selection of NONE falls back to the Sopwith
        // Triplane model.
        if (CachePlayerSelection.GetPlaneModelTypeSelection() != PlaneModelType.NONE)
        {
            loader.LoadModel(CachePlayerSelection.GetPlaneModelTypeSelection(), true, true);
        }
        else
        {
            loader.LoadModel(PlaneModelType.SOPWITH_TRIPLANE, true, true);
        }

        //Tell plane manager to reset it. 
        planeManager.SetupPlayer();

        //Adjust camera rotattion
        mainCameraController.transform.rotation = GameplayPlane.transform.rotation 
            * CameraRotationOffset;
        //Adjust main camera
        mainCameraController.transform.position = GameplayPlane.transform.position +
            mainCameraController.transform.rotation * CameraOffset;


        mainCameraController.SetIsFollowing(true);
        // The player's wingmen go through the same spawn path as AI wingmen, with the player's
        // plane as their leader.
        SpawnWingMan(devPlane.GetComponent<DevPlane>(), GameplayPlane);
    }

    public Transform GetCenterOfPlayArea()
    {
        return playAreaCenter;
    }

    public Transform GetAIArea()
    {
        return aiArea;
    }

    /// <summary>
    /// Waypoint events are forwarded only in escort missions and ignored otherwise.
    /// </summary>
    public void OnEscortPlaneReachedWaypoint(AIPlaneEntity _ai)
    {
        if (missionTypeController.missionType == MissionType.ESCORT_ALLIES)
        {
            ((EscortMissionController)missionController).
                OnEscortPlaneReachedWaypoint(_ai);
        }
    }

    /// <summary>
    /// This cast, like the ones in GetCurrentWayPointObject and GetLastEscortPlaneToHitWaypoint,
    /// assumes an escort mission.
    /// </summary>
    public int GetEscortPlanesRemaining()
    {
        return ((EscortMissionController)missionController).GetEscortPlanesRemaining();
    }

    public MissionType GetMissionType()
    {
        return missionTypeController.missionType;
    }

    public Vector3 GetCenterOfEscortCheckpoints()
    {
        // Non-escort missions get Vector3.zero rather than a checkpoint centre.
        if (missionTypeController.missionType == MissionType.ESCORT_ALLIES)
        {
            return ((EscortMissionController)missionController).GetCenterOfCurrentCheckpoints();
        }
        return Vector3.zero;
    }

    public GameObject GetCurrentWayPointObject()
    {
        return ((EscortMissionController)missionController).GetCurrentWayPoint();
    }

    public GameObject GetLastEscortPlaneToHitWaypoint()
    {
        return ((EscortMissionController)missionController).GetLastEscortPlaneToHitWayPoint();
    }

    public bool DoesPlayerReceivesNoAllyLostXPAward()
    {
        // Only escort missions can grant this award; every other mission type returns false.
        if(GetMissionType() == MissionType.ESCORT_ALLIES)
        {
            return ((EscortMissionController)missionController).DoesPlayerReceivesNoAllyLostXPAward();
        }
        return false;
    }

    public bool GetMissionComplete()
    {
        return missionComplete;
    }
}
