/*
 * Feeds on-screen touch controls into the shared state. The virtual joystick gives the movement
 * axes, the throttle gives SPEED_MODIFIER, swipes trigger dodges and holdable buttons supply the
 * rest. RefreshControls allocates the base state, subscribes to swipes, and registers this scheme
 * as active when TOUCH is the saved input type, placing the throttle on the right. Touch controls
 * have no bindings, so the binding methods are empty.
 */
using UnityEngine;

public class TouchInputImplementation : InputImplementationBase, ISwipeHandler
{
	public GameObject InputCanvas;
	public UIJoystickController joystickController;
	public UISwipeController swipeController;
	public UIThrottleController uIThrottleController;
	public TouchInputHoldableButton[] buttonControllers;

	/// <summary>
	/// RefreshControls runs base.Start, so calling it again resets every button and axis state and
	/// subscribes to swipes once more.
	/// </summary>
	protected override void Start()
	{
		RefreshControls();
	}

	public void RefreshControls()
	{
		base.Start();

		type = PlayerInputType.TOUCH;

		if ( swipeController != null )
		{
			swipeController.AddSwipeHandler( this );
		}

		if ( PlayerPrefs.GetString( "InputType" ) == PlayerInputType.TOUCH.ToString() )
		{
			inputManager.SetActiveImplementation( this, InputCanvas );

			if ( uIThrottleController != null )
			{
				uIThrottleController.gameObject.GetComponent< UISetLocationOfObject >().GoToRightSide();
			}
		}
	}

	protected override void Update()
	{
		if ( isActive && joystickController != null )
		{
			Vector2 joystickDirection = joystickController.GetLatestInput();

			// Horizontal
			axisStates[ (int) PlayerInputAxisType.HORIZONTAL_MOVEMENT ] = joystickDirection.x;

			// Vertical
			axisStates[ (int) PlayerInputAxisType.VERTICAL_MOVEMENT ] = joystickDirection.y;

			// Expects the throttle to be assigned whenever the joystick is.
			axisStates[ (int) PlayerInputAxisType.SPEED_MODIFIER ] = uIThrottleController.GetThrottleValue();

			// Each dodge advances one step per frame from DOWN through HELD and UP to IDLE, so a
			// swipe becomes a short press with a release. The range needs LEFT to DOWN to be
			// consecutive enum values.
			for ( int i = (int)PlayerInputButtonType.GAMEPLAY_DODGE_LEFT; i <= (int)PlayerInputButtonType.GAMEPLAY_DODGE_DOWN; i++ )
			{
				if ( buttonStates[i] == PlayerInputButtonState.DOWN )
				{
					buttonStates[i] = PlayerInputButtonState.HELD;
				}
				else if ( buttonStates[i] == PlayerInputButtonState.HELD )
				{
					buttonStates[i] = PlayerInputButtonState.UP;
				}
				else if ( buttonStates[i] == PlayerInputButtonState.UP )
				{
					buttonStates[i] = PlayerInputButtonState.IDLE;
				}
			}

			// Applied after the dodge decay, so a holdable button mapped to a dodge overrides it.
			for ( int i = 0; i < buttonControllers.Length; i++ )
			{
				buttonStates[ (int) buttonControllers[i].buttonType ] = buttonControllers[i].GetButtonState();
			}
		}
	}

	public override void InitializeControlBindings()
	{
	}

	public override void ResetControlBindings()
	{
	}

	public override void SaveControlBindings()
	{
	}

	public override void LoadControlBindings()
	{
	}

	public void LeftSquadButtonHandler()
	{
	}

	public void RightSquadButtonHandler()
	{
	}

	/// <summary>
	/// Starts a dodge, and Update ages it back to IDLE.
	/// </summary>
	public void OnSwipe( SwipeType _type )
	{
		if ( _type == SwipeType.LEFT )
		{
			buttonStates[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_LEFT ] = PlayerInputButtonState.DOWN;
		}
		else if ( _type == SwipeType.RIGHT )
		{
			buttonStates[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_RIGHT ] = PlayerInputButtonState.DOWN;
		}
		else if ( _type == SwipeType.UP )
		{
			buttonStates[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_UP ] = PlayerInputButtonState.DOWN;
		}
		else if ( _type == SwipeType.DOWN )
		{
			buttonStates[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_DOWN ] = PlayerInputButtonState.DOWN;
		}
	}
}
