/*
 * Keeps per-weapon ammo, reload and fire-rate state in the weapons array and resolves each shot as
 * a hit or a miss. Update advances reload timers and the time since the last shot.
 * AttemptShotWithOffset refuses shots while reloading, between bullets or during bullet time for
 * AI. Otherwise it decides a hit from crosshair lock (player) or a raycast (AI) plus an accuracy
 * roll, then applies damage with a critical multiplier and distance falloff to the target's
 * PlaneShootingCollisionController. curAmmoCount counts shots fired, not rounds left, so every
 * ammo getter subtracts it from clipSize. Start caches the effects and audio controllers that the
 * shooting path calls.
 */
using UnityEngine;

public class PlaneShootingController : MonoBehaviour
{
    [Header("Weapon Settings")]
    public PlaneWeaponInfo[] weapons;
    public LayerMask shootingLayer;
    public CrosshairController crosshairController;
    /// <summary>
    /// Static, so it is shared by every shooter; each Start overwrites it, and it is false when the
    /// Leadshot difficulty mod is active.
    /// </summary>
    private static bool aimShots;
    private VehicleEffectsControllerBase effectsController;
    private PlaneAudioController audioController;
    /// <summary>
    /// Set in Start from whether a PlayerInputController sits on the same object; it selects the
    /// crosshair path over the raycast path.
    /// </summary>
    private bool isPlayer = false;
    /// <summary>
    /// While set, every shot is critical and uses no ammo.
    /// </summary>
    private bool isCriticalBulletTime = false;
    /// <summary>
    /// While set, non-player shooters cannot fire.
    /// </summary>
    private bool isBulletTimeActive = false;

    private void Start()
    {
        effectsController = GetComponent<VehicleEffectsControllerBase>();
        audioController = GetComponent<PlaneAudioController>();
        isPlayer = GetComponent<PlayerInputController>() != null;
        aimShots = !GameSettings.Instance.IsDifficultyModActive(DifficultyModType.Leadshot);
        if (isPlayer && (crosshairController == null))
        {
            crosshairController = FindObjectOfType<CrosshairController>();
        }
    }

    private void Update()
    {
        for (int i = 0; i < weapons.Length; ++i)
        {
            if (weapons[i].isReloading)
            {
                weapons[i].elapsedReloadTime += Time.deltaTime;
                // A finished reload sets curAmmoCount back to 0, which means a full clip.
                if (weapons[i].elapsedReloadTime >= weapons[i].reloadDuration)
                {
                    weapons[i].curAmmoCount = 0;
                    weapons[i].isReloading = false;
                    audioController.StopReloadingSound();
                }
            }
            // Grows every frame and is compared with timeBetweenBullets to limit the fire rate.
            weapons[i].timeSinceLastShot += Time.deltaTime;
        }
    }

    public void SetBulletSpawnLocations(Transform[] _locations)
    {
        // Only the shorter of the two arrays' lengths is used; extra anchors or weapons are left
        // as they are.
        int count = Mathf.Min(weapons.Length, _locations.Length);
        for (int i = 0; i < count; ++i)
        {
            weapons[i].shootingAnchor = _locations[i];
        }
    }

    public string GetAmmoStringForWeapon(int _weaponIndex)
    {
        // Example: clipSize 30 with 12 shots fired gives "18/30".
        return (weapons[_weaponIndex].clipSize - weapons[_weaponIndex].curAmmoCount) + "/" + weapons[_weaponIndex].clipSize;
    }

    public float GetAmmoFillPercent(int _weaponIndex)
    {
        // The float cast prevents integer division; 18 of 30 left gives 0.6.
        return (float)(weapons[_weaponIndex].clipSize - weapons[_weaponIndex].curAmmoCount) / weapons[_weaponIndex].clipSize;
    }

    public int GetAmmoCount(int _weaponIndex)
    {
        return (weapons[_weaponIndex].clipSize - weapons[_weaponIndex].curAmmoCount);
    }

    public float GetReloadCompletion(int _weaponIndex)
    {
        return weapons[_weaponIndex].elapsedReloadTime / weapons[_weaponIndex].reloadDuration;
    }

