/*
 * Turns player input into plane control each frame, and after death or a kill cam start replaces
 * it with scripted steering. Update reads axes from the shared PlayerInputManager, applies the
 * inversion factors from RefreshControls, handles shooting, reloads, rolls, maneuvers, camera
 * target cycling and wingman buttons, then passes the axes in swapped order to the movement
 * controller. FixedUpdate acts only while crashing, rotating and moving the transform itself with
 * movement disabled, or during the kill cam, steering through the movement controller until about
 * 90 degrees of yaw have been turned. Start caches the components and singletons that the other
 * methods use.
 */
using UnityEngine;

public class PlayerInputController : MonoBehaviour
{
	[Range(0f, 1f)]
	public float	shootingPulseStrength;
	[Range(0f, 1f)]
	public float	hitPulseStrength;
	[HideInInspector]
	public Animator pilotAnimator;
	[HideInInspector]
	public Animator planeAnimator;



	public GameObject downSwipeManeuverPrefab;
	public GameObject upSwipeManueverPrefab;

	private PlaneMovementController planeMovement;
	private PlaneShootingController planeShooting;
	private HealthController		healthController;
	private PlaneEffectsController	effectsController;
	private PlayerInputManager		inputManager;
	private PlayerCameraController	cameraController;
	private CameraFollowController	cameraFollowController;
	private PlaneManeuverController	maneuverController;
	private UIBulletTimeView		 uIBulletTimeView;
	private GameManager				gameManager;

	public UIWingmanButton Button_LeftGroup;
	public UIWingmanButton Button_RightGroup;
	private Vector3 input;

	private Vector3 startPosition;
	private Quaternion startRotation;

	private bool isCrashing			= false;
	private bool isKillCam			= false;

	/// <summary>
	/// Running total of absolute yaw change since the kill cam began, compared against 90 degrees
	/// in FixedUpdate.
	/// </summary>
	private float killCamRotationDelta = 0.0f;
	private float prevRotation		= 0.0f;

	/// <summary>
	/// Each is 1 or -1 and multiplies the raw axis; RefreshControls has to run again for a settings
	/// change to take effect.
	/// </summary>
	private float horizontalInversion	= 1.0f;
	private float verticalInversion		= 1.0f;

	private bool preventMovementInput = false;



	//crash variables
	private float crashXTarget;
	private float rollSpeed;
	private float roll;

	/// <summary>
	/// Set on button down and cleared on button up, so a wingman button's state changes only once
	/// until the button is released.
	/// </summary>
	private bool isSQUAD_RIGHTDown = false;
	private bool isSQUAD_LEFTDown = false;

	private TrackPlaneOnScreenIcon trackingIcon;


	private void Start()
	{
		PlaneManager.Instance.SetPlayerPlane(gameObject);
		startPosition = transform.position;
		startRotation = transform.rotation;

		planeMovement 		= GetComponent<PlaneMovementController>();
		planeShooting 		= GetComponent<PlaneShootingController>();
		effectsController 	= GetComponent<PlaneEffectsController>();
		cameraController 	= GetComponent<PlayerCameraController>();
		cameraFollowController = FindObjectOfType<CameraFollowController>();
		maneuverController 	= GetComponent<PlaneManeuverController>();
		gameManager 		= GameManager.Instance;

		inputManager 		= PlayerInputManager.Instance; 
		healthController 	= GetComponent<HealthController>();

		uIBulletTimeView = (UIBulletTimeView)FindObjectOfType(typeof(UIBulletTimeView));


		RefreshControls();
	}

	public void RefreshControls()
	{
		horizontalInversion = GameSettings.Instance.InvertHorizontal ? -1.0f : 1.0f;
		verticalInversion = GameSettings.Instance.InvertVertical ? -1.0f : 1.0f;
	}


	/// <summary>
	/// The Vector2 converts implicitly, so all three components become zero.
	/// </summary>
	public void ResetInput()
	{
		input = Vector2.zero;
	}

	/// <summary>
	/// Restores the pose captured in Start and re-enables the movement controller that StartCrash
	/// switched off.
	/// </summary>
	public void ResetPlayer()
	{
		transform.position 	= startPosition;
		transform.rotation 	= startRotation;
		planeMovement.ResetValues();
		healthController.Reset();
		effectsController.ResetAllEffects();
		planeShooting.ResetWeapons();
		cameraController.ResetCameraMode();
		inputManager = PlayerInputManager.Instance; 
		isCrashing = false;
		planeMovement.enabled = true;
	}

