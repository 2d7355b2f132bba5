using UnityEngine;
using System.Collections.Generic;

public class AIPlaneEntity : MonoBehaviour {

    //colliders used for crashing on terrain or friendly/enemy planes
    [HideInInspector]
    public PlaneCollisionController[] crashColliders;
    //objects we want to turn off when we die
    public GameObject[] hideOnDeath;
    //note for when we add more options
    public AIPlaneType planeType;
    //this plane's difficulty (used for determining stats)
    public AIDifficulty difficulty;
    //whether or not this plane is an ace
    public bool isAce;
    //prefab for the split S collider
    public GameObject splitSPrefab;
    //the parameters created for this plane from config data
    [HideInInspector]
    public AIPlaneParameters parameters;
    //pool to get paths while pursuing targets
    [HideInInspector]
    public ObjectPool pathPool;
    //how many score points this plane is worth when the player kills it
    public int scorePointsWorth;
    //how many XP points this plane is worth when the player kills it
    public int experiencePointsWorth;
    //if this is an escort plane that can't be shot at
    [HideInInspector]
    public bool isEscortPlane;
    //the animator for this plane, if any
    [HideInInspector]
    public Animator planeAnimator;
    //the collider that can be shot at
    [HideInInspector]
    public Transform shotColliderTransform;

    //store component controllers referenced regularly
    private PlaneShootingController shootingController;
    private HealthController healthController;
    private PlaneEffectsController effectsController;
    private AICollisionAvoidanceController collisionController;
    private PlaneMovementController movementController;
    private PlaneManeuverController maneuverController;
    private PlaneSpeedController speedController;
    private PlaneLeadingController leadController;

    //the mission manager for easy reference
    private static MissionManager missionManager;
    //the time manager for easy reference
    private static TimeManager timeManager;

    //the plane parameters for when we perform maneuvers or anything physics related with the ai
    private PlaneParameters planeParameters;
    //the plane manager for easy reference
    private static PlaneManager planeMgr;
    //whether or not we are dodging an attack right now
    public bool isDodging = false;

    //the id of this ai, for easy identification
    private int id;
    //whether or not this plane has been loaded
    private bool isLoaded;
    //for assigning ids
    private static int idCounter = 0;

    //track the state we are currently in
    public AIStateBase activeAIState;
    private AILeadTargetState leadState;
    private AIFollowTargetState followState;
    private AICrashState crashState;
    private AIWingmanState wingmanState;
    private AIEscortState escortState;
    private AIOutOfBoundsState outOfBoundsState;
    //our sight controller
    private AISightController sightController;
    //the area we are allowed to move in
    private Transform aiArea;
    //the distance we are allowed to stray from the ai area before entering the "Out of Bounds" state
    private float aiAreaRadiusSqr;
    //the arrow that points out this plane if it is off screen
    public TrackPlaneOnScreenIcon trackingArrow;
    //pool to get tracking arrows from
    private ObjectPool trackingArrowPool;
    //whether or not we are out of bounds currently or not
    private bool isOutOfBounds = false;

    //current input
    private Vector2 currentInput = Vector2.zero;

    //current state we are in on a broader scale
    public AIPlaneState state;

    //buffer to smooth plane rolling
    private float[] rollHistory;
    private int historyIndex;
    private float rollingTotal;

    //camera reference for despawning
    private static Transform cameraTransform;
    //total number of ai that have despawned
    private static int deadAICount;


    //modifies the delta time of movement
    private float bulletTimeDelta = 1.0f;

    //for debugging
    public bool debug = false;

    public string curState = string.Empty;

    // Use this for initialization
    private void Start() {
        Load();
    }

    public PlaneParameters GetPlaneParameters() {
        return planeParameters;
    }

    public PlaneShootingController GetShootingController() {
        return shootingController;
    }

