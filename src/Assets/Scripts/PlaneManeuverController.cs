/*
 * Runs a plane's special moves (a pooled path maneuver or a roll), each followed by a cooldown.
 * PerformRandom or PerformSpecified takes a maneuver from the pool, and StartManeuver snaps it to
 * the plane, plays it and disables the movement controller. FixedUpdate then locks the plane's
 * rotation to the maneuver target and moves it forward until the animation finishes. A roll is
 * handed to the movement controller and ends when that controller stops rolling. StartCooldown
 * undoes the maneuver setup and starts a timer scaled by bullet time, while ClearState undoes it
 * and leaves the plane ready at once.
 */
using UnityEngine;

public class PlaneManeuverController : MonoBehaviour
{
	public ObjectPool pathsPool;
	public GameObject crosshairDisplay;
	public float cooldownDuration;

	private PlayerInputController inputController;
	private PlaneMovementController movementController;
	private PlaneParameters planeParameters;
	private PlaneFormationController formationController;
	private HealthController healthController;
	private PlaneSpeedController speedController;

	private bool isPerforming;
	private bool isRolling;
	private bool isCoolingDown;
	private float elapsedCooldownTime;

	public ManeuverController maneuver;
	public float playbackSpeedMod = 1f;
	private float bulletTimeModifier = 1f;

	private CameraFollowController cameraFollow;
	private bool moveStartState = true;

	public bool isDoingStuff;

	private bool isPlayer;

	private void Start ()
	{
		inputController = GetComponent<PlayerInputController> ();
		// Only player planes carry a PlayerInputController, so camera, formation, input, crosshair
		// and invincibility calls are all guarded by isPlayer.
		isPlayer = inputController != null;
		if (isPlayer) {
			cameraFollow = FindObjectOfType<CameraFollowController> ();
			formationController = GetComponent<PlaneFormationController> ();
		}
		movementController = GetComponent<PlaneMovementController> ();
		healthController = GetComponent<HealthController> ();
		speedController = GetComponent<PlaneSpeedController> ();
		planeParameters = movementController.GetPlaneParameters ();
	}

	private void FixedUpdate ()
	{
		if (isPerforming) {
			// The pooled maneuver object is re-enabled on every tick while performing, in case it
			// was deactivated.
			if (!maneuver.gameObject.activeSelf) {
				maneuver.gameObject.SetActive (true);
			}
			if (maneuver.CheckCameraReturnFlag ()) {
				maneuver.ClearCameraReturnFlag ();
				cameraFollow.SetIsDoingManeuver (false, maneuver.cameraOffset);
			}

			//Rolling force plane to always face forward while the maneuver is playing out
			transform.rotation = maneuver.targetTransform.rotation * Quaternion.Euler (0f, 90f, 0f);
			movementController.rollTransform.localRotation = Quaternion.identity;
			// The movement controller is disabled during a maneuver, so forward motion happens
			// here; a bullet time modifier of 0.5 halves the distance covered per step.
			transform.position += transform.forward * planeParameters.currentMoveSpeed * Time.deltaTime * bulletTimeModifier;
			// A normalized time of 1 on layer 0 means the maneuver animation has played once
			// through, which ends the maneuver.
			if (maneuver.animator.GetCurrentAnimatorStateInfo (0).normalizedTime >= 1f) {
				StartCooldown ();
			}
		}
		else if (isRolling && !movementController.IsRolling ()) {
			// A roll has no clip of its own, so it ends when the movement controller stops
			// reporting a roll.
			StartCooldown ();
		}

		if (isCoolingDown) {
			// For example, with cooldownDuration 3 and modifier 0.5, the cooldown lasts 6 seconds
			// of game time.
			elapsedCooldownTime += Time.deltaTime * bulletTimeModifier;
			if (elapsedCooldownTime >= cooldownDuration) {
				isCoolingDown = false;
			}
		}

		isDoingStuff = IsPerforming ();
	}

	public void PerformRandom ()
	{
		if (!isPerforming && !isRolling && !isCoolingDown) {
			maneuver = pathsPool.GetRandomObject ().GetComponent<ManeuverController> ();
			// Init must come before StartManeuver, which positions, speed-scales and plays the
			// maneuver.
			maneuver.Init ();
			StartManeuver ();
		}
	}

	public void PerformSpecified (GameObject _prefab)
	{
		if (!isPerforming && !isRolling && !isCoolingDown) {
			maneuver = pathsPool.GetObjectOfType (_prefab, true).GetComponent<ManeuverController> ();
			maneuver.Init ();
			StartManeuver ();
		}
	}

