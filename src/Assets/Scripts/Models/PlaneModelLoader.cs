/*
 * Attaches a pooled plane model to a plane actor and wires the model's parts into the actor's
 * sibling components. LoadModel spawns the display prefab for a PlaneModelType through
 * PlaneManager and parents it under displayParent. It then passes audio, skin, maneuver-pool and
 * effect-anchor data to the matching components. When asked, it calls LoadLogic, which connects
 * collision, shooting, health and aiming objects one way for an AI plane (one with AIPlaneEntity)
 * and another way for the player. Manager singletons are cached in static fields shared by every
 * loader. UnloadModel clears actions on the model's colliders and returns the model to its pool.
 */
using UnityEngine;

public enum PlaneModelType
{
    NONE,
    SOPWITH_PUP,
    SOPWITH_STRUTTER,
    SOPWITH_TRIPLANE,
    NIEUPORT_17,
    BRISTOL,
    AIRCO_DE_HAVILLAND,
    RAF_RE8,
    HALBERSTADT_D_II,
    FOKKER_III,
    ALBATROS_I,
    ALBATROS_II,
    ALBATROS_III,
    ALBATROS_C_III,
    RUMPLER_C_IV,
    RAF_BE2C,
    COUNT
}

public class PlaneModelLoader : MonoBehaviour
{
    #region Members

    /// <summary>
    /// Entries follow the enum order, so (int)type indexes the matching name.
    /// </summary>
    public static string[] PlaneTypeNames = {   "NONE",
                                                "SOPWITH_PUP",
                                                "SOPWITH_STRUTTER",
                                                "SOPWITH_TRIPLANE",
                                                "NIEUPORT_17",
                                                "BRISTOL",
                                                "AIRCO_DE_HAVILLAND",
                                                "RAF_RE8",
                                                "HALBERSTADT_D_II",
                                                "FOKKER_III",
                                                "ALBATROS_I",
                                                "ALBATROS_II",
                                                "ALBATROS_III",
                                                "ALBATROS_C_III",
                                                "RUMPLER_C_IV",
                                                "RAF_BE2C",
                                                "COUNT"
                                            };

    public PlaneModelType planeModel;
    public Transform displayParent;
    public GameObject lastObjectLoaded;   
    public bool dontLoadSkinForPlayer;

    /// <summary>
    /// Set by a successful LoadModel and cleared by UnloadModel, which does nothing while it is
    /// false.
    /// </summary>
    private bool loaded;
    /// <summary>
    /// Filled on first use by any loader and shared by all instances, like the other static caches
    /// here.
    /// </summary>
    static PlaneManager planeMgr;
    static LevelManager levelManager;
    private PooledObject modelPooledObject;
    private static UIPlaneDisplayController planeDisplayController;
    private static ExperienceManager xpManager;
    #endregion

