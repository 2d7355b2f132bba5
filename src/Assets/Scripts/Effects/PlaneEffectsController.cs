using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// A queued on-hit effect. Update counts delay down and spawns the effect at location, an offset
/// from the plane's position.
/// </summary>
public class HitEffectTicket{

    public Vector3 location;
    public float delay;
    public Vector3 normal;

}

/// <summary>
/// Handles the instantiation and control of plane particle effects and additional objects.
/// </summary>
public class PlaneEffectsController : VehicleEffectsControllerBase
{

    #region PUBLIC_VARIABLES

    [HideInInspector]
    public ObjectPool objectPool;

    public GameObject defaultEngineParticlesPrefab;
    public GameObject halfDamagedEngineParticlesPrefab;
    public GameObject deadEngineParticlesPrefab;
    public GameObject cloudBurstPrefab;

    public GameObject wingTrailPrefab;
    [Tooltip("Angle of roll (degrees) the wing trail first appears at.")]
    public float wingTrailMinAngle;
    [Tooltip("Angle of roll (degrees) the wing trail maxes out at.")]
    public float wingTrailMaxAngle;

    public GameObject propObjectPrefab;
    public GameObject pilotObjectPrefab;

	public Texture2D britishPilotTexture;
	public Texture2D germanPilotTexture;

    public float halfDamagedDisplayPercent = 0.5f;

    public GameObject muzzleFlashPrefab;
    public Animator criticalHitAnimator;
    public GameObject bulletTracerPrefab;
    public ParticleSystem damageParticles;

    public GameObject onHitPrefab;

    public Material[] damageMaterials;

    public GameObject crashExplosionPrefab;
    public GameObject airCrashExplosionPrefab;
    public GameObject[] deathEffects;

    [HideInInspector]
    public Animator deathAnimator;
    [HideInInspector]
    public Renderer defaultRenderer;

    public GameObject[] enableOnDeath;
    public GameObject[] disableOnDeath;
    [HideInInspector]
    public bool[] disableOnDeathDefaultState;
    [HideInInspector]
    public GameObject stickyAimCollider;

    public DeathAnimationData[] deathAnimations;

    [Range(0.0f, 1.0f)]
    public float chanceOfDeathEffect;
    [Range(0.0f, 1.0f)]
    public float chanceOfDeathAnimation;
    #endregion

    #region PRIVATE_VARIABLES

    GameObject defaultEngineParticles;
    
    ManualParticleController halfDamagedEngineParticles;
    /// <summary>
    /// Kept alongside the controller so the object can be returned to the pool.
    /// </summary>
    PooledObject halfDamagePooled;
    List<HitEffectTicket> queuedHits;

    GameObject deadEngineParticles;
    PooledObject deadEnginePooled;

    ParticleSystem cloudBurstParticles;
    
    SmokeFadeController smokeFadeController;

    TrailRenderer[] wingTrails;

    Color wingTrailStartColour;
    Color wingTrailEndColour;
    Material wingTrailMaterial;

    GameObject trailObject;

    ManualParticleController muzzleFlashParticles;

    ParticleSystem activeDeathEffect;

    /// <summary>
    /// Static, so the lookup is done once and shared by every plane.
    /// </summary>
    static TimeManager timeManager;
    AIPlaneEntity aiController;
    static LevelManager levelManager;
    static SetMissionTeam missionSettings;

    #endregion

    protected override void Start()
    {
        base.Start();

        // PlayOnHitEffect may already have created the list before Start ran.
        if (queuedHits == null)
        {
            queuedHits = new List<HitEffectTicket>();
        }

        if (timeManager == null)
        {
            timeManager = TimeManager.Instance;
        }

        if (levelManager == null)
        {
            levelManager = LevelManager.Instance;
        }

        if (missionSettings == null)
        {
            missionSettings = FindObjectOfType<SetMissionTeam>();
        }

        aiController = GetComponent<AIPlaneEntity>();

        InstantiateSmokeEffects();
    }