    public bool AttemptShotWithOffset(Vector3 _offset, int _weaponIndex = 0)
    {
        // A shot is refused for AI during bullet time, while the weapon reloads, or before
        // timeBetweenBullets has passed.
        if (
            (!isPlayer && isBulletTimeActive)
            || weapons[_weaponIndex].isReloading
            || weapons[_weaponIndex].timeSinceLastShot < weapons[_weaponIndex].timeBetweenBullets
        )
        {
           
            // Stop muzzle flash if we are reloading
            
            if (weapons[_weaponIndex].isReloading)
            {
                effectsController.StopMuzzleFlash();
            }
            return false;
        }
        if(effectsController)
        {
            effectsController.StartMuzzleFlash();
        }
        // With a criticalShotChance of 0.1, about one shot in ten is critical.
        bool isCriticalShot = Random.Range(0.0f, 1.0f) < weapons[_weaponIndex].criticalShotChance;
        if (isCriticalBulletTime)
        {
            isCriticalShot = true;
        }
        Vector3 accuracySpread = Vector3.zero;
        // Critical shots fly with no spread.
        if (!isCriticalShot)
        {
            accuracySpread.x = Random.Range(-weapons[_weaponIndex].maxSpread, weapons[_weaponIndex].maxSpread);
            accuracySpread.y = Random.Range(-weapons[_weaponIndex].maxSpread, weapons[_weaponIndex].maxSpread);
            accuracySpread.z = Random.Range(-weapons[_weaponIndex].maxSpread, weapons[_weaponIndex].maxSpread);
        }

        RaycastHit hitInfo;
        bool hitSomething = false;
        Vector3 spreadDirection = accuracySpread;
        if (isPlayer && (crosshairController != null))
        {
            // A player hit needs a crosshair lock plus either a critical shot or a roll above
            // accuracy. With accuracy 0.3, a locked non-critical shot hits when the roll exceeds
            // 0.3, so about 70% of the time.
            hitSomething = crosshairController.IsLockedOnTarget() && (isCriticalShot || (Random.Range(0.0f, 1.0f) > weapons[_weaponIndex].accuracy));
            
            // The anchor position cancels out, so this is the anchor's normalized forward vector.
            spreadDirection = Vector3.Normalize(weapons[_weaponIndex].shootingAnchor.position + (weapons[_weaponIndex].shootingAnchor.forward * weapons[_weaponIndex].maxBulletTravelDistance) - weapons[_weaponIndex].shootingAnchor.position);
            // The player's hit data comes from the crosshair's last hit, not from a raycast here.
            hitInfo = crosshairController.GetLastShotHit();
            if (!hitSomething)
            {
                // Only misses get spread added, so the visible trail drifts off the line of aim.
                spreadDirection += accuracySpread;
            }
        }
        else
        {
            // The result is a direction from the anchor to a point maxBulletTravelDistance ahead
            // of the plane. _offset then biases it before it is normalized again.
            Vector3 targetPos = Vector3.Normalize(transform.position + (transform.forward * weapons[_weaponIndex].maxBulletTravelDistance) - weapons[_weaponIndex].shootingAnchor.position);
            spreadDirection = Vector3.Normalize(targetPos + _offset);
            // The raycast only sees shootingLayer within the maximum range, and even a ray hit
            // still needs the accuracy roll to count.
            if (Physics.Raycast(weapons[_weaponIndex].shootingAnchor.position, spreadDirection, out hitInfo, weapons[_weaponIndex].maxBulletTravelDistance, (int)shootingLayer))
            {
                hitSomething = Random.Range(0.0f, 1.0f) > weapons[_weaponIndex].accuracy;
            }
            if (!hitSomething)
            {
                spreadDirection += accuracySpread;
            }
        }
        // The range check also bounds crosshair hits, which are not range-limited by the raycast.
        if (hitSomething && (hitInfo.distance <= weapons[_weaponIndex].maxBulletTravelDistance))
        {
            float calculatedDamage = weapons[_weaponIndex].maxBulletDamage;
            if (isCriticalShot)
            {
                calculatedDamage *= weapons[_weaponIndex].criticalDamageMultiplier;
            }
            PlaneShootingCollisionController pscc = hitInfo.collider.gameObject.GetComponent<PlaneShootingCollisionController>();
            if (pscc != null)
            {
                // The player cannot damage a player-marked collider; AI can damage any.
                if (!isPlayer || !pscc.isPlayer)
                {
                    // Travel time is distance over bullet speed, e.g. 200 / 400 = 0.5 seconds, and
                    // is also passed on to Shoot.
                    float travelTime = hitInfo.distance / effectsController.GetBulletSpeed();
                    if (aimShots)
                    {
                        // The lead is the target's velocity times travel time, stretched to a
                        // magnitude of at least 1, and the trail is aimed at the hit point plus
                        // that lead.
                        Vector3 shotLead = pscc.velocityController.GetCurrentVelocity() * travelTime;
                        float newMag = Mathf.Max(shotLead.magnitude, 1.0f);
                        shotLead = Vector3.Normalize(shotLead) * newMag;
                        spreadDirection = (hitInfo.point + shotLead - weapons[_weaponIndex].shootingAnchor.position);
                    }
                    Vector3 hitPos = hitInfo.point;
                    // With the Leadshot mod active, the hit point is pulled back by the target's
                    // own lead offset.
                    if (!aimShots && (pscc.leadController != null))
                    {
                        hitPos -= pscc.leadController.GetCurrentLead();
                    }

                    // bullet damage falloff based on distance
                    if (!isPlayer || !TimeManager.Instance.IsInBulletTime())
                    {
                        // Damage falls off only beyond idealBulletTravelDistance, and the curve is
                        // sampled at the fraction of the remaining range. With ideal 100, max 300
                        // and a hit at 200, the curve is evaluated at 0.5. Player shots in bullet
                        // time skip the falloff.
                        float falloffDistance = Mathf.Max(0.0f, Vector3.Distance(weapons[_weaponIndex].shootingAnchor.position, hitPos) - weapons[_weaponIndex].idealBulletTravelDistance);
                        calculatedDamage *= weapons[_weaponIndex].bulletDamageFalloffCurve.Evaluate(falloffDistance / (weapons[_weaponIndex].maxBulletTravelDistance - weapons[_weaponIndex].idealBulletTravelDistance));
                    }

                    pscc.Shoot(calculatedDamage, gameObject, hitPos, hitInfo.normal, travelTime);
                    if (audioController != null)
                    {
                        audioController.PlayEnemyHitSound();
                    }
                }
            }
        }
        // Critical bullet time shots consume no ammo.
        if (!isCriticalBulletTime)
        {
            weapons[_weaponIndex].curAmmoCount++;
            if (weapons[_weaponIndex].curAmmoCount >= weapons[_weaponIndex].clipSize)
            {
                 // An empty clip starts a reload, and the muzzle flash stops with it.
                 Reload(_weaponIndex);
                 effectsController.StopMuzzleFlash();
            }
        }
        audioController.PlayShootSound();
        if(effectsController)
        {
            effectsController.SpawnBulletTrail(weapons[_weaponIndex].shootingAnchor.position, spreadDirection, isCriticalShot, isCriticalShot && hitSomething);
        }

        // Restarts the fire-rate timer used by the refusal check above.
        weapons[_weaponIndex].timeSinceLastShot = 0.0f;
        return true;
    }

