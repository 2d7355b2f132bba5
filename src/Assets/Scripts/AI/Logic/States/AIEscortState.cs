/*
 * Steers an escort plane straight at its assigned waypoint and reports its arrival once.
 * SetTargetWaypoint must run before CustomUpdate, because both the proximity check and the look-at
 * read the waypoint. Calling it again also re-arms the arrival report.
 */
using UnityEngine;


public class AIEscortState : AIStateBase
{
	// PRIVATE
	private EscortTargetController targetWaypoint = null;
	private MissionManager missionManager;
	private AIPlaneEntity aiEntity;
	private PlaneMovementController movementController;


	// PUBLIC
	public bool inStandbyFormation = false;

	private bool isRecovering;


	// ------------------------------------------------------------------------
	// ------------------------------------------------------------------------

	public AIEscortState (AIPlaneEntity _ai)
	{
		this.missionManager = MissionManager.Instance;
		this.movementController = _ai.GetComponent<PlaneMovementController>();
		this.aiEntity = _ai;
	}



	public void SetTargetWaypoint (EscortTargetController _targetWaypoint)
	{
		this.inStandbyFormation = false;
		this.targetWaypoint = _targetWaypoint;
	}


	public override void CustomUpdate (float _deltaTime, ref AIPlaneParameters _parameters, ref PlaneParameters _planeParams, Transform _myTransform, ref Vector3 _position, ref Quaternion _rotation)
	{
		if (!this.inStandbyFormation)
		{
			// Squared distances avoid a square root. This check runs even while the state is
			// inactive, and inStandbyFormation stops the mission manager from being notified again
			// every frame.
			if ((_myTransform.position - this.targetWaypoint.transform.position).sqrMagnitude <= this.targetWaypoint.radiusSqr)
			{
				this.inStandbyFormation = true;
				this.missionManager.OnEscortPlaneReachedWaypoint( this.aiEntity );
			}
		}



		if (base.isActiveState)
		{
			// Turn off the movement controller so we can move on our own.
			if (this.movementController.enabled)
			{
				this.movementController.enabled = false;
			}

			// Rotate towards current target waypoint
			// SIMPLE LOOKAT
			Quaternion lookAtRotation = Quaternion.LookRotation(this.targetWaypoint.transform.position - _position, _myTransform.up);

			// The goal keeps the look-at pitch and yaw but zeroes roll. RotateTowards caps the
			// turn at turnSpeed degrees per second.
			_rotation = Quaternion.RotateTowards(_rotation, Quaternion.Euler(lookAtRotation.eulerAngles.x, lookAtRotation.eulerAngles.y, 0f), _planeParams.turnSpeed * _deltaTime);
		}
	}
}
