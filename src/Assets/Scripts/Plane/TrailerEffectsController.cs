/*
 * Drives the visual effects of a shooting plane. While firing is on, it spawns pooled bullet
 * trails from a spawn point at a fixed rate and runs a muzzle flash. It also replays hit particles
 * that other code queues with a delay: each hit waits in a list while Update counts its delay
 * down, then a pooled effect is spawned. Entering or leaving a trigger on layer 30 plays a puff
 * particle.
 */
using UnityEngine;

public class TrailerEffectsController : MonoBehaviour
{
    public GameObject bulletTrailPrefab;

    public ParticleSystem muzzleFlash;

    public int bulletsPerSecond = 6;

    public Transform bulletSpawnOrigin;

    public ObjectPool bulletTrailPool;

    public ParticleSystem cloudPoof;

    private bool isFiring;

    private float bulletInterval;

    private float timeSinceLastBullet;

    private System.Collections.Generic.List<HitEffectTicket> queuedHits;

    public GameObject onHitPrefab;

    private void Start()
    {
        // Seconds between trails, e.g. 6 per second gives about 0.167; a value of 0 yields float
        // infinity, so no trail ever spawns.
        bulletInterval = 1f / bulletsPerSecond;
        if (queuedHits == null)
        {
            queuedHits = new System.Collections.Generic.List<HitEffectTicket>();
        }
    }

    private void Update()
    {
        // Keeps counting while not firing, so the first trail after SetIsShooting(true) appears at
        // once if an interval has already passed; at most one trail spawns per frame.
        timeSinceLastBullet += Time.deltaTime;
        if (isFiring && timeSinceLastBullet >= bulletInterval)
        {
            GameObject bulletTrail = bulletTrailPool.GetObjectOfType(bulletTrailPrefab, true);
            bulletTrail.GetComponent<BulletTrailController>().SetUpTrail(bulletSpawnOrigin.forward, bulletSpawnOrigin.position);
            timeSinceLastBullet = 0f;
        }
        // Walks backwards so RemoveAt does not skip the next ticket.
        for (int i = queuedHits.Count - 1; i >= 0; i--)
        {
            queuedHits[i].delay -= Time.deltaTime;
            if (queuedHits[i].delay <= 0f)
            {
                GameObject hitEffect = bulletTrailPool.GetObjectOfType(onHitPrefab, true);
                hitEffect.transform.SetParent(base.transform);
                // Placed at 70% of the offset stored by PlayOnHitEffect, relative to this object's
                // current position; e.g. a hit 10 units ahead shows 7 units ahead.
                hitEffect.transform.position = base.transform.position + queuedHits[i].location;
                hitEffect.transform.up = queuedHits[i].normal;
                hitEffect.SetActive(true);
                hitEffect.GetComponent<ParticleSystem>().Play(false);
                queuedHits.RemoveAt(i);
            }
        }
    }

    public void SetIsShooting(bool _isShooting)
    {
        isFiring = _isShooting;
        if (isFiring)
        {
            muzzleFlash.Play();
        }
        else
        {
            muzzleFlash.Stop();
        }
    }

    public void PlayOnHitEffect(Vector3 _hit, float _delay, Vector3 _normal)
    {
        if (onHitPrefab != null)
        {
            HitEffectTicket item = new HitEffectTicket();
            // Created here too in case a hit is queued before Start runs.
            if (queuedHits == null)
            {
                queuedHits = new System.Collections.Generic.List<HitEffectTicket>();
            }
            item.normal = Vector3.Normalize(_hit - base.transform.position);
            item.location = (_hit - base.transform.position) * 0.7f;
            item.delay = _delay;
            queuedHits.Add(item);
        }
    }

    public void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == 30)
        {
            cloudPoof.Play(false);
        }
    }

    public void OnTriggerExit(Collider other)
    {
        if (other.gameObject.layer == 30)
        {
            cloudPoof.Play(false);
        }
    }
}
