using UnityEngine;

/// <summary>
/// The player's options and progress. Every getter reads the saved value and every setter saves at once,
/// in SecurePlayerPrefs, beside the planes and missions.
/// On a new save (no set-up flag yet) it gives the starting planes, level and missions, through
/// PlaneUnlockManager.InitStartingPlanes(), ExperienceManager.InitStartingLevel() and
/// LevelManager.InitStartingLevels(), once each, as soon as that object can be found in the scene.
/// </summary>
public class GameSettings
{
	private static GameSettings instance;

	// ------------- Defaults
	private const LanguageType DEFAULT_LANGUAGE = LanguageType.ENGLISH;
	private const ControlScheme DEFAULT_CONTROL_SCHEME = ControlScheme.OLD_SCHOOL;
	private const float DEFAULT_CONTROL_SENSITIVITY = 0.5f;
	private const float DEFAULT_JOYSTICK_RESET_SPEED = 0.5f;
	private const bool DEFAULT_STICKY_AIM = true;
	private const int DEFAULT_PLAYER_LEVEL = 1;
	private const int DEFAULT_PILOT_SKILL_LEVEL_CAP = 5;

	// ------------- Option keys
	private const string KEY_LANGUAGE = "settings_language";
	private const string KEY_CONTROL_SCHEME = "settings_control_scheme";
	private const string KEY_CONTROL_SENSITIVITY = "settings_control_sensitivity";
	private const string KEY_JOYSTICK_RESET_SPEED = "settings_joystick_reset_speed";
	private const string KEY_INVERT_HORIZONTAL = "settings_invert_horizontal";
	private const string KEY_INVERT_VERTICAL = "settings_invert_vertical";
	private const string KEY_FIXED_JOYSTICK = "settings_fixed_joystick";
	private const string KEY_STICKY_AIM = "settings_sticky_aim";
	private const string KEY_DIFFICULTY_MOD = "settings_difficulty_mod_";

	// ------------- Progress keys
	private const string KEY_CURRENT_XP = "progress_current_xp";
	private const string KEY_PLAYER_LEVEL = "progress_player_level";
	private const string KEY_CURRENT_SKILL_POINTS = "progress_current_skill_points";
	private const string KEY_TOTAL_SKILL_POINTS = "progress_total_skill_points";
	private const string KEY_PILOT_SKILL_LEVEL = "progress_pilot_skill_";
	private const string KEY_PILOT_SKILL_LEVEL_CAP = "progress_pilot_skill_level_cap";
	private const string KEY_LOOTBOX_COUNT = "progress_lootbox_count";
	private const string KEY_LOOTBOX_OPENED_COUNT = "progress_lootbox_opened_count";
	private const string KEY_LOOTBOX_BOUGHT_COUNT = "progress_lootbox_bought_count";
	private const string KEY_ADS_SEEN_COUNT = "progress_ads_seen_count";
	private const string KEY_NEW_SAVE_SET_UP = "progress_new_save_set_up";

	// ------------- New save set-up (bits of KEY_NEW_SAVE_SET_UP)
	private const int SET_UP_PLANES = 1;
	private const int SET_UP_PLAYER_LEVEL = 2;
	private const int SET_UP_MISSIONS = 4;
	private const int SET_UP_ALL = SET_UP_PLANES | SET_UP_PLAYER_LEVEL | SET_UP_MISSIONS;

	private bool isRunningNewSaveSetUp;