	/// <summary>
	/// Copies only position and scale; rotation and size are left as they were.
	/// </summary>
	void CopyRectTransform(RectTransform _from, ref RectTransform _to)
	{
		_to.position = _from.position;
		_to.localScale = _from.localScale;
	}

	/// <summary>
	/// The guard makes repeated calls keep the first random crash values. input.x is a pitch rate
	/// of 1.5 to 3, input.y a yaw rate of 1 to 2 with random sign, and crashXTarget is how far down
	/// the nose must point before pitching stops.
	/// </summary>
	public void StartCrash()
	{
		if (!isCrashing)
		{
			isCrashing = true;
			input.x = UnityEngine.Random.Range(1.5f, 3.0f);
			// Mathf.Sign returns 1 for zero, so the yaw rate is never zero.
			input.y = UnityEngine.Random.Range(1.0f, 2.0f) * Mathf.Sign(Random.Range(-1.0f, 1.0f));
			crashXTarget = UnityEngine.Random.Range(0.3f, 0.8f);
			rollSpeed = UnityEngine.Random.Range(-200.0f, 200.0f);
			roll = transform.eulerAngles.z;
			planeMovement.enabled = false;
		}
	}
	public void StartKillCam()
	{
		if (!isKillCam)
		{
			isKillCam = true;
			input.x = 0.0f;
			// Even chance of turning either way, always at magnitude 0.7.
			input.y = UnityEngine.Random.Range(0.0f, 1.0f) < 0.5f ? -0.7f : 0.7f;
			prevRotation = transform.eulerAngles.y;
		}
	}
	public void PreventMovementInput(bool _prevent)
	{
		preventMovementInput = _prevent;
	}

	private void FixedUpdate()
	{
		if (isCrashing)
		{
			// The dot product with down is the sine of the dive angle, so a target of 0.5 stops
			// pitching at 30 degrees below horizontal; once input.x is zero this check stays
			// false.
			if (input.x > 0.0f && Vector3.Dot(transform.forward, Vector3.down) >= crashXTarget)
			{
				input.x = 0.0f;
			}
			roll += rollSpeed * Time.deltaTime;

			Vector3 eulerAngles = transform.eulerAngles;
			// With input.x 2, turnSpeed 90 and a 0.02 second step, the nose pitches 3.6 degrees
			// per step.
			eulerAngles.x += input.x * planeMovement.GetPlaneParameters().turnSpeed * Time.deltaTime;
			eulerAngles.y += input.y * planeMovement.GetPlaneParameters().turnSpeed * Time.deltaTime;
			eulerAngles.z += rollSpeed * Time.deltaTime;
			transform.rotation = Quaternion.Euler(eulerAngles);
			transform.position += transform.forward * planeMovement.GetPlaneParameters().startMoveSpeed * Time.deltaTime;
			planeAnimator.SetFloat("InputX", -input.y);
			planeAnimator.SetFloat("InputY", input.x);

		}
		else if (isKillCam)
		{
			// DeltaAngle handles wraparound, so going from 359 to 1 degree counts as 2 degrees,
			// not 358.
			killCamRotationDelta += Mathf.Abs(Mathf.DeltaAngle(prevRotation, transform.eulerAngles.y));
			prevRotation = transform.eulerAngles.y;

			if (killCamRotationDelta >= 90.0f)
			{
				input.y = 0.0f;
			}

			planeMovement.SetInputValues(input);
			planeAnimator.SetFloat("InputX", -input.y);
			planeAnimator.SetFloat("InputY", input.x);

		}
	}