    public bool AttemptShot(int _weaponIndex = 0)
    {
        return AttemptShotWithOffset(Vector3.zero, _weaponIndex);
    }

    public void Reload(int _weaponIndex)
    {
        // A reload only starts when at least one shot has been fired and no reload is running. The
        // ammo itself is refilled later by Update once reloadDuration has elapsed.
        if(!weapons[_weaponIndex].isReloading && weapons[_weaponIndex].curAmmoCount > 0)
        {
            audioController.PlayReloadingSound();
            weapons[_weaponIndex].isReloading = true;
            weapons[_weaponIndex].elapsedReloadTime = 0.0f;
        }
    }

    public void QuickReloadWeapon(int _weaponIndex)
    {
        // Refills the clip at once, with no reload timer.
        weapons[_weaponIndex].curAmmoCount = 0;
        weapons[_weaponIndex].isReloading = false;
    }

    public void ResetWeapons()
    {
        // Puts every weapon back to a full clip with no reload in progress.
        for (int i = 0; i < weapons.Length; ++i)
        {
            weapons[i].isReloading = false;
            weapons[i].elapsedReloadTime = 0.0f;
            weapons[i].curAmmoCount = 0;
            audioController.StopReloadingSound();
        }
    }
    public void SetIsCriticalBulletTime(bool isBulletTime)
    {
        isCriticalBulletTime = isBulletTime;
    }
    public void SetBulletTimeShooting(bool IsBulletTimeActive)
    {
        isBulletTimeActive = IsBulletTimeActive;
    }   
}
