/*
 * Checks the HUD and plane effects by starting a mission or building bare objects, acting on them,
 * and reading back the views' text, fill amounts, active flags and animator states. The helpers
 * share one pattern. Find and All locate scene objects, and Planes snapshots the AI planes of one
 * side. Hit and Kill deal damage in the player's name, and Until steps frames until a condition
 * holds. Field reads private fields by reflection. Each test starts from the world that GameTest
 * resets, so Player and the planes exist only after Play.Mission. Every test ends by asserting
 * that no script exception was raised.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Icon = TrackPlaneOnScreenIcon;
using Kind = TrackPlaneOnScreenIcon.SpriteType;

/// <summary>HUD counters and gauges, crosshair, banner, tracking icons, plane effects and sounds.</summary>
public class HudAndEffectsTests : GameTest
{
    /// <summary>
    /// Returns null when no active object of the type exists, as Unity's FindObjectOfType does.
    /// </summary>
    static T Find<T>() where T : Object => Object.FindObjectOfType<T>();

    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();

    /// <summary>
    /// Valid only after Play.Mission has loaded a scene, since CoreScene.Last holds the player
    /// plane.
    /// </summary>
    static GameObject Player => CoreScene.Last.playerPlane;

    /// <summary>
    /// Copies the active planes into a list, so indexes like [0] keep naming the same plane through
    /// a step.
    /// </summary>
    static List<AIPlaneEntity> Planes(AIPlaneType type) => PlaneManager.Instance.GetActivePlanesOfType(type).ToList();

    static void Hit(GameObject plane, int damage)
    {
        HealthController health = plane.GetComponent<HealthController>();
        // The player is the damage source, and the hit lands one unit above the plane's centre,
        // pointing up; the remaining arguments are passed as given.
        health.Damage(damage, Player, plane.transform.position + Vector3.up, Vector3.up, 0f, true, false);
    }

    /// <summary>
    /// Hits for the plane's current health, the amount the tests treat as lethal.
    /// </summary>
    static void Kill(AIPlaneEntity ai) => Hit(ai.gameObject, ai.GetComponent<HealthController>().GetCurrentHealth());

    /// <summary>
    /// Matches by name prefix so instantiated copies with suffixed names are counted, and counts
    /// only those active in the hierarchy, so inactive pooled copies are left out.
    /// </summary>
    static int Active(string prefabName) => All<Transform>().Count(t => t.name.StartsWith(prefabName) && t.gameObject.activeInHierarchy);

    /// <summary>
    /// Includes inactive children and throws if no child has that exact name.
    /// </summary>
    static Transform Anchor(GameObject plane, string name) => plane.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

    /// <summary>
    /// Looks at direct children only and returns null when none matches, which lets tests assert
    /// that an effect was not attached.
    /// </summary>
    static GameObject ChildOf(Transform parent, string prefabName) => parent.Cast<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name.StartsWith(prefabName));

    /// <summary>
    /// Checks the condition before each frame and runs at most frames frames, then returns a final
    /// check. If done is already true, no frame runs.
    /// </summary>
    static bool Until(System.Func<bool> done, int frames)
    {
        for (int i = 0; i < frames && !done(); i++)
            Program.RunFrames(1);
        return done();
    }

    /// <summary>
    /// GetField returns null for a name that isn't a non-public instance field of the object's own
    /// type, and the GetValue call then throws.
    /// </summary>
    static object Field(object o, string name) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);

    static void PlaceAhead(AIPlaneEntity ai, float distance)
    {
        // Puts the AI plane distance units along the player's forward axis and gives it the
        // player's rotation, so it heads the same way in front of the guns.
        ai.transform.position = Player.transform.position + Player.transform.forward * distance;
        ai.transform.rotation = Player.transform.rotation;
    }

    // Plane counters

    [Fact]
    public void CountersFollowTheMissionAndHideTheEscortCounterInAirCombat()
    {
        // British mission one starts with three enemies, three allies and no escort.
        Play.Mission("B", 1);
        AICountControllerView view = Find<AICountControllerView>();
        // Two frames let the counter view pick up the mission's plane counts.
        Program.RunFrames(2);
        Assert.Equal("3", view.enemyCount.text);
        Assert.Equal("3", view.allyCount.text);
        // With no escort, the escort counter and its image stay hidden while the nations icon
        // shows.
        Assert.False(view.escortCount.gameObject.activeSelf);
        Assert.False(view.escortCounterImage.gameObject.activeSelf);
        Assert.True(view.disableIfEscortNationsIcon.activeSelf);

        // One enemy down: the enemy count drops by one and the ally count is unchanged.
        Kill(Planes(AIPlaneType.ENEMY)[0]);
        Program.RunFrames(2);
        Assert.Equal("2", view.enemyCount.text);
        Assert.Equal("3", view.allyCount.text);
        Assert.Equal("HUD_NewEnemyAndAlly", view.animator.GetPlayingState(0)); // the wave's pulse: a loss plays none
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Gauges, fill as percent

    [Fact]
    public void GaugesShowHealthAmmoReloadCooldownAndSpeedLines()
    {
        Play.Mission("B", 1);
        HealthControllerView health = Find<HealthControllerView>();
        AmmoControllerView ammo = Find<AmmoControllerView>();
        ManeuversControllerView maneuvers = Find<ManeuversControllerView>();
        SpeedLinesControllerView speed = Find<SpeedLinesControllerView>();
        HealthController playerHealth = Player.GetComponent<HealthController>();
        PlaneShootingController shooting = Player.GetComponent<PlaneShootingController>();
        // With a start of 100, the first hit deals 30, so the label reads "70/100" and the fill is
        // 0.7.
        int start = playerHealth.startingHealth;

        // Health: a hit glows the bar; below 10 % the warning shows
        Hit(Player, start * 3 / 10);
        Program.RunFrames(1);
        Assert.Equal(start - start * 3 / 10 + "/" + start, health.healthLabel.text);
        Assert.Equal(0.7f, health.healthBarFill.fillAmount, 2);
        Assert.Equal("HealthBarGlow", health.animator.GetPlayingState(0));
        Assert.False(health.lowHealthWarningObject.activeSelf);
        // The second hit leaves start / 20 health, e.g. 5 of 100, which is 5 % and below the 10 %
        // warning.
        Hit(Player, playerHealth.GetCurrentHealth() - start / 20);
        Program.RunFrames(1);
        Assert.True(health.lowHealthWarningObject.activeSelf);

        // Ammo: a reload asked with a full clip does nothing; after shots the fill drops, a reload fills it again
        shooting.Reload(0);
        Assert.False(shooting.weapons[0].isReloading);
        // Pressing with null event data stands in for a touch; 15 held frames fire some shots
        // without emptying the clip.
        CoreScene.Last.shootButton.OnPointerDown(null);
        Program.RunFrames(15);
        CoreScene.Last.shootButton.OnPointerUp(null);
        Program.RunFrames(1);
        Assert.InRange(ammo.ammoFill.fillAmount, 0.01f, 0.99f);
        // Compared exactly, because the view shows the controller's own fill value.
        Assert.Equal(shooting.GetAmmoFillPercent(0), ammo.ammoFill.fillAmount);
        Assert.Equal(0f, ammo.ammoCrosshairReloading.fillAmount);
        // While reloading, the ammo bar shows reload completion instead of ammo, and the
        // crosshair's reload ring is partly filled.
        shooting.Reload(0);
        Program.RunFrames(10);
        Assert.True(shooting.weapons[0].isReloading);
        Assert.Equal(shooting.GetReloadCompletion(0), ammo.ammoFill.fillAmount, 3);
        Assert.InRange(ammo.ammoCrosshairReloading.fillAmount, 0.01f, 0.99f);

        // Maneuver cooldown: bar and icon only while cooling down
        Assert.False(maneuvers.planeIconImage.enabled);
        PlaneManeuverController planeManeuvers = Player.GetComponent<PlaneManeuverController>();
        // Starts the maneuver prefab that an upward swipe would trigger.
        planeManeuvers.PerformSpecified(Player.GetComponent<PlayerInputController>().upSwipeManueverPrefab);
        Assert.True(Until(() => planeManeuvers.GetIsCoolingDown(), 90));
        // Three more frames let the maneuver view notice the cooldown.
        Program.RunFrames(3);
        Assert.True(maneuvers.planeIconImage.enabled);
        Assert.Equal(planeManeuvers.GetCoolDownDurationAsPercent(), maneuvers.barImage.fillAmount, 3);
        Assert.InRange(maneuvers.barImage.fillAmount, 0.01f, 0.99f);   // its label shows the fill as percent
        // A fill of 0.456 is shown as "46%".
        Assert.Equal(Mathf.RoundToInt(maneuvers.barImage.fillAmount * 100f) + "%", maneuvers.GetComponentInChildren<Text>().text);

        // Speed lines above 0.6 throttle
        UIThrottleController throttle = Find<UIThrottleController>();
        // The throttle is pressed before its value is set.
        throttle.OnPointerDown(null);
        throttle.SetThrottleValue(1f);
        Program.RunFrames(2);
        // Reads the throttle back instead of assuming 1, since the set value may be adjusted.
        float top = throttle.GetThrottleValue();
        // Alpha rises linearly from 0 at 0.6 throttle to 1 at 1.0, e.g. 0.9 throttle gives (0.9 -
        // 0.6) / 0.4 = 0.75.
        Assert.Equal((top - 0.6f) / 0.4f, speed.canvasGroup.alpha, 2);
        Assert.True(speed.speedLinesObject.activeSelf);
        // At 0.5, below the 0.6 threshold, alpha is 0 and the lines object turns off.
        throttle.SetThrottleValue(0.5f);
        Program.RunFrames(2);
        Assert.Equal(0f, speed.canvasGroup.alpha);
        Assert.False(speed.speedLinesObject.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Crosshair and sticky aim

    [Fact]
    public void CrosshairSitsAtTheAimPointLocksOnAnEnemyAndHidesDuringManeuvers()
    {
        Play.Mission("B", 1);
        CrosshairController crosshair = Find<CrosshairController>();
        PlaneShootingController shooting = Player.GetComponent<PlaneShootingController>();
        RectTransform rect = crosshair.GetComponent<RectTransform>();
        Image image = crosshair.GetComponent<Image>();
        // The aim point lies this far ahead, at the weapon's maximum bullet travel.
        float range = shooting.weapons[0].maxBulletTravelDistance;

        // Nothing ahead: idle, at the aim point
        Program.RunFrames(60);
        // Projects the aim point to screen space; the crosshair must sit within 30 pixels of it.
        Vector3 aim = Camera.main.WorldToScreenPoint(Player.transform.position + Player.transform.forward * range);
        Assert.False(crosshair.IsLockedOnTarget());
        Assert.Equal(crosshair.idleColour, image.color);
        Assert.InRange(((Vector2)rect.position - (Vector2)aim).magnitude, 0f, 30f);

        // An ally ahead is not locked (its sticky-aim volume is off); an enemy ahead is
        AIPlaneEntity ally = Planes(AIPlaneType.ALLY)[0];
        PlaceAhead(ally, 50f);
        Program.RunFrames(1);
        Assert.False(crosshair.IsLockedOnTarget());
        // A null autoAimController means the movement controller has no sticky-aim target.
        Assert.Null(Player.GetComponent<PlaneMovementController>().autoAimController);
        // Lifts the ally 300 units out of the line of fire so it can't block the enemy placed
        // next.
        ally.transform.position += Vector3.up * 300f;

        AIPlaneEntity enemy = Planes(AIPlaneType.ENEMY)[0];
        PlaceAhead(enemy, 50f);
        Program.RunFrames(1);
        Assert.True(crosshair.IsLockedOnTarget());
        Assert.Equal(crosshair.onTargetColour, image.color);
        // The crosshair's last shot ray hit the enemy's shot collider, and the movement controller
        // aims at that same object.
        Assert.Same(enemy.shotColliderTransform.GetComponent<Collider>(), crosshair.GetLastShotHit().collider);
        Assert.Same(enemy.shotColliderTransform.gameObject, Player.GetComponent<PlaneMovementController>().autoAimController);

        // A maneuver hides the crosshair until its cooldown starts
        PlaneManeuverController maneuvers = Player.GetComponent<PlaneManeuverController>();
        maneuvers.PerformSpecified(Player.GetComponent<PlayerInputController>().upSwipeManueverPrefab);
        // Checked before any frame runs: the crosshair hides as soon as the maneuver starts.
        Assert.False(crosshair.IsCrosshairActive());
        Assert.True(Until(() => maneuvers.GetIsCoolingDown(), 90));
        Assert.True(crosshair.IsCrosshairActive());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Mission banner

    [Fact]
    public void BannerShowsTheTranslatedTextAndHidesAtTheEndOfItsClip()
    {
        Play.Mission("B", 1);
        UINotificationController banner = CoreScene.Last.notification;
        Assert.True(banner.gameObject.activeSelf);
        // English is the language at mission start.
        Assert.Equal("Eliminate the enemy planes!", banner.label.text);
        Assert.Equal("Notification_Alert", banner.animator.GetPlayingState(0));
        // Waits up to 60 frames for the banner clip to finish one pass.
        Assert.True(Until(() => banner.animator.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f, 60));
        banner.TurnOffObjectFromAnimation();            // the clip's end event
        Assert.False(banner.gameObject.activeSelf);

        // After switching to French, the next notification's text comes out in French.
        LanguageManager.Instance.SetLanguageFrench();
        MissionManager.Instance.SetWaveIncomeNotification();
        Assert.True(banner.gameObject.activeSelf);
        Assert.Equal("Nouvelle vague en approche !", banner.label.text);
        Program.RunFrames(10);
        MissionManager.Instance.SetWaveIncomeNotification(); // again while showing: the clip starts over
        // Normalized time is back at 0 right away, with no frame run.
        Assert.Equal(0f, banner.animator.GetCurrentAnimatorStateInfo(0).normalizedTime);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Plane effects attached and reset

    [Fact]
    public void EffectsSitOnTheModelPilotsWearTheirSideAndAResetReturnsPooledEffectsOnce()
    {
        Play.Mission("B", 1);
        // Two frames let the plane's effects attach to their anchors.
        Program.RunFrames(2);
        Transform engine = Anchor(Player, "EngineAnchor");
        Assert.True(ChildOf(engine, "EngineSmoke").activeSelf);
        ParticleSystem cloudBurst = ChildOf(engine, "CloudBurst").GetComponent<ParticleSystem>();
        // The cloud burst shares the outer cloud material rather than a copy.
        Assert.Same(SetMaterialOfClouds.Instance.GetOuterCloudMaterial(), cloudBurst.GetComponent<ParticleSystemRenderer>().sharedMaterial);
        Assert.NotNull(ChildOf(Anchor(Player, "PropAnchor"), "Propeller"));
        // The muzzle flash is attached but does not play until shooting.
        Assert.False(ChildOf(Anchor(Player, "MuzzleAnchor"), "MuzzleFlash").GetComponentInChildren<ParticleSystem>().isPlaying);

        // The pilot's uniform: British for the player and his allies, German for the enemy
        PilotTextureSwapper pilot = ChildOf(Anchor(Player, "PilotAnchor"), "Pilot").GetComponent<PilotTextureSwapper>();
        Assert.Same(pilot.britishTexture, pilot.targetRenderers[0].sharedMaterial);
        PilotTextureSwapper allyPilot = ChildOf(Anchor(Planes(AIPlaneType.ALLY)[0].gameObject, "PilotAnchor"), "Pilot").GetComponent<PilotTextureSwapper>();
        Assert.Same(allyPilot.britishTexture, allyPilot.targetRenderers[0].sharedMaterial);
        PilotTextureSwapper enemyPilot = ChildOf(Anchor(Planes(AIPlaneType.ENEMY)[0].gameObject, "PilotAnchor"), "Pilot").GetComponent<PilotTextureSwapper>();
        Assert.Same(enemyPilot.germanTexture, enemyPilot.targetRenderers[0].sharedMaterial);

        // Wing trails by roll
        PlaneEffectsController effects = Player.GetComponent<PlaneEffectsController>();
        TrailRenderer trail = Anchor(Player, "WingTrailLeft").GetComponentInChildren<TrailRenderer>(true);
        // Asking for 0.5 gives a tint alpha of 0.25; 0 switches the trail object off.
        effects.SetWingTrailAlpha(0.5f);
        Assert.True(trail.gameObject.activeSelf);
        Assert.Equal(0.25f, trail.sharedMaterial.GetColor("_TintColor").a, 3);
        effects.SetWingTrailAlpha(0f);
        Assert.False(trail.gameObject.activeSelf);

        // A reset returns the dead plane's smoke once: a later reset must not take it from the plane that reuses it
        AIPlaneEntity first = Planes(AIPlaneType.ENEMY)[0];
        AIPlaneEntity second = Planes(AIPlaneType.ENEMY)[1];
        Kill(first);
        Assert.Equal(1, Active("DeadEngineSmoke"));
        // Resetting the dead plane returns its smoke, taking the active count from 1 to 0.
        first.GetComponent<PlaneEffectsController>().ResetAllEffects();
        Assert.Equal(0, Active("DeadEngineSmoke"));
        // The second kill takes a dead-engine smoke, possibly the same pooled object. Resetting
        // the first plane again must leave it active, so the count stays 1.
        Kill(second);
        Assert.Equal(1, Active("DeadEngineSmoke"));
        first.GetComponent<PlaneEffectsController>().ResetAllEffects();  // the pooled plane is loaded again (ResetValues)
        Assert.Equal(1, Active("DeadEngineSmoke"));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Damage and death effects

    [Fact]
    public void SmokeFromHalfDamageDamageTexturesDeathSmokeExplosionAndDeathRoll()
    {
        Play.Mission("B", 1);
        AIPlaneEntity enemy = Planes(AIPlaneType.ENEMY)[0];
        PlaneEffectsController effects = enemy.GetComponent<PlaneEffectsController>();
        Transform engine = Anchor(enemy.gameObject, "EngineAnchor");
        // With a start of 100, the hits below deal 40 and then 20, for 60 % damage.
        int start = enemy.GetComponent<HealthController>().startingHealth;

        Hit(enemy.gameObject, start * 4 / 10);                 // 40 % damage: still the normal smoke
        Assert.True(ChildOf(engine, "EngineSmoke").activeSelf);
        Assert.Null(ChildOf(engine, "HalfDamageSmoke"));
        Hit(enemy.gameObject, start / 5);                      // 60 %: heavy smoke
        Assert.False(ChildOf(engine, "EngineSmoke").activeSelf);
        Assert.True(ChildOf(engine, "HalfDamageSmoke").GetComponentInChildren<ParticleSystem>().isPlaying);

        // Chances of 1 make the death effect and death animation certain, so the assertions don't
        // depend on random draws.
        effects.chanceOfDeathEffect = 1f;
        effects.chanceOfDeathAnimation = 1f;
        // Counted before the kill, since explosions from earlier may still be active.
        int explosions = Active("AirCrashExplosion");
        Kill(enemy);
        Assert.True(ChildOf(engine, "DeadEngineSmoke").activeSelf);
        Assert.False(effects.stickyAimCollider.activeSelf);
        Assert.Equal(explosions + 1, Active("AirCrashExplosion"));
        // Either fire or debris is attached, whichever death effect was chosen.
        Assert.True(ChildOf(engine, "DeathFire") != null || ChildOf(engine, "DeathDebris") != null);
        Assert.Contains(effects.deathAnimator.GetPlayingState(0), new[] { "Death_Spin", "Death_Flip" });

        // Shot down in bullet time, a plane with no death effects nor death rolls set still dies and smokes
        AIPlaneEntity plain = Planes(AIPlaneType.ENEMY).First(ai => ai.IsAlive());
        // Empty arrays leave nothing to pick, yet the kill must still add the dead-engine smoke.
        plain.GetComponent<PlaneEffectsController>().deathEffects = new GameObject[0];
        plain.GetComponent<PlaneEffectsController>().deathAnimations = new DeathAnimationData[0];
        // Bullet time is charged before it is switched on, and switched off right after the kill.
        TimeManager.Instance.ModBulletTimeCharge(1f);
        TimeManager.Instance.SetBulletTime(true);
        Kill(plain);
        TimeManager.Instance.SetBulletTime(false);
        Assert.True(ChildOf(Anchor(plain.gameObject, "EngineAnchor"), "DeadEngineSmoke").activeSelf);

        // The player's damage textures follow the damage (capped at 0.9)
        PlaneEffectsController playerEffects = Player.GetComponent<PlaneEffectsController>();
        Material damaged = playerEffects.damageMaterials[0];
        // A quarter of starting health in damage sets the damage material's cutoff to 0.25.
        Hit(Player, Player.GetComponent<HealthController>().startingHealth / 4);
        Assert.Equal(0.25f, damaged.GetFloat("_Cutoff"), 2);

        // Falling below the kill height: one death, one dead-engine smoke
        int deadSmoke = Active("DeadEngineSmoke");
        // Moves the player straight down to a height of 200 and keeps x and z; one frame later the
        // player is dead.
        Player.transform.position = new Vector3(Player.transform.position.x, 200f, Player.transform.position.z);
        Program.RunFrames(1);
        Assert.False(Player.GetComponent<HealthController>().IsAlive());
        Assert.Equal(0.9f, damaged.GetFloat("_Cutoff"), 2);
        // Exactly one more smoke: the fall kills the player once and does not spawn a second
        // smoke.
        Assert.Equal(deadSmoke + 1, Active("DeadEngineSmoke"));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Shot and hit visuals

    [Fact]
    public void MuzzleFlashTracerFliesAndReturnsCriticalHitAndDelayedSparks()
    {
        Play.Mission("B", 1);
        PlaneEffectsController effects = Player.GetComponent<PlaneEffectsController>();
        GameObject flash = ChildOf(Anchor(Player, "MuzzleAnchor"), "MuzzleFlash");
        // Starting the flash activates it and plays its particles; stopping it deactivates the
        // object.
        effects.StartMuzzleFlash();
        Assert.True(flash.activeSelf);
        Assert.True(flash.GetComponentInChildren<ParticleSystem>().isPlaying);
        effects.StopMuzzleFlash();
        Assert.False(flash.activeSelf);

        // A trail flies along its direction and goes back to the pool after its lifetime
        int trails = Active("BulletTrail");
        Vector3 from = Player.transform.position;
        // A non-critical trail along +x.
        effects.SpawnBulletTrail(from, new Vector3(1f, 0f, 0f), false, false);
        // Found by its exact spawn position, before any frame has moved it.
        BulletTrailController trail = All<BulletTrailController>().First(t => t.transform.position == from);
        Program.RunFrames(3);
        // After 3 frames it is more than 10 units along x; after 12 more, its lifetime is over and
        // it is inactive under the effects pool.
        Assert.True(trail.transform.position.x - from.x > 10f);
        Program.RunFrames(12);
        Assert.False(trail.gameObject.activeSelf);
        Assert.Same(PlaneManager.Instance.effectsObjectPool.transform, trail.transform.parent);

        // A critical tracer plays "CriticalHit" for the player; an AI has no such screen: it gets a trail
        effects.SpawnBulletTrail(from, Vector3.forward, true, true);
        Assert.Equal("CriticalHit", effects.criticalHitAnimator.GetPlayingState(0));
        Assert.Equal(trails, Active("BulletTrail"));
        AIPlaneEntity enemy = Planes(AIPlaneType.ENEMY)[0];
        // The same call on an enemy adds one trail.
        enemy.GetComponent<PlaneEffectsController>().SpawnBulletTrail(enemy.transform.position, Vector3.forward, true, true);
        Assert.Equal(trails + 1, Active("BulletTrail"));

        // Hit sparks come after their delay
        int sparks = Active("HitSparks");
        // The sparks are delayed 0.2 s, about 6 frames at the 30 frames a second implied by the
        // trailer test. After 2 frames there are none; after 8 frames one has appeared.
        enemy.GetComponent<PlaneEffectsController>().PlayOnHitEffect(enemy.transform.position + Vector3.up, 0.2f, Vector3.up);
        Program.RunFrames(2);
        Assert.Equal(sparks, Active("HitSparks"));
        Program.RunFrames(6);
        Assert.Equal(sparks + 1, Active("HitSparks"));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Plane sounds

    [Fact]
    public void EngineFollowsNoseAndThrottleAndEventsPlayTheirSounds()
    {
        Play.Mission("B", 1);
        PlaneAudioController audio = Player.GetComponent<PlaneAudioController>();
        // Disabling movement keeps the rotations set below from being changed by flight.
        Player.GetComponent<PlaneMovementController>().enabled = false;
        float throttle = PlayerInputManager.Instance.GetAxisState(PlayerInputAxisType.SPEED_MODIFIER);
        Player.transform.rotation = Quaternion.Euler(-40f, 0f, 0f);   // nose up
        Program.RunFrames(2);
        // Pitch is 0.8 + throttle × 0.6 with the nose up, and nose down adds 1 to the throttle
        // term. At a throttle of 0.5 that is 1.1 up and 1.7 down. Wind volume equals the throttle.
        Assert.Equal(0.8f + throttle * 0.6f, audio.engineSource.pitch, 2);
        Assert.Equal(throttle, audio.windSource.volume, 2);
        Player.transform.rotation = Quaternion.Euler(40f, 0f, 0f);    // nose down
        Program.RunFrames(1);
        Assert.Equal(0.8f + (1f + throttle) * 0.6f, audio.engineSource.pitch, 2);

        // One attempted shot plays the first shoot source.
        Player.GetComponent<PlaneShootingController>().AttemptShot();
        Assert.True(audio.shootSources[0].isPlaying);
        Hit(Player, 5);
        Assert.True(audio.hitSources[0].isPlaying);
        AIPlaneEntity enemy = Planes(AIPlaneType.ENEMY)[0];
        PlaneAudioController enemyAudio = enemy.GetComponent<PlaneAudioController>();
        Hit(enemy.gameObject, 5);                                       // AI planes make no hit sound
        Assert.False(enemyAudio.hitSources[0].isPlaying);
        // A reload plays the reload source, and a kill plays the enemy's death source.
        Player.GetComponent<PlaneShootingController>().Reload(0);
        Assert.True(audio.reloadingSource.isPlaying);
        Kill(enemy);
        Assert.True(enemyAudio.planeDeathSource.isPlaying);

        // Pausing drops the engine volume to 0 within two frames.
        CoreScene.Last.pauseButton.Click();
        Program.RunFrames(2);
        Assert.Equal(0f, audio.engineSource.volume);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Tracking icons

    static Icon IconOf(GameObject target) => All<Icon>()
        .FirstOrDefault(i => i.iconImage.enabled && Field(i, "target") as GameObject == target);

    [Fact]
    public void EachPlaneAndTheWaypointHaveAnIconOfTheirKindAndTheEyeFollowsTheTrackedOne()
    {
        // Stores mission one as finished and mission two as unlocked in the secure prefs before
        // starting mission two.
        SecurePlayerPrefs.SetInt("Level1B", (int)MissionState.FINISHED);
        SecurePlayerPrefs.SetInt("Level2B", (int)MissionState.UNLOCKED);
        Play.Mission("B", 2);
        Program.RunFrames(2);

        // The escort counter shows in an escort mission
        AICountControllerView counters = Find<AICountControllerView>();
        Assert.True(counters.escortCount.gameObject.activeSelf);
        // Mission two has two escort planes; with an escort, the nations icon is hidden.
        Assert.Equal("2", counters.escortCount.text);
        Assert.False(counters.disableIfEscortNationsIcon.activeSelf);

        // Distinct drops any plane that appears in more than one list, so each target is checked
        // once.
        List<GameObject> targets = Planes(AIPlaneType.ENEMY).Concat(Planes(AIPlaneType.ALLY)).Concat(PlaneManager.Instance.GetAllEscortPlanes())
            .Select(p => p.gameObject).Distinct().ToList();
        // The waypoint is the first escort target that shows an enabled icon.
        GameObject waypoint = All<EscortTargetController>().Select(w => w.gameObject).First(w => IconOf(w) != null);
        targets.Add(waypoint);
        foreach (GameObject target in targets)
        {
            Icon icon = IconOf(target);
            Assert.NotNull(icon);
            AIPlaneEntity ai = target.GetComponent<AIPlaneEntity>();
            // The expected sprite index is the waypoint or an escort kind for escorts. For other
            // planes it is computed: ally 0, ally ace 1, enemy 2, enemy ace 3, e.g. an enemy ace
            // gives 2 + 1 = 3.
            Kind type = ai == null ? Kind.wayPoint : ai.isEscortPlane ? (ai.IsInEscortStandby() ? Kind.planeEscortStandby : Kind.planeEscort)
                : (Kind)((ai.planeType == AIPlaneType.ENEMY ? 2 : 0) + (ai.isAce ? 1 : 0));
            Vector3 screen = Camera.main.WorldToScreenPoint(target.transform.position);
            // A target is on screen when it is in front of the camera (z > 0) and inside the pixel
            // bounds; on-screen targets use icon sprites, the rest use arrow sprites.
            bool onScreen = screen.z > 0f && screen.x >= 0f && screen.x <= Screen.width && screen.y >= 0f && screen.y <= Screen.height;
            Assert.Same((onScreen ? icon.iconSprites : icon.arrowSprites)[(int)type], icon.iconImage.sprite);
            if (onScreen)
                Assert.InRange(((Vector2)icon.transform.position - (Vector2)screen).magnitude, 0f, 1f);
        }

        // The target arrows cycle through the ring; only the tracked icon shows the eye
        Icon first = Icon.firstIcon;
        first.TellCameraToTrackObject();
        // Exactly one icon shows the eye: the tracked one.
        Assert.Single(All<Icon>(), i => i.eyeIcon.activeSelf);
        Assert.True(first.eyeIcon.activeSelf);
        Icon next = first.NextIcon;
        next.TellCameraToTrackObject();
        Assert.False(first.eyeIcon.activeSelf);
        Assert.True(next.eyeIcon.activeSelf);
        // Walks NextIcon from next until the walk returns to it, capped at 50 steps so a broken
        // ring can't loop forever.
        int ring = 1;
        for (Icon icon = next.NextIcon; icon != next && ring < 50; icon = icon.NextIcon)
            ring++;
        Assert.Equal(targets.Count + "/" + targets.Count, ring + "/" + PlaneTrackingManager.Instance.GetIcons().Count);  // the ring wraps round

        // A shot-down plane's icon leaves; nothing tracked: no eye
        AIPlaneEntity enemy = Planes(AIPlaneType.ENEMY)[0];
        Kill(enemy);
        Program.RunFrames(2);
        // The shot-down plane's icon is gone and the manager holds one icon fewer.
        Assert.Null(IconOf(enemy.gameObject));
        Assert.Equal(targets.Count - 1, PlaneTrackingManager.Instance.GetIcons().Count);
        // Tracking null clears the eye from every icon.
        PlaneTrackingManager.Instance.UpdateEyeIcon(null);
        Assert.DoesNotContain(All<Icon>(), i => i.eyeIcon.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Trailer shooting effects

    static TrailerEffectsController TrailerPlane(string name, PlanePrefabs prefabs)
    {
        // Builds a bare trailer plane: the bullet trail prefab, muzzle flash and cloud poof
        // particle systems, a gun origin 3 units forward, and its own trail pool.
        GameObject plane = new GameObject(name);
        TrailerEffectsController effects = plane.AddComponent<TrailerEffectsController>();
        effects.bulletTrailPrefab = prefabs.bulletTrail;
        effects.muzzleFlash = PlanePrefabs.Child("MuzzleFlash", plane.transform, Vector3.zero).AddComponent<ParticleSystem>();
        effects.cloudPoof = PlanePrefabs.Child("CloudPoof", plane.transform, Vector3.zero).AddComponent<ParticleSystem>();
        effects.bulletSpawnOrigin = PlanePrefabs.Child("Guns", plane.transform, new Vector3(0f, 0f, 3f)).transform;
        effects.bulletTrailPool = new GameObject(name + "Pool").AddComponent<ObjectPool>();
        return effects;
    }

    [Fact]
    public void TrailerTriggersStartAndStopTheShootingEffects()
    {
        PlanePrefabs prefabs = PlanePrefabs.Build();
        TrailerEffectsTrigger trigger = new GameObject("TrailerTimeline").AddComponent<TrailerEffectsTrigger>();
        trigger.albatrosEffects = TrailerPlane("Albatros", prefabs);
        trigger.nieuportEffects = TrailerPlane("Nieuport", prefabs);
        // One frame lets the new components start before the triggers are called.
        EngineHost.RunFrames(1);

        trigger.AlbatrosStartShooting();
        EngineHost.RunFrames(30);                               // one second at 6 bullets a second
        Assert.True(trigger.albatrosEffects.muzzleFlash.isPlaying);
        Assert.False(trigger.nieuportEffects.muzzleFlash.isPlaying);
        // The Albatros pool holds between 1 and 6 trails, inactive ones included, while the
        // Nieuport pool holds none.
        Assert.InRange(trigger.albatrosEffects.bulletTrailPool.GetComponentsInChildren<BulletTrailController>(true).Length, 1, 6);
        Assert.Equal(0, trigger.nieuportEffects.bulletTrailPool.GetObjectCount(prefabs.bulletTrail));
        BulletTrailController flying = All<BulletTrailController>().First();
        // A flying bullet is past z = 3, the gun origin.
        Assert.True(flying.transform.position.z > 3f);

        trigger.AlbatrosStopShooting();
        EngineHost.RunFrames(15);
        Assert.False(trigger.albatrosEffects.muzzleFlash.isPlaying);
        Assert.Empty(All<BulletTrailController>());   // all back in the pool

        // The cloud poof plays on entering a cloud (layer 30) only
        GameObject cloud = new GameObject("Cloud");
        BoxCollider cloudCollider = cloud.AddComponent<BoxCollider>();
        // The new collider is on the default layer, so no poof plays; moving it to layer 30 makes
        // the poof play.
        trigger.nieuportEffects.OnTriggerEnter(cloudCollider);
        Assert.False(trigger.nieuportEffects.cloudPoof.isPlaying);
        cloud.layer = 30;
        trigger.nieuportEffects.OnTriggerEnter(cloudCollider);
        Assert.True(trigger.nieuportEffects.cloudPoof.isPlaying);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // Control-surface noise

    [Fact]
    public void ControlSurfaceNoiseDoesNothingWithoutAnAnimator()
    {
        GameObject plane = new GameObject("Plane");
        PlaneAnimationController noise = plane.AddComponent<PlaneAnimationController>();
        noise.maxNoise = 0.3f;
        noise.minNoiseFrequency = 10f;
        noise.maxNoiseFrequency = 20f;
        noise.healthDeterminesNoise = true;                     // and no HealthController: never read
        // The Animator is added to the same object but never assigned to the controller; its
        // HorizontalBlend stays 0 after inputs are fed.
        Animator other = plane.AddComponent<Animator>();
        EngineHost.RunFrames(10);
        noise.UpdateInputs(0.5f, -0.5f);
        Assert.Equal(0f, other.GetFloat("HorizontalBlend"));
        Assert.Empty(EngineHost.ScriptExceptions);
    }
}
