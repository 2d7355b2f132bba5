/*
 * Keeps lists of live AI planes by side and escort state, tells registered OnPlaneKilled listeners
 * when planes die, and turns per-model stats plus difficulty or pilot skill into concrete AI and
 * player parameters. Awake sets the singleton and runs Initialize, which creates the lists and
 * parses the two XML assets. SetupParameters and SetupPlayer call Initialize again, so they also
 * work before Awake. Each frame Update drops ally, enemy and active escort planes that are no
 * longer alive, after notifying listeners, and moves escorts between the active and standby lists.
 * Spawning draws from the object pools, and planeTypeInfo answers name and nationality lookups.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlaneManager : MonoBehaviour
{
	private static PlaneManager instance;
	/// <summary>
	/// Falls back to FindObjectOfType when read before this object's Awake has run; Awake then
	/// overwrites it with this.
	/// </summary>
	public static PlaneManager Instance {
		get {
			if (instance == null) {
				instance = FindObjectOfType<PlaneManager> ();
			}
			return instance;
		}
	}

	public GameObject aiPrefab;
	public GameObject[] planeModelPrefabs;
	public ObjectPool effectsObjectPool;
	public ObjectPool planeObjectPool;
	public ObjectPool aiPathPool;
	public ObjectPool maneuverPool;

	/// <summary>
	/// Escort allies are kept apart from regular allies. Standby escorts are not checked for death
	/// and are not returned by the random pickers or GetAllEscortPlanes, but
	/// GetActivePlanesOfTypeCountEscort counts them.
	/// </summary>
	private List<AIPlaneEntity> activeAllyPlanes;
	private List<AIPlaneEntity> activeEnemyPlanes;
	private List<AIPlaneEntity> activeEscortPlanes;
	private List<AIPlaneEntity> standbyEscortPlanes;

	public TextAsset planeStatsXML;
	public TextAsset planeValuesXML;

	private List<OnPlaneKilled> planeKilledListeners;

	private GameObject playerPlane;
	private Transform playerFollowTarget;

	private PlaneStatsXmlLoader statsLoader;
	private PlaneValues planeValues;
	private bool isInitialized;

	public GraphicsSettings graphicsSettings;
	/// <summary>
	/// One entry per graphics quality level, returned unchanged by GetMaxDeadAI.
	/// </summary>
	public int[] deadAIPerQualityLevel = new int[] {5, 10, -1};

	public int baseAIScore;
	public int baseAIExperience;

	/// <summary>
	/// Set in Update just before listeners hear of an enemy's death, and never cleared.
	/// </summary>
	private GameObject lastEnemyPlaneKilled;
	/// <summary>
	/// Suffix for spawned AI names; it rises by one on each SpawnAI call and is never reset here.
	/// </summary>
	private int AIIndex;

	public float proModeAggroMod = 0.75f;
	public PlaneTypeInfo[] planeTypeInfo;
	[System.Serializable]
	public class PlaneTypeInfo{
		public PlaneModelType planeModelType;
		public string planeModelTypeName;
        public bool isBritish;
		public string displayName;
		public string displayNickName;
	}

	private void Awake ()
	{
		instance = this;
		Initialize ();
	}

	private void Update ()
	{
		// Walking backwards lets RemoveAt(i) run without shifting entries not yet visited. Because
		// a dead plane is removed in the same pass, listeners hear of it once.
		for (int i = activeAllyPlanes.Count - 1; i >= 0; i--) {
			if (!activeAllyPlanes [i].IsAlive ()) {
				for (int l = 0; l < planeKilledListeners.Count; l++) {
					planeKilledListeners [l].Invoke (activeAllyPlanes [i]);
				}
				activeAllyPlanes.RemoveAt (i);
			}
		}

		for (int i = activeEnemyPlanes.Count - 1; i >= 0; i--) {
			if (!activeEnemyPlanes [i].IsAlive ()) {
				// Recorded before listeners run, so a listener calling GetLastEnemyPlaneKilled
				// gets this plane.
				lastEnemyPlaneKilled = activeEnemyPlanes [i].gameObject;

				for (int l = 0; l < planeKilledListeners.Count; l++) {
					planeKilledListeners [l].Invoke (activeEnemyPlanes [i]);
				}
				activeEnemyPlanes.RemoveAt (i);
			}
		}

		// Escorts that have left standby move to the active list first. They are appended there,
		// so the backward scan below still checks them for death in the same frame.
		for (int i = standbyEscortPlanes.Count - 1; i >= 0; i--) {
			if (!standbyEscortPlanes [i].IsInEscortStandby ()) {
				activeEscortPlanes.Add (standbyEscortPlanes [i]);
				standbyEscortPlanes.RemoveAt (i);
			}
		}

		// The death check comes first, so a dead escort is reported and dropped rather than parked
		// in standby.
		for (int i = activeEscortPlanes.Count - 1; i >= 0; i--) {
			if (!activeEscortPlanes [i].IsAlive ()) {
				for (int l = 0; l < planeKilledListeners.Count; l++) {
					planeKilledListeners [l].Invoke (activeEscortPlanes [i]);
				}
				activeEscortPlanes.RemoveAt (i);
			}
			else if (activeEscortPlanes [i].IsInEscortStandby ()) {
				standbyEscortPlanes.Add (activeEscortPlanes [i]);
				activeEscortPlanes.RemoveAt (i);
			}
		}
	}

	public PlaneStatsXmlLoader GetRawStats ()
	{
		return statsLoader;
	}

	public PlaneValues GetRawValues ()
	{
		return planeValues;
	}

	public int GetMaxDeadAI ()
	{
		// Indexes the array directly with the current graphics setting.
		return deadAIPerQualityLevel [graphicsSettings.GetCurrentGraphicsSetting ()];
	}

	private void Initialize ()
	{
		// The guard makes the work run once across Awake, SetupParameters and SetupPlayer. Lists
		// are only created when null because RegisterAIPlane or AddPlaneKilledListener may already
		// have created and filled them.
		if (!isInitialized) {
			// Forces the graphics settings object to set itself up when its singleton is not yet
			// assigned.
			if (GraphicsSettings.Instance == null && graphicsSettings != null) {
				graphicsSettings.ForceAwake ();
			}
			if (activeAllyPlanes == null) {
				activeAllyPlanes = new List<AIPlaneEntity> ();
			}
			if (activeEnemyPlanes == null) {
				activeEnemyPlanes = new List<AIPlaneEntity> ();
			}
			if (activeEscortPlanes == null) {
				activeEscortPlanes = new List<AIPlaneEntity> ();
			}
			if (standbyEscortPlanes == null) {
				standbyEscortPlanes = new List<AIPlaneEntity> ();
			}
			if (planeKilledListeners == null) {
				planeKilledListeners = new List<OnPlaneKilled> ();
			}
			statsLoader = PlaneStatsXmlLoader.Load (planeStatsXML.bytes);
			planeValues = PlaneValues.Load (planeValuesXML.bytes);
			isInitialized = true;
		}
	}

	/// <summary>
	/// An ALLY escort goes to the active escort list and any other ALLY goes to the ally list.
	/// Every other plane type goes to the enemy list. Lists are created here if this runs before
	/// Initialize.
	/// </summary>
	public void RegisterAIPlane (AIPlaneEntity _plane)
	{
		if (_plane.GetPlaneType () == AIPlaneType.ALLY) {
			if (_plane.isEscortPlane) {
				if (activeEscortPlanes == null) {
					activeEscortPlanes = new List<AIPlaneEntity> ();
				}
				activeEscortPlanes.Add (_plane);
			}
			else {
				if (activeAllyPlanes == null) {
					activeAllyPlanes = new List<AIPlaneEntity> ();
				}
				activeAllyPlanes.Add (_plane); 
			}
		}
		else {
			if (activeEnemyPlanes == null) {
				activeEnemyPlanes = new List<AIPlaneEntity> ();
			}
			activeEnemyPlanes.Add (_plane);
		}
	}

	public void AddPlaneKilledListener (OnPlaneKilled _listener)
	{
		if (planeKilledListeners == null) {
			planeKilledListeners = new List<OnPlaneKilled> ();
		}
		planeKilledListeners.Add (_listener);
	}

	/// <summary>
	/// Removes the plane from the first list that holds it, checked in this order. No listener is
	/// notified.
	/// </summary>
	public void UnregisterAIPlane (AIPlaneEntity _plane)
	{
		if (activeAllyPlanes != null && activeAllyPlanes.Contains (_plane)) {
			activeAllyPlanes.Remove (_plane);
		}
		else if (activeEnemyPlanes != null && activeEnemyPlanes.Contains (_plane)) {
			activeEnemyPlanes.Remove (_plane);
		}
		else if (activeEscortPlanes != null && activeEscortPlanes.Contains (_plane)) {
			activeEscortPlanes.Remove (_plane);
		}
		else if (standbyEscortPlanes != null && standbyEscortPlanes.Contains (_plane)) {
			standbyEscortPlanes.Remove (_plane);
		}
	}

	/// <summary>
	/// Any type other than ALLY gets the enemy list, and escorts are never included. The live list
	/// is returned, so changing it changes this manager's state.
	/// </summary>
	public List<AIPlaneEntity> GetActivePlanesOfType (AIPlaneType _type)
	{
		if (_type == AIPlaneType.ALLY) {
			return activeAllyPlanes;
		}
		return activeEnemyPlanes;
	}

	public int GetActivePlanesOfTypeCount (AIPlaneType _type)
	{
		return GetActivePlanesOfType (_type).Count;
	}

	/// <summary>
	/// Counts escorts in both the active and standby lists.
	/// </summary>
	public int GetActivePlanesOfTypeCountEscort ()
	{
		return (activeEscortPlanes == null ? 0 : activeEscortPlanes.Count) + (standbyEscortPlanes == null ? 0 : standbyEscortPlanes.Count);
	}

	public AIPlaneEntity GetRandomPlaneOfType (AIPlaneType _type)
	{
		if (_type == AIPlaneType.ALLY) {
			// Random.Range with ints excludes the upper bound, giving 0 to allies+escorts, and 0
			// means no plane. Example: 2 allies and 1 escort draw from 0..3, so 0 gives null, 1
			// and 2 give allies[0] and allies[1], and 3 gives escorts[0].
			int _rand = Random.Range (0, activeAllyPlanes.Count + activeEscortPlanes.Count + 1);
			if (_rand == 0) {
				return null;
			}
			else if (_rand <= activeAllyPlanes.Count) {
				return activeAllyPlanes [_rand - 1];
			}
			else if (activeEscortPlanes.Count > 0) {
				return activeEscortPlanes [_rand - 1 - activeAllyPlanes.Count];
			}
		}
		else {
			// Enemies are picked uniformly; the result is null only when none are active.
			if (activeEnemyPlanes.Count > 0) {
				int _rand = Random.Range (0, activeEnemyPlanes.Count);
				return activeEnemyPlanes [_rand];
			}
		}
		return null;
	}

	public AIPlaneEntity GetRandomEscortPlane ()
	{
		if (activeEscortPlanes.Count == 0) {
			return null;
		}
		// A draw equal to Count yields null. With 3 escorts, one draw in four returns no plane.
		int _rand = Random.Range (0, activeEscortPlanes.Count + 1);
		return _rand < activeEscortPlanes.Count ? activeEscortPlanes [_rand] : null;
	}

	public List<AIPlaneEntity> GetAllEscortPlanes ()
	{
		return activeEscortPlanes;
	}

	public GameObject GetPlayerPlane ()
	{
		return playerPlane;
	}

	public void SetPlayerPlane (GameObject _plane)
	{
		playerPlane = _plane;
	}

	public void SetPlayerFollowTransform (Transform _follow)
	{
		playerFollowTarget = _follow;
	}

	public Transform GetPlayerFollowTransform ()
	{
		return playerFollowTarget;
	}

	public GameObject SpawnAI (Vector3 _pos, Quaternion _rot)
	{
		GameObject _go = planeObjectPool.GetObjectOfType (aiPrefab, true);
		// Parents under the manager with worldPositionStays false; position and rotation are then
		// set in world space.
		_go.transform.SetParent (transform, false);
		_go.transform.position = _pos;
		_go.transform.rotation = _rot;
		_go.name = "AI " + AIIndex++;
		return _go;
	}

	public GameObject SpawnPlaneDisplayPrefab (PlaneModelType _type)
	{
		// Uses the enum's integer value directly as the index, unlike the stat rows, which use
		// value minus one.
		return planeObjectPool.GetObjectOfType (planeModelPrefabs [(int)_type], true);
	}

	/// <summary>
	/// Each value lerps a PlaneValues min/max pair by difficulty, and Mathf.Lerp clamps t to 0..1.
	/// Damage, health and turn speed multiply a difficulty modifier by a per-model stat lerp.
	/// Example: health modifier bounds (0.5, 1.5) at difficulty 0.5 give 1.0, and health bounds
	/// (100, 300) at durability 0.25 give 150, so base health is 150.
	/// </summary>
	public void SetupParameters (ref AIPlaneParameters _params, ref PlaneParameters _planeParams, float _difficulty, bool _IsAce, PlaneModelType _modelType)
	{
		Initialize ();
		// Stat rows start at enum value 1, so the row index is the model value minus one.
		int modelStatIndex = (int)_modelType - 1;

		_params.weaponDamage = Mathf.Lerp (planeValues.aiBulletDamageModBounds.x, planeValues.aiBulletDamageModBounds.y, _difficulty) * Mathf.Lerp (planeValues.bulletDamageBounds.x, planeValues.bulletDamageBounds.y, statsLoader.data [modelStatIndex].damage);
		_params.baseHealth = _params.currentHealth = Mathf.Lerp (planeValues.aiHealthModBounds.x, planeValues.aiHealthModBounds.y, _difficulty) * Mathf.Lerp (planeValues.healthBounds.x, planeValues.healthBounds.y, statsLoader.data [modelStatIndex].durability);


		_planeParams.turnSpeed = Mathf.Lerp (planeValues.aiTurnSpeedModBounds.x, planeValues.aiTurnSpeedModBounds.y, _difficulty) * Mathf.Lerp (planeValues.turnSpeedBounds.x, planeValues.turnSpeedBounds.y, statsLoader.data [modelStatIndex].turnSpeed);
		// Move speed depends only on the model's performance stat, not on difficulty.
		_planeParams.startMoveSpeed = _planeParams.currentMoveSpeed = Mathf.Lerp (planeValues.moveSpeedBounds.x, planeValues.moveSpeedBounds.y, statsLoader.data [modelStatIndex].performance);

		// Dividing by the upper bound scales aggressiveness before the ace and Leadshot
		// multipliers apply. Example: bounds (2, 4) at difficulty 0.5 give 3/4 = 0.75, and
		// Leadshot with 0.75 then gives 0.5625.
		_params.aggressiveness = Mathf.Lerp (planeValues.aiAggressivenessBounds.x, planeValues.aiAggressivenessBounds.y, _difficulty) / planeValues.aiAggressivenessBounds.y;
		if (_IsAce) {
			_params.weaponDamage *= planeValues.aiAceWeaponDamage;
			// The chained assignment scales baseHealth first and then copies it into
			// currentHealth, so both match.
			_params.currentHealth = _params.baseHealth *= planeValues.aiAceBaseHealth;
			_params.aggressiveness *= planeValues.aiAceAggressiveness;
		}

		if (GameSettings.Instance.IsDifficultyModActive (DifficultyModType.Leadshot)) {
			_params.aggressiveness *= proModeAggroMod;
		}
		_params.shootingFOV = Mathf.Lerp (planeValues.aiShootingFOVBounds.x, planeValues.aiShootingFOVBounds.y, _difficulty);
		_params.shootingDistance = Mathf.Lerp (planeValues.aiShootingDistanceBounds.x, planeValues.aiShootingDistanceBounds.y, _difficulty);
		_params.maxShootingSlowDown = Mathf.Lerp (planeValues.aiShootingSlowDownBounds.x, planeValues.aiShootingSlowDownBounds.y, _difficulty);
		_params.leadIntensity = Mathf.Lerp (planeValues.aiAutoAimIntensityBounds.x, planeValues.aiAutoAimIntensityBounds.y, _difficulty);
		_params.maneuverCooldown = Mathf.Lerp (planeValues.aiManeuverCooldownDuration.x, planeValues.aiManeuverCooldownDuration.y, _difficulty);
		_params.sightDistance = Mathf.Lerp (planeValues.aiSightDistanceBounds.x, planeValues.aiSightDistanceBounds.y, _difficulty);
		// Stored as the square of the lerped distance; for example, 200 becomes 40000.
		_params.sightDistance *= _params.sightDistance;
		_params.sightFOV = Mathf.Lerp (planeValues.aiSightFOVBounds.x, planeValues.aiSightFOVBounds.y, _difficulty);
		_params.sightTimeToForgetTarget = Mathf.Lerp (planeValues.aiSightTimeBounds.x, planeValues.aiSightTimeBounds.y, _difficulty);
		_params.minimumLeadTime = Mathf.Lerp (planeValues.aiLeadTimeBounds.x, planeValues.aiLeadTimeBounds.y, _difficulty);
		// Clip size is fixed at 50 whatever the difficulty.
		_params.clipSize = 50;
		// Accuracy bounds are in percent; a lerped 20 becomes 1 - 0.2 = 0.8.
		_params.weaponAccuracy = 1f - Mathf.Lerp (planeValues.weaponAccuracyBounds.x, planeValues.weaponAccuracyBounds.y, _difficulty) / 100f;
		_params.weaponSpread = Mathf.Lerp (planeValues.weaponSpreadBounds.x, planeValues.weaponSpreadBounds.y, _difficulty);
		// The bounds hold a firing rate, and the inverse gives the time between shots; for
		// example, 10 gives 0.1.
		_params.weaponSpeed = 1f / Mathf.Lerp (planeValues.weaponSpeedBounds.x, planeValues.weaponSpeedBounds.y, _difficulty);
		_params.reloadDuration = Mathf.Lerp (planeValues.aiReloadDurationModBounds.x, planeValues.aiReloadDurationModBounds.y, _difficulty);
		_params.healthPercentForLeadChance = Mathf.Lerp (planeValues.aiLeadChanceHealthBounds.x, planeValues.aiLeadChanceHealthBounds.y, _difficulty);
		_params.pathScaleBounds.x = Mathf.Lerp (planeValues.aiPathMinScaleBounds.x, planeValues.aiPathMinScaleBounds.y, _difficulty);
		_params.pathScaleBounds.y = Mathf.Lerp (planeValues.aiPathMaxScaleBounds.x, planeValues.aiPathMaxScaleBounds.y, _difficulty);
	}

	/// <summary>
	/// SetPlayerPlane must have been called first, and the plane needs the model loader, movement,
	/// speed, health and shooting components. Stats come from the model row, and skill-driven
	/// values lerp by skill level divided by the skill cap.
	/// </summary>
	public void SetupPlayer ()
	{

		Initialize ();
		int modelStatIndex = (int)playerPlane.GetComponent<PlaneModelLoader> ().planeModel - 1;

		//PLR
		PlaneMovementController _plrMove = playerPlane.GetComponent<PlaneMovementController> ();
		// The edited parameters are written back with SetPlaneParameters after the changes.
		PlaneParameters _params = _plrMove.GetPlaneParameters ();
		_params.startMoveSpeed = Mathf.Lerp (planeValues.moveSpeedBounds.x, planeValues.moveSpeedBounds.y, statsLoader.data [modelStatIndex].performance);
		_params.turnSpeed = Mathf.Lerp (planeValues.turnSpeedBounds.x, planeValues.turnSpeedBounds.y, statsLoader.data [modelStatIndex].turnSpeed);
		// Throttle bounds are percentages of the start speed. For a start speed of 50 with bounds
		// (60, 150), the minimum is 30 and the maximum is 75.
		_params.minMoveSpeed = _params.startMoveSpeed * (planeValues.throttleSpeedModBounds.x / 100f);
		_params.maxMoveSpeed = _params.startMoveSpeed * (planeValues.throttleSpeedModBounds.y / 100f);
		_plrMove.SetPlaneParameters (_params);

		PlaneSpeedController _plrSpeed = playerPlane.GetComponent<PlaneSpeedController> ();
		// Both the current speed modifier and the movement default are set to 0.5.
		_plrSpeed.SpeedMod = _plrMove.DefaultSpeedMod = 0.5f;

		HealthController _plrHealth = playerPlane.GetComponent<HealthController> ();
		_plrHealth.startingHealth = Mathf.RoundToInt (Mathf.Lerp (planeValues.healthBounds.x, planeValues.healthBounds.y, statsLoader.data [modelStatIndex].durability));
		// The float casts avoid integer division; a skill level of 3 with a cap of 10 gives t =
		// 0.3.
		_plrHealth.healIncreaseRate = Mathf.Lerp (planeValues.healthRegenBounds.x, planeValues.healthRegenBounds.y, ((float)GameSettings.Instance.GetPilotSkillLevel (PilotSkillType.HEALTH_REGEN) / (float)GameSettings.Instance.PilotSkillLevelCap));
		_plrHealth.playerCrashDamageValue = (int)planeValues.playerCrashDamageValue;
		_plrHealth.aiCrashDamageValue = (int)planeValues.aiCrashDamageValue;
		// Reset is called only after every health field has been assigned.
		_plrHealth.Reset ();

		PlaneShootingController _plrShooting = playerPlane.GetComponent<PlaneShootingController> ();
		// Every weapon gets the same values. Accuracy and spread both follow the WEAPON_ACCURACY
		// skill, while bullet damage comes from the model stat, not a skill.
		for (int i = 0; i < _plrShooting.weapons.Length; i++) {
			_plrShooting.weapons [i].timeBetweenBullets = 1f / Mathf.Lerp (planeValues.weaponSpeedBounds.x, planeValues.weaponSpeedBounds.y, (float)GameSettings.Instance.GetPilotSkillLevel (PilotSkillType.WEAPON_SPEED) / (float)GameSettings.Instance.PilotSkillLevelCap);
			_plrShooting.weapons [i].accuracy = 1f - Mathf.Lerp (planeValues.weaponAccuracyBounds.x, planeValues.weaponAccuracyBounds.y, (float)GameSettings.Instance.GetPilotSkillLevel (PilotSkillType.WEAPON_ACCURACY) / (float)GameSettings.Instance.PilotSkillLevelCap) / 100f;
			_plrShooting.weapons [i].maxSpread = Mathf.Lerp (planeValues.weaponSpreadBounds.x, planeValues.weaponSpreadBounds.y, (float)GameSettings.Instance.GetPilotSkillLevel (PilotSkillType.WEAPON_ACCURACY) / (float)GameSettings.Instance.PilotSkillLevelCap);
			_plrShooting.weapons [i].maxBulletDamage = Mathf.Lerp (planeValues.bulletDamageBounds.x, planeValues.bulletDamageBounds.y, statsLoader.data [modelStatIndex].damage);
			_plrShooting.weapons [i].reloadDuration = planeValues.reloadDuration;
			_plrShooting.weapons [i].clipSize = Mathf.RoundToInt (Mathf.Lerp (planeValues.weaponClipSizeBounds.x, planeValues.weaponClipSizeBounds.y, ((float)GameSettings.Instance.GetPilotSkillLevel (PilotSkillType.CLIP_SIZE) / (float)GameSettings.Instance.PilotSkillLevelCap)));
			_plrShooting.weapons [i].criticalShotChance = Mathf.Lerp (planeValues.criticalHitChanceBounds.x, planeValues.criticalHitChanceBounds.y, ((float)GameSettings.Instance.GetPilotSkillLevel (PilotSkillType.LUCK) / (float)GameSettings.Instance.PilotSkillLevelCap));
			_plrShooting.weapons [i].criticalDamageMultiplier = planeValues.criticalHitDamageMultiplier;
		}
	}

	public GameObject GetLastEnemyPlaneKilled ()
	{
		return lastEnemyPlaneKilled;
	}


    /// <summary>
    /// Returns false when no row matches the model.
    /// </summary>
    public bool IsThisPlaneBritish(PlaneModelType _PlaneModelType)
    {
        for( int i = 0; i < planeTypeInfo.Length; i++)
        {
            if (planeTypeInfo [i].planeModelType == _PlaneModelType) {
				return planeTypeInfo [i].isBritish;
            }
        }
        return false;
    }

	public string GetPlaneDisplayName( PlaneModelType _PlaneModelType )
	{
		for (int i = 0; i < planeTypeInfo.Length; i++) {
			if (planeTypeInfo [i].planeModelType == _PlaneModelType) {
				return planeTypeInfo [i].displayName;
			}
		}
		// Returns an empty string when no row matches; the display name is returned untranslated.
		return string.Empty;
	}

	public string GetPlaneDisplayNickName( PlaneModelType _PlaneModelType )
	{
		for (int i = 0; i < planeTypeInfo.Length; i++) {
			if (planeTypeInfo [i].planeModelType == _PlaneModelType) {
				// The nickname field is a key passed to LanguageManager for translation.
				return LanguageManager.Instance.GetTranslation(planeTypeInfo [i].displayNickName);
			}
		}
		return string.Empty;
	}

}
