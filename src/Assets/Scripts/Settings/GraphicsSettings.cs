using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The graphics quality chosen on the graphics options panel: 0 low, 1 medium, 2 high (saved in PlayerPrefs).
/// PlaneManager reads it to decide how many shot-down planes stay in the scene.
/// </summary>
public class GraphicsSettings : MonoBehaviour
{
	private static GraphicsSettings instance;

	private const int LOW = 0;
	private const int MEDIUM = 1;
	private const int HIGH = 2;

	private const string PREFS_KEY = "graphics_setting";

	public int defaultGraphicsSetting = HIGH;

	/// <summary>
	/// Optional quality buttons, low first; the chosen one is shown as not interactable.
	/// </summary>
	public Button[] qualityButtons;

	private int currentGraphicsSetting;
	private bool isAwake = false;

	/// <summary>
	/// The panel's settings; set by Awake, or by ForceAwake while the panel is still inactive.
	/// </summary>
	public static GraphicsSettings Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		ForceAwake();
	}

	/// <summary>
	/// Runs the Awake set-up (Instance, saved setting) for a panel that has not been active yet.
	/// </summary>
	public void ForceAwake()
	{
		instance = this;

		if (!isAwake)
		{
			currentGraphicsSetting = Mathf.Clamp(PlayerPrefs.HasKey(PREFS_KEY) ? PlayerPrefs.GetInt(PREFS_KEY) : defaultGraphicsSetting, LOW, HIGH);
			isAwake = true;
		}

		ApplyGraphicsSetting();
	}

	/// <summary>
	/// Returns the chosen setting, 0 (low) to 2 (high).
	/// </summary>
	public int GetCurrentGraphicsSetting()
	{
		if (!isAwake)
		{
			ForceAwake();
		}

		return currentGraphicsSetting;
	}

	/// <summary>
	/// Chooses a setting (quality button) and saves it.
	/// </summary>
	public void SetGraphicsSetting(int _setting)
	{
		currentGraphicsSetting = Mathf.Clamp(_setting, LOW, HIGH);
		isAwake = true;
		PlayerPrefs.SetInt(PREFS_KEY, currentGraphicsSetting);
		PlayerPrefs.Save();

		ApplyGraphicsSetting();
	}

	private void ApplyGraphicsSetting()
	{
		for (int i = 0; i < qualityButtons.Length; i++)
		{
			if (qualityButtons[i] != null)
			{
				qualityButtons[i].interactable = i != currentGraphicsSetting;
			}
		}
	}
}
