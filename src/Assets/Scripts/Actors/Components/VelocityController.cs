using UnityEngine;

/// <summary>
/// Measures the world velocity of the plane (position change over time) for lead aiming and speed matching.
/// Planes move in FixedUpdate, so the change is measured once per physics step.
/// </summary>
public class VelocityController : MonoBehaviour
{
    private Vector3 lastPosition;
    private Vector3 currentVelocity;
    private bool hasLastPosition;

    void OnEnable()
    {
        //pooled planes are placed after they are enabled, so the first step after that only records the position
        hasLastPosition = false;
        currentVelocity = Vector3.zero;
    }

    void FixedUpdate()
    {
        Vector3 position = transform.position;

        if (hasLastPosition && Time.deltaTime > 0.0f)
        {
            currentVelocity = (position - lastPosition) * (1.0f / Time.deltaTime);
        }

        lastPosition = position;
        hasLastPosition = true;
    }

    /// <summary>
    /// The plane's world velocity in units per second.
    /// </summary>
    public Vector3 GetCurrentVelocity()
    {
        return currentVelocity;
    }
}