    public void Load() {
        if (isLoaded) {
            return;
        }

        if (cameraTransform == null) {
            cameraTransform = Camera.main.transform;
        }

        // Ids come from a static counter that is never reset, so a pooled plane gets a new id each
        // time it loads again. They start at 0, so they never clash with the -1 key the sight
        // controller uses for the player.
        id = idCounter++;

        for (int i = 0; i < crashColliders.Length; i++) {
            crashColliders[i].AddCollisionOccuredListener(GroundCrashHandler);
        }

        //until everything is subclassed properly, we will manually assign the components we want
        shootingController = GetComponent<PlaneShootingController>();
        healthController = GetComponent<HealthController>();
        effectsController = GetComponent<PlaneEffectsController>();
        sightController = GetComponent<AISightController>();
        collisionController = GetComponent<AICollisionAvoidanceController>();
        movementController = GetComponent<PlaneMovementController>();
        maneuverController = GetComponent<PlaneManeuverController>();
        speedController = GetComponent<PlaneSpeedController>();
        leadController = GetComponent<PlaneLeadingController>();

        if (missionManager == null) {
            missionManager = MissionManager.Instance;
        }

        if (timeManager == null) {
            timeManager = TimeManager.Instance;
        }

        timeManager.RegisterAIMovement(this);

        planeParameters = movementController.GetPlaneParameters();

        //whenever the ai controller gets hit, do this code. This allows a dodging ai to immediately switch to leading state if it gets hit
        healthController.AddOnHitListener(ProcessHit);

        //if there is no PlaneManager reference, get one
        if (planeMgr == null) {
            planeMgr = PlaneManager.Instance;
        }

        //hook this ai into the plane manager
        planeMgr.RegisterAIPlane(this);


        pathPool = planeMgr.aiPathPool;
        effectsController.objectPool = planeMgr.effectsObjectPool;

        // Rewards scale linearly with the difficulty enum value plus one. For example, a base of
        // 100 at a difficulty value of 2 gives 300, and a value of 0 gives the base itself.
        scorePointsWorth = planeMgr.baseAIScore * ((int)difficulty + 1);
        experiencePointsWorth = planeMgr.baseAIExperience * ((int)difficulty + 1);

        parameters = new AIPlaneParameters();
        // The difficulty is passed as a fraction of 9, so an enum value of 9 maps to 1.0 and a
        // value of 3 maps to about 0.333.
        planeMgr.SetupParameters(ref parameters, ref planeParameters, ((int)difficulty / 9.0f), isAce, GetComponent<PlaneModelLoader>().planeModel);

        
        speedController.SpeedMod = 0.5f;
        maneuverController.cooldownDuration = parameters.maneuverCooldown;

        // The cast to int truncates, so a base health of 99.9 becomes 99.
        healthController.startingHealth = (int)parameters.baseHealth;
        healthController.playerCrashDamageValue = (int)planeMgr.GetRawValues().playerCrashDamageValue;

        healthController.aiCrashDamageValue = (int)planeMgr.GetRawValues().aiCrashDamageValue;

        // Reset must come after startingHealth and the crash damage values are set, so that the
        // new values take effect for this life.
        healthController.Reset();

        for (int i = 0; i < shootingController.weapons.Length; i++) {
            shootingController.weapons[i].maxBulletDamage = parameters.weaponDamage;
            shootingController.weapons[i].accuracy = parameters.weaponAccuracy;
            shootingController.weapons[i].maxSpread = parameters.weaponSpread;
            shootingController.weapons[i].timeBetweenBullets = parameters.weaponSpeed;
            shootingController.weapons[i].clipSize = parameters.clipSize;
            shootingController.weapons[i].reloadDuration = parameters.reloadDuration;
        }

        parameters.planeType = planeType;

        // The roll smoothing averages the last 50 FixedUpdate samples.
        rollHistory = new float[50];

        //if there is no object pool created for tracking arrow, search for it
        if (trackingArrowPool == null) {
            // GameObject.Find returns null when no object has this name, which makes GetComponent
            // throw here. The lookup runs once per plane instance, because the field is not
            // static.
            trackingArrowPool = GameObject.Find("TrackPlanePool").GetComponent<ObjectPool>();
        }

        //get the tracking arrow we can use from the pool
        trackingArrow = trackingArrowPool.GetRandomObject().GetComponent<TrackPlaneOnScreenIcon>();

        //if we are an escort plane, set the down pointing arrow that gets updated later, and not the generic allied/enemy one
        if (isEscortPlane) {
            SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType.planeEscort);
        }
        //if we are an ally, point up
        else if (GetPlaneType() == AIPlaneType.ALLY) {
            if (isAce) {
                SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType.aceAlly);
            }
            else {
                SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType.ally); 
            }
        }
        //if we are an enemy, point down
        else if (GetPlaneType() == AIPlaneType.ENEMY) {
            if (isAce) {
                SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType.aceEnemy); 
            }
            else {
                SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType.enemy); 
            }
        }

        //start all states
        if (leadState == null) { leadState = new AILeadTargetState(pathPool, movementController); }
        leadState.SetPathScaleBounds(parameters.pathScaleBounds.x, parameters.pathScaleBounds.y);
        followState = new AIFollowTargetState(movementController);
        // The sight controller reads this follow state when it picks a closest target, so it has
        // to be assigned before sight updates start choosing targets.
        sightController.followState = followState;
        crashState = new AICrashState();

        wingmanState = new AIWingmanState(movementController);

        aiArea = missionManager.GetAIArea();

        //we need to save the sphere collider radius mutiplied by its scale axis's x value so we can get the sphere's radius as a float
        aiAreaRadiusSqr = aiArea.GetComponent<SphereCollider>().radius * aiArea.transform.lossyScale.x;
        aiAreaRadiusSqr *= aiAreaRadiusSqr;

        outOfBoundsState = new AIOutOfBoundsState(movementController, aiArea);

        //if we are an escort plane, we get an escort state to use for when we get assigned wingmen
        if (isEscortPlane) {
            escortState = new AIEscortState(this);
            // Escort planes start in BEING_ESCORTED instead of waiting for FixedUpdate to assign
            // FOLLOWING.
            TransitionStates(AIPlaneState.BEING_ESCORTED);
        }

        isLoaded = true;
    }

    private void FixedUpdate() {
        //if we are not alive and not crashing, switch to crashing
        if (!healthController.IsAlive() && state != AIPlaneState.CRASHING) {
            // The dead check runs first so that the crash state is active before any other state
            // logic runs this step.
            StartCrashing();
        }
            
        //if we are outside of the ai area range, make sure to set the flag so that this ai knows it's out of bounds, but only if the state has changed
        SetIsOutOfBounds((transform.position - aiArea.position).sqrMagnitude >= aiAreaRadiusSqr);

        //reset the input
        currentInput = Vector2.zero;

        //capture the rotation before processing
        Quaternion rotBefore = transform.rotation;

        //don't perform these AI input methods if we are performing a maneuver or are in the middle of crashing
        if (activeAIState != null && !maneuverController.IsPerforming()) {

            //capture the position and rotation before the collision avoidance method runs
            Vector3 pos = transform.position;
            Quaternion rot = transform.rotation;

            // The state writes into pos and rot copies. They reach the transform further down only
            // while the movement controller is disabled.
            activeAIState.CustomUpdate(Time.deltaTime * bulletTimeDelta, ref parameters, ref planeParameters, transform, ref pos, ref rot);


            if (state != AIPlaneState.OUT_OF_BOUNDS && state != AIPlaneState.WINGMANING && IsAlive()) {
                //after that, check the new values and run the collision avoidance method
                collisionController.AdjustForCollisions(ref currentInput, planeParameters, parameters, Time.deltaTime * bulletTimeDelta, ref pos, ref rot);
            }

            //after the states and collision check, do the inputs and movement if we don't have a movement component
            if (!movementController.enabled) {
                transform.rotation = rot;
                // This moves forward by speed times scaled delta. For example, a speed of 50 with
                // a delta time of 0.02 and a bulletTimeDelta of 0.5 moves 0.5 units.
                transform.position = pos + (transform.forward * planeParameters.currentMoveSpeed * Time.deltaTime * bulletTimeDelta);
            }

            //if we are crashing, don't do anything below. We need to leave before the inputs are processed in case one of our actions flipped the crashing switch
            if (state == AIPlaneState.CRASHING) {
                // Crashing planes are despawned only while the dead count exceeds a non-negative
                // maximum; a negative maximum disables this. With a maximum of 3, the fourth
                // crashing plane is the first to qualify. It is also removed only when it lies
                // behind the camera (dot product below 0), so the removal happens out of view.
                if (planeMgr.GetMaxDeadAI() >= 0 && deadAICount > planeMgr.GetMaxDeadAI()) {
                    if (Vector3.Dot(cameraTransform.forward, Vector3.Normalize(transform.position - cameraTransform.position)) < 0) {
                        effectsController.PlayAirCrashEffect();
                        UnloadPlane();
                    }
                }
                // Returning here also skips roll smoothing, shooting and animator input for
                // crashing planes.
                return;
            }

            currentInput = activeAIState.GetCurrentInput();


            // Wingman and escorted planes have their state changes driven by formation and escort
            // calls, not by GetNextState.
            if (state != AIPlaneState.WINGMANING && state != AIPlaneState.BEING_ESCORTED && activeAIState.GetNextState() != AIPlaneState.NONE) {

                if (activeAIState.GetNextState() == AIPlaneState.FOLLOWING) {
                    // The follow target is set before the transition, so the follow state is
                    // activated with its target already chosen.
                    GetRandomPlaneToFollow();
                }

                TransitionStates(activeAIState.GetNextState());
            }
        }
        else if (activeAIState == null) {
            state = AIPlaneState.NONE;
        }
        
        //if we are wingmanning, our pitch is always fixed because our rotation is copied
        if (state != AIPlaneState.WINGMANING) {
            //get the difference in rotation from Quaternion.identity (the error between the new rotation and when we started)
            Quaternion error = Quaternion.Inverse(rotBefore) * transform.rotation;

            // A rotation with no x, y or z component is the identity, so there is no turn to
            // convert into roll.
            if (error.x != 0 || error.y != 0 || error.z != 0) {
                //store the rotation in a local axis + value
                float angle = 0.0f;
                Vector3 axis = Vector3.zero;
                error.ToAngleAxis(out angle, out axis);

                //convert the axis to an angular velocity by multiplying by the angle
                axis *= angle;

                //the Z axis takes the yaw value, normalize it to (-1, 1) then multiply by the max Z rotation of our model to get our Z inclination. Max acceptable value is just a little under turnSpeed
                float value = -Mathf.Max(-1, Mathf.Min(1, axis.y / (planeParameters.turnSpeed * Time.deltaTime * bulletTimeDelta))) * movementController.maxZRotation;

                //make sure we don't go into the NaN dimensions
                if (!float.IsNaN(value) && !float.IsInfinity(value)) {
                    //store the value in rotationHistory
                    rollingTotal -= rollHistory[historyIndex];
                    rollHistory[historyIndex++] = value;

                    //add the value to our rolling total
                    rollingTotal += value;

                    if (historyIndex >= rollHistory.Length) {
                        historyIndex = 0;
                    }

                    //get the average value over rotationHistory
                    angle = rollingTotal / rollHistory.Length;

                    if (!float.IsNaN(angle) && !float.IsInfinity(angle)) {
                        movementController.rollTransform.localRotation = Quaternion.Euler(0, 0, angle);
                    }
                }
            }
        }

        if (isEscortPlane) {
            // A standby escort that is still wingmanning leaves formation when the leader holds
            // fewer wingmen than the remaining escort planes plus one.
            if (escortState.inStandbyFormation && state == AIPlaneState.WINGMANING && wingmanState.GetLeaderFormationController().GetWingmanCount() < missionManager.GetEscortPlanesRemaining() + 1) {
                wingmanState.BreakFormation();

            }
            if (state != AIPlaneState.BEING_ESCORTED) {
                //capture the position and rotation before the collision avoidance method runs
                Vector3 pos = Vector3.zero;
                Quaternion rot = Quaternion.identity;

                // The escort state runs alongside the active state with throwaway pos and rot
                // values, so it can drive standby and waypoint logic without moving the plane.
                escortState.CustomUpdate(Time.deltaTime * bulletTimeDelta, ref parameters, ref planeParameters, transform, ref pos, ref rot);

                if (IsInEscortStandby()) {
                    // Once in standby, the plane drops its wingman role and returns to
                    // BEING_ESCORTED.
                    RemoveWingman();
                }
            }
        }

        //if we are following and not in escort mode, make sure we don't follow actively performing planes
        if (state == AIPlaneState.FOLLOWING) {
            if (missionManager.GetMissionType() != MissionType.ESCORT_ALLIES) {
                AISightTarget newTarget = sightController.GetActiveTarget();
                //if this fails, that means that this plane is following an enemy health target. This assignment ends that
                if (newTarget != null && followState.GetFollowRootObject() != newTarget.target) {
                    // A sight target with no AIPlaneEntity is the player, so the player's follow
                    // transform is used in that case.
                    followState.SetFollowTarget(newTarget.ai, newTarget.ai == null ? PlaneManager.Instance.GetPlayerFollowTransform() : newTarget.ai.shotColliderTransform);
                }

                //if the target is performing a maneuver, find another plane to follow
                if (newTarget != null && newTarget.target.GetComponent<PlaneManeuverController>().IsPerforming()) {
                    GetRandomPlaneToFollow();
                }
            }
            else {
                //maintain our ally target if we are on the escort mission
                if (missionManager.GetMissionType() == MissionType.ESCORT_ALLIES) {
                    //capture our follow target
                    GameObject followTarget = followState.GetFollowRootObject();

                    //if we are an ally, and the ref'd object is the player, get a new object to follow
                    if (planeType == AIPlaneType.ALLY && followTarget == planeMgr.GetPlayerPlane()) {
                        GetRandomPlaneToFollow();

                    }
                    //otherwise, if we are an enemy, we want to check whether or not this target is still authentic to what we guess it's supposed to be
                    else if (planeType == AIPlaneType.ENEMY) {
                        //if the target is null, we don't have a target
                        AIPlaneEntity target = followState.GetFollowAI();
                        //if the target is an escort plane and it is in formation, simply get another after that plane reached its destination

                        if (target != null && target.IsInEscortStandby()) {
                            GetRandomPlaneToFollow();
                        }
                    }

                    //if the current follow object is performing a maneuver, get a new one
                    if (followState.GetFollowRootObject() != null && followState.GetFollowRootObject().GetComponent<PlaneManeuverController>().IsPerforming()) {
                        GetRandomPlaneToFollow();
                    }
                }  
            }
        }


        if (IsAlive()) {
            //attempt to shoot. Use the sight target only if its not null
            GameObject potentialTarget = null;
            //if we are in escord mode, we always want to follow our allied targets. This prevents the escort planes from shooting at the player when the enemy dies
            if (missionManager.GetMissionType() == MissionType.ESCORT_ALLIES) {
                // In escort missions the plane only shoots at what it follows, not at its sight
                // target.
                potentialTarget = followState.GetFollowTarget() == null ? null : followState.GetFollowTarget().gameObject;

                //if the target checks out, we don't want to shoot at the player. This prevents a crossfire when the escort plane vs enemy player is already initiated
                if (potentialTarget != null && planeType == AIPlaneType.ALLY && potentialTarget.GetComponent<PlaneShootingCollisionController>().isPlayer) {
                    potentialTarget = null;
                }
            }
            else {
                potentialTarget = sightController.GetActiveTarget() == null ? null : sightController.GetActiveTarget().target;
            }
            if (potentialTarget != null) { ConsiderShooting(potentialTarget); }
        }

        //if there is no state for this ai, set one
        if (state == AIPlaneState.NONE && !maneuverController.IsPerforming()) {
            GetRandomPlaneToFollow();
            TransitionStates(AIPlaneState.FOLLOWING);
        }


        //set the plane animator if there is one
        if (planeAnimator != null) {
            // The animator axes are swapped relative to currentInput: InputX takes y, and InputY
            // takes the negated x.
            planeAnimator.SetFloat("InputX", currentInput.y);
            planeAnimator.SetFloat("InputY", -currentInput.x);
        }
    }

    /******************
     * USER FUNCTIONS *
     ******************/

    private void Update() {
        //set the input values
        movementController.SetInputValues(currentInput);

}

    /// <summary>
    /// function for the plane health to tell it that it got hit. This is called from the plane health controller
    /// </summary>
    /// <param name="_shooter">the plane that shot this one</param>
    private void ProcessHit(GameObject _shooter) {
        ConsiderLeading(_shooter);
    }

    public void ConsiderLeading(GameObject _shooter, float _percentOverride = 0.4f) { 
        //don't go into lead state if we are already out of bounds, if we are in lead state, or, if we are currently wingmanning
        if (!isOutOfBounds && state != AIPlaneState.LEADING && state != AIPlaneState.WINGMANING && state != AIPlaneState.BEING_ESCORTED) {
            //get a random value from 0 to 1. Values close to 1 will prompt leading the target, Values close to 0 will prompt dodging
            float value = 0;

            //try not to go into lead state if we are at max hp
            value = (1.0f - healthController.GetHealthAsPercent());

            //use the value to determine if we should lead this target. A value closer to one means that the plane is aggressive and has less health makes it more likely to lead
            if (state == AIPlaneState.FOLLOWING && followState.GetFollowTarget() != null) {
                //decrease the value based on the target follow object's health percentage, the distance from this plane to our follow target, and this plane's aggressiveness
                value -= (0.5f * (1.0f - followState.GetFollowRootObject().GetComponent<HealthController>().GetHealthAsPercent()) * (1.0f - (Vector3.Distance(followState.GetFollowTarget().position, transform.position)/ shootingController.weapons[0].maxBulletTravelDistance))) * parameters.aggressiveness;
            }

            //if we are in escort mode, decrease the chances that we initiate our own leading state
            if (missionManager.GetMissionType() == MissionType.ESCORT_ALLIES) {
                value -= 0.5f * parameters.aggressiveness;
            }

            //we don't want negative values
            if (value < 0) { value = 0; }

            //add a boost to the value so that it is more likely to end up within the chance range.
            value += UnityEngine.Random.Range(0.0f, parameters.healthPercentForLeadChance * _percentOverride);

            //if the value is close to one, there is a chance that the ai plane will lead the target
            if (value >= 1 - parameters.healthPercentForLeadChance && _shooter != null) {
                // The maneuver is cleared because FixedUpdate skips the active state while a
                // maneuver is performing.
                maneuverController.ClearState();
                leadState.SetShooterForward(_shooter.transform.forward);
                TransitionStates(AIPlaneState.LEADING);
            }
        }
        // The lead timer resets on every hit, even when no transition happens.
        leadState.ResetElapsedTime();
    }

    /// <summary>
    /// finds a random ai or player plane to follow
    /// </summary>
    private void GetRandomPlaneToFollow() {
        AIPlaneEntity target = null;

        //if we are an enemy in escort mode, we want to follow an escort plane
        if (planeType == AIPlaneType.ENEMY && missionManager.GetMissionType() == MissionType.ESCORT_ALLIES) {
            target = planeMgr.GetRandomEscortPlane();
        }
        else {
            // Planes follow the opposite side; enemies in escort missions follow escort planes
            // instead.
            target = planeMgr.GetRandomPlaneOfType(planeType == AIPlaneType.ENEMY ? AIPlaneType.ALLY : AIPlaneType.ENEMY);
        }
        
        //if no plane was found, follow the player. Otherwise, follow the plane that was found
        if (target == null) {
            // A null AI reference marks the player as the follow target.
            followState.SetFollowTarget(null, planeMgr.GetPlayerFollowTransform());
        }
        else {
            followState.SetFollowTarget(target, target.shotColliderTransform);
        }
    }


    public void TransitionStates(AIPlaneState _newState) {
        //resolve the state based off the new plane state given
        if (_newState == AIPlaneState.CRASHING) {
            // StartCrashing sets the state itself and does nothing if the plane is already
            // crashing.
            StartCrashing();
        }
        else if (_newState == AIPlaneState.FOLLOWING) {
            // Every named state disables the movement controller so that FixedUpdate applies the
            // state's pos and rot. Only the fallback branch re-enables it.
            movementController.enabled = false;
            movementController.ResetRotation();
            SwitchState(followState);
        }
        else if (_newState == AIPlaneState.LEADING) {
            movementController.enabled = false;
            SwitchState(leadState);
        }
        else if (_newState == AIPlaneState.WINGMANING) {
            movementController.enabled = false;
            effectsController.StopMuzzleFlash();
            SwitchState(wingmanState);
        }
        else if (_newState == AIPlaneState.BEING_ESCORTED) {
            movementController.enabled = false;
            movementController.ResetRotation();
            SwitchState(escortState);
        }
        else if (_newState == AIPlaneState.OUT_OF_BOUNDS) {
            movementController.enabled = false;
            // The state to return to is recorded only on first entry, so re-entering out of bounds
            // does not overwrite it with OUT_OF_BOUNDS.
            if (state != AIPlaneState.OUT_OF_BOUNDS) { outOfBoundsState.SetStartState(state); }
            SwitchState(outOfBoundsState);
        }
        else {
            movementController.enabled = true;
            movementController.ResetRotation();
            SwitchState(null);
        }
        // The state is assigned after SwitchState, so the state's activation still sees the
        // previous value.
        state = _newState;
    }

    //test if we should shoot the given target
    private void ConsiderShooting(GameObject _target) {
        bool isFirstShot = false;

        if (_target != null) {
            //test if target is within range and within our shooting angle
            float distance = Vector3.Distance(_target.transform.position, transform.position);
            float shotAngle = Vector3.Angle(_target.transform.position - transform.position, transform.forward);

            if (distance <= parameters.shootingDistance && shotAngle <= parameters.shootingFOV) {
                //aim partway between our forward axis and the direction to the target, based on our lead intensity
                Vector3 newForward = Vector3.Lerp(transform.forward, Vector3.Normalize(_target.transform.position - transform.position), parameters.leadIntensity);

                //the input needs to be in terms of offset from our forward axis, so take our forward axis off the new forward
                newForward = newForward - transform.forward;

                shootingController.AttemptShotWithOffset(newForward);
                isFirstShot = true;
            }
        }

        if (!isFirstShot) {
            // Any step without a shot stops the muzzle flash, so it never persists after firing
            // ends.
            effectsController.StopMuzzleFlash();
        }
    }

    //public method to determine if we are alive or not
    public bool IsAlive() {
        return healthController.IsAlive();
    }

    //get the id of this plane
    public int GetID() {
        return id;
    }

    //if something else wants to set the out of bounds flag, use this function
    public void SetIsOutOfBounds(bool _outOfBounds) {
        //don't change state if we can't anymore
        if (IsAlive() && state != AIPlaneState.WINGMANING && state != AIPlaneState.BEING_ESCORTED && isOutOfBounds != _outOfBounds) {
            isOutOfBounds = _outOfBounds;
            if (isOutOfBounds) {
                // The continue flag is set before the transition so the lead path resumes instead
                // of restarting.
                if (state == AIPlaneState.LEADING) { leadState.SetContinueOldPathFlag(); }
                TransitionStates(AIPlaneState.OUT_OF_BOUNDS);

            }
            else {
                if (outOfBoundsState.GetStartState() == AIPlaneState.LEADING) { leadState.SetContinueOldPathFlag(); }
                // Coming back in bounds restores the state that was recorded on entering out of
                // bounds.
                TransitionStates(outOfBoundsState.GetStartState());
            }
        }
    }

    //function to cause us to start crashing
    private void StartCrashing() {
        //if we were in any state that is not crashing, do everything we need. Otherwise, do nothing
        if (state != AIPlaneState.CRASHING) {
            state = AIPlaneState.CRASHING;
            
            effectsController.StopMuzzleFlash();

            // Detaching keeps the world position, so a formation parent no longer carries the
            // crashing plane.
            transform.SetParent(null, true);

            //make sure all active maneuvers are cancelled
            maneuverController.ClearState();
            
            //stop the tracking arrow from moving
            if (trackingArrow != null) {
                trackingArrow.ForgetTarget(); //forget our target that we are meant to track so that when we are available again, we don't go back to that leader plane
                // The arrow goes back to the pool with its target forgotten, so the next plane
                // that takes it starts clean.
                trackingArrow.GetComponent<PooledObject>().ReturnToPool();
                trackingArrow = null;
            }

            //switch off visible objects
            for (int i = 0; i < hideOnDeath.Length; i++) {
                hideOnDeath[i].SetActive(false);
            }

            SwitchState(crashState);

            movementController.enabled = false;

            //increment dead ai so that we start despawning them
            deadAICount++;
        }
    }

    private void SwitchState(AIStateBase _newState) {
        // Switching to the same state skips OnDeactivated but still calls OnActivated again.
        if (activeAIState != null && !ReferenceEquals(activeAIState, _newState)) {
            activeAIState.OnDeactivated();
        }

        activeAIState = _newState;

        if (activeAIState != null) {
            activeAIState.OnActivated();
        }
    }

    public AIPlaneType GetPlaneType() {
        return planeType;
    }

    public AIDifficulty GetDifficulty() {
        return difficulty;
    }

    public void GroundCrashHandler(GameObject _collider, float _severity) {
        // Only the Terrain layer triggers a ground crash; other layers are ignored here.
        if (_collider.gameObject.layer == LayerMask.NameToLayer("Terrain")) {
            effectsController.PlayCrashEffect();
            UnloadPlane();
        }
    }

    public void UnloadPlane() {
        // The isLoaded guard makes repeat unloads do nothing, and lets Load run again afterwards.
        if (isLoaded) {
            planeMgr.UnregisterAIPlane(this);
            GetComponent<PlaneModelLoader>().UnloadModel();
            collisionController.FlushTargets();
            GetComponent<PooledObject>().ReturnToPool();
            effectsController.ReclaimEffects();
            effectsController.ResetAllEffects();
            // Only planes that were counted as crashing are subtracted from the dead count.
            if (state == AIPlaneState.CRASHING) {
                deadAICount--;
            }
            state = AIPlaneState.NONE;
            // The state is cleared directly, so OnDeactivated is not called on the active state.
            activeAIState = null;

            isLoaded = false;
        }
    }

    public void ResetValues() {
        //reset all the values on gameplay init
        effectsController.ResetAllEffects();
        speedController.SpeedMod = 0.5f;
        movementController.enabled = true;
        movementController.ResetRotation();

        isOutOfBounds = false;

        //switch visible objects back on
        for (int i = 0; i < hideOnDeath.Length; i++) {
            hideOnDeath[i].SetActive(true);
        }
        // This can run before Load has fetched the health controller.
        if (healthController != null) {
            healthController.Reset();
        }
    }

    public void SetIsBeingFollowed(bool _isBeingFollowed) {
    }

    public void MakeWingman(Transform _target, PlaneMovementController _targetMovementController, PlaneWingmanAreaController _wingman) {
        wingmanState.SetWingmanTarget(_target, _targetMovementController, _wingman);
        TransitionStates(AIPlaneState.WINGMANING);

        //if we are ignoring the player, we need to set our flight cycle palnes to not target us
        if (sightController.IsIgnoringThePlayer()) {
            // Hunters are made to drop this plane as a target only while the player is being
            // ignored.
            LoseTrackingForAnyAIHuntingPlane();
        }

    }

    public void RemoveWingman() {
        //if we are an escort plane, don't find any random planes, just stay behind until we are out of bounds
        if (isEscortPlane) {
            TransitionStates(AIPlaneState.BEING_ESCORTED);
        }
        //otherwise, we need to look for planes to follow now that we are not wingmanning
        else {
            GetRandomPlaneToFollow();
            TransitionStates(AIPlaneState.FOLLOWING);
        }
    }

    public void SetEscortPlaneStandbyFormation(bool IsInStandby) {
        if (IsInStandby) {
            SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType.planeEscortStandby);
        }
        else {
            SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType.planeEscort);
        }

        escortState.inStandbyFormation = IsInStandby;
        // Standby escorts take no damage.
        healthController.SetInvincible(IsInStandby);
    }

    public void SetEscortWaypoint(EscortTargetController _waypoint) {
        escortState.SetTargetWaypoint(_waypoint);
    }

    //returns whether or not this plane is in standby, which means it is both in escort state and set to in standby formation
    public bool IsInEscortStandby() {
        return (isEscortPlane && escortState.inStandbyFormation);
    }

    public void SetTrackingArrow(TrackPlaneOnScreenIcon.SpriteType spriteType) {
        trackingArrow.SetArrow(gameObject, spriteType);
    }

    public void SetCrashRollSpeed(float _rollSpeed) {
        crashState.SetRollSpeed(_rollSpeed);
    }

    public void SetBulletTimeDelta(float _delta, bool _isEnabled) {
        bulletTimeDelta = _delta;
        // The controllers may still be unassigned if this runs before Load.
        if (effectsController != null) { effectsController.SetBulletTimeMod(_delta); }
        if (leadController != null) { leadController.SetBulletTimeMod(_delta); }
        if (movementController != null) { movementController.SetBulletTimeDelta(_delta, _isEnabled); }
        if (maneuverController != null) { maneuverController.SetBulletTimeModifier(_delta); }
        if (shootingController != null) { shootingController.SetBulletTimeShooting(_isEnabled); }
    }

    public AIPlaneState GetAIPlaneState() {
        return state;
    }

    public void LoseTrackingForAnyAIHuntingPlane() {

        //first, get any planes of the opposite type, as they are the ones we need to remove as attack targets
        List<AIPlaneEntity> otherPlanes = planeMgr.GetActivePlanesOfType(planeType == AIPlaneType.ENEMY ? AIPlaneType.ALLY: AIPlaneType.ENEMY);

        //go through the list and remove this plane if it's targeted
        for (int i = 0; i < otherPlanes.Count; i++) {
            // This assumes every opposing plane has an AISightController.
            AISightController sc = otherPlanes[i].GetComponent<AISightController>();
            if (sc.GetActiveTarget() != null && sc.GetActiveTarget().target == gameObject) {
                sc.ForgetActiveTarget();
            }
        }
    }

    public void SetPathScaleBounds(float _min, float _max) {

    }
}
