/*
 * Base for the AI plane states. The owner calls CustomUpdate each frame, letting a state change
 * position and rotation by reference, and polls GetNextState, where NONE means stay. Activation
 * and deactivation both reset nextState and set isActiveState.
 */
using UnityEngine;


public abstract class AIStateBase
{
	// PROTECTED
	protected bool isActiveState;
	protected Vector2 currentInput;
	protected AIPlaneState nextState;

	// PUBLIC
	public abstract void CustomUpdate (float _deltaTime, ref AIPlaneParameters _parameters, ref PlaneParameters _planeParams, Transform _myTransform, ref Vector3 _position, ref Quaternion _rotation);
	protected bool shouldMove = true;

	// ------------------------------------------------------------------------

	public virtual void OnActivated ()
	{
		this.nextState = AIPlaneState.NONE;
		this.isActiveState = true;
	}

	public virtual void OnDeactivated ()
	{
		this.nextState = AIPlaneState.NONE;
		this.isActiveState = false;
	}

	public virtual AIPlaneState GetNextState ()
	{
		return this.nextState;
	}

	public virtual bool ShouldMove()
	{
		return shouldMove;
	}

	public Vector2 GetCurrentInput ()
	{
		return this.currentInput;
	}
}