    #region Model_Load_Unload
    /// <summary>
    /// _loadLogic selects the gameplay wiring done by LoadLogic. _loadEffects controls whether
    /// engine and muzzle-flash anchors are passed on.
    /// </summary>
    public void LoadModel(PlaneModelType _model,bool _loadLogic, bool _loadEffects = true )
	{
        planeModel = _model;
        if (planeMgr == null)
        {
            planeMgr = PlaneManager.Instance;
        }
        if(xpManager == null)
        {
            xpManager = ExperienceManager.Instance;
        }
        if(levelManager == null)
        {
            levelManager = LevelManager.Instance;
        }
        // Fetched only in menus, which is also the only case where the pilot branch at the end
        // reads it.
        if(levelManager != null && levelManager.isInMenu() && planeDisplayController == null )
        {
            planeDisplayController = UIPlaneDisplayController.Instance;
        }
        int planeModelIndex = (int)planeModel;
        // Index 0 is NONE, and indexes at or past the prefab array length are out of range. In
        // both cases nothing spawns and loaded stays false.
        if (planeModelIndex > 0 && planeModelIndex < planeMgr.planeModelPrefabs.Length)
        {
            GameObject planeDisplay = planeMgr.SpawnPlaneDisplayPrefab(planeModel);
            // Parented without keeping world position, then given the prefab asset's own position
            // and rotation as its local offset under displayParent.
            planeDisplay.transform.SetParent(displayParent, false);
            planeDisplay.transform.localPosition = planeMgr.planeModelPrefabs[planeModelIndex].transform.position;
            planeDisplay.transform.localRotation = planeMgr.planeModelPrefabs[planeModelIndex].transform.rotation;
                                                        
            lastObjectLoaded = planeDisplay;

            PlaneModel model = planeDisplay.GetComponent<PlaneModel>();
            PlaneAudioController planeAudioController = GetComponent<PlaneAudioController>();
            if(planeAudioController != null)
            {
                planeAudioController.SetEngineClip(model.engineClip);
            }

            if (!dontLoadSkinForPlayer)
            {
                PlaneSkinController planeSkinController = planeDisplay.GetComponent<PlaneSkinController>();
                // Moves the skin's locked-target renderers onto the display parent's layer.
                for (int i = 0; i < planeSkinController.lockedTargetRenderers.Length; i++)
                {
                    planeSkinController.lockedTargetRenderers[i].gameObject.layer = displayParent.gameObject.layer;
                }
            }
            

            PlaneManeuverController maneuverController = GetComponent<PlaneManeuverController>();
            if (maneuverController != null)
            {
                maneuverController.pathsPool = planeMgr.maneuverPool;
            }

            // The player's chosen skin is applied in menus or on the player's plane. AI planes get
            // their skin in LoadLogic instead.
            if (levelManager.isInMenu() || GetComponent<PlayerInputController>() != null)
            {
                if (!dontLoadSkinForPlayer)
                {
                    model.gameObject.GetComponent<PlaneSkinController>().ApplyPlayerSelectedSkin();
                }
            }

            // An effects controller is required. Each anchor is passed only when the model defines
            // it.
            PlaneEffectsController planeEffectsController = GetComponent<PlaneEffectsController>();
            planeEffectsController.defaultRenderer = model.defaultRenderer;
            if (planeMgr != null)
            {
                planeEffectsController.objectPool = planeMgr.effectsObjectPool;
            }
            if (model.wingTrailTargets != null && model.wingTrailTargets.Length > 0)
            {
                planeEffectsController.SetWingTrailLocations(model.wingTrailTargets);
            }

            if (model.propObjectTarget != null && model.propObjectTarget.Length > 0)
            {
                planeEffectsController.SetPropObjectLocations(model.propObjectTarget);
            }

            if (_loadEffects && model.engineEffectTarget != null)
            {
                planeEffectsController.SetEngineEffectsLocation(model.engineEffectTarget);
            }

            if (_loadEffects && model.muzzleFlashTarget != null)
            {
                planeEffectsController.SetMuzzleFlashLocation(model.muzzleFlashTarget);
            }

            // Kept so UnloadModel can return this exact instance to its pool.
            modelPooledObject = planeDisplay.GetComponent<PooledObject>();

            if (_loadLogic)
            {
                LoadLogic(model);
            }
            else if(levelManager.isInMenu() && model.pilotObjectTarget != null && !dontLoadSkinForPlayer)
            {
                // Without logic, menu displays still get a pilot, with the view flag taken from
                // the display controller.
                planeEffectsController.SetPilotLocation(model.pilotObjectTarget, planeDisplayController.IsInBritishVeiw());
            }

            loaded = true;
        }
	}

