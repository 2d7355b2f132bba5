using UnityEngine;

/// <summary>
/// Controls the position of the plane colliders.
/// </summary>
public class PlaneLeadingController : MonoBehaviour
{

    [HideInInspector]
    public Transform colliderTransform;
    [HideInInspector]
    public Transform planePropTransform;
    [HideInInspector]
    public Transform playerTransform;
    [HideInInspector]
    public float bulletSpeedInv;

    private VelocityController velocityController;
    private Vector3 currentLead;
    private float bulletTimeMod;

    void Start()
    {
        velocityController = GetComponent<VelocityController>();
    }

    void LateUpdate()
    {
        PositionCollider();
    }


    /// <summary>
    /// Centralises the leading code, so multiple bullets may use it.
    /// Alters the Bullet_Collider_Prefab heirarchy so that the colliders position in world space is adjusted.
    /// </summary>
    public void PositionCollider()
    {
        if (colliderTransform != null)
        {
            float timeToHit = Vector3.Distance(planePropTransform.position, playerTransform.position) * bulletSpeedInv;

            currentLead = velocityController.GetCurrentVelocity() * timeToHit * bulletTimeMod;

            colliderTransform.position = planePropTransform.position + currentLead;
        }

    }

    /// <summary>
    /// Gets the current lead of the collider(s)
    /// </summary>
    /// <returns>The current lead.</returns>
    public Vector3 GetCurrentLead()
    {
        return currentLead;
    }


    /// <summary>
    /// Sets the bullet time mod. With this, the game will slow down shots and predictions for the collider
    /// corresponding to the game speed.
    /// </summary>
    /// <param name="_mod">Modifier (0-1)</param>
    public void SetBulletTimeMod(float _mod)
    {
        bulletTimeMod = 1.0f / _mod;
    }
}
