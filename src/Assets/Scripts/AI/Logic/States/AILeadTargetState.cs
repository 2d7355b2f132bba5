/*
 * Flies a plane along random paths taken from a pool while the state is active. A separate
 * traverser object walks the current path at the plane's move speed, and the plane turns toward
 * the traverser's orientation. When the path ends, a new one is drawn at the plane's position, and
 * after minimumLeadTime seconds the state requests FOLLOWING. SetContinueOldPathFlag keeps the
 * path across a deactivation by parenting it to the plane instead of returning it to the pool.
 */
using UnityEngine;


public class AILeadTargetState : AIStateBase
{
	private ObjectPool pathPool;
	private AIPathController pathController;
	private PlaneMovementController moveController;
	private HealthController healthController;
	private GameObject pathTraverser;
	private int pathIndex;
	private float elapsedTime;
	private bool easingIn;

	// Toggle for new lead state
	private bool continueOldPathFlag;

	/** Because we are using rotation and position (not transform) to control the plane 
	 *	we don't get rotation manipulation by the path controller.
	 *	Store two vectors as this and use them to calculate missing directions
	 */
	private Vector3 currentEuler, pathForward;

	/** Path Controller may want to spawn paths of different size. Specify upper/lower bounds */
	private Vector2 pathScaleBounds;

	// ------------------------------------------------------------------------

	public AILeadTargetState (ObjectPool _pathPool, PlaneMovementController _moveController)
	{
		this.pathPool = _pathPool;
		this.moveController = _moveController;
		this.healthController = _moveController.GetComponent<HealthController>();
		this.pathTraverser = new GameObject( "Path Follower " + _moveController.gameObject.name);
	}


	public override void CustomUpdate (float _deltaTime, ref AIPlaneParameters _parameters, ref PlaneParameters _planeParams, Transform _myTransform, ref Vector3 _position, ref Quaternion _rotation)
	{
		if (base.isActiveState)
		{
			// Turn off the movement controller so we can move on our own.
			if (this.moveController.enabled)
			{
				this.moveController.enabled = false;
			}

			this.elapsedTime += _deltaTime;
			if (this.elapsedTime >= _parameters.minimumLeadTime)
			{
				this.nextState = AIPlaneState.FOLLOWING;
				return;
			}

			// currentEuler must be refreshed before any StartNewPath call in this update, because
			// it supplies the yaw of the new path's first point.
			this.currentEuler = _rotation.eulerAngles;
			this.pathForward = _myTransform.forward;
			//  we don't want this mucking with paths.
			this.pathForward.y = 0f;

			if (this.pathController != null)
			{
				// After FlipPathDirection the plane only rotates, at rollSpeed degrees per second,
				// without advancing along the path. This lasts until it is within one degree of
				// the traverser.
				if (this.easingIn)
				{
					_rotation = Quaternion.RotateTowards(_rotation, this.pathTraverser.transform.rotation, this.moveController.rollSpeed * _deltaTime);
					if (Quaternion.Angle(_rotation, this.pathTraverser.transform.rotation) <= 1f)
					{
						this.easingIn = false;
					}
				}
				else
				{
					// MOVE ALONG THE PATH
					float distanceToTravel = _deltaTime * _planeParams.currentMoveSpeed;
					float distanceToNextPoint = 0f;
					// One step can pass several points: each point reached uses up its distance
					// and advances pathIndex, and the leftover moves partway toward the next
					// point. For example, 10 units with the next point 4 away and the following
					// one 9 beyond it reaches the first and then covers 6 of the 9.
					while (distanceToTravel > 0f)
					{
						distanceToNextPoint = Vector3.Distance(this.pathTraverser.transform.position, this.pathController.points[this.pathIndex].position);
						if (distanceToNextPoint <= distanceToTravel)
						{
							distanceToTravel -= distanceToNextPoint;
							this.pathTraverser.transform.position = this.pathController.points[this.pathIndex].position;
							this.pathIndex++;

							if (this.pathIndex >= this.pathController.points.Length)
							{
								// A fresh path resets pathIndex, so the loop continues on the new
								// path with the distance that is left.
								StartNewPath( _position, _rotation.eulerAngles.z);
							}
						}
						else
						{
							// move partially to the next position and end the travel loop
							this.pathTraverser.transform.position = Vector3.MoveTowards(this.pathTraverser.transform.position, this.pathController.points[this.pathIndex].position, distanceToTravel);
							distanceToTravel = 0f;
							break;
						}
					}

					this.pathTraverser.transform.rotation = this.pathController.points[this.pathIndex].rotation;

					// ROTATE TOWARDS LAST PATH POSITION
					float turnSpeedModifier = _planeParams.turnSpeed * 3.5f * _parameters.aggressiveness * (1f - 0.6f * (1f - this.healthController.GetHealthAsPercent()));
					// The turn rate grows with aggressiveness and falls with health: the health
					// factor is 1 at full health, 0.7 at half and 0.4 at zero. With turnSpeed 60
					// and aggressiveness 1, half health gives 147 degrees per second.
					_rotation = Quaternion.RotateTowards(_rotation, Quaternion.Euler(this.pathTraverser.transform.eulerAngles.x, this.pathTraverser.transform.eulerAngles.y, 0f), turnSpeedModifier * _deltaTime);
				}
			}
			else
			{
				// Get a new path
				StartNewPath( _position, _rotation.eulerAngles.z);
			}
		}
	}

