/*
 * Keeps a wingman on a leader. While active it copies the leader's move speed and input, pulls its
 * position and rotation toward the target transform, and blends its roll toward the leader's.
 * SetWingmanTarget must run first, and because GetNextState always returns NONE, leaving this
 * state is up to the owner.
 */
using UnityEngine;


public class AIWingmanState : AIStateBase
{
	private Transform playerTransform;
	private PlaneMovementController movementController;
	private PlaneMovementController targetMovementController;
	private PlaneWingmanAreaController wingmanArea;

	// --------------------------------------------------------------------

	public AIWingmanState (PlaneMovementController _movementController)
	{
		this.movementController = _movementController;
	}


	public override void CustomUpdate (float _deltaTime, ref AIPlaneParameters _parameters, ref PlaneParameters _planeParams, Transform _myTransform, ref Vector3 _position, ref Quaternion _rotation)
	{
		if (base.isActiveState)
		{
			_planeParams.currentMoveSpeed = this.targetMovementController.GetPlaneParameters().currentMoveSpeed;

			float dist = Vector3.Distance( _position, this.playerTransform.position);
			float angle = Vector3.Angle( _myTransform.forward, this.playerTransform.forward);

			// The blend factor grows with distance: speed 20, a 0.02-second frame and 5 units away
			// give 0.2. Lerp clamps the factor at 1, so a wingman far from the target snaps onto
			// it.
			_position = Vector3.Lerp( _position, this.playerTransform.position, _planeParams.currentMoveSpeed * _deltaTime * dist / 10f); // move closer if within distance from player
			// Rotation works the same way: the larger the angle between headings, the faster the
			// wingman aligns.
			_rotation = Quaternion.Slerp( _rotation, this.playerTransform.rotation, _planeParams.turnSpeed * _deltaTime * angle / 10f); // rotate if close & on same axis

			this.movementController.rollTransform.localRotation = Quaternion.Slerp( this.movementController.rollTransform.localRotation, this.targetMovementController.rollTransform.localRotation, _planeParams.turnSpeed * _deltaTime * angle / 10f); // roll if close & on same axis

			this.movementController.ResetRotation( false);

			// Copying the leader's input makes GetCurrentInput report the leader's controls.
			this.currentInput = this.targetMovementController.GetInputValues();
		}
	}

	override public AIPlaneState GetNextState ()
	{
		return AIPlaneState.NONE;
	}

	public void SetWingmanTarget (Transform _target, PlaneMovementController _targetMovementController, PlaneWingmanAreaController _wingmanArea)
	{
		this.playerTransform = _target;
		this.targetMovementController = _targetMovementController;
		this.wingmanArea = _wingmanArea;
	}

	public void BreakFormation()
	{
		this.wingmanArea.ToggleWingman();
	}

	public PlaneFormationController GetLeaderFormationController ()
	{
		return this.targetMovementController.GetComponent<PlaneFormationController>();
	}
}