	/// <summary>
	/// Access point to the settings; made on first use.
	/// </summary>
	public static GameSettings Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameSettings();
			}

			if (SecurePlayerPrefs.GetInt(KEY_NEW_SAVE_SET_UP) != SET_UP_ALL)
			{
				instance.TryNewSaveSetUp();
			}

			return instance;
		}
	}

	// ------------------------ OPTIONS ------------------------

	public LanguageType ActiveLanguage
	{
		get { return (LanguageType)GetProgress(KEY_LANGUAGE, (int)DEFAULT_LANGUAGE); }
		set { SaveOption(KEY_LANGUAGE, (int)value); }
	}

	public ControlScheme ControlScheme
	{
		get { return (ControlScheme)GetProgress(KEY_CONTROL_SCHEME, (int)DEFAULT_CONTROL_SCHEME); }
		set { SaveOption(KEY_CONTROL_SCHEME, (int)value); }
	}

	/// <summary>
	/// Touch and tilt sensitivity, 0..1.
	/// </summary>
	public float ControlSensitivity
	{
		get { return Mathf.Clamp(GetOption(KEY_CONTROL_SENSITIVITY, DEFAULT_CONTROL_SENSITIVITY), 0f, 1f); }
		set { SaveOption(KEY_CONTROL_SENSITIVITY, Mathf.Clamp(value, 0f, 1f)); }
	}

	/// <summary>
	/// How fast the floating joystick re-centres, 0..1.
	/// </summary>
	public float JoystickResetSpeed
	{
		get { return Mathf.Clamp(GetOption(KEY_JOYSTICK_RESET_SPEED, DEFAULT_JOYSTICK_RESET_SPEED), 0f, 1f); }
		set { SaveOption(KEY_JOYSTICK_RESET_SPEED, Mathf.Clamp(value, 0f, 1f)); }
	}

	public bool InvertHorizontal
	{
		get { return GetProgress(KEY_INVERT_HORIZONTAL, 0) != 0; }
		set { SaveOption(KEY_INVERT_HORIZONTAL, value ? 1 : 0); }
	}

	public bool InvertVertical
	{
		get { return GetProgress(KEY_INVERT_VERTICAL, 0) != 0; }
		set { SaveOption(KEY_INVERT_VERTICAL, value ? 1 : 0); }
	}

	public bool FixedJoystick
	{
		get { return GetProgress(KEY_FIXED_JOYSTICK, 0) != 0; }
		set { SaveOption(KEY_FIXED_JOYSTICK, value ? 1 : 0); }
	}

	public bool StickyAimEnabled
	{
		get { return GetProgress(KEY_STICKY_AIM, DEFAULT_STICKY_AIM ? 1 : 0) != 0; }
		set { SaveOption(KEY_STICKY_AIM, value ? 1 : 0); }
	}

	public bool IsDifficultyModActive(DifficultyModType _mod)
	{
		return GetProgress(KEY_DIFFICULTY_MOD + _mod.ToString(), 0) != 0;
	}

	public void SetDifficultyModActive(DifficultyModType _mod, bool _isActive)
	{
		SaveOption(KEY_DIFFICULTY_MOD + _mod.ToString(), _isActive ? 1 : 0);
	}

	// ------------------------ PROGRESS ------------------------

	public int CurrentXP
	{
		get { return SecurePlayerPrefs.GetInt(KEY_CURRENT_XP); }
		set { SaveProgress(KEY_CURRENT_XP, value); }
	}

	/// <summary>
	/// The pilot level, 1 on a new save.
	/// </summary>
	public int CurrentPlayerLevel
	{
		get { return GetProgress(KEY_PLAYER_LEVEL, DEFAULT_PLAYER_LEVEL); }
		set { SaveProgress(KEY_PLAYER_LEVEL, value); }
	}

	/// <summary>
	/// Skill points not spent yet.
	/// </summary>
	public int CurrentSkillPoints
	{
		get { return SecurePlayerPrefs.GetInt(KEY_CURRENT_SKILL_POINTS); }
		set { SaveProgress(KEY_CURRENT_SKILL_POINTS, value); }
	}

	/// <summary>
	/// Skill points ever earned (what a respec gives back).
	/// </summary>
	public int TotalSkillPoints
	{
		get { return SecurePlayerPrefs.GetInt(KEY_TOTAL_SKILL_POINTS); }
		set { SaveProgress(KEY_TOTAL_SKILL_POINTS, value); }
	}

	public bool CanAffordSkillPoints(int _price)
	{
		return CurrentSkillPoints >= _price;
	}

	public void ModCurrentSkillPoints(int _delta)
	{
		CurrentSkillPoints = CurrentSkillPoints + _delta;
	}

	public int GetPilotSkillLevel(PilotSkillType _skill)
	{
		return SecurePlayerPrefs.GetInt(KEY_PILOT_SKILL_LEVEL + _skill.ToString());
	}

	public void SetPilotSkillLevel(PilotSkillType _skill, int _level)
	{
		SaveProgress(KEY_PILOT_SKILL_LEVEL + _skill.ToString(), _level);
	}

	/// <summary>
	/// Highest pilot skill level (the length of the upgrade price table); never below 1, since it divides.
	/// </summary>
	public int PilotSkillLevelCap
	{
		get { return System.Math.Max(1, GetProgress(KEY_PILOT_SKILL_LEVEL_CAP, DEFAULT_PILOT_SKILL_LEVEL_CAP)); }
		set { SaveProgress(KEY_PILOT_SKILL_LEVEL_CAP, System.Math.Max(1, value)); }
	}

	public int LootboxCount
	{
		get { return SecurePlayerPrefs.GetInt(KEY_LOOTBOX_COUNT); }
		set { SaveProgress(KEY_LOOTBOX_COUNT, value); }
	}

	public int LootboxOpenedCount
	{
		get { return SecurePlayerPrefs.GetInt(KEY_LOOTBOX_OPENED_COUNT); }
		set { SaveProgress(KEY_LOOTBOX_OPENED_COUNT, value); }
	}

	public int LootboxBoughtCount
	{
		get { return SecurePlayerPrefs.GetInt(KEY_LOOTBOX_BOUGHT_COUNT); }
		set { SaveProgress(KEY_LOOTBOX_BOUGHT_COUNT, value); }
	}

	/// <summary>
	/// Ads watched (analytics label only; nothing in the game counts them yet).
	/// </summary>
	public int AdsSeenCount
	{
		get { return SecurePlayerPrefs.GetInt(KEY_ADS_SEEN_COUNT); }
	}

	// ------------------------ NEW SAVE ------------------------

	/// <summary>
	/// Runs the parts of the new-save set-up whose object is in the scene; the others wait for a later access.
	/// </summary>
	private void TryNewSaveSetUp()
	{
		if (isRunningNewSaveSetUp)
		{
			return;
		}

		isRunningNewSaveSetUp = true;
		try
		{
			int done = SecurePlayerPrefs.GetInt(KEY_NEW_SAVE_SET_UP);
			int doneBefore = done;

			if ((done & SET_UP_PLANES) == 0 && PlaneUnlockManager.Instance != null)
			{
				PlaneUnlockManager.Instance.InitStartingPlanes();
				done |= SET_UP_PLANES;
			}

			// The starting level overwrites XP and level, so a save that has either keeps them.
			if (SecurePlayerPrefs.HasKey(KEY_PLAYER_LEVEL) || SecurePlayerPrefs.HasKey(KEY_CURRENT_XP))
			{
				done |= SET_UP_PLAYER_LEVEL;
			}
			if ((done & SET_UP_PLAYER_LEVEL) == 0 && ExperienceManager.Instance != null)
			{
				ExperienceManager.Instance.InitStartingLevel();
				done |= SET_UP_PLAYER_LEVEL;
			}

			// LevelManager.Instance throws when there is none, so look first.
			if ((done & SET_UP_MISSIONS) == 0 && Object.FindObjectOfType<LevelManager>() != null)
			{
				LevelManager.Instance.InitStartingLevels();
				done |= SET_UP_MISSIONS;
			}

			if (done != doneBefore)
			{
				SaveProgress(KEY_NEW_SAVE_SET_UP, done);
			}
		}
		finally
		{
			isRunningNewSaveSetUp = false;
		}
	}

	// ------------------------ STORAGE ------------------------

	private void SaveOption(string _key, int _value)
	{
		SaveProgress(_key, _value);
	}

	private void SaveOption(string _key, float _value)
	{
		SecurePlayerPrefs.SetFloat(_key, _value);
		SecurePlayerPrefs.Save();
	}

	private float GetOption(string _key, float _default)
	{
		if (SecurePlayerPrefs.HasKey(_key))
		{
			return SecurePlayerPrefs.GetFloat(_key);
		}

		return _default;
	}

	private int GetProgress(string _key, int _default)
	{
		if (SecurePlayerPrefs.HasKey(_key))
		{
			return SecurePlayerPrefs.GetInt(_key);
		}

		return _default;
	}

	private void SaveProgress(string _key, int _value)
	{
		SecurePlayerPrefs.SetInt(_key, _value);
		SecurePlayerPrefs.Save();
	}
}