	public override void OnActivated ()
	{
		base.OnActivated();
		this.moveController.enabled = false;
		this.elapsedTime = 0f;

		// Without the flag, the old path goes back to the pool and the next update starts a new
		// one. With the flag, the kept path moves back under the pool, the traverser is unparented
		// and the path's roll is cleared.
		if (this.pathController != null && !this.continueOldPathFlag)
		{
			this.pathController.ReturnToPool();
			this.pathController = null;
		}
		else if (this.pathController != null && this.continueOldPathFlag)
		{
			this.pathController.transform.SetParent(this.pathPool.transform,true);
			this.pathTraverser.transform.SetParent(null,true);

			Vector3 pathRot;
			pathRot = this.pathController.transform.rotation.eulerAngles;
			pathRot.z = 0f;
			this.pathController.transform.rotation = Quaternion.Euler(pathRot);
		}
		// The flag covers only one transition and must be set again before the next.
		this.continueOldPathFlag = false;
	}

	public override void OnDeactivated ()
	{
		base.OnDeactivated();
		this.moveController.enabled = true;
		if (this.pathController != null && !this.continueOldPathFlag)
		{
			this.pathController.ReturnToPool();
			this.pathController = null;
		}
		else if (this.pathController != null && this.continueOldPathFlag)
		{
			// The kept path rides along with the plane while another state flies it.
			this.pathController.transform.SetParent(this.pathTraverser.transform, true);
			this.pathTraverser.transform.SetParent(this.moveController.transform,true);
		}
		this.continueOldPathFlag = false;
	}

	public void SetShooterForward (Vector3 _forward)
	{
	}

	private void StartNewPath (Vector3 _startPos, float _startRoll)
	{
		if (this.pathController != null)
		{
			this.pathController.ReturnToPool();
		}

		this.pathController = this.pathPool.GetRandomObject().GetComponent<AIPathController>();
		this.pathController.RandomizeSize( this.pathScaleBounds.x, this.pathScaleBounds.y);
		this.pathController.SetPositionOfFirstPoint( _startPos, this.currentEuler.y);
		// Traversal aims at index 2 while the traverser starts at point 0, so paths need at least
		// three points.
		this.pathIndex = 2;
		this.pathTraverser.transform.position = this.pathController.points[0].position;
		Vector3 rot = this.pathController.points[0].rotation.eulerAngles;
		rot.z = _startRoll;
		this.pathTraverser.transform.rotation = Quaternion.Euler(rot);
		this.easingIn = false;
	}

	public void ResetElapsedTime ()
	{
		this.elapsedTime = 0f;
	}

	public void FlipPathDirection ()
	{
		this.pathController.transform.rotation *= Quaternion.Euler( 0f, 180f, 0f);
		this.easingIn = true;
	}

	public void SetPathScaleBounds (float _min, float _max)
	{
		this.pathScaleBounds.x = _min;
		this.pathScaleBounds.y = _max;
	}

	public void SetContinueOldPathFlag () {
		this.continueOldPathFlag = true;
	}
}
