/*
 * Tracks a plane's hit points and turns bullet and collision hits into damage, hit effects, camera
 * shake and XP bookkeeping. Damage is the central entry point: CollisionListener (subscribed
 * through SetCollisionControllers) and KillPlaneAtYPosition both route through it. Damage then
 * calls OnHealthModified, which updates the health display and, at zero health, plays the death
 * effects and checks AI kill awards. Update advances timeSinceDamaged every frame while Damage
 * resets it, and for the player that timer gates regeneration toward the next regenPoints
 * threshold. Reset restores health and clears the per-life award state.
 */
using UnityEngine;
using UnityEngine.UI;

public class HealthController : MonoBehaviour {

    /// <summary>
    /// Base crash damage before scaling by collisionDamageFalloffCurve; player planes use the first
    /// value and AI planes the second.
    /// </summary>
    [HideInInspector] public int playerCrashDamageValue;
    [HideInInspector] public int aiCrashDamageValue;
    public int startingHealth;
    public int currentHealth;
    /// <summary>
    /// Seconds without a hit before regeneration may start, compared against timeSinceDamaged in
    /// CheckAndApplyRegenHealth.
    /// </summary>
    public float timeSinceDamagedRegenThreshold;
    /// <summary>
    /// Read as ascending health fractions; a regeneration run heals only up to the first point
    /// above the health it started from.
    /// </summary>
    public float[] regenPoints;
    /// <summary>
    /// -1 means no regeneration target has been chosen yet; otherwise it is an index into
    /// regenPoints.
    /// </summary>
    private int regenGoal = -1;
    /// <summary>
    /// Added per second into healRegeneranted and one point is healed when that reaches 1, but the
    /// remainder is discarded, so at 60 fps (about 0.83 per frame) a point is healed every second
    /// frame, about 30 per second.
    /// </summary>
    [HideInInspector] public float healIncreaseRate = 50.0f;
    private bool canRegenFromDamage = false;
    private float healRegeneranted = 0;
    /// <summary>
    /// Fraction of startingHealth the player must deal in total before a kill by someone else earns
    /// the player KillAssist XP.
    /// </summary>
    public float damagePlayerToDoForAssistReward = 0.5f;
    public int evadeCountNeededForXPAwards = 10;
    /// <summary>
    /// Maps collision severity to a multiplier on the crash damage value.
    /// </summary>
    public AnimationCurve collisionDamageFalloffCurve;
    private GameObject lastShooter;
    [HideInInspector] public Animator onHitAnimator;
    /// <summary>
    /// Animator state played on onHitAnimator when a hit comes from behind the plane.
    /// </summary>
    [HideInInspector] public string stateToPlay;
    private float timeSinceDamaged;
    private VehicleEffectsControllerBase effectsController;
    private PlaneAudioController audioController;
    private static PlaneManager planeManager;
    private static ExperienceManager experienceManager;
    private AISightController aISightController;
    // Used for AI Kills
    private bool playerReceivesAssistXPWhenThisAIKilled = false;
    // Used for Player Kills
    private float lowestHealthOfPlane;
    private bool hasThisPlaneBeenDamaged = false;
    private int evadeCount = 0;
    /// <summary>
    /// Sum of the player's hits as fractions of startingHealth.
    /// </summary>
    private float danageDoneByPlayer;
    private bool lastDamagePhysicalHit;
    private OnHit onHitAction;
    /// <summary>
    /// Either flag blocks damage, but only isInvincible makes a blocked hit count as an evade.
    /// </summary>
    private bool isInvincible = false;
    private bool isBulletTimeInvincible = false;
    public float killPlaneYPosition = 300;
    public float bulletImpactShakeAmmount = 0.2f;
    public float bulletImpactfalloffSpeed = 0.2f;
    public float planeImapctShakeAmmonut = 1.0f;
    public float planeImpactFalloffSpeed = 0.5f;
    private bool isPlayer = false;
    private bool disableHealthRegen;
    private bool hasEvaded = false;
    /// <summary>
    /// Set by Reset; while true a player plane at or below killPlaneYPosition is killed.
    /// </summary>
    public bool inStartPosition = false;
    private AIPlaneEntity aiController;

