/*
 * Keeps one scene-wide active input implementation and forwards every input query, haptic pulse
 * and binding operation to it, returning fixed defaults (zero, false, null, empty, "Not Set" or
 * TOUCH) while none is set. Switching implementations deactivates the old one, shows only the
 * matching canvas, activates and initialises bindings on the new one, then tells every registered
 * listener the new input type. Only the first switch in a frame takes effect; LateUpdate clears
 * the flag so the next frame can switch again. Listeners are told the current type as soon as they
 * register, so they need not query it separately.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerInputManager : MonoBehaviour
{
	/// <summary>
	/// Found lazily by the Instance getter and overwritten in Start, so callers that run before
	/// Start still get the scene object.
	/// </summary>
	private static PlayerInputManager instance;

	public GameObject[] inputCanvas;

	private InputImplementationBase activeInput;
	/// <summary>
	/// True once SetActiveImplementation has been called this frame, whether or not that call
	/// switched anything.
	/// </summary>
	private bool setThisFrame = false;
	private List<IInputMethodChangedListener> inputMethodListeners;

	public static PlayerInputManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType(typeof(PlayerInputManager)) as PlayerInputManager;
			}

			return instance;
		}
	}


	// Use this for initialization
	void Start()
	{
		instance = this;

		// Another component's Start may call AddInputMethodChangedListener before this Start runs,
		// so the list is only created if missing and earlier registrations are kept.
		if (inputMethodListeners == null)
		{
			inputMethodListeners = new List<IInputMethodChangedListener>();
		}
	}

	// Update is called once per frame
	void Update()
	{

	}

	/// <summary>
	/// Runs after all Update calls, so a switch is blocked only for the rest of the frame in which
	/// it happened.
	/// </summary>
	void LateUpdate()
	{
		setThisFrame = false;
	}

	/// <summary>
	/// A second call in the same frame is ignored but still sets the flag, so the first
	/// implementation chosen in a frame wins. Order matters: the old implementation is deactivated
	/// before the swap, and the new one is activated before its bindings are initialised and before
	/// listeners are notified.
	/// </summary>
	public void SetActiveImplementation(InputImplementationBase _input, GameObject InputCanvas)
	{
		if (!setThisFrame)
		{
			if (activeInput != null)
			{
				activeInput.Deactivate();
			}

			activeInput = _input;

			if (InputCanvas != null)
			{
				// Canvases are cleared before the new one is enabled, leaving at most that one
				// active.
				DisableAllCanvases();
				InputCanvas.gameObject.SetActive(true);
			}
			else 
			{
				DisableAllCanvases();
			}

			if (activeInput != null)
			{
				activeInput.Activate();
				activeInput.InitializeControlBindings();
			}

			if (inputMethodListeners != null)
			{
				for (int i = 0; i < inputMethodListeners.Count; ++i)
				{
					// With no implementation, listeners are told TOUCH, the same default the query
					// methods report.
					inputMethodListeners[i].OnInputMethodChanged(activeInput == null ? PlayerInputType.TOUCH : activeInput.GetInputType());
				}
			}

		}

		setThisFrame = true;
	}

	/// <summary>
	/// Each input type maps to a component on this same GameObject and that component's own canvas;
	/// any other type passes null for both, which clears the implementation and hides all canvases.
	/// </summary>
	public void SetActiveImplementation(PlayerInputType _type)
	{
		InputImplementationBase newImplementation = null;
		GameObject newInputCanvas = null;


		if (_type == PlayerInputType.TOUCH)
		{
			newImplementation = GetComponent(typeof(TouchInputImplementation)) as TouchInputImplementation;
			newInputCanvas = (newImplementation as TouchInputImplementation).InputCanvas;
		}
		else if (_type == PlayerInputType.TILT)
		{
			newImplementation = GetComponent(typeof(TiltInputImplementation)) as TiltInputImplementation;
			newInputCanvas = (newImplementation as TiltInputImplementation).InputCanvas;
		}
		else if (_type == PlayerInputType.CONTROLLER)
		{
			newImplementation = GetComponent(typeof(ControllerInputImplementation)) as ControllerInputImplementation;
			newInputCanvas = (newImplementation as ControllerInputImplementation).InputCanvas;
		}

		SetActiveImplementation(newImplementation, newInputCanvas);
	}

	/// <summary>
	/// List.Add keeps duplicates, so a listener added twice is notified twice per change, and
	/// Remove drops only one copy.
	/// </summary>
	public void AddInputMethodChangedListener(IInputMethodChangedListener _listener)
	{
		if (inputMethodListeners == null)
		{
			inputMethodListeners = new List<IInputMethodChangedListener>();
		}

		inputMethodListeners.Add(_listener);

		// Notifies the new listener immediately with the current type.
		_listener.OnInputMethodChanged(activeInput == null ? PlayerInputType.TOUCH : activeInput.GetInputType());
	}
	public void RemoveInputMethodChangedListener(IInputMethodChangedListener _listener)
	{
		if (inputMethodListeners != null)
		{
			inputMethodListeners.Remove(_listener);
		}
	}

	public void SetOffset()
	{
		if (activeInput != null)
		{
			activeInput.SetOffset();
		}
	}

	public float GetAxisState(PlayerInputAxisType _axis)
	{
		return activeInput == null ? 0.0f : activeInput.GetAxisState(_axis);
	}

	public bool IsButtonDown(PlayerInputButtonType _button)
	{
		return activeInput == null ? false : activeInput.IsButtonDown(_button);
	}

	public bool IsButtonHeld(PlayerInputButtonType _button)
	{
		return activeInput == null ? false : activeInput.IsButtonHeld(_button);
	}

	public bool IsButtonUp(PlayerInputButtonType _button)
	{
		return activeInput == null ? false : activeInput.IsButtonUp(_button);
	}

	public bool IsButtonIdle(PlayerInputButtonType _button)
	{
		return activeInput == null ? false : activeInput.IsButtonIdle(_button);
	}

	public void PulseHapticFeedback(float _strength, bool _right)
	{
		if (activeInput != null)
		{
			activeInput.PulseHapticFeedback(_strength, _right);
		}
	}

	public Sprite GetButtonSprite(PlayerInputButtonType _button)
	{
		return activeInput == null ? null : activeInput.GetSpriteForButton(_button);
	}

	public string GetButtonLabel(PlayerInputButtonType _button)
	{
		return activeInput == null ? string.Empty : activeInput.GetButtonLabel(_button);
	}

	public PlayerInputType ActiveInputType()
	{
		return activeInput == null ? PlayerInputType.TOUCH : activeInput.GetInputType();
	}

	public void RecordButtonPress(PlayerInputButtonType _button)
	{
		if (activeInput != null)
		{
			activeInput.RecordButtonPress(_button);
		}
	}

	public void RecordAxisPress(PlayerInputAxisType _axis)
	{
		if (activeInput != null)
		{
			activeInput.RecordAxisPress(_axis);
		}
	}

	public void CancelButtonRecording()
	{
		if (activeInput != null)
		{
			activeInput.CancelButtonRecording();
		}
	}

	public void CancelAxisRecording()
	{
		if (activeInput != null)
		{
			activeInput.CancelAxisRecording();
		}
	}

	public void ResetControls()
	{
		if (activeInput != null)
		{
			activeInput.ResetControlBindings();
		}
	}

	public void SaveControls()
	{
		if (activeInput != null)
		{
			activeInput.SaveControlBindings();
		}
	}

	public void LoadControls()
	{
		if (activeInput != null)
		{
			activeInput.LoadControlBindings();
		}
	}

	public bool IsRecording()
	{
		return activeInput == null ? false : activeInput.IsRecording();
	}

	public string GetButtonBindingName(PlayerInputButtonType _button)
	{
		return activeInput == null ? "Not Set" : activeInput.GetButtonBinding(_button);
	}

	public string GetAxisBindingName(PlayerInputAxisType _axis)
	{
		return activeInput == null ? "Not Set" : activeInput.GetAxisBinding(_axis);
	}


	public PlayerInputType GetInputType()
	{
		return activeInput == null ? PlayerInputType.TOUCH : activeInput.GetInputType();
	}

	public InputImplementationBase GetImplementation()
	{
		return activeInput;
	}

	/// <summary>
	/// Null entries are skipped, and so are objects not active in the hierarchy, such as one whose
	/// parent is already hidden; its own active flag is left unchanged.
	/// </summary>
	public void DisableAllCanvases()
	{
		for (int i = 0; i < inputCanvas.Length; ++i)
		{
			if (inputCanvas[i] != null && inputCanvas[i].activeInHierarchy)
			{
				inputCanvas[i].SetActive(false);
			}
		}
	}
}
