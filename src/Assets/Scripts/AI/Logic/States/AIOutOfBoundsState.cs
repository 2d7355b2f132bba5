/*
 * An AI plane state that, while active, steers the plane back toward a center transform instead of
 * letting the movement controller fly it. Each update disables the controller, aims a look
 * rotation at the center, adds a bank scaled by the remaining yaw difference, and turns the
 * rotation toward that target at a rate set by turn speed, aggressiveness and frame time. A start
 * state can be stored and read back.
 */
using UnityEngine;


public class AIOutOfBoundsState : AIStateBase
{
	private AIPlaneState startState;
	private Transform aiCenter;
	private PlaneMovementController movementController;

	// ------------------------------------------------------------------------

	public AIOutOfBoundsState (PlaneMovementController _movementController, Transform _aiCenter)
	{
		this.movementController = _movementController;
		this.aiCenter = _aiCenter;
	}


	public override void CustomUpdate (float _deltaTime, ref AIPlaneParameters _parameters, ref PlaneParameters _planeParams, Transform _myTransform, ref Vector3 _position, ref Quaternion _rotation)
	{
		if (base.isActiveState)
		{
			// Turn off the movement controller so we can move on our own.
			if (this.movementController.enabled)
			{
				this.movementController.enabled = false;
			}

			// Rotate towards orgin
			float currentRoll = _planeParams.turnSpeed * 4f * _parameters.aggressiveness * _deltaTime;

			Quaternion lookAtRotation = Quaternion.LookRotation(this.aiCenter.position - _position, _myTransform.up);
			// Yaw gap divided by this update's step, clamped to [-1, 1], times the controller's
			// max bank; e.g. a 10° gap with a 2° step gives full bank, a 1° gap gives half.
			float zRotation = Mathf.Max ( Mathf.Min( Mathf.DeltaAngle(lookAtRotation.eulerAngles.y, _rotation.eulerAngles.y) / currentRoll, 1f), -1f) * this.movementController.maxZRotation;
			lookAtRotation *= Quaternion.Euler( 0f, 0f, zRotation);

			_rotation = Quaternion.RotateTowards(_rotation, lookAtRotation, currentRoll);
		}
	}

	public override void OnActivated ()
	{
		base.OnActivated();

		// Reset current input values so any player input idea goes away.
		this.currentInput = Vector2.zero;
	}

	public void SetStartState (AIPlaneState _state)
	{
		this.startState = _state;
	}

	public AIPlaneState GetStartState ()
	{
		return this.startState;
	}

}
