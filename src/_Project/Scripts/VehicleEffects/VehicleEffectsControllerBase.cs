/*
 * Base for vehicle effect controllers: every effect hook is an empty virtual method for subclasses
 * to override, and it exposes the bullet speed read from the trail prefab.
 */
using UnityEngine;

public class VehicleEffectsControllerBase : MonoBehaviour 
{
    public GameObject bulletTrailPrefab;
    protected float bulletSpeed;

    protected virtual void Start()
    {
        // With no trail prefab the speed is 1; a subclass overriding Start must call base.Start or
        // bulletSpeed stays zero.
        bulletSpeed = (bulletTrailPrefab == null) ? 1.0f : bulletTrailPrefab.GetComponent<BulletTrailController>().speed;
    }

    public virtual void SpawnBulletTrail(Vector3 _pos, Vector3 _dir, bool _isTracer, bool _playCritical)
    {
        
    }

    public virtual void ResetAllEffects()
    {
        
    }

    public virtual void PlayOnHitEffect(Vector3 _hit, float _delay, Vector3 _normal)
    {
        
    }

    public virtual void PlayCrashEffect()
    {
        
    }
    
    public virtual void PlayDeathEffect()
    {
        
    }

    public virtual void AdjustHealthDisplayEffect(float _healthPercent)
    {
        
    }

    public virtual void PlayAirCrashEffect()
    {
        
    }

    public virtual void StartMuzzleFlash()
    {

    }

    public virtual void StopMuzzleFlash()
    {

    }
    public float GetBulletSpeed()
    {
        return bulletSpeed;
    }
}
