using UnityEngine;

/// <summary>
/// Holds which side the player flies for; it picks the British or German pilot textures.
/// The hangar sets it explicitly; in gameplay scenes it starts from the chosen mission's side.
/// </summary>
public class SetMissionTeam : MonoBehaviour
{
	public enum MissionTeamState
	{
		BritishMission,
		GermanMission
	}

	public MissionTeamState missionState;

	/// <summary>
	/// In menus the value is left as serialized or as set through SetMissionState.
	/// </summary>
	void Start ()
	{
		// LevelManager.Instance throws when there is none, so look for one first
		if (FindObjectOfType<LevelManager> () != null && !LevelManager.Instance.isInMenu ()) {
			SetMissionState (LevelManager.Instance.GetIsBritishMission () ? MissionTeamState.BritishMission : MissionTeamState.GermanMission);
		}
	}

	public void SetMissionState (MissionTeamState _missionState)
	{
		missionState = _missionState;
	}
}
