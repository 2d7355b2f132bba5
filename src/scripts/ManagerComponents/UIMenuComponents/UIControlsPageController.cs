/*
 * Connects the controls options page to GameSettings. On Start and on each enable it copies the
 * stored sensitivity, joystick reset speed, inversion, fixed-joystick and control-scheme values
 * into the widgets. Start then marks the input panel that matches the saved InputType pref and
 * attaches listeners. Each listener writes its widget back to GameSettings and logs an analytics
 * event when the analytics instance exists. The three Set…Input methods save the chosen type to
 * PlayerPrefs, switch the active input implementation and update the panels. forceAudioDisable is
 * raised while the widgets are filled from code.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIControlsPageController : MonoBehaviour
{
	public Slider sensitivitySlider;
	public Toggle horizontalInvertToggle;
	public Toggle verticalInvertToggle;
	public Toggle controlSchemeToggle;

	public Toggle contextFixedJoystick;
	public Slider contextJoystickResetSpeed;

	private void Start()
	{
		// While this is set, PlayerInvertSound returns early, so filling the widgets from code
		// plays no click sound.
		forceAudioDisable = true;
		sensitivitySlider.value = GameSettings.Instance.ControlSensitivity;
		contextJoystickResetSpeed.value = GameSettings.Instance.JoystickResetSpeed;
		horizontalInvertToggle.isOn = GameSettings.Instance.InvertHorizontal;
		verticalInvertToggle.isOn = GameSettings.Instance.InvertVertical;
		contextFixedJoystick.isOn = GameSettings.Instance.FixedJoystick;
		controlSchemeToggle.isOn = GameSettings.Instance.ControlScheme == ControlScheme.NEW_SCHOOL;
		forceAudioDisable = false;

		// If the saved InputType matches none of the three names, for example when it was never
		// saved, no panel is marked as current.
		if (PlayerPrefs.GetString("InputType") == PlayerInputType.TOUCH.ToString())
		{
			SetCurrentInput(touchInput);
		}
		if (PlayerPrefs.GetString("InputType") == PlayerInputType.TILT.ToString())
		{
			SetCurrentInput(tiltInput);
		}
		if (PlayerPrefs.GetString("InputType") == PlayerInputType.CONTROLLER.ToString())
		{
			SetCurrentInput(gamepadInput);
		}

		// Listeners are attached only after the widgets are filled, so this first fill neither
		// writes back to GameSettings nor logs events.
		sensitivitySlider.onValueChanged.AddListener(OnSensitivityChanged);
		contextJoystickResetSpeed.onValueChanged.AddListener(OnJoystickResetSpeedChanged);
		horizontalInvertToggle.onValueChanged.AddListener(OnHorizontalInverted);
		verticalInvertToggle.onValueChanged.AddListener(OnVerticalInverted);
		controlSchemeToggle.onValueChanged.AddListener(OnControlSchemeChanged);
	}

	/// <summary>
	/// OnEnable runs before Start on the first activation and again on every later activation, so
	/// reopening the page reloads the current settings.
	/// </summary>
	private void OnEnable()
	{
		forceAudioDisable = true;
		sensitivitySlider.value = GameSettings.Instance.ControlSensitivity;
		contextJoystickResetSpeed.value = GameSettings.Instance.JoystickResetSpeed;
		horizontalInvertToggle.isOn = GameSettings.Instance.InvertHorizontal;
		verticalInvertToggle.isOn = GameSettings.Instance.InvertVertical;
		contextFixedJoystick.isOn = GameSettings.Instance.FixedJoystick;
		controlSchemeToggle.isOn = GameSettings.Instance.ControlScheme == ControlScheme.NEW_SCHOOL;
		forceAudioDisable = false;
	}

	/// <summary>
	/// All three panels are reset to unselected, then the given one is marked. Its options button
	/// is made non-interactable so it cannot be picked again, and only its context controls are
	/// shown.
	/// </summary>
	public void SetCurrentInput(InputType _CurrentInput)
	{
		touchInput.optionsButton.interactable = true;
		tiltInput.optionsButton.interactable = true;
		gamepadInput.optionsButton.interactable = true;
		touchInput.contextControls.SetActive(false);
		tiltInput.contextControls.SetActive(false);
		gamepadInput.contextControls.SetActive(false);

		_CurrentInput.optionsButton.interactable = false;
		_CurrentInput.contextControls.SetActive(true);
	}

	public void OnSensitivityChanged(float _value)
	{
		GameSettings.Instance.ControlSensitivity = _value;
		if (GoogleAnalyticsV4.instance != null)
		{
			// The 0–1 value is scaled to an integer for the event value, for example 0.734 is
			// logged as 73.
			GoogleAnalyticsV4.instance.LogEvent("Options", "Sensitivity Changed", PlayerPrefs.GetString("InputType"), Mathf.RoundToInt(_value * 100.0f));
		}
	}
	public void OnJoystickResetSpeedChanged(float _value)
	{
		GameSettings.Instance.JoystickResetSpeed = _value;
		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Joystick Reset Speed", PlayerPrefs.GetString("InputType"), Mathf.RoundToInt(_value * 100.0f));
		}
	}
	public void OnHorizontalInverted(bool _value)
	{
		GameSettings.Instance.InvertHorizontal = _value;

		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Invert Horizontal " + (_value ? "Enabled" : "Disabled"), PlayerPrefs.GetString("InputType"), 0);
		}
	}
	public void OnVerticalInverted(bool _value)
	{
		GameSettings.Instance.InvertVertical = _value;
		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Invert Vertical " + (_value ? "Enabled" : "Disabled"), PlayerPrefs.GetString("InputType"), 0);
		}
	}

	public void OnFixedJoystickToggle(bool _value)
	{
		GameSettings.Instance.FixedJoystick = _value;

		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Fixed Joystick " + (_value ? "Enabled" : "Disabled"), PlayerPrefs.GetString("InputType"), 0);
		}
	}
	public void OnControlSchemeChanged(bool _value)
	{
		GameSettings.Instance.ControlScheme = _value ? ControlScheme.NEW_SCHOOL : ControlScheme.OLD_SCHOOL;

		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Simulator Controls " + (_value ? "Enabled" : "Disabled"), PlayerPrefs.GetString("InputType"), 0);
		}
	}

	public void PlayerInvertSound(bool _value)
	{
		if (forceAudioDisable)
		{
			return;
		}

		if (audioSource.enabled)
		{
			audioSource.Play();
		}
	}

	public void SetTouchInput()
	{
		// GetInt returns 0 for a missing key too, so until the tutorial is completed, choosing
		// touch resets sensitivity to 0.3 and moves the slider to match.
		if (PlayerPrefs.GetInt("HasCompletedTutorial") == 0)
		{
			GameSettings.Instance.ControlSensitivity = 0.3f;
			sensitivitySlider.value = GameSettings.Instance.ControlSensitivity;
		}
		PlayerPrefs.SetString("InputType", PlayerInputType.TOUCH.ToString());
		PlayerInputManager.Instance.SetActiveImplementation(PlayerInputType.TOUCH);
		SetCurrentInput(touchInput);

		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Control Method Set", PlayerPrefs.GetString("InputType"), 0);
		}
	}

	public void SetTiltInput()
	{
		// Tilt gets its 0.7 default only when no input type has ever been saved. This check must
		// come before the SetString below, which creates the key.
		if (!PlayerPrefs.HasKey("InputType"))
		{
			GameSettings.Instance.ControlSensitivity = 0.7f;
			sensitivitySlider.value = GameSettings.Instance.ControlSensitivity;
		}
		PlayerPrefs.SetString("InputType", PlayerInputType.TILT.ToString());
		PlayerInputManager.Instance.SetActiveImplementation(PlayerInputType.TILT);
		SetCurrentInput(tiltInput);

		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Control Method Set", PlayerPrefs.GetString("InputType"), 0);
		}
	}

	public void SetControllerInput()
	{
		PlayerPrefs.SetString("InputType", PlayerInputType.CONTROLLER.ToString());
		PlayerInputManager.Instance.SetActiveImplementation(PlayerInputType.CONTROLLER);
		SetCurrentInput(gamepadInput);

		if (GoogleAnalyticsV4.instance != null)
		{
			GoogleAnalyticsV4.instance.LogEvent("Options", "Control Method Set", PlayerPrefs.GetString("InputType"), 0);
		}
	}

	//settings for changing input methods
	[System.Serializable]
	public class InputType
	{
		public Button optionsButton;
		public GameObject contextControls;
	}
	public InputType touchInput;
	public InputType tiltInput;
	public InputType gamepadInput;

	private bool forceAudioDisable = false;
	public AudioSource audioSource;
}
