using UnityEngine;

/// <summary>
/// Gameplay camera, on the main camera. Follows the player plane from behind with the offset the camera had when
/// MissionManager started the follow, eases to a maneuver's camera offset, pulls back while a wingman flies in
/// formation, looks toward a tracked enemy and shakes. SetKillCam films the last kill before the results screen;
/// SetDeathCam watches the player's crash.
/// </summary>
public class CameraFollowController : MonoBehaviour
{
	private static CameraFollowController instance;
	public static CameraFollowController Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<CameraFollowController>();
			}
			return instance;
		}
	}

	[Header("Follow")]
	public float rotationFollowSpeed = 8.0f;		// how quickly the camera turns with the plane
	public float offsetChangeSpeed = 2.0f;			// how quickly the offset eases to the maneuver/wingman offset and back
	public Vector3 wingmanCameraOffset = new Vector3(0.0f, 1.0f, -4.0f);	// added (plane space) while a wingman is in formation

	[Header("Tracked enemy")]
	public float trackEnemySpeed = 3.0f;			// how quickly the view swings to a tracked enemy and back

	[Header("Kill cam")]
	public float killCamDuration = 3.0f;			// real seconds before the results screen
	public Vector3 killCamOffset = new Vector3(0.0f, 4.0f, -15.0f);	// behind and above the killed plane, in its heading
	public float killCamFollowSpeed = 3.0f;

	[Header("Death cam")]
	public float deathCamLookSpeed = 3.0f;

	private enum CameraMode
	{
		IDLE,
		FOLLOWING,
		KILL_CAM,
		DEATH_CAM
	}

	private CameraMode mode = CameraMode.IDLE;
	private Camera cameraComponent;

	// Follow
	private Transform followTarget;
	private Vector3 followOffset;
	private Quaternion followRotationOffset = Quaternion.identity;
	private Quaternion planeRotation = Quaternion.identity;
	private Vector3 currentOffset;
	private bool isDoingManeuver;
	private Vector3 maneuverOffset;
	private bool isDoingRoll;
	private Vector3 rollUp = Vector3.up;
	private bool isWingManActive;

	// Tracked enemy
	private GameObject trackedEnemy;
	private Vector3 lastTrackedPosition;
	private float trackBlend;

	// Kill and death cams
	private Transform killCamTarget;
	private Vector3 lastKillCamPosition;
	private float killCamTimer;
	private Transform deathCamTarget;

	// Shake
	private float acceleratedShake;
	private float acceleratedShakeCap;
	private float acceleratedShakeFalloff;
	private float impactShake;
	private float impactShakeFalloff;
	private Vector3 appliedShakeOffset;

	private void Awake()
	{
		instance = this;
		cameraComponent = GetComponent<Camera>();
	}

	private void LateUpdate()
	{
		// Take last frame's shake off before moving the camera
		transform.position -= appliedShakeOffset;
		appliedShakeOffset = Vector3.zero;

		// The follow keeps pace with the plane; the kill and death cams run while time slows to a stop
		float deltaTime = (mode == CameraMode.FOLLOWING) ? Time.deltaTime : Time.unscaledDeltaTime;

		if (mode == CameraMode.FOLLOWING)
		{
			UpdateFollow(deltaTime);
		}
		else if (mode == CameraMode.KILL_CAM)
		{
			UpdateKillCam(deltaTime);
		}
		else if (mode == CameraMode.DEATH_CAM)
		{
			UpdateDeathCam(deltaTime);
		}

		if (mode != CameraMode.IDLE)
		{
			appliedShakeOffset = GetShakeOffset(deltaTime);
			transform.position += appliedShakeOffset;
		}
	}

	/// <summary>
	/// Starts (or stops) following the player plane, keeping the camera's current pose relative to it as the offset.
	/// </summary>
	public void SetIsFollowing(bool _isFollowing)
	{
		if (!_isFollowing)
		{
			if (mode == CameraMode.FOLLOWING)
			{
				mode = CameraMode.IDLE;
			}
			return;
		}

		GameObject playerPlane = PlaneManager.Instance != null ? PlaneManager.Instance.GetPlayerPlane() : null;
		if (playerPlane == null)
		{
			return;
		}

		followTarget = playerPlane.transform;
		Quaternion inversePlaneRotation = Quaternion.Inverse(followTarget.rotation);
		followOffset = inversePlaneRotation * (transform.position - followTarget.position);
		followRotationOffset = inversePlaneRotation * transform.rotation;
		planeRotation = followTarget.rotation;
		currentOffset = followOffset;
		trackedEnemy = null;
		trackBlend = 0.0f;
		mode = CameraMode.FOLLOWING;
	}

	/// <summary>
	/// Shake that builds up by acceleration on each call (callers call it every physics step while the cause lasts)
	/// up to maxAmount, and dies down by falloff per second once the calls stop.
	/// </summary>
	public void ShakeCameraAccelerated(float _acceleration, float _falloff, float _maxAmount)
	{
		if (_maxAmount <= 0.0f)
		{
			return;
		}

		if (_maxAmount > acceleratedShakeCap)
		{
			acceleratedShakeCap = _maxAmount;
		}
		if (_maxAmount >= acceleratedShake)
		{
			acceleratedShakeFalloff = _falloff;
		}
		if (acceleratedShake < _maxAmount)
		{
			acceleratedShake = Mathf.Min(acceleratedShake + _acceleration, _maxAmount);
		}
	}

	/// <summary>
	/// A hit: shake by amount, dying down by falloffSpeed per second.
	/// </summary>
	public void ShakeCameraImpact(float _amount, float _falloffSpeed)
	{
		impactShake += _amount;
		impactShakeFalloff = _falloffSpeed;
	}

	/// <summary>
	/// During a maneuver the camera eases to the maneuver's offset (plane space, added to the normal offset).
	/// </summary>
	public void SetIsDoingManeuver(bool _isDoingManeuver, Vector3 _cameraOffset)
	{
		isDoingManeuver = _isDoingManeuver;
		if (_isDoingManeuver)
		{
			maneuverOffset = _cameraOffset;
		}
	}

	/// <summary>
	/// During a roll the camera keeps the up it had and follows only the plane's heading.
	/// </summary>
	public void SetIsDoingRoll(bool _isDoingRoll)
	{
		if (_isDoingRoll && !isDoingRoll)
		{
			rollUp = planeRotation * Vector3.up;
		}
		isDoingRoll = _isDoingRoll;
	}

	/// <summary>
	/// While a wingman is in formation the camera pulls back to show him.
	/// </summary>
	public void SetWingManActive(bool _isActive)
	{
		isWingManActive = _isActive;
	}

	/// <summary>
	/// Swings the view toward the target (keeping the player plane in front), or back behind the plane with null.
	/// </summary>
	public void SetTrackEnemeyFollowTarget(GameObject _target)
	{
		bool wasTracking = trackedEnemy != null;

		trackedEnemy = _target;
		if (_target != null)
		{
			lastTrackedPosition = _target.transform.position;
		}

		// Nothing is tracked any more: take the eye off the icons
		if (wasTracking && _target == null && PlaneTrackingManager.Instance != null)
		{
			PlaneTrackingManager.Instance.UpdateEyeIcon(null);
		}
	}

	/// <summary>
	/// Films the given plane for killCamDuration real seconds, then shows the results screen.
	/// </summary>
	public void SetKillCam(GameObject _target)
	{
		mode = CameraMode.KILL_CAM;
		SetTrackEnemeyFollowTarget(null);
		trackBlend = 0.0f;
		killCamTimer = killCamDuration;
		killCamTarget = _target != null ? _target.transform : null;

		if (killCamTarget == null)
		{
			EndKillCam();
			return;
		}
		lastKillCamPosition = killCamTarget.position;
	}

	/// <summary>
	/// Stops following and watches the player plane crash from where the camera is.
	/// </summary>
	public void SetDeathCam()
	{
		if (followTarget == null && PlaneManager.Instance != null && PlaneManager.Instance.GetPlayerPlane() != null)
		{
			followTarget = PlaneManager.Instance.GetPlayerPlane().transform;
		}

		SetTrackEnemeyFollowTarget(null);
		deathCamTarget = followTarget;
		mode = CameraMode.DEATH_CAM;
	}

	private void UpdateFollow(float _deltaTime)
	{
		if (followTarget == null)
		{
			return;
		}

		// Turn with the plane; through a roll keep the up the camera had and follow only the heading
		Quaternion targetRotation = followTarget.rotation;
		if (isDoingRoll)
		{
			targetRotation = SafeLookRotation(followTarget.forward, rollUp, targetRotation);
		}
		planeRotation = Quaternion.Slerp(planeRotation, targetRotation, rotationFollowSpeed * _deltaTime);

		Vector3 targetOffset = followOffset;
		if (isDoingManeuver)
		{
			targetOffset += maneuverOffset;
		}
		if (isWingManActive)
		{
			targetOffset += wingmanCameraOffset;
		}
		currentOffset = Vector3.Lerp(currentOffset, targetOffset, offsetChangeSpeed * _deltaTime);

		Vector3 position = followTarget.position + planeRotation * currentOffset;
		Quaternion rotation = planeRotation * followRotationOffset;

		// A tracked enemy that was unloaded can no longer be watched
		if (trackedEnemy != null && !trackedEnemy.activeInHierarchy)
		{
			SetTrackEnemeyFollowTarget(null);
		}
		if (trackedEnemy != null)
		{
			lastTrackedPosition = trackedEnemy.transform.position;
		}
		trackBlend = Mathf.MoveTowards(trackBlend, trackedEnemy != null ? 1.0f : 0.0f, trackEnemySpeed * _deltaTime);

		if (trackBlend > 0.0f)
		{
			// Sit behind the plane on the line from the enemy and look at the enemy over the plane
			Vector3 toEnemy = lastTrackedPosition - followTarget.position;
			if (toEnemy.sqrMagnitude > 0.01f)
			{
				Vector3 up = planeRotation * Vector3.up;
				Vector3 trackPosition = followTarget.position - toEnemy.normalized * Mathf.Abs(currentOffset.z) + up * currentOffset.y;
				Quaternion trackRotation = SafeLookRotation(lastTrackedPosition - trackPosition, up, rotation);

				position = Vector3.Lerp(position, trackPosition, trackBlend);
				rotation = Quaternion.Slerp(rotation, trackRotation, trackBlend);
			}
		}

		transform.rotation = rotation;
		transform.position = position;
	}

	private void UpdateKillCam(float _deltaTime)
	{
		// SkipKillCam turns the camera off and shows the results itself
		if (cameraComponent != null && !cameraComponent.enabled)
		{
			mode = CameraMode.IDLE;
			return;
		}

		if (killCamTarget != null && killCamTarget.gameObject.activeInHierarchy)
		{
			lastKillCamPosition = killCamTarget.position;

			// Behind the plane's heading (its roll and pitch spin while it falls)
			Vector3 heading = killCamTarget.forward;
			heading.y = 0.0f;
			if (heading.sqrMagnitude < 0.0001f)
			{
				heading = Vector3.forward;
			}
			Quaternion headingRotation = Quaternion.LookRotation(heading.normalized, Vector3.up);
			transform.position = Vector3.Lerp(transform.position, lastKillCamPosition + headingRotation * killCamOffset, killCamFollowSpeed * _deltaTime);
		}

		Vector3 lookDirection = lastKillCamPosition - transform.position;
		transform.rotation = Quaternion.Slerp(transform.rotation, SafeLookRotation(lookDirection, Vector3.up, transform.rotation), killCamFollowSpeed * _deltaTime);

		killCamTimer -= _deltaTime;
		if (killCamTimer <= 0.0f)
		{
			EndKillCam();
		}
	}

	private void EndKillCam()
	{
		mode = CameraMode.IDLE;

		// As when there is nothing to film (UIResultScreenController.BeginEndOfLevel)
		// (on the Victory menu, which is still hidden: FindObjectOfType would not see it)
		UIResultScreenController resultScreenController = MissionManager.Instance != null ? MissionManager.Instance.uIResultScreenController : null;
		if (resultScreenController != null)
		{
			resultScreenController.ShowResultAnimationAndScreen();
		}
		if (TimeManager.Instance != null)
		{
			TimeManager.Instance.SetTargetLerpTimeNum(0);
		}
	}

	private void UpdateDeathCam(float _deltaTime)
	{
		if (deathCamTarget != null)
		{
			Vector3 lookDirection = deathCamTarget.position - transform.position;
			transform.rotation = Quaternion.Slerp(transform.rotation, SafeLookRotation(lookDirection, Vector3.up, transform.rotation), deathCamLookSpeed * _deltaTime);
		}
	}

	/// <summary>
	/// Lets the shakes die down and returns this frame's random offset (camera space, none while paused).
	/// </summary>
	private Vector3 GetShakeOffset(float _deltaTime)
	{
		// Accelerated shake falls back to the strongest shake still being asked for this frame
		if (acceleratedShake > acceleratedShakeCap)
		{
			acceleratedShake = Mathf.MoveTowards(acceleratedShake, acceleratedShakeCap, acceleratedShakeFalloff * _deltaTime);
		}
		acceleratedShakeCap = 0.0f;
		impactShake = Mathf.MoveTowards(impactShake, 0.0f, impactShakeFalloff * _deltaTime);

		float amount = acceleratedShake + impactShake;
		if (amount <= 0.0f || Time.timeScale <= 0.0f)
		{
			return Vector3.zero;
		}
		return transform.rotation * new Vector3(Random.Range(-amount, amount), Random.Range(-amount, amount), 0.0f);
	}

	private static Quaternion SafeLookRotation(Vector3 _forward, Vector3 _up, Quaternion _fallback)
	{
		if (_forward.sqrMagnitude < 0.000001f || Mathf.Abs(Vector3.Dot(_forward.normalized, _up.normalized)) > 0.999f)
		{
			return _fallback;
		}
		return Quaternion.LookRotation(_forward, _up);
	}
}
