/*
 * Holds the state every input scheme shares: one PlayerInputButtonState per button type and one
 * float per axis type, indexed by the enum values. Subclasses fill these arrays in Update and the
 * query methods read them, so callers use the same calls whichever scheme is active. The recording
 * flags set here are consumed by a subclass Update, and each scheme supplies its own binding
 * methods.
 */
using UnityEngine;

public abstract class InputImplementationBase : MonoBehaviour
{
	/// <summary>
	/// Null until Start. Sized by BUTTON_COUNT, so any button enum value below it is a valid index.
	/// </summary>
	protected PlayerInputButtonState[] buttonStates;

	protected float[] axisStates;

	protected bool setOffset = false;

	protected bool isActive = false;

	protected bool isRecordingButton = false;

	protected bool isRecordingAxis = false;

	protected PlayerInputButtonType recordingButton;
	protected PlayerInputAxisType recordingAxis;

	protected PlayerInputType type;

	protected PlayerInputManager inputManager;


	/// <summary>
	/// Subclasses must run this before using the arrays or inputManager. The touch and tilt schemes
	/// call it from RefreshControls.
	/// </summary>
	protected virtual void Start()
	{
		buttonStates = new PlayerInputButtonState[(int) PlayerInputButtonType.BUTTON_COUNT];

		axisStates = new float[(int) PlayerInputAxisType.AXIS_COUNT];

		inputManager = PlayerInputManager.Instance;
	}

	protected virtual void Update()
	{
	}

	public virtual bool IsButtonDown( PlayerInputButtonType _type )
	{
		return buttonStates[ (int) _type ] == PlayerInputButtonState.DOWN;
	}

	/// <summary>
	/// Also true on the first pressed frame, while the state is still DOWN.
	/// </summary>
	public virtual bool IsButtonHeld( PlayerInputButtonType _type )
	{
		return buttonStates[ (int) _type ] == PlayerInputButtonState.HELD || buttonStates[ (int) _type ] == PlayerInputButtonState.DOWN;
	}

	public virtual bool IsButtonUp( PlayerInputButtonType _type )
	{
		return buttonStates[ (int) _type ] == PlayerInputButtonState.UP;
	}

	public virtual bool IsButtonIdle( PlayerInputButtonType _type )
	{
		return buttonStates[ (int) _type ] == PlayerInputButtonState.IDLE;
	}

	public virtual float GetAxisState( PlayerInputAxisType _type )
	{
		return axisStates[ (int) _type ];
	}

	public virtual void PulseHapticFeedback( float _strength, bool _right )
	{
	}

	public virtual string GetButtonLabel( PlayerInputButtonType _button )
	{
		return string.Empty;
	}

	public virtual Sprite GetSpriteForButton( PlayerInputButtonType _type )
	{
		return null;
	}

	/// <summary>
	/// Only records the target. A subclass Update captures the input and clears isRecordingButton.
	/// </summary>
	public virtual void RecordButtonPress( PlayerInputButtonType _type )
	{
		isRecordingButton = true;
		recordingButton = _type;
	}

	public virtual void CancelButtonRecording()
	{
		isRecordingButton = false;
	}

	public virtual void RecordAxisPress( PlayerInputAxisType _type )
	{
		isRecordingAxis = true;
		recordingAxis = _type;
	}

	public virtual void CancelAxisRecording()
	{
		isRecordingAxis = false;
	}

	public virtual bool IsRecording()
	{
		return isRecordingButton || isRecordingAxis;	
	}

	public virtual string GetButtonBinding( PlayerInputButtonType _button )
	{
		return "Not Set";
	}

	public virtual string GetAxisBinding( PlayerInputAxisType _axis )
	{
		return "Not Set";
	}

	/// <summary>
	/// Activation also sets setOffset through SetOffset.
	/// </summary>
	public void Activate()
	{
		isActive = true;

		SetOffset();
	}

	public void Deactivate()
	{
		isActive = false;
	}

	public PlayerInputType GetInputType()
	{
		return type;
	}

	public void SetOffset()
	{
		setOffset = true;
	}

	public abstract void InitializeControlBindings();

	public abstract void ResetControlBindings();

	public abstract void SaveControlBindings();

	public abstract void LoadControlBindings();
}