    /// <summary>
    /// The manager references are static, so the first plane's lookup is reused by every instance.
    /// </summary>
    void Start () {
        // Find Managers
        effectsController = GetComponent<VehicleEffectsControllerBase>();
        audioController = GetComponent<PlaneAudioController>();
        if(planeManager == null)
        {
            planeManager = PlaneManager.Instance;
        }
        if (experienceManager == null)
        {
            experienceManager = ExperienceManager.Instance;
        }
        currentHealth = startingHealth;
        // Player planes are recognised by having a PlayerInputController; AI planes cache their
        // sight and AI components for the kill-award checks.
        isPlayer = GetComponent<PlayerInputController>() != null;
	    if(isPlayer)
        {
            // With the SlowerHealth mod active, player regeneration is switched off completely.
            disableHealthRegen = GameSettings.Instance.IsDifficultyModActive(DifficultyModType.SlowerHealth);
        }
        else
        {
            aISightController = GetComponent<AISightController>();
            aiController = GetComponent<AIPlaneEntity>();
        }
	}

    void Update () {
        timeSinceDamaged += Time.deltaTime;
         
        if (isPlayer)
        {
            if(!disableHealthRegen)
            {
                CheckAndApplyRegenHealth();
            }
            //Kill Plane if plane outside player spawn area and below player spawn point
            if (inStartPosition)
            {
                if (transform.position.y <= killPlaneYPosition)
                {
                    // The alive check keeps the kill from being reapplied on every frame after
                    // death.
                    if (IsAlive())
                    {
                        KillPlaneAtYPosition();
                    }
                }
            }
        }
        
        if (!isPlayer)
        {
            // Dev debug key for bringing AI planes down to 1 health
            if (Input.GetKeyDown("t") && Application.isEditor)
            {
                currentHealth = 1;
            }
            // Dev debug key for killing AI planes
            if (Input.GetKeyDown("y") && Application.isEditor)
            {
                currentHealth = 0;
            }
        }
    }

    public void SetCollisionControllers(PlaneCollisionController[] colliderControllers)
    {
        for (int i = 0; i < colliderControllers.Length; i++)
        {
            colliderControllers[i].AddCollisionOccuredListener(new CollisionEvent(CollisionListener));
        }
    }

    // Add function to onHit Listener action
    public void AddOnHitListener(OnHit _onHit)
    {
        // Listeners are combined into one multicast delegate that is invoked with the shooter on
        // every applied hit.
        if(onHitAction == null)
        {
            onHitAction = _onHit;
        }
        else
        {
            onHitAction = onHitAction + _onHit;
        }
    }

    // Remove function from the onHit listener action
    public void RemoveOnHitListener(OnHit _onHit)
    {
        if(onHitAction != null)
        {
            // Removing the last listener leaves onHitAction null, and removing one that was never
            // added leaves the chain unchanged.
            onHitAction = onHitAction - _onHit;
        }
    }

    public int GetCurrentHealth()
    {
        return currentHealth;
    }

    public float GetHealthAsPercent()
    {
        // The float cast avoids integer division, e.g. 30 of 120 gives 0.25.
        return (float)currentHealth / startingHealth;
    }
	
