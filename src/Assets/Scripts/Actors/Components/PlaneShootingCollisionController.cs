/*
 * Converts hit damage, which may be fractional, into whole-number damage on the health controller,
 * and plays hit effects on each hit.
 */
using UnityEngine;

public class PlaneShootingCollisionController : MonoBehaviour
{
    [HideInInspector] public HealthController healthController;
    [HideInInspector] public PlaneEffectsController effectsController;
    [HideInInspector] public VelocityController velocityController;
    [HideInInspector] public PlaneLeadingController leadController;

    [HideInInspector] public bool isPlayer;

    /// <summary>
    /// Damage below one point carried over between hits, so that small hits add up.
    /// </summary>
    float accumulatedDamage = 0.0f;

    void Start()
    {

    }

    void Update()
    {

    }

    public void Shoot(float _damage, GameObject _shooter, Vector3 _location, Vector3 _normal, float _delay)
    {
        accumulatedDamage += _damage;
        if(accumulatedDamage >= 1.0f)
        {
            // Only the whole part is dealt. For example, three hits of 0.4 reach 1.2, which deals
            // 1 and keeps 0.2.
            int damage = Mathf.FloorToInt(accumulatedDamage);
            accumulatedDamage -= damage;
            healthController.Damage(damage, _shooter, _location, _normal, _delay, true, false);
        }

        // Effects play even on hits that have not yet dealt any damage.
        if(effectsController != null)
        {
            effectsController.PlayDamageParticles();
            effectsController.PlayOnHitEffect(_location, _delay, _normal);
        }
    }
}
