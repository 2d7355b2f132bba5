/*
 * Chases a target transform and takes over from the movement controller while active.
 * SetFollowTarget picks the root object, which is the given AI plane or the player plane when none
 * is given, and the collider transform to chase. OnActivated marks an AI target as followed, and
 * OnDeactivated unmarks it and drops the target. Each update throttles to match the target and
 * turns toward it. When there is no target, or an AI target has died, it requests FOLLOWING
 * through nextState.
 */
using UnityEngine;


public class AIFollowTargetState : AIStateBase
{
	private Transform followTarget = null;
	private GameObject rootObject = null;
	private VelocityController velocityController;
	private AIPlaneEntity targetAI = null;
	private PlaneMovementController movementController;
	private PlaneSpeedController speedController;

	// ------------------------------------------------------------------------

	public AIFollowTargetState (PlaneMovementController _movementController)
	{
		this.movementController = _movementController;

		this.speedController = this.movementController.GetComponent<PlaneSpeedController>();
	}


	public override void CustomUpdate (float _deltaTime, ref AIPlaneParameters _parameters, ref PlaneParameters _planeParams, Transform _myTransform, ref Vector3 _position, ref Quaternion _rotation)
	{
		if( base.isActiveState)
		{
			if( this.followTarget != null)
			{
				// Turn off the movement controller
				if( this.movementController.enabled)
				{
					this.movementController.enabled = false;
				}

				// Set target distance to player
				float dist = Vector3.Distance( _position, this.followTarget.position);

				// THROTTLE
				float dot = Vector3.Dot(_myTransform.forward,this.followTarget.forward);
				// Speed matching applies only when heading roughly the same way as the target (dot
				// above 0.25) and within a tenth of shootingDistance. Otherwise the speed mod
				// eases back to 0.5.
				if (dot > 0.25f && dist < _parameters.shootingDistance * 0.1f ) {
					float currentSpeedMod = 0.5f;

					// The target's speed maps onto this plane's range: 0 at minMoveSpeed, 0.5 at
					// startMoveSpeed and 1 at maxMoveSpeed. With min 10, start 20 and max 40, a
					// target at 30 gives 0.75 and one at 15 gives 0.25.
					if(this.velocityController.GetCurrentVelocity().magnitude > _planeParams.startMoveSpeed)
					{
						currentSpeedMod = 0.5f + (this.velocityController.GetCurrentVelocity().magnitude - _planeParams.startMoveSpeed) / (_planeParams.maxMoveSpeed	 - _planeParams.startMoveSpeed) / 2f; 
					}
					else if(this.velocityController.GetCurrentVelocity().magnitude < _planeParams.startMoveSpeed)
					{
						currentSpeedMod = (this.velocityController.GetCurrentVelocity().magnitude - _planeParams.minMoveSpeed) / (_planeParams.startMoveSpeed - _planeParams.minMoveSpeed) / 2f;
					}

					// Below 15 units this ratio is negative and shrinks the mod in proportion.
					// With shootingDistance 100 and dist 8 it is -7/85, so 0.5 becomes about 0.46.
					float distPercentage = (dist - 15) / (_parameters.shootingDistance - 15); 

					if( dist < 15 ){
						currentSpeedMod += (currentSpeedMod * distPercentage);
					}

					if(currentSpeedMod < 0.1f){
						currentSpeedMod = 0.1f;
					}
					// The mod is floored at 0.1 and changes by at most 0.5 per second.
					this.speedController.SpeedMod = Mathf.MoveTowards( this.speedController.SpeedMod, currentSpeedMod, 0.5f * _deltaTime);
				} else {
					this.speedController.SpeedMod = Mathf.MoveTowards( this.speedController.SpeedMod, 0.5f, 0.5f * _deltaTime);
				}
				// /THROTTLE

				// Rotate towards current enemy
				// SIMPLE LOOKAT
				Quaternion lookAtRotation = Quaternion.LookRotation( this.followTarget.position - _position, _myTransform.up);

				_rotation = Quaternion.RotateTowards( _rotation, Quaternion.Euler( lookAtRotation.eulerAngles.x, lookAtRotation.eulerAngles.y, 0f), _planeParams.turnSpeed * _deltaTime);

				// ONLY IF follow target is AI should we check to see if it's alive.
				if (this.targetAI != null && !this.targetAI.IsAlive())
				{
					ForgetCurrentTarget();
				}

			}
			else
			{
				// With no target, ask the owner to switch back to FOLLOWING.
				this.nextState = AIPlaneState.FOLLOWING;
			}
		}
	}

	public override void OnActivated ()
	{
		base.OnActivated();
		this.nextState = AIPlaneState.NONE;

		if (this.rootObject != null)
		{
			this.targetAI = this.rootObject.GetComponent<AIPlaneEntity>();
			if ( this.targetAI != null)
			{
				this.targetAI.SetIsBeingFollowed(true);
			}
		}
	}

	public override void OnDeactivated ()
	{
		base.OnDeactivated();

		if (this.targetAI != null)
		{
			this.targetAI.SetIsBeingFollowed( false);
			this.targetAI = null;
		}

		this.followTarget = null;
	}


	public void SetFollowTarget (AIPlaneEntity _target, Transform _shotColliderTransform)
	{
		// velocityController comes from the target's root object, so the throttle reads the
		// target's velocity, not this plane's.
		this.rootObject = (_target != null) ? _target.gameObject : PlaneManager.Instance.GetPlayerPlane();
		this.velocityController = this.rootObject.GetComponent<VelocityController>();
		if (_shotColliderTransform != null) {
			//Made it so that follow target can be set to null so the ally can transition to standby
			this.followTarget = _shotColliderTransform;
			this.targetAI = _target;
		} else {
			this.followTarget = null;
			this.targetAI = null;
		}
	}

	public Transform GetFollowTarget ()
	{
		return this.followTarget;
	}

	public GameObject GetFollowRootObject ()
	{
		return this.rootObject;
	}

	public AIPlaneEntity GetFollowAI ()
	{
		return this.targetAI;
	}

	public void ForgetCurrentTarget ()
	{
		this.followTarget = null;
		this.targetAI = null;
		this.nextState = AIPlaneState.FOLLOWING;
	}
}