    /// <summary>
    /// Expects shootingControllers to have at least one element, since element 0 is read on every
    /// path. Also expects shooting and health controllers on this object.
    /// </summary>
    public void LoadLogic(PlaneModel model)
    {
        PlaneEffectsController planeEffectsController = GetComponent<PlaneEffectsController>();

        PlaneShootingController shootingController = GetComponent<PlaneShootingController>();
        shootingController.SetBulletSpawnLocations(model.bulletSpawnTargets);

        for (int i = 0; i < model.collisionControllers.Length; i++)
        {
            // Every collision controller learns both the actor root and the model object.
            model.collisionControllers[i].basePlaneObject = gameObject;
            model.collisionControllers[i].planeObject = model.gameObject;
        }

        HealthController healthController = GetComponent<HealthController>();

        healthController.SetCollisionControllers(model.collisionControllers);

        AIPlaneEntity aiController = GetComponent<AIPlaneEntity>();

        // Whether an AIPlaneEntity is present decides between the AI and player wiring.
        if(aiController != null)
        {
            aiController.crashColliders = model.collisionControllers;
            for (int i = 0; i < model.collisionControllers.Length; i++)
            {
                model.collisionControllers[i].isPlayer = false;
                model.collisionControllers[i].planeType = aiController.planeType;
            }

            GetComponent<AICollisionAvoidanceController>().SetAvoidanceController(model.avoidanceController);

            model.playAreaController.aiController = aiController;
            // AI planes get no out-of-bounds controller; the play area reports to the AI
            // controller instead.
            model.playAreaController.outOfBoundsController = null;

            // The sticky-aim collider stays active only for enemies.
            model.stickyAimCollider.SetActive(aiController.planeType == AIPlaneType.ENEMY);

            if (model.pilotObjectTarget != null)
            {
                planeEffectsController.SetPilotLocation(model.pilotObjectTarget, aiController.planeType == AIPlaneType.ALLY);
            }

            aiController.planeAnimator = model.planeAnimator;

            PlaneStickyAimCollisionController stickyAimController = model.stickyAimCollider.GetComponent<PlaneStickyAimCollisionController>();

            // Added at runtime when the prefab lacks it.
            if(stickyAimController == null)
            {
                stickyAimController = model.stickyAimCollider.AddComponent<PlaneStickyAimCollisionController>();
            }

            stickyAimController.velocityController = gameObject.GetComponent<VelocityController>();

            stickyAimController.aiController = aiController;

            // shootingLayer gets layer 24 for an enemy and 26 otherwise. The shooting controllers'
            // own layer is set the other way round below.
            GetComponent<PlaneShootingController>().shootingLayer.value = aiController.planeType == AIPlaneType.ENEMY ? LayerMask.GetMask(new string[] { LayerMask.LayerToName(24) }) : LayerMask.GetMask(new string[] { LayerMask.LayerToName(26) });

            // With Leadshot, the hit area becomes the parent of the first shooting controller.
            // This also needs a non-empty propObjectTarget and a player plane from PlaneManager.
            if (GameSettings.Instance.IsDifficultyModActive(DifficultyModType.Leadshot))
            {
                PlaneLeadingController leadController = GetComponent<PlaneLeadingController>();

                leadController.colliderTransform = model.shootingControllers[0].transform.parent;

                leadController.planePropTransform = model.propObjectTarget[0];

                leadController.playerTransform = planeMgr.GetPlayerPlane().transform;

                // Stores the reciprocal of bullet speed, for example speed 200 gives 0.005.
                leadController.bulletSpeedInv = 1.0f / planeEffectsController.bulletTrailPrefab.GetComponent<BulletTrailController>().speed;

                model.stickyAimCollider.transform.SetParent(leadController.colliderTransform);
                // Enlarges the moved sticky-aim collider by 1.4 and each shooting collider by 1.6.
                model.stickyAimCollider.transform.localScale = Vector3.one * 1.4f;

                for (int i = 0; i < model.shootingControllers.Length; i++)
                {
                    model.shootingControllers[i].leadController = leadController;
                    model.shootingControllers[i].gameObject.layer = aiController.planeType == AIPlaneType.ENEMY ? 26 : 24;
                    model.shootingControllers[i].transform.localScale = Vector3.one * 1.6f;
                }

                // Only the moved hit area is disabled on death, and its current active state is
                // recorded as its default.
                planeEffectsController.disableOnDeath = new GameObject[1];
                planeEffectsController.disableOnDeath[0] = leadController.colliderTransform.gameObject;

                aiController.shotColliderTransform = leadController.colliderTransform;

                stickyAimController.stickyAimTarget = aiController.shotColliderTransform;

                planeEffectsController.disableOnDeathDefaultState = new bool[1];
                planeEffectsController.disableOnDeathDefaultState[0] = leadController.colliderTransform.gameObject.activeSelf;
            }
            else
            {
                // One slot per shooting controller plus a last slot for the sticky-aim collider.
                // For example, 2 controllers give arrays of length 3 with the sticky collider at
                // index 2.
                planeEffectsController.disableOnDeath = new GameObject[model.shootingControllers.Length + 1];
                planeEffectsController.disableOnDeathDefaultState = new bool[model.shootingControllers.Length + 1];
                int disableOnDeathIndex = 0;
                for (int i = 0; i < model.shootingControllers.Length; i++)
                {
                    planeEffectsController.disableOnDeath[disableOnDeathIndex] = model.shootingControllers[i].gameObject;
                    planeEffectsController.disableOnDeathDefaultState[disableOnDeathIndex++] = true;
                    model.shootingControllers[i].gameObject.layer = aiController.planeType == AIPlaneType.ENEMY ? 26 : 24;
                }
                planeEffectsController.disableOnDeath[disableOnDeathIndex] = model.stickyAimCollider;
                planeEffectsController.disableOnDeathDefaultState[disableOnDeathIndex] = model.stickyAimCollider.activeSelf;
                // The effects controller gets the sticky-aim collider only when it is active,
                // which the earlier SetActive limits to enemies.
                if (model.stickyAimCollider.activeSelf)
                {
                    planeEffectsController.stickyAimCollider = model.stickyAimCollider;
                }

                aiController.shotColliderTransform = model.shootingControllers[0].transform;

                stickyAimController.stickyAimTarget = aiController.shotColliderTransform.transform;
            }

            planeEffectsController.deathAnimator = model.planeAnimator;

            // Escort planes keep their current skin.
            if (!aiController.isEscortPlane)
            {
                model.gameObject.GetComponent<PlaneSkinController>().ApplyAISkin();
            }
        }
        else
        {            
            // For the player, the play area reports to PlayerOutOfBoundsController.
            model.playAreaController.outOfBoundsController = GetComponent<PlayerOutOfBoundsController>();

            for (int i = 0; i < model.collisionControllers.Length; i++)
            {
                model.collisionControllers[i].isPlayer = true;
            }

            if (model.pilotObjectTarget != null)
            {
                PlayerInputController playerInputController = GetComponent<PlayerInputController>();
                // The object SetPilotLocation returns must carry a PilotTextureSwapper. Its
                // animator also plays the "Look_Back" state on hit.
                playerInputController.pilotAnimator = planeEffectsController.SetPilotLocation(model.pilotObjectTarget, true).GetComponent<PilotTextureSwapper>().animator;
                playerInputController.planeAnimator = model.planeAnimator;

                healthController.onHitAnimator = playerInputController.pilotAnimator;
                healthController.stateToPlay = "Look_Back";
            }

            PlayerCameraController cameraController = GetComponent<PlayerCameraController>();
            // When a camera controller is present, the sticky-aim collider is hidden.
            if (cameraController != null)
            {
                cameraController.LoadCameraMode();
                model.stickyAimCollider.SetActive(false);
            }

            for (int i = 0; i < model.shootingControllers.Length; i++)
            {
                model.shootingControllers[i].gameObject.layer = 24;
            }

            // The first shooting controller becomes the player follow transform.
            PlaneManager.Instance.SetPlayerFollowTransform(model.shootingControllers[0].transform);
        }

        VelocityController velocityController = GetComponent<VelocityController>();

        // Runs for both AI and player. isPlayer is true only when no AIPlaneEntity was found.
        for (int i = 0; i < model.shootingControllers.Length; i++)
        {
            model.shootingControllers[i].healthController = healthController;
            model.shootingControllers[i].effectsController = planeEffectsController;
            model.shootingControllers[i].velocityController = velocityController;
            model.shootingControllers[i].isPlayer = aiController == null;
        }
    }
    
    public void UnloadModel()
    {
        // Does nothing unless a model is loaded. It clears actions on every collision controller
        // and on the avoidance controller, then sends the instance back to its pool and resets the
        // type to NONE.
        if (loaded)
        {
            PlaneModel plane = modelPooledObject.gameObject.GetComponent<PlaneModel>();

            for (int i = 0; i < plane.collisionControllers.Length; i++)
            {
                plane.collisionControllers[i].ClearActions();
            }

            plane.avoidanceController.ClearActions();

            planeModel = PlaneModelType.NONE;
            loaded = false;

            modelPooledObject.ReturnToPool();
            modelPooledObject = null;               
        }
    }

    #endregion
    #region Mono_Behaviour

    // Update is called once per frame
    void Update () {
		
	}
    #endregion
}
