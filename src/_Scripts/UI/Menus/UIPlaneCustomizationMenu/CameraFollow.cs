using UnityEngine;

/// <summary>
/// Hangar camera: glides toward gameObjectToFollow and turns to look at gameObjectToLookat.
/// While rotate mode is on (the player drags over the plane) it orbits the look-at point by the drag's yaw.
/// Runs on unscaled time, as the menus do.
/// </summary>
public class CameraFollow : MonoBehaviour
{
	public GameObject gameObjectToFollow;
	public GameObject gameObjectToLookat;

	public float followSpeed = 3.0f;
	public float lookAtSpeed = 4.0f;
	public float lookAtAcceleration = 2.0f;
	public float snapLookAtSpeed = 20.0f;
	public float rotateDegreesPerPixel = 0.25f;

	private float currentLookAtSpeed;
	private bool isRotating;
	private float committedYaw;
	private float dragYaw;

	void LateUpdate ()
	{
		float deltaTime = Time.unscaledDeltaTime;

		// Ease the look-at speed up after a reset (a snap leaves it fast)
		if (currentLookAtSpeed < lookAtSpeed) {
			currentLookAtSpeed = Mathf.MoveTowards (currentLookAtSpeed, lookAtSpeed, lookAtAcceleration * deltaTime);
		}

		if (gameObjectToFollow != null) {
			Vector3 targetPosition = gameObjectToFollow.transform.position;

			// Orbit the follow point around the look-at point by the drag's yaw
			float yaw = committedYaw + dragYaw;
			if (gameObjectToLookat != null && yaw != 0.0f) {
				Vector3 pivot = gameObjectToLookat.transform.position;
				targetPosition = pivot + Quaternion.Euler (0.0f, yaw, 0.0f) * (targetPosition - pivot);
			}

			// Lerp by followSpeed * deltaTime closes that fraction of the gap each frame. At 3 and
			// 60 fps that is 5%.
			transform.position = Vector3.Lerp (transform.position, targetPosition, followSpeed * deltaTime);
		}

		if (gameObjectToLookat != null) {
			Vector3 lookDirection = gameObjectToLookat.transform.position - transform.position;
			// Skipped when the camera sits on its target, since LookRotation needs a non-zero
			// direction.
			if (lookDirection.sqrMagnitude > 0.0001f) {
				transform.rotation = Quaternion.Slerp (transform.rotation, Quaternion.LookRotation (lookDirection, Vector3.up), currentLookAtSpeed * deltaTime);
			}
		}
	}

	/// <summary>
	/// Restarts the slow look-at ease (the shown plane changed) and drops the orbit.
	/// </summary>
	public void ResetLookAtSpeed ()
	{
		// Zero speed plus the ease above makes the turn to a new plane start slow. At acceleration
		// 2 it reaches speed 4 after 2 seconds.
		currentLookAtSpeed = 0.0f;
		committedYaw = 0.0f;
		dragYaw = 0.0f;
	}

	/// <summary>
	/// Makes the camera turn to its look-at target quickly.
	/// </summary>
	public void SnapLookAtSpeed ()
	{
		currentLookAtSpeed = snapLookAtSpeed;
	}

	public void TurnOnCameraRotate ()
	{
		isRotating = true;
	}

	/// <summary>
	/// Ends the drag; the camera stays at the yaw it was dragged to.
	/// </summary>
	public void TurnOffCameraRotate ()
	{
		if (isRotating) {
			// Folds the drag into the committed yaw, so the next drag starts where this one left
			// off.
			committedYaw += dragYaw;
			dragYaw = 0.0f;
		}
		isRotating = false;
	}

	/// <summary>
	/// Sets the orbit of the current drag; the y of the offset is the drag distance in reference pixels.
	/// </summary>
	public void SetRotationOfCamera (Vector3 _eulerOffset)
	{
		if (isRotating) {
			// Assigned, not accumulated, so each call gives the whole drag. At 0.25 degrees per
			// pixel, a 200-pixel drag orbits 50 degrees.
			dragYaw = _eulerOffset.y * rotateDegreesPerPixel;
		}
	}
}
