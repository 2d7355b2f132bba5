/*
 * In escort-ally missions, moves this object each frame to the center of the escort checkpoints.
 * In other mission types it stays where it is.
 */
using UnityEngine;


public class AIBoundsController : MonoBehaviour
{
	MissionManager missionManager;

	// ------------------------------------------------------------

	private void Start ()
	{
		this.missionManager = MissionManager.Instance;
	}

	private void Update ()
	{
		if( this.missionManager.GetMissionType() == MissionType.ESCORT_ALLIES ){
			transform.position = this.missionManager.GetCenterOfEscortCheckpoints();
		}
	}
}