	private void Update()
	{
		// Death is detected here and the crash begins; from then on the manual input block below
		// is skipped.
		if (!isCrashing &&  !healthController.IsAlive())
		{
			StartCrash();
		}
			
		if (!isCrashing && !isKillCam)
		{
			input.x = inputManager.GetAxisState(PlayerInputAxisType.HORIZONTAL_MOVEMENT) * horizontalInversion;
			input.y = -inputManager.GetAxisState(PlayerInputAxisType.VERTICAL_MOVEMENT) * verticalInversion;

			bool shotFired = false;

			// Holding shoot drops any enemy the camera was tracking; haptics pulse only when
			// AttemptShot reports a shot.
			if (inputManager.IsButtonHeld(PlayerInputButtonType.GAMEPLAY_SHOOT))
			{
				cameraFollowController.SetTrackEnemeyFollowTarget(null);

				if (planeShooting.AttemptShot(0))
				{
					inputManager.PulseHapticFeedback(shootingPulseStrength, false);
				}
				shotFired = true;
			}

			if (!shotFired)
			{
				effectsController.StopMuzzleFlash();
			}

			// Reload fires on release rather than press.
			if (inputManager.IsButtonUp(PlayerInputButtonType.GAMEPLAY_RELOAD))
			{
				planeShooting.Reload(0);
			}

			// Dodges use IsButtonHeld, so a roll is requested and an analytics event logged on
			// every frame the button stays held.
			if (inputManager.IsButtonHeld(PlayerInputButtonType.GAMEPLAY_DODGE_LEFT))
			{
				maneuverController.PerformRoll(false);

				if (GoogleAnalyticsV4.instance != null)
				{
					GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Roll Left", LevelManager.Instance.GetCurrentLevelName(), 0);
				}


			}
			if (inputManager.IsButtonHeld(PlayerInputButtonType.GAMEPLAY_DODGE_RIGHT))
			{
				maneuverController.PerformRoll(true);

				if (GoogleAnalyticsV4.instance != null)
				{
					GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Roll Right", LevelManager.Instance.GetCurrentLevelName(), 0);
				}

			}

			if (inputManager.IsButtonHeld(PlayerInputButtonType.GAMEPLAY_DODGE_DOWN))
			{
				maneuverController.PerformSpecified(downSwipeManeuverPrefab);

				if (GoogleAnalyticsV4.instance != null)
				{
					GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Split S", LevelManager.Instance.GetCurrentLevelName(), 0);
				}
			}

			if (inputManager.IsButtonHeld(PlayerInputButtonType.GAMEPLAY_DODGE_UP))
			{
				maneuverController.PerformSpecified(upSwipeManueverPrefab);

				if (GoogleAnalyticsV4.instance != null)
				{
					GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Loop", LevelManager.Instance.GetCurrentLevelName(), 0);
				}
			}


			if (inputManager.IsButtonDown(PlayerInputButtonType.GAMEPLAY_PAUSE))
			{
				gameManager.TogglePause();
			}

			//DOWN INPUTS
			if (inputManager.IsButtonDown(PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT))
			{
				if (!isSQUAD_LEFTDown)
				{	
					Button_LeftGroup.SetStateFromInput();
				}	

				isSQUAD_LEFTDown = true;
			}	
			if (inputManager.IsButtonUp(PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT))
			{
				isSQUAD_LEFTDown = false;
			}
					
			if (inputManager.IsButtonDown(PlayerInputButtonType.GAMEPLAY_NEXT_ARROW))
			{
				// Cycling starts from the first icon, or for the previous arrow from the last used
				// one, when nothing has been tracked yet.
				if (trackingIcon == null)
					trackingIcon = TrackPlaneOnScreenIcon.firstIcon;
				else
					trackingIcon = trackingIcon.NextIcon;


				trackingIcon.TellCameraToTrackObject();
			}
			if (inputManager.IsButtonDown(PlayerInputButtonType.GAMEPLAY_PREV_ARROW))
			{
				if (trackingIcon == null)
					trackingIcon = TrackPlaneOnScreenIcon.lastUsedIcon;
				else
					trackingIcon = trackingIcon.PrevIcon;


				trackingIcon.TellCameraToTrackObject();
			}	
				
			if (inputManager.IsButtonDown(PlayerInputButtonType.GAMEPLAY_SQUAD_RIGHT))
			{					
				if (!isSQUAD_RIGHTDown)
				{
					Button_RightGroup.SetStateFromInput();
				}


				isSQUAD_RIGHTDown = true;
			}
			if (inputManager.IsButtonUp(PlayerInputButtonType.GAMEPLAY_SQUAD_RIGHT))
			{
				isSQUAD_RIGHTDown = false;
			}


			if (inputManager.IsButtonDown(PlayerInputButtonType.GAMEPLAY_BULLETTIME))
			{
				uIBulletTimeView.ActivateBulletTime();
			}    
							
			// When paused with time scale zero, animators and movement keep their last values.
			if (!preventMovementInput && Time.timeScale > 0.0f)
			{
				if (planeAnimator != null)
				{
					planeAnimator.SetFloat("InputX", input.x);
					planeAnimator.SetFloat("InputY", -input.y);
				}

				pilotAnimator.SetFloat("inputX", input.x);
				pilotAnimator.SetFloat("inputY", -input.y);

				// The movement controller takes the axes swapped, pitch first: horizontal 0.5 and
				// vertical 0.2 with no inversion give input (0.5, -0.2), sent as (-0.2, -0.5). The
				// field is overwritten, but the next frame reads the axes again.
				float tempInput = -input.x;
				input.x = input.y;
				input.y = tempInput;
				planeMovement.SetInputValues(input);
			}
		}
	}
}
