/// <summary>
/// Counts the missions the player finished (attempted) and won, in SecurePlayerPrefs.
/// </summary>
public class MissionStatsManager
{
	private static MissionStatsManager instance;

	private const string KEY_MISSIONS_ATTEMPTED = "stats_missions_attempted";
	private const string KEY_MISSIONS_WON = "stats_missions_won";

	public static MissionStatsManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new MissionStatsManager();
			}

			return instance;
		}
	}

	private MissionStatsManager()
	{
	}

	/// <summary>
	/// Called once when a mission ends: one more attempt, and one more win if it was won.
	/// </summary>
	public void ReportMissionStats(bool _won)
	{
		SecurePlayerPrefs.SetInt(KEY_MISSIONS_ATTEMPTED, GetTotalMissionsAttempted() + 1);
		if (_won)
		{
			SecurePlayerPrefs.SetInt(KEY_MISSIONS_WON, GetTotalMissionsWon() + 1);
		}
		SecurePlayerPrefs.Save();
	}

	public int GetTotalMissionsWon()
	{
		return SecurePlayerPrefs.GetInt(KEY_MISSIONS_WON);
	}

	public int GetTotalMissionsAttempted()
	{
		return SecurePlayerPrefs.GetInt(KEY_MISSIONS_ATTEMPTED);
	}
}