    void Update(){

        // Walk backwards because RemoveAt(i) shifts later entries down; a forward loop would skip
        // the ticket after each one removed.
        for (int i = queuedHits.Count - 1; i >= 0; i--)
        {
            queuedHits[i].delay -= Time.deltaTime;
            if (queuedHits[i].delay <= 0)
            {
                GameObject hitEffect = objectPool.GetObjectOfType(onHitPrefab, true);
                hitEffect.transform.SetParent(this.transform);
                hitEffect.transform.position = this.transform.position + queuedHits[i].location;
                // Points the effect's up axis along the stored outward direction.
                hitEffect.transform.up = queuedHits[i].normal;
                hitEffect.SetActive(true);
                hitEffect.GetComponent<ParticleSystem>().Play(false);
                queuedHits.RemoveAt(i);
            }
        }

        //reclaims the dead looping particles once they have finished if we have running looping particles (smoke)
        if (deadEngineParticles != null && halfDamagedEngineParticles != null && halfDamagedEngineParticles.systems[0].particleCount == 0)
        {
            // Dropped only once the dead-engine smoke has taken over and the first half-damage
            // system has no live particles left. The pooled handle, controller and fade controller
            // are cleared together, so AdjustHealthDisplayEffect can fetch a fresh set later.
            halfDamagePooled.ReturnToPool();
            halfDamagePooled = null;
            halfDamagedEngineParticles = null;
            smokeFadeController = null;
        }
    }


    /// <summary>
    /// Instantiates the smoke based effects. Will check if the particles already exist, or if we are in the menu.
    /// Called in Start();
    /// </summary>
    void InstantiateSmokeEffects()
    {
        if (levelManager == null)
        {
            levelManager = LevelManager.Instance;
        }

        //smoke effects - load in if in menu, or if no instance exists (and we can)
        if ((levelManager.isInMenu() || defaultEngineParticles == null) && defaultEngineParticlesPrefab != null)
        {
            //normal engine particles
            if (defaultEngineParticles != null) { Destroy(defaultEngineParticles); }
            // In the menu the particles are rebuilt on every call and the old instance destroyed.
            // Elsewhere they are created only once.
            defaultEngineParticles = Instantiate(defaultEngineParticlesPrefab);
            defaultEngineParticles.transform.SetParent(this.transform);
            defaultEngineParticles.transform.localPosition = Vector3.zero;
            defaultEngineParticles.SetActive(true);
        }

        if ((levelManager.isInMenu() || cloudBurstParticles == null) && cloudBurstPrefab != null)
        {
            if (cloudBurstParticles != null) { Destroy(cloudBurstParticles.gameObject); }
            cloudBurstParticles = Instantiate(cloudBurstPrefab).GetComponent<ParticleSystem>();
            cloudBurstParticles.GetComponent<ParticleBurstSetMaterial>().Setup();
            cloudBurstParticles.transform.SetParent(this.transform);
            // Stopped right away so the burst only shows when PlayCloudBurst is called.
            cloudBurstParticles.Stop(false);
        }
    }

    /// <summary>
    /// Takes back the effects that were parented to pilots when the player died.
    /// Called when the player is reset (PlaneManager)
    /// </summary>
    public void ReclaimEffects()
    {
        if (defaultEngineParticles != null)
        {
            defaultEngineParticles.transform.SetParent(transform);
        }
        if (cloudBurstParticles != null)
        {
            cloudBurstParticles.transform.SetParent(transform);
        }
        if (muzzleFlashParticles != null)
        {
            muzzleFlashParticles.transform.SetParent(transform);
        }
		if (activeDeathEffect != null) {
			// The reference is left set here; ResetAllEffects clears it.
			activeDeathEffect.GetComponent<PooledObject>().ReturnToPool();
		}
    }