	/// <summary>
	/// Applies a hit only while the plane is alive and neither invincibility flag is set;
	/// _lastDamagePhysicalHit is recorded for the BodySlamKill award.
	/// </summary>
	public void Damage(int _damage, GameObject _shooter, Vector3 _location, Vector3 _normal, float _delay, bool _playHitSound, bool _lastDamagePhysicalHit)
    {
        if (IsAlive() && !isInvincible && !isBulletTimeInvincible)
        {
            lastShooter = _shooter;

            currentHealth -= _damage;
            // Taken before the clamp below, so the lowest health can go negative; the NearDeath
            // award reads it.
            if (lowestHealthOfPlane > currentHealth)
            {
                lowestHealthOfPlane = currentHealth;
            }
            hasThisPlaneBeenDamaged = true;
            lastDamagePhysicalHit = _lastDamagePhysicalHit;

            if(WasLasestShooterPlayer())
            {
                // If the lastes shooter to damage the AI plane is the player, track the total damage
                // done by the player.
                danageDoneByPlayer += (float)_damage / startingHealth;
                
                if(danageDoneByPlayer >= damagePlayerToDoForAssistReward)
                {
                    playerReceivesAssistXPWhenThisAIKilled = true;
                }
            }

            // Calls all functions if OnHit Listener action is not null
            if (onHitAction != null)
            {
                onHitAction(lastShooter);
            }

            // Hit Reaction Animation
            if(onHitAnimator != null && _shooter != null)
            {
                // Determine side for hit reaction(left/right)
                if(Vector3.Dot(Vector3.Normalize(_shooter.transform.position - transform.position), transform.forward) < 0.0f)
                {
                    onHitAnimator.Play(stateToPlay);
                }
            }

            if(effectsController != null)
            {
                effectsController.PlayOnHitEffect(_location, _delay, _normal);
            }
            if(audioController != null && _playHitSound)
            {
                audioController.PlayHitSound();
            }
            // Restarting the timer and arming regeneration means healing resumes only after a full
            // threshold period with no further hits.
            timeSinceDamaged = 0.0f;
            canRegenFromDamage = true;
            // Clamping keeps the display ratio within 0 to 1 and lets OnHealthModified detect
            // death by an exact zero.
            if(currentHealth < 0)
            {
                currentHealth = 0;
            }

            if(isPlayer)
            {
                CameraFollowController.Instance.ShakeCameraImpact(bulletImpactShakeAmmount, bulletImpactfalloffSpeed);
                TutorialManager.Instance.ShowTutorial(TutorialIdentifier.Maneuver);
            }

            OnHealthModified();
        }

        // Runs even for a hit blocked by invincibility, so each invincibility window grants at
        // most one evade until SetInvincible(false) clears hasEvaded.
        if (isPlayer && isInvincible && hasEvaded == false)
        {
            experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.Evade, false);
            evadeCount++;
            hasEvaded = true;
        }
    }

    private void OnHealthModified()
    {
        // 0 at full health and 1 at zero, e.g. 25 of 100 gives 0.75.
        float healthAsInverseRatio = 1.0f - ((1.0f * currentHealth) / startingHealth);
        
        if (effectsController != null)
        {
            effectsController.AdjustHealthDisplayEffect(healthAsInverseRatio);
            // Death effects and the kill-award check run here only on planes that have an effects
            // controller.
            if (currentHealth == 0)
            {
                effectsController.PlayDeathEffect();
                audioController.PlayPlaneDeathSound();
                CheckAIDeathXPRewards();
            }
        }
    }

    public void KillPlaneAtYPosition()
    {
        // Invincibility is dropped first so the hit is not blocked; passing the current health as
        // damage leaves exactly zero and records no shooter.
        SetInvincible(false);
        Damage(currentHealth, null, Vector3.zero, Vector3.zero, 0, false, false);
    }

    /// <summary>
    /// Runs at death and reads the AI plane's components cached in Start.
    /// </summary>
    private void CheckAIDeathXPRewards()
    {

        if (WasLasestShooterPlayer())
        {
            // Possible XP Rewards for Enemy Deaths
            if (aiController.isAce)
            {
                experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.AceKill, true, aiController.difficulty, true);
            }

            experienceManager.AIDiffcultyToXPAward(aiController.difficulty);

            if (aISightController.IsIgnoringThePlayer())
            {
                experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.BlindKill, true, aiController.difficulty, true);
            }
            if (aISightController.WasTargetingAllyWithHalfHealth())
            {
                experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.AllySave, true, aiController.difficulty, true);
            }
            if (lastDamagePhysicalHit)
            {
                experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.BodySlamKill, true, aiController.difficulty, true);
            }
        }

        // Assist XP goes to the player only when someone else landed the last hit after the player
        // had dealt enough damage.
        if ((WasLasestShooterPlayer() == false) && playerReceivesAssistXPWhenThisAIKilled)
        {
            experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.KillAssist, true, aiController.difficulty, true);
        }
    }

    public void SetInvincible(bool _IsInvincible)
    {
        isInvincible = _IsInvincible;
        // Turning invincibility off re-arms the evade counter for the next window.
        if(isInvincible == false)
        {
            hasEvaded = false;
        }
    }

    public void SetBulletTimeInvincible(bool _IsBulletTimeInvincible)
    {
        isBulletTimeInvincible = _IsBulletTimeInvincible;
    }

    public bool WasLasestShooterPlayer()
    {
        if(GetLatestShooter() == planeManager.GetPlayerPlane())
        {
            return true;
        }
        return false;
    }

    public GameObject GetLatestShooter()
    {
        return lastShooter;
    }

    public void ClearLastShooter()
    {
        lastShooter = null;
    }

    public float GetTimeSinceDamaged()
    {
        return timeSinceDamaged;
    }

    /// <summary>
    /// Without _clampToStarting health may rise above startingHealth; the display and death check
    /// are then refreshed.
    /// </summary>
    public void Heal(int _amount, bool _clampToStarting = false)
    {
        currentHealth += _amount;
        if(_clampToStarting)
        {
            if(currentHealth > startingHealth)
            {
                currentHealth = startingHealth;
            }
        }
        OnHealthModified();
    }

    public bool IsAlive()
    {
        return currentHealth > 0;
    }

    public bool DoesPlayerReceivesNearDeathXPAward()
    {
        // Example: with startingHealth 200, dropping to 20 or lower gives 0.1 or less and
        // qualifies.
        float lowestHealthAsPercentage = lowestHealthOfPlane / (float)startingHealth;
        if (lowestHealthAsPercentage <= 0.1f)
        {
            return true;
        }
        return false;
    }

    public bool DoesPlayerReceivesNoDamageXPAward()
    {
        return (hasThisPlaneBeenDamaged == false);
    }

    public bool DoesPlayerReceivesEvadeMasterXPAward()
    {
        if(evadeCount >= evadeCountNeededForXPAwards)
        {
            return true;
        }
        return false;
    }

    private void CheckAndApplyRegenHealth()
    {
        if (timeSinceDamaged > timeSinceDamagedRegenThreshold && canRegenFromDamage)
        {
            // The goal is chosen once per regeneration run. With points {0.3, 0.6, 1.0} and health
            // 0.45, index 1 matches, so healing stops at 0.6. Health exactly on a point such as
            // 0.3 matches no strict test, so the goal stays 0 and the run ends at once.
            if(regenGoal == -1)
            {
                regenGoal = 0;
                for (int i = 0; i < regenPoints.Length; i++)
                {
                    if (i != 0 && GetHealthAsPercent() < regenPoints[i] && GetHealthAsPercent() > regenPoints[i - 1])
                    {
                        regenGoal = i;
                    }
                    if (i == 0 && GetHealthAsPercent() < regenPoints[i])
                    {
                        regenGoal = i;
                    }
                }
            }

            // Health above every point also leaves the goal at 0, so the run ends at once.
            if (GetHealthAsPercent() < regenPoints[regenGoal])
            {
                healRegeneranted += (healIncreaseRate * Time.deltaTime);
                if (healRegeneranted >= 1.0f)
                {
                    Heal(1, true);
                    healRegeneranted = 0;
                }
            }
            else
            {
                // Reaching the goal ends the run, and canRegenFromDamage stays false until the
                // next hit arms it again.
                canRegenFromDamage = false;
                regenGoal = -1;
                timeSinceDamaged = 0;
            }
        }
    }

    public void CollisionListener(GameObject _collider,float _severity)
    {
        // Collisions with objects on layer 11 are ignored.
        if (_collider.gameObject.layer != 11 && IsAlive() && !isInvincible && !isBulletTimeInvincible)
        {
            float damage = isPlayer ? playerCrashDamageValue : aiCrashDamageValue;
            // Example: a crash value of 40 with a curve value of 0.5 at this severity gives 20
            // damage.
            damage *= collisionDamageFalloffCurve.Evaluate(_severity);
            // The colliding plane's base object is passed as the shooter, so a ramming player gets
            // credit and the hit is marked physical.
            Damage(Mathf.RoundToInt(damage), _collider.GetComponent<PlaneCollisionController>().basePlaneObject,Vector3.zero, Vector3.up, 0, false, true);
            if (isPlayer)
            {
                CameraFollowController.Instance.ShakeCameraImpact(planeImapctShakeAmmonut, planeImpactFalloffSpeed);
            }
            
            effectsController.PlayAirCrashEffect();
            audioController.PlayPlaneCollideSound();
        }
    }

    public void Reset()
    {
        currentHealth = startingHealth;
        lowestHealthOfPlane = currentHealth;
        if(GameSettings.Instance.IsDifficultyModActive(DifficultyModType.LessHealth) && isPlayer)
        {
            // The LessHealth mod halves only the player's health, e.g. 100 becomes 50;
            // lowestHealthOfPlane was already set from full health above.
            currentHealth = Mathf.RoundToInt(startingHealth / 2f);
        }
        ClearLastShooter();
        timeSinceDamaged = 0;
        canRegenFromDamage = false;
        // Arms the kill-height check in Update for the new life.
        inStartPosition = true;
        regenGoal = -1;
        playerReceivesAssistXPWhenThisAIKilled = false;
        danageDoneByPlayer = 0.0f;
        hasThisPlaneBeenDamaged = false;
        evadeCount = 0;
    }
}
