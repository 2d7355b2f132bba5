/*
 * Re-applies control settings on every input-related component in the level by calling
 * RefreshControls on each of them. Outside a menu, Start caches the input implementations, the
 * player input controller and the throttle UI. In a menu nothing is cached and RefreshAllInput
 * does nothing.
 */
using UnityEngine;

public class RefreshInputInGame : MonoBehaviour
{
	private bool isInMenu;

	private TiltInputImplementation		tiltInputImplementation;
	private TouchInputImplementation	touchInputImplementation;
	private ControllerInputImplementation	controllerInputImplementation;
	private PlayerInputController		playerInputController;
	private UIThrottleController		uIThrottleController;

	// Use this for initialization
	void Start()
	{
		// Read once at Start; a later change of menu state is not seen.
		isInMenu = FindObjectOfType<LevelManager> ().isInMenu ();

		if (!isInMenu) {
			tiltInputImplementation = FindObjectOfType (typeof(TiltInputImplementation)) as TiltInputImplementation;
			touchInputImplementation = FindObjectOfType (typeof(TouchInputImplementation)) as TouchInputImplementation;
			controllerInputImplementation = FindObjectOfType (typeof(ControllerInputImplementation)) as ControllerInputImplementation;
			playerInputController = FindObjectOfType (typeof(PlayerInputController)) as PlayerInputController;
			uIThrottleController = FindObjectOfType (typeof(UIThrottleController)) as UIThrottleController;
		}
	}
	
	public void RefreshAllInput()
	{
		if (!isInMenu) {
			// The components cached in Start are called without a null check.
			tiltInputImplementation.RefreshControls ();
			touchInputImplementation.RefreshControls ();
			controllerInputImplementation.RefreshControls ();
			playerInputController.RefreshControls ();
			// Tilt and joystick controllers are not cached; they are looked up on every refresh
			// and skipped if the scene has none.
			if (FindObjectOfType<TiltController> () != null)
				FindObjectOfType<TiltController> ().RefreshControls ();
			if (FindObjectOfType<UIJoystickController> () != null)
				FindObjectOfType<UIJoystickController> ().RefreshControls ();
			uIThrottleController.RefreshControls ();
		}
	}
}