	public void PerformRoll (bool _toRight)
	{
		if (!isPerforming && !isRolling && !isCoolingDown) {
			movementController.StartRoll (_toRight);
			isCoolingDown = false;
			isPerforming = false;
			isRolling = true;
			if (isPlayer) {
				cameraFollow.SetIsDoingRoll (true);
				formationController.DismissWingmen ();
				healthController.SetInvincible (true);
			}
			// The movement controller's enabled state is saved so that StartCooldown or ClearState
			// can restore it; during a roll it is forced on because it performs the roll.
			moveStartState = movementController.enabled;
			movementController.enabled = true;
		}
	}

	private void StartManeuver ()
	{
		if (maneuver != null) {
			isPerforming = true;
			isCoolingDown = false;
			isRolling = false;
			maneuver.transform.position = transform.position;
			// The roll transform's rotation includes any visible bank, so the path starts from the
			// plane's apparent orientation.
			maneuver.transform.rotation = movementController.rollTransform.rotation;
			maneuver.ApplySpeedMod (playbackSpeedMod);
			maneuver.Play ();

			if (isPlayer) {
				inputController.PreventMovementInput (true);
				cameraFollow.SetIsDoingManeuver (true, maneuver.cameraOffset);
				crosshairDisplay.SetActive (false);
				formationController.DismissWingmen ();
				healthController.SetInvincible (true);
			}
			speedController.preventPitchMod = true;
			moveStartState = movementController.enabled;
			// While the maneuver drives the plane, normal movement is off and FixedUpdate moves
			// the transform instead.
			movementController.enabled = false;
		}
	}

	public void StartCooldown ()
	{
		if (maneuver != null) {
			if (isPlayer) {
				cameraFollow.SetIsDoingManeuver (false, maneuver.cameraOffset);
			}
			maneuver.ReturnToPool ();
			// The maneuver reference is cleared so the null checks in StartManeuver, StartCooldown
			// and ClearState skip it afterwards.
			maneuver = null;
		}
		if (isPlayer) {
			inputController.PreventMovementInput (false);
			cameraFollow.SetIsDoingRoll (false);
			crosshairDisplay.SetActive (true);
			healthController.SetInvincible (false);
			TutorialManager.Instance.ShowTutorial (TutorialIdentifier.ManeuverCooldown, null);
		}

		speedController.preventPitchMod = false;
		movementController.enabled = moveStartState;

		isPerforming = false;
		isRolling = false;
		isCoolingDown = true;
		// The timer restarts from zero, and ReadyToPerform stays false until FixedUpdate lifts
		// isCoolingDown.
		elapsedCooldownTime = 0f;
	}

	public void ClearState ()
	{
		// Unlike StartCooldown, this skips the tutorial, resets rotation and sets the timer to
		// full duration, so the plane is ready at once and the cooldown percent reads 1.
		if (maneuver != null) {
			if (isPlayer) {
				cameraFollow.SetIsDoingManeuver (false, maneuver.cameraOffset);
			}
			maneuver.ReturnToPool ();
			maneuver = null;
		}

		if (isPlayer) {
			inputController.PreventMovementInput (false);
			cameraFollow.SetIsDoingRoll (false);
			crosshairDisplay.SetActive (true);
			healthController.SetInvincible (false);
		}
		speedController.preventPitchMod = false;
		movementController.enabled = moveStartState;
		movementController.ResetRotation(false);

		isPerforming = false;
		isRolling = false;
		isCoolingDown = false;
		elapsedCooldownTime = cooldownDuration;
	}

	public bool ReadyToPerform ()
	{
		return !isPerforming && !isCoolingDown && !isRolling;
	}

	public void SetBulletTimeModifier (float _mod)
	{
		bulletTimeModifier = _mod;
	}

	public bool IsPerforming ()
	{
		// Rolls count too; FixedUpdate copies this into isDoingStuff every tick.
		return isPerforming || isRolling;
	}

	public float GetCoolDownDurationAsPercent ()
	{
		// For example, 1.5 seconds elapsed of a 3-second cooldown gives 0.5; after a cooldown
		// ends, the value stays at its last reading, 1 or slightly more.
		return elapsedCooldownTime / cooldownDuration;
	}

	public bool GetIsCoolingDown ()
	{
		return isCoolingDown;
	}
}