    /// <summary>
    /// Hides the wing trails.
    /// </summary>
    public void HideEffects()
    {
        // Requires SetWingTrailLocations to have filled wingTrails.
        for (int i = 0; i < wingTrails.Length; i++)
        {
            wingTrails[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the location of the wing trail, also sets the colours to the wing material for lerping later.
    /// </summary>
    /// <param name="_targets">Wing trails.</param>
    public void SetWingTrailLocations(Transform[] _targets)
    {
        // The array is replaced on each call; earlier trail renderers are no longer tracked.
        wingTrails = new TrailRenderer[_targets.Length];

        for (int i = 0; i < wingTrails.Length; i++)
        {
            wingTrails[i] = _targets[i].GetChild(0).GetComponent<TrailRenderer>();
            if (i == 0)
            {
                // Renderer.materials returns an instance for this renderer. The other trails share
                // that one instance, so a single SetColor fades every trail together.
                wingTrailMaterial = wingTrails[0].materials[0];
            }
            else
            {
                wingTrails[i].sharedMaterial = wingTrailMaterial;
            }

            wingTrails[i].gameObject.SetActive(false);
        }

        // With no targets wingTrailMaterial is never set, and SetWingTrailAlpha then does nothing.
        if (wingTrails.Length > 0 && wingTrails[0] != null)
        {
            wingTrailStartColour = wingTrailMaterial.GetColor("_TintColor");
            wingTrailEndColour = wingTrailStartColour;
            // The end colour is the start colour with zero alpha, so the lerp fades alpha only.
            wingTrailEndColour.a = 0;

            SetWingTrailAlpha(0);
        }
    }

    /// <summary>
    /// Trail that lerps between (Usualy exhaust Trail Blackish GreenSmoke)
    /// </summary>
    /// <param name="_target">Target Position of Object</param>
    /// <param name="ObjectToApply">Trail Prefab</param>
    public void SetTrailLocation(Transform _target, Object ObjectToApply)
    {
        trailObject = Instantiate(ObjectToApply) as GameObject;
        trailObject.gameObject.transform.SetParent(_target);
        trailObject.gameObject.transform.localPosition = Vector3.zero;
        trailObject.gameObject.transform.localRotation = Quaternion.Euler(new Vector3(0, 270, 0));
    }

    /// <summary>
    /// Sets the prop objects positions in the planes propeller
    /// </summary>
    /// <param name="_targets">Propeller prop positions</param>
    public void SetPropObjectLocations(Transform[] _targets)
    {
        if (propObjectPrefab != null)
        {
            for (int i = 0; i < _targets.Length; i++)
            {
                // This returns from the whole method, so one occupied target skips all later ones
                // too. It keeps repeat calls from stacking duplicate props.
                if (_targets[i].transform.childCount != 0)
                {
                    return;
                }


                GameObject newObj = Instantiate(propObjectPrefab);
                newObj.transform.SetParent(_targets[i]);
                newObj.transform.localPosition = Vector3.zero;
                newObj.transform.localRotation = Quaternion.identity;
                newObj.transform.localScale = new Vector3(1, 1, 1);
            }
        }
    }

    /// <summary>
    /// Sets the parent location of the pilot object.
    /// </summary>
    /// <param name="_target">Pilot Transform</param>
    /// <param name="_isAlly">If set to <c>true</c> _is ally. (To determine pilot texture)</param>
    public GameObject SetPilotLocation(Transform _target, bool _isAlly)
    {
        if (pilotObjectPrefab != null)
        {
            //do not set if parented already.
            if (_target.transform.childCount != 0)
            {
                return null;
            }

            GameObject pilotObj = Instantiate(pilotObjectPrefab);
            pilotObj.gameObject.transform.SetParent(_target);
            pilotObj.gameObject.transform.localPosition = Vector3.zero;
            pilotObj.gameObject.transform.localRotation = Quaternion.identity;

            //get the mission state
            if (missionSettings == null)
            {
                // This may run before Start has looked the settings up.
                missionSettings = FindObjectOfType<SetMissionTeam>();
            }

            // British texture for an ally in a British mission or an enemy in a German mission.
            // Every other combination, including any other mission state, gets German.
            if (((missionSettings.missionState == SetMissionTeam.MissionTeamState.BritishMission) && _isAlly == true)
                || (missionSettings.missionState == SetMissionTeam.MissionTeamState.GermanMission) && _isAlly == false)
            {
                pilotObj.GetComponent<PilotTextureSwapper>().ChangeToBritish();
            } else
            {
                pilotObj.GetComponent<PilotTextureSwapper>().ChangeToGerman();
            }
                
            return pilotObj;
        }

        return null;
    }

    /// <summary>
    /// Sets the plane muzzle flash location.
    /// </summary>
    /// <param name="_target">Transform to position to.</param>
    public void SetMuzzleFlashLocation(Transform _target)
    {
        if (muzzleFlashPrefab != null)
        {
            // Created once and reused; later calls only move it.
            if (muzzleFlashParticles == null)
            {
                muzzleFlashParticles = Instantiate(muzzleFlashPrefab).GetComponent<ManualParticleController>();
            }

            muzzleFlashParticles.gameObject.transform.SetParent(_target);
            muzzleFlashParticles.gameObject.transform.localPosition = Vector3.zero;
            muzzleFlashParticles.gameObject.transform.localRotation = Quaternion.identity;

            StopMuzzleFlash();
        }
    }

    /// <summary>
    /// Sets the engine effect locations. If they already exist, they will simply be moved to the new target.
    ///Clouds for the engine burst when entering/exiting cloud will also be moved.
    ///Will check if the particles already exist, or if we are in the menu.
    /// </summary>
    /// <param name="_target">Transform to position to.</param>
    public void SetEngineEffectsLocation(Transform _target)
    {
        // Run first so the particles exist (or are rebuilt in the menu) before being moved.
        InstantiateSmokeEffects();

        if (defaultEngineParticles != null)
        {
            defaultEngineParticles.transform.SetParent(_target);
            defaultEngineParticles.transform.localPosition = Vector3.zero;
            defaultEngineParticles.transform.localRotation = Quaternion.identity;
        }

        //clouds for the engine burst when entering/exiting cloud
        if (cloudBurstParticles != null)
        {
            cloudBurstParticles.transform.SetParent(_target);
            cloudBurstParticles.transform.localPosition = Vector3.zero;
            cloudBurstParticles.transform.localRotation = Quaternion.identity;
        }
        
    }

    /// <summary>
    /// Sets the bullet time mod for the plane death animations.
    /// </summary>
    /// <param name="_mod">Modifier.</param>
    public void SetBulletTimeMod(float _mod)
    {
        // Only applied once the animator is initialized.
        if (deathAnimator != null && deathAnimator.isInitialized)
        {
            deathAnimator.SetFloat("SpeedMod", _mod);
        }
    }

    /// <summary>
    /// Resets all the effects to the start setting. Called on entering no health.
    /// </summary>
    public override void ResetAllEffects()
    {
        //setting our smoke effects back, and retrieving our dead effects.
        if (defaultEngineParticles != null)
        {
            defaultEngineParticles.SetActive(true);
        }
		if (cloudBurstParticles != null) {
			cloudBurstParticles.Stop(false);
		}

		if (halfDamagePooled != null) {
			halfDamagePooled.ReturnToPool();
		}
        if (deadEnginePooled != null)
        {
            deadEnginePooled.ReturnToPool();
        }

        //return the final death effect to the pool if it exists
        if (activeDeathEffect != null)
        {
            activeDeathEffect.GetComponent<PooledObject>().ReturnToPool();
        }
        // Every reference is cleared after returning objects to the pool, so later calls never
        // touch objects the pool may hand out again.
        halfDamagePooled = null; halfDamagedEngineParticles = null; deadEnginePooled = null; deadEngineParticles = null; activeDeathEffect = null; smokeFadeController = null;

        //reset our damage materials
        if (damageMaterials != null)
        {
            for (int i = 0; i < damageMaterials.Length; i++)
            {
                damageMaterials[i].SetFloat("_Cutoff", 0.0f);
            }
        }

        //objects that will be active in the dead animated plane
        for (int i = 0; i < enableOnDeath.Length; i++)
        {
            enableOnDeath[i].SetActive(false);
        }

        //objects that will be dissabled in the dead animated plane
        for (int i = 0; i < disableOnDeath.Length; i++)
        {
            // disableOnDeathDefaultState is read by the same index, so it must be at least as long
            // as disableOnDeath.
            disableOnDeath[i].SetActive(disableOnDeathDefaultState[i]);
        }

        //sticky aim collider for the death plane that is no longer needed.
        if (stickyAimCollider != null)
        {
            stickyAimCollider.SetActive(true);
        }

        StopMuzzleFlash();

        SetWingTrailAlpha(0);
    }

    /// <summary>
    /// Plays the crash effect.
    /// </summary>
    public override void PlayCrashEffect()
    {
        if (crashExplosionPrefab != null)
        {
            GameObject crashEffect = objectPool.GetObjectOfType(crashExplosionPrefab, true);
            // Unparented so the explosion stays at the crash point instead of moving with the
            // plane.
            crashEffect.transform.parent = null;
            crashEffect.transform.position = this.transform.position;
        }
    }

    /// <summary>
    /// Plays the air crash effect.
    /// </summary>
    public override void PlayAirCrashEffect()
    {
        //air explosion effect
        if (airCrashExplosionPrefab != null)
        {
            GameObject airCrashEffect = objectPool.GetObjectOfType(airCrashExplosionPrefab, true);
            airCrashEffect.transform.parent = null;
            // Placed 1.5 units ahead of the engine particles, so defaultEngineParticles must
            // exist.
            airCrashEffect.transform.position = defaultEngineParticles.transform.position + (this.transform.forward * 1.5f);
        }
    }

    /// <summary>
    /// Plays the effects necessary if the plane was destroyed by ground fire. Spawns AirCrash and engine effects (as defined in inspector)
    /// and animation. Also removes sticky aim collider.
    /// </summary>
    public override void PlayDeathEffect()
    {
        //disable sticky aim collider
        if (stickyAimCollider != null)
        {
            stickyAimCollider.SetActive(false);
        }

        //dissable our active engine effects
        if (defaultEngineParticles != null)
        {
            defaultEngineParticles.SetActive(false);

        }
		// Placed under the same parent as the default engine particles, so defaultEngineParticles
		// and its parent must exist here even though they were just deactivated.
		deadEngineParticles = objectPool.GetObjectOfType (deadEngineParticlesPrefab, true);
		deadEngineParticles.transform.SetParent (defaultEngineParticles.transform.parent);
        deadEngineParticles.transform.localPosition = Vector3.zero;
        deadEngineParticles.transform.localRotation = Quaternion.identity;
        deadEnginePooled = deadEngineParticles.GetComponent<PooledObject>();

        SmokeFadeController sfc = deadEngineParticles.GetComponent<SmokeFadeController>();

        // The dead smoke starts from the half-damage smoke's current colour. This relies on
        // smokeFadeController having been set by AdjustHealthDisplayEffect earlier.
        sfc.SetCurrentColour(smokeFadeController.GetCurrentValue(), 1);

        if (halfDamagedEngineParticles != null)
        {
            // Only stopped, not returned to the pool, so existing smoke can fade out; Update
            // returns it once its particles reach zero, now that deadEngineParticles is set.
            halfDamagedEngineParticles.StopSystems();
        }

        //set any active dead effects back to active
        if (deadEngineParticles != null)
        {
            deadEngineParticles.SetActive(true);
        }

        PlayAirCrashEffect();

        //if the bullettime system is active we play death effects and animations, otherwise it is based on a probability system defined in the inspector
        if ((timeManager.IsInBulletTime() || Random.Range(0f, 1f) <= chanceOfDeathEffect) && deathEffects.Length > 0)
        {
            //death particle effect
            int i = Random.Range(0, deathEffects.Length);
            // The int overload of Random.Range excludes the max, so i stays within deathEffects.
            // The float roll above includes 1, so a chance of 1 always passes.
            activeDeathEffect = objectPool.GetObjectOfType(deathEffects[i],true).GetComponent<ParticleSystem>();
            activeDeathEffect.transform.SetParent(defaultEngineParticles.transform.parent);
            activeDeathEffect.transform.localPosition = Vector3.zero;
            // Uses the prefab's own rotation as the local rotation under the engine parent.
            activeDeathEffect.transform.localRotation = deathEffects[i].transform.rotation;
            activeDeathEffect.Play(false);
        }


        // Bullet time forces the animation regardless of chanceOfDeathAnimation.
        if ((timeManager.IsInBulletTime() || Random.Range(0f, 1f) <= chanceOfDeathAnimation) && deathAnimations.Length > 0 && deathAnimator != null)
        {
            //death rotation animation
            int randomRotationAnim = Random.Range(0, deathAnimations.Length);
            deathAnimator.Play(deathAnimations[randomRotationAnim].animStateName);

            //we need to pair it with an unmodifiable rotation because of the modifiable rotation we use on the model.
            if (aiController != null)
            {
                // The sign picks a random roll direction; Mathf.Sign returns 1 for 0.
                aiController.SetCrashRollSpeed( deathAnimations[randomRotationAnim].rollSpeed * Mathf.Sign(Random.Range(-1.0f, 1.0f)));
            }
        }
        //enable specific effects that should be shown only on the dead plane
        for (int i = 0; i < enableOnDeath.Length; i++)
        {
            enableOnDeath[i].SetActive(true);
        }
        //disable specific effects that should be hidden on the dead plane
        for (int i = 0; i < disableOnDeath.Length; i++)
        {
            disableOnDeath[i].SetActive(false);
        }
    }

    /// <summary>
    /// Adjusts the damage display at a lower health - swaps particles, adjusts materials etc.
    /// smokefadecontroller alters the colour of any looping smoke particles. If it already exists, we lerp, otherwise we update its colour depending on how much damage we have taken.
    /// </summary>
    /// <param name="_healthPercent">Health percent.</param>
    public override void AdjustHealthDisplayEffect(float _healthPercent)
    {
		//this will instantiate our half damaged particles if we dont have any - as long as we arent dead or in the menu(ie not activating them every time we drop to half damage)
		if (_healthPercent >= halfDamagedDisplayPercent && halfDamagedEngineParticles == null)
        {
			halfDamagedEngineParticles = objectPool.GetObjectOfType(halfDamagedEngineParticlesPrefab, true).GetComponent<ManualParticleController>();
			halfDamagedEngineParticles.transform.SetParent(defaultEngineParticles.transform.parent);
			halfDamagedEngineParticles.transform.localPosition = Vector3.zero;
			halfDamagedEngineParticles.transform.localRotation = Quaternion.identity;
			halfDamagedEngineParticles.gameObject.SetActive(true);

            //Resume Particle Systems
            halfDamagedEngineParticles.PlaySystems(); 
            
            halfDamagePooled = halfDamagedEngineParticles.GetComponent<PooledObject>();
            
            smokeFadeController = halfDamagedEngineParticles.GetComponent<SmokeFadeController>();

            // Hidden while the half-damage smoke replaces it.
            defaultEngineParticles.SetActive(false);


        } else if (smokeFadeController != null && _healthPercent >= halfDamagedDisplayPercent && halfDamagedEngineParticles.gameObject.activeSelf)
        {            
            //lerp between colours.
            smokeFadeController.LerpColours((_healthPercent - halfDamagedDisplayPercent) / (0.95f - halfDamagedDisplayPercent));
        }

        //adjusts damage materials to run from half health to zero - this adjusts the amount that the shader distords along a world space noise seen by the player as material changes.
		if (damageMaterials != null)
        {
			for (int i = 0; i < damageMaterials.Length; i++)
			{
				if (damageMaterials[i] != null)
				{
					// Cutoff follows the input but is capped at 0.9: an input of 0.3 sets 0.3, and
					// 0.95 sets 0.9.
					damageMaterials[i].SetFloat ("_Cutoff", Mathf.Min(_healthPercent, 0.9f));
				}
			}
		}
    }

    /// <summary>
    /// Plays the on hit effect (spawns prefab at intersection of bullet trace)
    /// </summary>
    /// <param name="_hit">Location to display at</param>
    /// <param name="_delay">Delay to display at (based on distance from camer to prevent phasing effects)</param>
    /// <param name="_normal">Show the normal of where it was hit (in the case of ricochets)</param>
    public override void PlayOnHitEffect(Vector3 _hit, float _delay, Vector3 _normal)
    {
        if (onHitPrefab != null)
        {
            HitEffectTicket newTicket = new HitEffectTicket();
            if(queuedHits == null)
            {
                queuedHits = new List<HitEffectTicket>();
            }

            // The normal points outward from the plane's centre through the hit point.
            // Vector3.Normalize gives a zero vector when the hit is at the centre.
            newTicket.normal =Vector3.Normalize( _hit - transform.position);
            // Stored as an offset from the plane, not a world point, so the effect follows the
            // plane during the delay. It is pulled 70% of the way out from the centre: a hit 10
            // units away spawns 7 units out.
            newTicket.location = (_hit - transform.position) * 0.7f;
            newTicket.delay = _delay;

            queuedHits.Add(newTicket);

        }
    }

    /// <summary>
    /// Spawns the bullet trail prefab. Adjust on distance so first person ones appear as a critical hit instead of a trail.
    /// </summary>
    /// <param name="_position">Position in world space</param>
    /// <param name="_direction">Direction the bullet will travel.</param>
    /// <param name="_isTracer">Supports turning whether or not this shot was a tracer bullet.</param>
    /// <param name="_displayCritical">Will show the critical hit animation still if in first person.</param>
    public override void SpawnBulletTrail(Vector3 _position, Vector3 _direction, bool _isTracer, bool _displayCritical)
    {
        //we check whether we need to display a critical first
        if (_isTracer && bulletTracerPrefab != null && timeManager.IsInBulletTime())
        {
            //in bullettime we use super fast bullets as pooled objects
            GameObject bulletTrace = objectPool.GetObjectOfType(bulletTracerPrefab, true);
            // Branch order matters: a tracer in bullet time always uses the pooled tracer, even
            // when a critical could show. Non-tracers always fall through to the plain trail.
            bulletTrace.GetComponent<BulletTrailController>().SetUpTrail(_direction, _position);
        } else if (_isTracer && criticalHitAnimator != null && _displayCritical)
        {
            //we show the critical hit animation
            criticalHitAnimator.Play("CriticalHit");
        } else if (bulletTrailPrefab != null)
        {
            //otherwise we spawn a bullet trail
            GameObject bulletTrace = objectPool.GetObjectOfType(bulletTrailPrefab, true);
            bulletTrace.GetComponent<BulletTrailController>().SetUpTrail(_direction, _position);
        }
    }

    /// <summary>
    /// Gets the speed of the bullets that this plane shoots in metres per second.
    /// </summary>
    /// <returns>The shot speed.</returns>
    public float GetShotSpeed()
    {
        return bulletSpeed;
    }

    /// <summary>
    /// Restarts the damage particles.
    /// </summary>
    public void PlayDamageParticles()
    {
        if (damageParticles != null)
        {
            // Stop before Play so the system restarts from the beginning even if it is already
            // playing.
            damageParticles.Stop();
            damageParticles.Play();
        }
    }

    /// <summary>
    /// Plays the cloud burst (used when entering/exiting cloud)
    /// </summary>
    public void PlayCloudBurst()
    {
        if (cloudBurstParticles != null)
        {
            // Restarted for the same reason as the damage particles, so every cloud crossing shows
            // a full burst.
            cloudBurstParticles.Stop(false);
            cloudBurstParticles.Play(false);
        }
    }

    /// <summary>
    /// Starts the muzzle flash particles.
    /// </summary>
    public override void StartMuzzleFlash()
    {
        if (muzzleFlashParticles != null && !muzzleFlashParticles.isPlaying)
        {
            muzzleFlashParticles.gameObject.SetActive(true);
            muzzleFlashParticles.PlaySystems();
        }
    }

    /// <summary>
    /// Stops the muzzle flash particles.
    /// </summary>
    public override void StopMuzzleFlash()
    {
        if (muzzleFlashParticles != null && muzzleFlashParticles.isPlaying)
        {
            // Deactivating the object hides the flash. StartMuzzleFlash reactivates it before
            // playing.
            muzzleFlashParticles.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Lerps the fade of the wing trail 0-1
    /// </summary>
    /// <param name="_lerp">Lerp.</param>
    public void SetWingTrailAlpha(float _lerp)
    {
        if (wingTrailMaterial != null)
        {
            // Values at or below 0.01 hide the trails rather than drawing them almost transparent.
            // The material keeps its last colour.
            if (_lerp <= 0.01f)
            {
                for (int i = 0; i < wingTrails.Length; i++)
                {
                    wingTrails[i].gameObject.SetActive(false);
                }
                return;

            }
            else
            {

                // 0 gives the transparent end colour and 1 the full start colour; 0.5 gives half
                // the start alpha.
                wingTrailMaterial.SetColor("_TintColor", Color.Lerp(wingTrailEndColour, wingTrailStartColour, _lerp));

                // Only the first trail is checked because this class always toggles all trails
                // together.
                if (!wingTrails[0].gameObject.activeSelf)
                {
                    for (int i = 0; i < wingTrails.Length; i++)
                    {
                        wingTrails[i].gameObject.SetActive(true);
                    }
                }
            }
        }
    }
}
