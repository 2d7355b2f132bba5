/*
 * Turns gamepad buttons and axes into the shared per-frame button and axis states, and lets the
 * player rebind them. InitializeControlBindings builds the default bindings and then applies any
 * saved in PlayerPrefs. RecordButtonPress or RecordAxisPress then makes Update capture the next
 * joystick button or axis, clear any other binding that used it, store the new one and save. While
 * active, Update polls every binding each frame, drives the throttle from the speed buttons, and
 * freezes time behind an overlay while no joystick is connected. Update reads both binding arrays,
 * so they must be built before recording or activation.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControllerInputImplementation : InputImplementationBase, ISwipeHandler
{
	public GameObject InputCanvas;
	public TiltController tiltController;
	public UISwipeController swipeController;
	public UIThrottleController uIThrottleController;
	public GameObject disconnectedDisplay;

	public float movementSliderSpeed = 0.5f;
	/// <summary>
	/// Throttle change per second while a speed button is held. At 0.75 the full 0.1 to 1.0 range
	/// takes 1.2 seconds.
	/// </summary>
	public float targetSpeedOfController = 0.75f;
	/// <summary>
	/// Seconds of unscaled time between joystick connection polls in Update.
	/// </summary>
	private float timeBetweenConnectionChecks = 2.0f;
	/// <summary>
	/// One binding per PlayerInputButtonType, indexed by the enum value and parallel to
	/// buttonStates. It is null until ResetControlBindings runs.
	/// </summary>
	private ControllerControlBinding[] controlBindings;

	/// <summary>
	/// One binding per PlayerInputAxisType, parallel to axisStates.
	/// </summary>
	private ControllerControlBinding[] axisBindings;

	private float timeSinceLastConnectionCheck = 0.0f;

	/// <summary>
	/// True while the disconnected overlay is shown and time is frozen, so the freeze and the
	/// unfreeze each happen once per change.
	/// </summary>
	private bool isDisconnected = false;
	/// <summary>
	/// When set, connection polling is skipped. It is read from and written to the
	/// ignore_controller_disconnect preference.
	/// </summary>
	private bool ignoreDisconnect = false;

	protected override void Start()
	{
		base.Start();

		// Base Start must run first, because RefreshControls may hand this component to
		// inputManager, which base Start fetches.
		RefreshControls();
	}

	public void RefreshControls()
	{
		type = PlayerInputType.CONTROLLER;

		// Only read when the key exists, so a missing preference leaves the current value
		// unchanged.
		if ( PlayerPrefs.HasKey( "ignore_controller_disconnect" ) )
		{
			ignoreDisconnect = PlayerPrefs.GetInt( "ignore_controller_disconnect" ) == 1;
		}

		// Registers itself as the active implementation only when the saved input type string
		// matches CONTROLLER.
		if ( PlayerPrefs.GetString( "InputType" ) == PlayerInputType.CONTROLLER.ToString() )
		{
			inputManager.SetActiveImplementation( this, InputCanvas );

			if ( uIThrottleController != null )
			{
				// Expects a UISetLocationOfObject on the throttle's object. The controller layout
				// puts the throttle on the right.
				uIThrottleController.gameObject.GetComponent< UISetLocationOfObject >().GoToRightSide();
			}
		}
	}

	protected override void Update()
	{
		// Recording a button takes priority over recording an axis, and both take priority over
		// normal polling, so no button states change while rebinding.
		if ( isRecordingButton )
		{
			// Both are polled each frame. A button press wins when a button and an axis are active
			// in the same frame.
			KeyCode joyButtonCode = GetJoystickButtonDown();
			string joyAxisName = GetActiveJoystickAxis();

			if ( joyButtonCode != KeyCode.None )
			{
				// Unbinds every action on the same joystick button while keeping its prefsName, so
				// one button never drives two actions. The recorded action's own entry is
				// overwritten below.
				for ( int i = 0; i < controlBindings.Length; i++ )
				{
					if ( controlBindings[i].isKeyCode )
					{
						if ( controlBindings[i].buttonCode == joyButtonCode )
						{
							controlBindings[i] = new ControllerControlBinding( KeyCode.None, controlBindings[i].prefsName );
						}
					}
				}

				controlBindings[ (int) recordingButton ] = new ControllerControlBinding( joyButtonCode, controlBindings[ (int) recordingButton ].prefsName );

				SaveControlBindings();

				// Clearing the flag ends recording after a single capture.
				isRecordingButton = false;
			}
			else if ( joyAxisName != string.Empty )
			{
				// Read again for its sign. GetActiveJoystickAxis only returns an axis whose
				// reading is non-zero.
				float axisDirection = Input.GetAxis( joyAxisName );
				// These actions are recorded together with their opposite, so the whole axis is
				// taken and bindings on either half of it are cleared.
				bool bothDirections = recordingButton == PlayerInputButtonType.GAMEPLAY_DODGE_LEFT || recordingButton == PlayerInputButtonType.GAMEPLAY_DODGE_UP ||
									  recordingButton == PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT || recordingButton == PlayerInputButtonType.GAMEPLAY_PREV_ARROW;

				for ( int i = 0; i < controlBindings.Length; i++ )
				{
					if ( !controlBindings[i].isKeyCode )
					{
						if ( controlBindings[i].axisName == joyAxisName )
						{
							// Without a pair, only bindings on the same half as the current push
							// are cleared, and a binding on the other half of the axis survives.
							if ( bothDirections ||
								 ( controlBindings[i].isNegative && axisDirection < 0.0f ) ||
								 ( !controlBindings[i].isNegative && axisDirection > 0.0f ) ) 
							{
								controlBindings[i] = new ControllerControlBinding( KeyCode.None, controlBindings[i].prefsName );
							}
						}
					}
				}

				// Movement axis bindings on the same axis are cleared as well, so one stick half
				// cannot both move the player and fire a button.
				for ( int i = 0; i < axisBindings.Length; i++ )
				{
					if ( !axisBindings[i].isKeyCode )
					{
						if ( axisBindings[i].axisName == joyAxisName )
						{
							if ( bothDirections ||
								 ( axisBindings[i].isNegative && axisDirection < 0.0f ) ||
								 ( !axisBindings[i].isNegative && axisDirection > 0.0f ) ) 
							{
								axisBindings[i] = new ControllerControlBinding( KeyCode.None, axisBindings[i].prefsName );
							}
						}
					}
				}

				// The first action of a pair takes the pushed half and its partner takes the
				// other. For example, pushing joystick_axis_3 to +0.6 while recording DODGE_LEFT
				// stores DODGE_LEFT with isNegative false and DODGE_RIGHT with isNegative true.
				if ( recordingButton == PlayerInputButtonType.GAMEPLAY_DODGE_LEFT )
				{
					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_LEFT ] = new ControllerControlBinding( joyAxisName,
																													   controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_LEFT ].prefsName,
																													   axisDirection < 0.0f );

					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_RIGHT ] = new ControllerControlBinding( joyAxisName,
																														controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_RIGHT ].prefsName,
																														axisDirection >= 0.0f );
				}
				else if ( recordingButton == PlayerInputButtonType.GAMEPLAY_DODGE_UP )
				{
					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_UP ] = new ControllerControlBinding( joyAxisName,
																													 controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_UP ].prefsName,
																													 axisDirection < 0.0f );

					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_DOWN ] = new ControllerControlBinding( joyAxisName,
																													   controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_DOWN ].prefsName,
																													   axisDirection >= 0.0f );
				}
				else if ( recordingButton == PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT )
				{
					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT ] = new ControllerControlBinding( joyAxisName,
																													  controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT ].prefsName,
																													  axisDirection < 0.0f );

					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SQUAD_RIGHT ] = new ControllerControlBinding( joyAxisName,
																													   controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SQUAD_RIGHT ].prefsName,
																													   axisDirection >= 0.0f );
				}
				else if ( recordingButton == PlayerInputButtonType.GAMEPLAY_PREV_ARROW )
				{
					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_PREV_ARROW ] = new ControllerControlBinding( joyAxisName,
																												   controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_PREV_ARROW ].prefsName,
																												   axisDirection < 0.0f );

					controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_NEXT_ARROW ] = new ControllerControlBinding( joyAxisName,
																													 controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_NEXT_ARROW ].prefsName,
																													 axisDirection >= 0.0f );
				}
				else
				{
					// Any other action takes just the pushed half, with isNegative true when the
					// reading is below zero.
					controlBindings[ (int) recordingButton ] = new ControllerControlBinding( joyAxisName,
																							 controlBindings[ (int) recordingButton ].prefsName,
																							 axisDirection < 0.0f );
				}


				SaveControlBindings();

				isRecordingButton = false;
			}
		}
		else if ( isRecordingAxis )
		{
			// Only axes are accepted here, so joystick buttons are ignored until an axis moves.
			string joyAxisName = GetActiveJoystickAxis();

			if ( joyAxisName != string.Empty )
			{
				float axisDirection = Input.GetAxis( joyAxisName );

				for ( int i = 0; i < controlBindings.Length; i++ )
				{
					if ( !controlBindings[i].isKeyCode )
					{
						if ( controlBindings[i].axisName == joyAxisName )
						{
							// Same half-axis clearing as for buttons, across both binding arrays,
							// with no pair handling.
							if ( ( controlBindings[i].isNegative && axisDirection < 0.0f ) ||
								 ( !controlBindings[i].isNegative && axisDirection > 0.0f ) ) 
							{
								controlBindings[i] = new ControllerControlBinding( KeyCode.None, controlBindings[i].prefsName );
							}
						}
					}
				}

				for ( int i = 0; i < axisBindings.Length; i++ )
				{
					if ( !axisBindings[i].isKeyCode )
					{
						if ( axisBindings[i].axisName == joyAxisName )
						{
							if ( ( axisBindings[i].isNegative && axisDirection < 0.0f ) ||
								 ( !axisBindings[i].isNegative && axisDirection > 0.0f ) ) 
							{
								axisBindings[i] = new ControllerControlBinding( KeyCode.None, axisBindings[i].prefsName );
							}
						}
					}
				}

				// A negative push stores isNegative, so Update later flips the reading and the
				// pushed direction reads as positive.
				axisBindings[ (int) recordingAxis ] = new ControllerControlBinding( joyAxisName,
																					axisBindings[ (int) recordingAxis ].prefsName,
																					axisDirection < 0.0f );

				SaveControlBindings();

				isRecordingAxis = false;
			}
		}

		else if ( isActive )
		{
			// Counts unscaled time, so the polling interval does not depend on the time scale.
			if ( !ignoreDisconnect )
			{
				timeSinceLastConnectionCheck += Time.unscaledDeltaTime;

				// The check and the timer reset happen only when the overlay is assigned. Without
				// it the timer keeps growing and nothing is frozen.
				if ( timeSinceLastConnectionCheck >= timeBetweenConnectionChecks &&
					 disconnectedDisplay != null )
				{
					string[] joystickNames = Input.GetJoystickNames();

					bool joystickConnected = false;

					// A joystick slot with an empty name is treated as not connected, so one
					// non-empty name is enough.
					for ( int n = 0; n < joystickNames.Length; n++ )
					{
						if ( !string.IsNullOrEmpty( joystickNames[n] ) ) 
						{
							joystickConnected = true;
							break;
						}
					}

					// Acts only on a change of state, so freeze and unfreeze are not repeated on
					// every check.
					if ( !isDisconnected && !joystickConnected )
					{
						TimeManager.Instance.SetTimeFreeze();

						disconnectedDisplay.SetActive( true );

						isDisconnected = true;
					}
					else if ( isDisconnected && joystickConnected )
					{
						TimeManager.Instance.SetTimeUnFreeze();

						disconnectedDisplay.SetActive( false );

						isDisconnected = false;
					}

					timeSinceLastConnectionCheck = 0.0f;
				}
			}

			bool buttonDown = false;

			// Each binding sets its own slot in buttonStates. An axis binding counts as pressed
			// only beyond 0.9 in its direction, for example -0.95 on a negative binding.
			for ( int i = 0; i < controlBindings.Length; i++ )
			{
				if ( controlBindings[i].isKeyCode )
				{
					buttonDown = Input.GetKey( controlBindings[i].buttonCode );
				}
				else
				{
					if ( controlBindings[i].isNegative )
					{
						buttonDown = Input.GetAxis( controlBindings[i].axisName ) < -0.9f;
					}
					else
					{
						buttonDown = Input.GetAxis( controlBindings[i].axisName ) > 0.9f;
					}
				}

				// Pressed gives DOWN on the first frame after IDLE or UP, then HELD. Released
				// gives UP for one frame, then IDLE. A DOWN written by OnSwipe therefore becomes
				// UP on the next active frame unless its binding is pressed.
				if ( buttonDown )
				{
					buttonStates[i] = ( buttonStates[i] == PlayerInputButtonState.DOWN || buttonStates[i] == PlayerInputButtonState.HELD ) ? PlayerInputButtonState.HELD : PlayerInputButtonState.DOWN;
				}
				else
				{
					buttonStates[i] = ( buttonStates[i] == PlayerInputButtonState.UP || buttonStates[i] == PlayerInputButtonState.IDLE ) ? PlayerInputButtonState.IDLE : PlayerInputButtonState.UP;
				}
			}

			for ( int i = 0; i < axisBindings.Length; i++ )
			{
				// An empty axis name reads as 0, and a negative binding flips the sign. With the
				// defaults, joystick_axis_2 reading 0.5 gives VERTICAL_MOVEMENT -0.5.
				axisStates[i] = string.IsNullOrEmpty( axisBindings[i].axisName ) ? 0.0f : Input.GetAxis( axisBindings[i].axisName );

				if ( axisBindings[i].isNegative )
				{
					axisStates[i] *= -1.0f;
				}
			}

			if ( uIThrottleController != null )
			{
				// Holding both speed buttons cancels out. Holding one moves the throttle by
				// targetSpeedOfController per second of scaled time, for example 0.75 × 0.02 =
				// 0.015 in a 20 ms frame.
				float controllerThrottleValue = uIThrottleController.GetThrottleValue();

				bool buttonPressed = false;

				if ( IsButtonHeld( PlayerInputButtonType.GAMEPLAY_SPEED_DOWN ) )
				{
					controllerThrottleValue -= targetSpeedOfController * Time.deltaTime;

					buttonPressed = true;
				}

				if ( IsButtonHeld( PlayerInputButtonType.GAMEPLAY_SPEED_UP ) )
				{
					controllerThrottleValue += targetSpeedOfController * Time.deltaTime;

					buttonPressed = true;
				}

				if ( buttonPressed )
				{
					// Clamped to 0.1..1.0 and written back only when a speed button is held, so
					// the throttle is untouched otherwise.
					uIThrottleController.SetThrottleValue( Mathf.Clamp( controllerThrottleValue, 0.1f, 1.0f ), false );
				}

				// Replaces the SPEED_MODIFIER value read from axisBindings above, so with a
				// throttle present callers see the throttle value.
				axisStates[ (int) PlayerInputAxisType.SPEED_MODIFIER ] = uIThrottleController.GetThrottleValue();	
			}
		}
		else if ( !isActive && disconnectedDisplay != null && disconnectedDisplay.activeSelf )
		{
			// On deactivation with the overlay showing, hides it and resets the flag, so the next
			// activation starts from a connected state.
			disconnectedDisplay.SetActive( false );

			isDisconnected = false;		
		}
	}

	public void IgnoreDisconnect()
	{
		// Persisted so RefreshControls restores it later. It also lifts the current freeze and
		// hides the overlay, which must be assigned.
		ignoreDisconnect = true;

		PlayerPrefs.SetInt( "ignore_controller_disconnect", 1 );
		PlayerPrefs.Save();

		TimeManager.Instance.SetTimeUnFreeze();
		disconnectedDisplay.SetActive( false );
	}

	public override void InitializeControlBindings()
	{
		// Order matters: Reset creates both arrays and their prefsNames, which Load needs to find
		// the saved keys, and anything not saved keeps its default.
		ResetControlBindings();

		LoadControlBindings();
	}

	public override void ResetControlBindings()
	{
		// Squad, dodge and speed actions default to the two halves of one axis each.
		// JoystickButton4 is shared by MENU_PREV_OPTION, GAMEPLAY_BULLETTIME and
		// GAMEPLAY_PREV_ARROW, and JoystickButton5 by MENU_NEXT_OPTION and GAMEPLAY_NEXT_ARROW,
		// until recording a button unbinds the duplicates.
		controlBindings = new ControllerControlBinding[(int) PlayerInputButtonType.BUTTON_COUNT];

		controlBindings[ (int) PlayerInputButtonType.MENU_CANCEL ]		   = new ControllerControlBinding( KeyCode.JoystickButton1, "controller_menu_cancel" );
		controlBindings[ (int) PlayerInputButtonType.MENU_CONFIRM ]		   = new ControllerControlBinding( KeyCode.JoystickButton0, "controller_menu_confirm" );
		controlBindings[ (int) PlayerInputButtonType.MENU_PREV_OPTION ]     = new ControllerControlBinding( KeyCode.JoystickButton4, "controller_menu_prev" );
		controlBindings[ (int) PlayerInputButtonType.MENU_NEXT_OPTION ]     = new ControllerControlBinding( KeyCode.JoystickButton5, "controller_menu_next" );

		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SHOOT ]      = new ControllerControlBinding( KeyCode.JoystickButton7, "controller_shoot" );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_RELOAD ]     = new ControllerControlBinding( KeyCode.JoystickButton3, "controller_reload" );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SQUAD_LEFT ] = new ControllerControlBinding( "joystick_axis_5", "controller_left_squad", true );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SQUAD_RIGHT] = new ControllerControlBinding( "joystick_axis_5", "controller_right_squad", false );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_PAUSE ]      = new ControllerControlBinding( KeyCode.JoystickButton11, "controller_pause" );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_LEFT ] = new ControllerControlBinding( "joystick_axis_3", "controller_left_dodge", true );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_RIGHT] = new ControllerControlBinding( "joystick_axis_3", "controller_right_dodge", false );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_DOWN ] = new ControllerControlBinding( "joystick_axis_4", "controller_down_dodge", false );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_DODGE_UP ]   = new ControllerControlBinding( "joystick_axis_4", "controller_up_dodge", true );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_BULLETTIME] = new ControllerControlBinding( KeyCode.JoystickButton4, "controller_bullettime" );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SPEED_DOWN ] = new ControllerControlBinding( "joystick_axis_6", "controller_speed_down", true );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_SPEED_UP ]   = new ControllerControlBinding( "joystick_axis_6", "controller_speed_up", false );

		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_PREV_ARROW ] = new ControllerControlBinding( KeyCode.JoystickButton4, "controller_prev_arrow" );
		controlBindings[ (int) PlayerInputButtonType.GAMEPLAY_NEXT_ARROW ] = new ControllerControlBinding( KeyCode.JoystickButton5, "controller_next_arrow" );

		// VERTICAL_MOVEMENT is inverted by default. SPEED_MODIFIER is replaced in Update by the
		// throttle value when a throttle is assigned.
		axisBindings = new ControllerControlBinding[(int) PlayerInputAxisType.AXIS_COUNT];

		axisBindings[ (int) PlayerInputAxisType.HORIZONTAL_MOVEMENT ]   = new ControllerControlBinding( "joystick_axis_1", "controller_horizontal", false );
		axisBindings[ (int) PlayerInputAxisType.VERTICAL_MOVEMENT ] 	= new ControllerControlBinding( "joystick_axis_2", "controller_vertical", true );
		axisBindings[ (int) PlayerInputAxisType.SPEED_MODIFIER ]	= new ControllerControlBinding( "joystick_axis_7", "controller_speed", false );
	}

	public override void SaveControlBindings()
	{
		// Each button keeps keys of one kind only. A key-code binding writes prefsName_button and
		// deletes _axis and _neg. An axis binding writes _axis and _neg and deletes _button. A
		// leftover _button key would otherwise win in LoadControlBindings, which checks it first.
		for ( int i = 0; i < controlBindings.Length; i++ )
		{
			if ( controlBindings[i].isKeyCode )
			{
				if ( PlayerPrefs.HasKey( controlBindings[i].prefsName + "_axis" ) )
				{
					PlayerPrefs.DeleteKey( controlBindings[i].prefsName + "_axis" );
				}

				if ( PlayerPrefs.HasKey( controlBindings[i].prefsName + "_neg" ) )
				{
					PlayerPrefs.DeleteKey( controlBindings[i].prefsName + "_neg" );
				}

				PlayerPrefs.SetInt( controlBindings[i].prefsName + "_button", (int)controlBindings[i].buttonCode );
			}
			else
			{
				if ( PlayerPrefs.HasKey( controlBindings[i].prefsName + "_button" ) )
				{
					PlayerPrefs.DeleteKey( controlBindings[i].prefsName + "_button" );
				}

				PlayerPrefs.SetString( controlBindings[i].prefsName + "_axis", controlBindings[i].axisName );

				PlayerPrefs.SetInt( controlBindings[i].prefsName + "_neg", controlBindings[i].isNegative ? 1 : 0 );
			}
		}

		// Axes use a separate _pureaxis key with their own _neg.
		for ( int i = 0; i < axisBindings.Length; i++ )
		{
			PlayerPrefs.SetString( axisBindings[i].prefsName + "_pureaxis", axisBindings[i].axisName );
			PlayerPrefs.SetInt( axisBindings[i].prefsName + "_neg", axisBindings[i].isNegative ? 1 : 0 );
		}

		// Written out once, after all keys are set.
		PlayerPrefs.Save();
	}

	public override void LoadControlBindings()
	{
		for ( int i = 0; i < controlBindings.Length; i++ )
		{
			// A saved _button takes priority over _axis. A button with neither keeps its default
			// from ResetControlBindings.
			if ( PlayerPrefs.HasKey( controlBindings[i].prefsName + "_button" ) )
			{
				controlBindings[i].isKeyCode = true;
				controlBindings[i].buttonCode = (KeyCode)PlayerPrefs.GetInt( controlBindings[i].prefsName + "_button" );
			}
			else if ( PlayerPrefs.HasKey( controlBindings[i].prefsName + "_axis" ) )
			{
				controlBindings[i].isKeyCode = false;
				controlBindings[i].axisName = PlayerPrefs.GetString( controlBindings[i].prefsName + "_axis" );
				controlBindings[i].isNegative = PlayerPrefs.GetInt( controlBindings[i].prefsName + "_neg" ) == 1;
			}
		}

		for ( int i = 0; i < axisBindings.Length; i++ )
		{
			// An axis without a saved _pureaxis keeps its default.
			if ( PlayerPrefs.HasKey( axisBindings[i].prefsName + "_pureaxis" ) )
			{
				axisBindings[i].axisName = PlayerPrefs.GetString( axisBindings[i].prefsName + "_pureaxis" );
				axisBindings[i].isNegative = PlayerPrefs.GetInt( axisBindings[i].prefsName + "_neg" ) == 1;
			}
		}
	}

	/// <summary>
	/// Sets the matching dodge slot straight to DOWN. Other swipe types are ignored.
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

	public override void RecordButtonPress( PlayerInputButtonType _type )
	{
		// The base only sets the recording flags, and Update performs the capture.
		base.RecordButtonPress( _type );
	}
		
	/// <summary>
	/// Returns the lowest joystick button pressed this frame, or KeyCode.None. It relies on
	/// JoystickButton0 through JoystickButton18 being consecutive KeyCode values.
	/// </summary>
	private KeyCode GetJoystickButtonDown()
	{
		for ( KeyCode code = KeyCode.JoystickButton0; code <= KeyCode.JoystickButton18; code++ )
		{
			if ( Input.GetKeyDown( code ) )
			{
				return code;
			}
		}

		return KeyCode.None;
	}

	/// <summary>
	/// Returns the first of joystick_axis_1 to joystick_axis_10 with any non-zero reading, or an
	/// empty string. These axis names must exist in the project's input settings, and their dead
	/// zones decide how small a movement counts.
	/// </summary>
	private string GetActiveJoystickAxis()
	{
		string joyAxisName = string.Empty;

		for ( int i = 1; i <= 10; i++ )
		{
			joyAxisName = "joystick_axis_" + i;

			if ( Mathf.Abs( Input.GetAxis( joyAxisName ) ) > 0.0f )
			{
				return joyAxisName;
			}

			joyAxisName = string.Empty;
		}

		return joyAxisName;
	}

	public override string GetButtonBinding( PlayerInputButtonType _button )
	{
		string bindingString = string.Empty;

		if ( controlBindings[ (int)_button ].isKeyCode )
		{
			// A button shows as its number relative to JoystickButton0, so JoystickButton7 gives
			// "7". An unbound button falls back to the base text, and an axis binding shows its
			// axis name.
			int bindingIndex = ( (int)controlBindings[ (int)_button ].buttonCode ) - ( (int)KeyCode.JoystickButton0 );

			bindingString = controlBindings[ (int)_button ].buttonCode == KeyCode.None ? base.GetButtonBinding( _button ) : string.Empty + bindingIndex;
		}
		else
		{
			bindingString = controlBindings[ (int)_button ].axisName;
		}

		return bindingString;
	}

	public override string GetAxisBinding( PlayerInputAxisType _axis )
	{
		// Returns the raw axis name, such as joystick_axis_1.
		return axisBindings[ (int)_axis ].axisName;
	}
}
