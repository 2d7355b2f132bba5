/*
 * Runs the end-of-level sequence. It hides the HUD and input canvases, applies the multi-kill
 * experience, stops the music and marks the level complete. It then either starts a kill cam on a
 * chosen plane or goes straight to the victory screen. Init caches the manager singletons and can
 * run lazily, so BeginEndOfLevel works even if it is called before Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResultScreenController : MonoBehaviour
{
	public GameObject canvasPilotMenu;
	public GameObject canvasLootBox;

	public PlayerInputController playerInput;
	public Camera mainCamera;

	private UIManager uIManager;
	private TimeManager timeManager;
	private ExperienceManager experienceManager;
	public UIResultScreenTotal uIResultScreenTotal;
	public Animator animator;

	private MusicManager musicManager;
	private PlaneManager planeManager;
	private CameraFollowController cameraFollowController;
	private LevelManager levelManager;
	private MissionManager missionManager;

	private bool hasInit;


	// Use this for initialization
	void Start ()
	{

		Init ();

	}

	void Init ()
	{
		uIManager = UIManager.Instance;
		timeManager = TimeManager.Instance;
		experienceManager = ExperienceManager.Instance;

		musicManager = MusicManager.Instance;
		planeManager = PlaneManager.Instance;
		cameraFollowController = FindObjectOfType<CameraFollowController> ();
		levelManager = LevelManager.Instance;
		missionManager = MissionManager.Instance;

		hasInit = true;
	}

	public void BeginEndOfLevel ()
	{
		// Guards against BeginEndOfLevel running before Start, when the cached managers would
		// still be null.
		if (!hasInit) {
			Init ();
		}

		UIManager.Instance.SetEnabledUIMenu ("HUD", false);
		PlayerInputManager.Instance.DisableAllCanvases ();

		uIManager.ActivateUIMenu ("ClearGameplay");

		experienceManager.ApplyMuiltKillAtEndOfLevel ();

		musicManager.StopMusic ();

		levelManager.SetLevelCompleted ();



		//Escort Mission Kill CamSetup
		if (missionManager.GetMissionType () == MissionType.ESCORT_ALLIES) {
			// Escort missions always focus on the last escort plane to reach a waypoint, whether
			// or not an enemy was killed.
			cameraFollowController.SetKillCam (missionManager.GetLastEscortPlaneToHitWaypoint ());
			playerInput.StartKillCam ();
		} else if (planeManager.GetLastEnemyPlaneKilled () != null) {
			cameraFollowController.SetKillCam (planeManager.GetLastEnemyPlaneKilled ());
			playerInput.StartKillCam ();
		} else {
			// With no kill-cam target, the results show at once without a kill cam.
			ShowResultAnimationAndScreen ();

			timeManager.SetTargetLerpTimeNum (0);

		}



	}

	public void ShowResultAnimationAndScreen ()
	{
		uIManager.ActivateUIMenu ("Victory", false);
		animator.Play ("Victory_Intro");
		uIResultScreenTotal.DisplayResults ();
	}

	public void StartResultCounter ()
	{
		uIResultScreenTotal.StartResultCounter ();
		TurnOffMainCamera ();
	}

	/// <summary>
	/// Cuts the kill cam short. It stops the camera animation, freezes time, and brings up the
	/// victory menu with its results and counter straight away.
	/// </summary>
	public void SkipKillCam ()
	{
		mainCamera.GetComponent<Animator> ().Stop ();

		TimeManager.Instance.SetTimeFreeze ();

		uIManager.SetEnabledUIMenu ("Victory", true);
		uIManager.ActivateUIMenu ("Victory");
		TurnOffMainCamera ();

		uIResultScreenTotal.DisplayResults ();
		StartResultCounter ();

	}

	public void TurnOffMainCamera ()
	{
		mainCamera.enabled = false;
	}
}
