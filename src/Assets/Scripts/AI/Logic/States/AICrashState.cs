/*
 * Puts the plane into a crash dive. On the first update after each activation it picks a random
 * pitch rate, yaw rate and nose-down threshold. Each frame it then adds pitch, yaw and the roll
 * rate from SetRollSpeed to the rotation's Euler angles.
 */
using UnityEngine;


public class AICrashState : AIStateBase
{
	bool setup;
	float xTarget;
	float rollSpeed;

	public override void CustomUpdate (float _deltaTime, ref AIPlaneParameters _parameters, ref PlaneParameters _planeParams, Transform _myTransform, ref Vector3 _position, ref Quaternion _rotation)
	{
		if (!setup)
		{
			this.currentInput.x = Random.Range(1.5f,3f);
			// Mathf.Sign returns 1 for zero, so the yaw direction is either sign and never zero.
			this.currentInput.y = Random.Range(1f,2f) * Mathf.Sign( Random.Range(-1f,1f) );
			this.xTarget = Random.Range(0.3f, 0.8f);

			this.setup = true;
		}

		// Pitch stops once forward·down reaches xTarget, while yaw and roll go on. For example,
		// 0.5 stops the nose 30 degrees below the horizon.
		if ( this.currentInput.x > 0f && Vector3.Dot( _myTransform.forward, -Vector3.up) >= this.xTarget)
		{
			this.currentInput.x = 0f;
		}



		Vector3 currentEuler = _rotation.eulerAngles;

		currentEuler.x += this.currentInput.x * _planeParams.turnSpeed * _deltaTime;
		currentEuler.y += this.currentInput.y * _planeParams.turnSpeed * _deltaTime;
		currentEuler.z += this.rollSpeed * _deltaTime;

		_rotation = Quaternion.Euler( currentEuler );
	}

	public override void OnActivated ()
	{
		base.OnActivated();

		this.setup = false;
	}

	public void SetRollSpeed (float _speed)
	{
		this.rollSpeed = _speed;
	}
}
