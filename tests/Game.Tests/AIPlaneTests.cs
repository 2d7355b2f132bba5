/*
 * Drives AI plane behaviour through whole missions loaded as in play. Each test loads a mission
 * scene on top of the core scene and picks planes by side and model from PlaneManager's active
 * lists. It then stages a situation by moving planes or the player directly between frames. Put
 * places and aims an object, and Hit applies damage through HealthController. RunFor advances game
 * time while re-applying a placement before each frame, so held objects keep their place relative
 * to moving planes. Every test ends by checking that no script raised an exception.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>AI planes: loading, sight, chase, shooting, evading, bounds, crash, wingman, escort.</summary>
public class AIPlaneTests : GameTest
{
    /// <summary>
    /// Copies the active planes of one side into a new list, so the test's list stays fixed even if
    /// the active set changes while it iterates.
    /// </summary>
    static List<AIPlaneEntity> Planes(AIPlaneType _type)
    {
        return new List<AIPlaneEntity>(PlaneManager.Instance.GetActivePlanesOfType(_type));
    }

    /// <summary>
    /// Picks the first active enemy whose PlaneModelLoader reports the given model; First throws if
    /// none matches, which fails the test at once.
    /// </summary>
    static AIPlaneEntity Enemy(PlaneModelType _model)
    {
        return Planes(AIPlaneType.ENEMY).First(ai => ai.GetComponent<PlaneModelLoader>().planeModel == _model);
    }

    /// <summary>
    /// As Enemy, but among the allies.
    /// </summary>
    static AIPlaneEntity Ally(PlaneModelType _model)
    {
        return Planes(AIPlaneType.ALLY).First(ai => ai.GetComponent<PlaneModelLoader>().planeModel == _model);
    }

    /// <summary>
    /// Moves the object and points its +z along _forward, with +y as close to world up as possible,
    /// so a placed plane has no roll.
    /// </summary>
    static void Put(GameObject _plane, Vector3 _position, Vector3 _forward)
    {
        _plane.transform.position = _position;
        _plane.transform.rotation = Quaternion.LookRotation(_forward, Vector3.up);
    }

    /// <summary>
    /// Rotates local +x (the right wing) into world space and returns its height. Above 0 means the
    /// right wing is raised, so the plane is banked left; below 0 means banked right. It is 0 for
    /// any level rotation made by Put.
    /// </summary>
    static float RightWingUp(Transform _t)
    {
        return (_t.rotation * new Vector3(1f, 0f, 0f)).y;
    }

    /// <summary>
    /// Applies _damage as coming from _shooter, at the plane's own position with an upward normal.
    /// The trailing arguments are 0 and false throughout this file.
    /// </summary>
    static void Hit(AIPlaneEntity _ai, int _damage, GameObject _shooter)
    {
        _ai.GetComponent<HealthController>().Damage(_damage, _shooter, _ai.transform.position, Vector3.up, 0f, false, false);
    }

    /// <summary>Runs frames for the seconds of game time (the player closing tips), calling the step before each frame (to hold planes in place).</summary>
    static void RunFor(float _seconds, System.Action _step)
    {
        float end = EngineHost.GameTime + _seconds;
        // The loop is bounded by game time, not frames, so the frame count depends on the frame
        // step. With a frozen clock, the 1000-frame guard fails the test instead of hanging.
        for (int frames = 0; EngineHost.GameTime < end; frames++)
        {
            Assert.True(frames < 1000, "time does not run");
            // The step runs before the frame, so whatever it places is what the AI sees during
            // that frame.
            _step();
            Program.RunFrames(1); // the player taps away tutorial tips (they stop time)
        }
    }

    /// <summary>The core scene with a mission on top, as LevelManager loads them (no menu, no loading screen wait).</summary>
    static void Mission(string _name)
    {
        Scenes.RegisterAll();
        // Loading the core scene in single mode first unloads whatever a previous test left; the
        // mission then loads additively on top.
        SceneManager.LoadScene(Scenes.CoreIndex);
        SceneManager.LoadScene(_name, LoadSceneMode.Additive);
        EngineHost.RunFrames(5);
        Assert.NotNull(MissionManager.Instance.GetAIArea());
        // Waits up to 10 s for the loading animation object to be destroyed. A time scale of 1 is
        // then required, so game time in RunFor advances normally.
        Assert.True(Program.RunUntil(() => Object.FindObjectOfType<LoadLevelAfterAnimation>() == null, 10f, "the loading screen"));
        Assert.Equal(1f, Time.timeScale);
    }

    // ------------------------------------------------------------------ loading and reset

    [Fact]
    public void PooledAIPlanesLoadTheirParametersAndResetThem()
    {
        // The mod is switched on before the mission loads, so the planes are set up with it.
        GameSettings.Instance.SetDifficultyModActive(DifficultyModType.MoreAce, true);
        Mission("MissionB1");
        List<AIPlaneEntity> enemies = Planes(AIPlaneType.ENEMY), allies = Planes(AIPlaneType.ALLY);
        Assert.Equal(3, enemies.Count);
        Assert.Equal(3, allies.Count);
        List<AIPlaneEntity> all = enemies.Concat(allies).ToList();
        // Six distinct IDs across the six planes show that no two active planes share an ID.
        Assert.Equal(6, all.Select(ai => ai.GetID()).Distinct().Count());

        PlaneManager manager = PlaneManager.Instance;
        foreach (AIPlaneEntity ai in all)
        {
            // difficulty is 0-based. An enemy at LEVEL_1 gives level 1 and an ally at LEVEL_3
            // gives 3, so an ally is worth three times baseAIScore and baseAIExperience.
            int level = (int)ai.difficulty + 1; // enemies LEVEL_1, allies LEVEL_3
            Assert.Equal(ai.planeType == AIPlaneType.ENEMY ? 1 : 3, level);
            Assert.Equal(manager.baseAIScore * level, ai.scorePointsWorth);
            Assert.Equal(manager.baseAIExperience * level, ai.experiencePointsWorth);

            // Fresh structs are filled by SetupParameters for this plane's model and difficulty,
            // giving the reference values the loaded plane must match.
            AIPlaneParameters expected = new AIPlaneParameters();
            PlaneParameters plane = new PlaneParameters();
            // The difficulty fraction is (int)difficulty / 9: 0 for an enemy at LEVEL_1, and 2/9 ≈
            // 0.222 for an ally at LEVEL_3.
            manager.SetupParameters(ref expected, ref plane, (int)ai.difficulty / 9f, false, ai.GetComponent<PlaneModelLoader>().planeModel);
            Assert.Equal(expected.sightDistance, ai.parameters.sightDistance);
            Assert.Equal(expected.aggressiveness, ai.parameters.aggressiveness);
            Assert.Equal(plane.turnSpeed, ai.GetPlaneParameters().turnSpeed);
            Assert.Equal(ai.planeType, ai.parameters.planeType);

            HealthController health = ai.GetComponent<HealthController>();
            // baseHealth is cast to int, so a fractional value is truncated before the comparison.
            // A pooled plane must also start at full health.
            Assert.Equal((int)expected.baseHealth, health.startingHealth);
            Assert.Equal(health.startingHealth, health.currentHealth);
            PlaneWeaponInfo gun = ai.GetShootingController().weapons[0];
            // Every plane's first weapon is expected to hold a 50-round clip; the shooting tests
            // below use 50 as the untouched ammo count.
            Assert.Equal(50, gun.clipSize);
            Assert.Equal(expected.weaponDamage, gun.maxBulletDamage);

            TrackPlaneOnScreenIcon arrow = ai.trackingArrow;
            TrackPlaneOnScreenIcon.SpriteType type = ai.planeType == AIPlaneType.ENEMY ? TrackPlaneOnScreenIcon.SpriteType.enemy : TrackPlaneOnScreenIcon.SpriteType.ally;
            Assert.Contains(arrow.iconImage.sprite, new[] { arrow.iconSprites[(int)type], arrow.arrowSprites[(int)type] }); // marker or edge arrow
        }
        // Six distinct arrows mean each plane owns its tracking icon rather than sharing one.
        Assert.Equal(6, all.Select(ai => ai.trackingArrow).Distinct().Count());

        // Reset: health, throttle and movement back
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III);
        HealthController fokkerHealth = fokker.GetComponent<HealthController>();
        // Damage with a null shooter, a changed speed mod and a disabled mover give ResetValues
        // three things to restore.
        fokkerHealth.Damage(10, null, fokker.transform.position, Vector3.up, 0f, false, false);
        fokker.GetComponent<PlaneSpeedController>().SpeedMod = 0.9f;
        fokker.GetComponent<PlaneMovementController>().enabled = false;
        fokker.ResetValues();
        Assert.Equal(fokkerHealth.startingHealth, fokkerHealth.currentHealth);
        // 0.5 is the speed mod a reset plane is expected to return to, whatever value was set
        // before.
        Assert.Equal(0.5f, fokker.GetComponent<PlaneSpeedController>().SpeedMod);
        Assert.True(fokker.GetComponent<PlaneMovementController>().enabled);

        // Wave 1: its MoreAce ace is more aggressive than the other plane of its difficulty
        enemies.ForEach(ai => Hit(ai, 10000, manager.GetPlayerPlane()));
        // Every current enemy is destroyed with the player as shooter. Two frames later, the
        // lookups below read whichever Albatros planes are then active.
        EngineHost.RunFrames(2);
        // The ALBATROS_III's aggressiveness must equal the ALBATROS_II's times the ace multiplier,
        // compared to 4 decimal places; for example 0.5 × 1.5 = 0.75.
        Assert.Equal(Enemy(PlaneModelType.ALBATROS_II).parameters.aggressiveness * manager.GetRawValues().aiAceAggressiveness, Enemy(PlaneModelType.ALBATROS_III).parameters.aggressiveness, 4);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ sight

    [Fact]
    public void SightRemembersTargetsForAWhileChoosesTheClosestAndIgnoresAHiddenPlayer()
    {
        Mission("MissionB1");
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III);
        AIPlaneEntity pup = Ally(PlaneModelType.SOPWITH_PUP), strutter = Ally(PlaneModelType.SOPWITH_STRUTTER);
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        AISightController sight = fokker.GetComponent<AISightController>();
        Vector3 start = fokker.transform.position; // sight 150 at LEVEL_1, forgotten after 2 s
        // 1000 m behind the start, far outside the 150 m sight.
        Vector3 far = start + new Vector3(0f, 0f, -1000f);
        // Before every frame, the three candidates are re-placed relative to the Fokker's current
        // position, so their distances stay fixed as it flies. The player is 40 m away, the Pup
        // about 80.6 m (√(80² + 10²)) and the Strutter about 120.4 m.
        System.Action hold = () =>
        {
            Put(player, fokker.transform.position + new Vector3(0f, 0f, -40f), Vector3.forward);
            Put(pup.gameObject, fokker.transform.position + new Vector3(0f, 10f, -80f), Vector3.forward);
            Put(strutter.gameObject, fokker.transform.position + new Vector3(0f, -10f, -120f), Vector3.forward);
        };
        hold();
        // Drops any target picked while loading, so the choice below is made fresh from the held
        // positions.
        sight.ForgetActiveTarget();
        RunFor(0.1f, hold);
        Assert.Same(player, sight.GetActiveTarget().target);

        // The player flies into a cloud: enemies drop him and take the closest ally
        player.GetComponent<PlaneHiddenController>().SetHiddenFromView(true);
        Assert.True(sight.IsIgnoringThePlayer());
        RunFor(0.1f, hold);
        // The hidden player is skipped, and the Pup, at about 80.6 m, is the closest candidate
        // left.
        Assert.Same(pup.gameObject, sight.GetActiveTarget().target);

        // The Pup leaves sight: remembered for 2 s, then the Strutter
        System.Action pupGone = () => { hold(); Put(pup.gameObject, far, Vector3.forward); };
        // 1.5 s out of sight is within the 2 s memory, so the Pup is still the target.
        RunFor(1.5f, pupGone);
        Assert.Same(pup.gameObject, sight.GetActiveTarget().target);
        // 0.7 s more makes 2.2 s out of sight, past the 2 s memory, so the Strutter, the only
        // candidate still in sight, replaces the Pup.
        RunFor(0.7f, pupGone);
        Assert.Same(strutter.gameObject, sight.GetActiveTarget().target);

        // Out of the cloud: the player is seen again once the target is dropped
        player.GetComponent<PlaneHiddenController>().SetHiddenFromView(false);
        Assert.False(sight.IsIgnoringThePlayer());
        sight.ForgetActiveTarget();
        RunFor(0.1f, pupGone);
        // At 40 m, the player is chosen ahead of the Strutter at about 120.4 m.
        Assert.Same(player, sight.GetActiveTarget().target);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ chase

    [Fact]
    public void AnAIFollowsItsTargetTurningAtItsTurnSpeed()
    {
        Mission("MissionB1");
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III);
        AIPlaneEntity pup = Ally(PlaneModelType.SOPWITH_PUP);
        foreach (AIPlaneEntity other in Planes(AIPlaneType.ENEMY).Where(ai => ai != fokker))
            other.UnloadPlane(); // nothing else near it to avoid
        Vector3 target = fokker.transform.position + new Vector3(120f, 0f, 0f); // to its side, within sight
        // The closure re-places the Pup at the world point target each frame. It captures the
        // variable, so reassigning target later moves where the Pup is held.
        System.Action hold = () => Put(pup.gameObject, target, Vector3.forward);
        hold();
        fokker.GetComponent<AISightController>().ForgetActiveTarget();
        RunFor(0.1f, hold);
        // FOLLOWING confirms that the Fokker has taken the Pup as its target before turning is
        // measured.
        Assert.Equal(AIPlaneState.FOLLOWING, fokker.GetAIPlaneState());

        float turnSpeed = fokker.GetPlaneParameters().turnSpeed;
        // Starting angle between its heading and the Pup, compared again after 0.7 s.
        float angleBefore = Vector3.Angle(fokker.transform.forward, pup.transform.position - fokker.transform.position);
        float startTime = EngineHost.GameTime;
        Quaternion before = fokker.transform.rotation;
        RunFor(0.7f, () =>
        {
            // never faster than its turn speed (a frame runs up to one fixed step more than its time)
            float turned = Quaternion.Angle(before, fokker.transform.rotation);
            // Per frame, the turned angle may not exceed turnSpeed × (frame step + one fixed step)
            // + 0.01°. For example, at 60°/s with 0.02 s frames and a 0.02 s fixed step, the limit
            // is 2.41°.
            Assert.True(turned <= turnSpeed * (Time.deltaTime + EngineHost.FixedStep) + 0.01f, turned + " > " + turnSpeed + " x " + Time.deltaTime);
            // before is renewed every frame, so each check covers a single frame.
            before = fokker.transform.rotation;
            hold();
        });
        float angleAfter = Vector3.Angle(fokker.transform.forward, pup.transform.position - fokker.transform.position);
        // The angle must also fall by more than half of what turning flat out would give over the
        // elapsed time. For example, 60°/s over 0.7 s gives 42°, so it must drop by at least 21°.
        Assert.True(angleAfter < angleBefore - turnSpeed * (EngineHost.GameTime - startTime) * 0.5f, angleBefore + " -> " + angleAfter);
        Assert.Equal(AIPlaneState.FOLLOWING, fokker.GetAIPlaneState());
        Assert.True(RightWingUp(fokker.GetComponent<PlaneMovementController>().rollTransform) > 0f); // it faces -z: banked into the left turn
        target = fokker.transform.position + fokker.transform.rotation * new Vector3(120f, 0f, 0f); // now on its right: it banks right
        RunFor(1f, hold);
        // After a second of chasing the point on its right, the right wing is lowered, meaning the
        // plane is banked right.
        Assert.True(RightWingUp(fokker.GetComponent<PlaneMovementController>().rollTransform) < 0f);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ shooting

    [Fact]
    public void AnAIShootsOnlyInRangeAndInsideItsCone()
    {
        Mission("MissionB1");
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III); // LEVEL_1: 60 m, 5 degrees
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        PlaneShootingController guns = fokker.GetShootingController();
        // 40° of yaw off the nose is far outside the 5° cone. Rotated by the Fokker's own rotation
        // and scaled to 40 m, the player is in range but must not be shot.
        Vector3 aside = Quaternion.Euler(0f, 40f, 0f) * Vector3.forward;
        System.Action beside = () => Put(player, fokker.transform.position + fokker.transform.rotation * aside * 40f, Vector3.forward);
        beside();
        fokker.GetComponent<AISightController>().ForgetActiveTarget();
        RunFor(0.1f, beside);
        // The player is the target, yet the full 50 rounds show that it held fire.
        Assert.Same(player, fokker.GetComponent<AISightController>().GetActiveTarget().target);
        Assert.Equal(50, guns.GetAmmoCount(0));

        // Straight ahead but at 100 m, beyond the 60 m range, so still no rounds are used.
        System.Action tooFar = () => Put(player, fokker.transform.position + fokker.transform.forward * 100f, fokker.transform.forward);
        RunFor(0.2f, tooFar);
        Assert.Equal(50, guns.GetAmmoCount(0));

        // 40 m dead ahead is inside both range and cone, so some ammo must be spent within 0.5 s.
        System.Action ahead = () => Put(player, fokker.transform.position + fokker.transform.forward * 40f, fokker.transform.forward);
        RunFor(0.5f, ahead);
        Assert.True(guns.GetAmmoCount(0) < 50);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ evading

    [Fact]
    public void AHitAIWithLowHealthFliesAPathThenFollowsAgain()
    {
        Mission("MissionB1");
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III);
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        HealthController health = fokker.GetComponent<HealthController>();
        // Two frames let it pick a target and settle into FOLLOWING before the hits.
        EngineHost.RunFrames(2);
        Assert.Equal(AIPlaneState.FOLLOWING, fokker.GetAIPlaneState());

        Hit(fokker, 1, player); // at full health a hit does not make it evade
        Assert.Equal(AIPlaneState.FOLLOWING, fokker.GetAIPlaneState());

        // Damage of currentHealth − startingHealth / 10 leaves a tenth of the starting health,
        // using integer division. For example: starting 100, current 99 after the first hit,
        // damage 89, 10 left.
        Hit(fokker, health.currentHealth - health.startingHealth / 10, player);
        Assert.Equal(AIPlaneState.LEADING, fokker.GetAIPlaneState());
        // An empty step holds nothing, so the plane flies freely; a second later it must still be
        // LEADING.
        RunFor(1f, () => { });
        Assert.Equal(AIPlaneState.LEADING, fokker.GetAIPlaneState());
        // It must switch back to FOLLOWING within the next 5 s and still be alive.
        Assert.True(Program.RunUntil(() => fokker.GetAIPlaneState() == AIPlaneState.FOLLOWING, 5f, null, () => EngineHost.GameTime));
        Assert.True(fokker.IsAlive());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ bounds

    [Fact]
    public void AnAIOutsideItsAreaTurnsBackThenResumes()
    {
        Mission("MissionB1");
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III);
        Transform area = MissionManager.Instance.GetAIArea(); // radius 450
        EngineHost.RunFrames(2);
        // 600 m along x from the centre is beyond the 450 m radius, and the plane heads straight
        // away from it.
        Put(fokker.gameObject, area.position + new Vector3(600f, 0f, 0f), new Vector3(1f, 0f, 0f));
        EngineHost.RunFrames(2);
        Assert.Equal(AIPlaneState.OUT_OF_BOUNDS, fokker.GetAIPlaneState());
        // Heading straight out, the angle to the centre starts near 180°; after a second it must
        // have fallen by more than 10°.
        float angleBefore = Vector3.Angle(fokker.transform.forward, area.position - fokker.transform.position);
        RunFor(1f, () => { });
        Assert.True(Vector3.Angle(fokker.transform.forward, area.position - fokker.transform.position) < angleBefore - 10f);
        Put(fokker.gameObject, area.position + new Vector3(600f, 0f, 0f), -Vector3.forward); // the centre on its right: it banks right
        EngineHost.RunFrames(2);
        Assert.True(RightWingUp(fokker.transform) < 0f);

        // 100 m from the centre and facing it, the plane is inside the area and must return to
        // FOLLOWING.
        Put(fokker.gameObject, area.position + new Vector3(100f, 0f, 0f), new Vector3(-1f, 0f, 0f));
        EngineHost.RunFrames(2);
        Assert.Equal(AIPlaneState.FOLLOWING, fokker.GetAIPlaneState());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ crash and despawn

    [Fact]
    public void ShotDownAIsCrashAndTheDeadAILimitAndGroundReturnThemToThePool()
    {
        Mission("MissionB1");
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        GraphicsSettings.Instance.SetGraphicsSetting(0); // low quality (the options' first button): 5 dead planes kept
        Assert.Equal(5, PlaneManager.Instance.GetMaxDeadAI());
        // All six planes are shot down at once, one more than the five wrecks kept.
        List<AIPlaneEntity> all = Planes(AIPlaneType.ENEMY).Concat(Planes(AIPlaneType.ALLY)).ToList();
        foreach (AIPlaneEntity ai in all)
            Hit(ai, 100000, player);
        Transform eye = Camera.main.transform;
        RunFor(0.3f, () =>
        {
            for (int i = 0; i < all.Count; i++) // the wrecks fall behind the camera, headed level away from it
                if (all[i].gameObject.activeSelf)
                    Put(all[i].gameObject, eye.position - eye.forward * 200f + new Vector3(i * 30f, 0f, 0f), new Vector3(-eye.forward.x, 0f, -eye.forward.z));
        });
        List<AIPlaneEntity> wrecks = all.Where(ai => ai.GetAIPlaneState() == AIPlaneState.CRASHING).ToList();
        Assert.Equal(5, wrecks.Count); // the sixth went up in an air explosion and back to the pool (maybe already reused by wave 2)
        // Wrecks lose their tracking icon but stay active while they fall.
        Assert.All(wrecks, ai => Assert.Null(ai.trackingArrow));
        Assert.All(wrecks, ai => Assert.True(ai.gameObject.activeSelf));
        AIPlaneEntity gone = all.Single(ai => !wrecks.Contains(ai));
        Assert.True(!gone.gameObject.activeSelf || gone.IsAlive()); // in the pool, or out again as a wave-2 plane

        // A wreck that touches something else keeps falling; on the terrain it explodes and goes back to the pool
        AIPlaneEntity wreck = wrecks[0];
        // Height before the contact, used to show the wreck is still falling afterwards.
        float height = wreck.transform.position.y;
        // A cloud's sphere collider is not terrain, so this contact must leave the wreck active
        // and falling.
        wreck.GroundCrashHandler(GameObject.Find("Cloud0").GetComponentInChildren<SphereCollider>().gameObject, 1f);
        EngineHost.RunFrames(3);
        Assert.True(wreck.gameObject.activeSelf);
        Assert.True(wreck.transform.position.y < height);
        GameObject ground = new GameObject("Ground");
        // A bare object on the Terrain layer is enough to count as ground.
        ground.layer = LayerMask.NameToLayer("Terrain");
        wreck.GroundCrashHandler(ground, 1f);
        Assert.False(wreck.gameObject.activeSelf);
        // The returned wreck is reparented under the pool object as well as deactivated.
        Assert.Same(PlaneManager.Instance.planeObjectPool.transform, wreck.transform.parent);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ wingman

    [Fact]
    public void AnAllyInAPlayersSlotHoldsFormationUntilReleased()
    {
        Mission("MissionB1");
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        // Slot 0 of the player's formation is the wingman position the test fills and empties.
        PlaneWingmanAreaController slot = player.GetComponent<PlaneFormationController>().wingmanControllers[0];
        AIPlaneEntity pup = Ally(PlaneModelType.SOPWITH_PUP), fokker = Enemy(PlaneModelType.FOKKER_III);

        Put(pup.gameObject, slot.transform.position + new Vector3(0f, 300f, 0f), player.transform.forward); // out of the slot it starts in
        Program.RunFrames(2);
        Put(fokker.gameObject, slot.transform.position, player.transform.forward); // an enemy is no wingman
        Program.RunFrames(2);
        slot.ToggleWingman();
        // Toggling with only the enemy in the slot leaves the slot empty.
        Assert.Null(slot.GetWingman());
        // The Fokker is moved 300 m below, so it is out of the slot when the Pup is placed there.
        Put(fokker.gameObject, slot.transform.position + new Vector3(0f, -300f, 0f), player.transform.forward);

        Put(pup.gameObject, slot.transform.position, player.transform.forward);
        Program.RunFrames(2);
        slot.ToggleWingman(); // the player's "group up" button
        Assert.Same(pup, slot.GetWingman());
        Assert.Equal(AIPlaneState.WINGMANING, pup.GetAIPlaneState());
        RunFor(1f, () => { });
        // After a second, the Pup must be within 5 m of the slot and within 5° of the player's
        // rotation, and fly within ±10% of the player's speed.
        Assert.True(Vector3.Distance(pup.transform.position, slot.transform.position) < 5f);
        Assert.True(Quaternion.Angle(pup.transform.rotation, player.transform.rotation) < 5f);
        float leaderSpeed = player.GetComponent<PlaneMovementController>().GetPlaneParameters().currentMoveSpeed;
        Assert.InRange(pup.GetPlaneParameters().currentMoveSpeed, leaderSpeed * 0.9f, leaderSpeed * 1.1f);

        slot.ToggleWingman(); // "disperse"
        Assert.Null(slot.GetWingman());
        // Once released, the Pup returns to FOLLOWING.
        Assert.Equal(AIPlaneState.FOLLOWING, pup.GetAIPlaneState());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void AMarkersWingmanFliesOnItsLeadersSlot()
    {
        Play.Mission("G", 1);
        // The mission's single player marker. Its first wingman marker's spawned plane is expected
        // to be in slot 0 already, with no toggle.
        DevPlane marker = MissionManager.Instance.devPlanes.Single(m => m.isPlayer);
        AIPlaneEntity wingman = marker.wingManPlanes[0].GetComponent<DevPlane>().GetPlaneItHasSpawned().GetComponent<AIPlaneEntity>();
        PlaneWingmanAreaController slot = PlaneManager.Instance.GetPlayerPlane().GetComponent<PlaneFormationController>().wingmanControllers[0];
        Assert.Same(wingman, slot.GetWingman());
        Assert.Equal(AIPlaneState.WINGMANING, wingman.GetAIPlaneState());
        // The disperse icon must be showing while the slot holds a wingman.
        Assert.True(slot.targetButton.disperseIcon.activeSelf);
        // The stub's Click returns true only if the button is interactable, enabled and active in
        // the hierarchy, so this assertion also checks that the button can be tapped.
        Assert.True(slot.targetButton.button.Click()); // "disperse"
        Assert.Null(slot.GetWingman());
        Assert.Equal(AIPlaneState.FOLLOWING, wingman.GetAIPlaneState());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ escort planes

    [Fact]
    public void EscortPlanesFlyToTheWaypointAndWaitThereInvincible()
    {
        Mission("MissionB2");
        List<AIPlaneEntity> escorts = new List<AIPlaneEntity>(PlaneManager.Instance.GetAllEscortPlanes());
        Assert.Equal(2, escorts.Count);
        // Both escorts start in BEING_ESCORTED.
        Assert.All(escorts, ai => Assert.Equal(AIPlaneState.BEING_ESCORTED, ai.GetAIPlaneState()));
        Transform first = GameObject.Find("Waypoint1").transform, second = GameObject.Find("Waypoint2").transform;
        Transform area = MissionManager.Instance.GetAIArea();
        Assert.Equal(first.position, area.position); // the AI area is around the first checkpoint

        // The second escort's heading error toward the first waypoint, rechecked after it has
        // flown 10 frames.
        float angleBefore = Vector3.Angle(escorts[1].transform.forward, first.position - escorts[1].transform.position);
        // 20 m short of the first waypoint, on its -z side and facing it.
        Put(escorts[0].gameObject, first.position + new Vector3(0f, 0f, -20f), Vector3.forward);
        Program.RunFrames(3);
        Assert.True(escorts[0].IsInEscortStandby());
        Assert.False(escorts[1].IsInEscortStandby());
        // Reads the private missionController field by reflection and casts it to
        // EscortMissionController; the cast throws if the controller is another type. The escort
        // that arrived must be the last one recorded at a waypoint.
        Assert.Same(escorts[0].gameObject, ((EscortMissionController)typeof(MissionManager).GetField("missionController", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(MissionManager.Instance)).GetLastEscortPlaneToHitWayPoint());
        TrackPlaneOnScreenIcon arrow = escorts[0].trackingArrow;
        int standby = (int)TrackPlaneOnScreenIcon.SpriteType.planeEscortStandby;
        // Its icon must show the standby sprite, either as marker or as edge arrow.
        Assert.Contains(arrow.iconImage.sprite, new[] { arrow.iconSprites[standby], arrow.arrowSprites[standby] });
        HealthController health = escorts[0].GetComponent<HealthController>();
        int full = health.currentHealth;
        // A 10-point hit with no shooter must leave its health unchanged while it waits.
        Hit(escorts[0], 10, null);
        Assert.Equal(full, health.currentHealth);

        // the other one is still on its way; when it arrives both go on to the next waypoint and the AI area moves
        Program.RunFrames(10);
        Assert.True(Vector3.Angle(escorts[1].transform.forward, first.position - escorts[1].transform.position) < angleBefore);
        Put(escorts[1].gameObject, first.position + new Vector3(0f, 0f, -20f), Vector3.forward);
        Program.RunFrames(3);
        // Once both have arrived, neither waits any more, and the AI area must sit at the midpoint
        // of the two waypoints.
        Assert.All(escorts, ai => Assert.False(ai.IsInEscortStandby()));
        Assert.Equal(Vector3.Lerp(first.position, second.position, 0.5f), area.position);
        Put(escorts[0].gameObject, second.position + new Vector3(0f, 0f, -20f), Vector3.forward);
        Program.RunFrames(3);
        Assert.True(escorts[0].IsInEscortStandby());
        GameObject ground = new GameObject("Ground");
        ground.layer = LayerMask.NameToLayer("Terrain");
        escorts[0].GroundCrashHandler(ground, 1f); // the waiting one hits the ground: no longer counted
        Program.RunFrames(2);
        Assert.Equal(1, PlaneManager.Instance.GetActivePlanesOfTypeCountEscort());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ obstacle volume

    [Fact]
    public void AnObstacleInTheAvoidanceVolumeTurnsThePlaneAway()
    {
        Mission("MissionB1");
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III);
        // The other enemies are unloaded so that only the test's volumes can make the Fokker
        // swerve.
        foreach (AIPlaneEntity other in Planes(AIPlaneType.ENEMY).Where(ai => ai != fokker))
            other.UnloadPlane();
        Program.RunFrames(2);

        // A volume of layer 25 (play area, waypoints) is no obstacle
        GameObject ignored = new GameObject("IgnoredVolume");
        ignored.layer = PlanePrefabs.IgnoredVolumeLayer;
        ignored.AddComponent<SphereCollider>().radius = 3f;
        float offAxisIgnored = 0f;
        // The ignored sphere is moved 12 m ahead of the nose every frame. Had the plane avoided
        // it, it would have turned and the angle would grow.
        RunFor(0.3f, () => { ignored.transform.position = fokker.transform.position + fokker.transform.forward * 12f; });
        offAxisIgnored = Vector3.Angle(fokker.transform.forward, ignored.transform.position - fokker.transform.position);
        // Less than 10° off the nose means it did not swerve.
        Assert.True(offAxisIgnored < 10f, "" + offAxisIgnored);
        Object.Destroy(ignored);

        GameObject balloon = new GameObject("Balloon");
        balloon.AddComponent<SphereCollider>().radius = 3f;
        // The balloon is placed once, 15 m ahead, and left there. On a new object's default layer,
        // the sphere counts as an obstacle.
        Vector3 spot = fokker.transform.position + fokker.transform.forward * 15f;
        balloon.transform.position = spot;
        RunFor(0.5f, () => { });
        float offAxis = Vector3.Angle(fokker.transform.forward, spot - fokker.transform.position);
        // More than 5° off the nose after 0.5 s shows it turned away.
        Assert.True(offAxis > 5f, "" + offAxis);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ bullet time

    [Fact]
    public void BulletTimeSlowsAIPlanesAndStopsTheirShots()
    {
        Mission("MissionB1");
        AIPlaneEntity fokker = Enemy(PlaneModelType.FOKKER_III);
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        TimeManager time = TimeManager.Instance;
        time.SetBulletTime(true); // no charge yet: nothing happens
        Assert.False(time.IsInBulletTime());

        // Reference speed: distance over elapsed game time during 0.3 s of normal flight.
        Vector3 from = fokker.transform.position;
        float start = EngineHost.GameTime;
        RunFor(0.3f, () => { });
        float normalSpeed = Vector3.Distance(from, fokker.transform.position) / (EngineHost.GameTime - start);

        // With the charge added, the same request now takes effect.
        time.ModBulletTimeCharge(1f);
        time.SetBulletTime(true);
        Assert.True(time.IsInBulletTime());
        // Holds the player 40 m dead ahead, where the Fokker fires outside bullet time.
        System.Action ahead = () => Put(player, fokker.transform.position + fokker.transform.forward * 40f, fokker.transform.forward);
        from = fokker.transform.position;
        start = EngineHost.GameTime;
        RunFor(0.3f, ahead);
        float slowSpeed = Vector3.Distance(from, fokker.transform.position) / (EngineHost.GameTime - start);
        // Measured in game time, the speed ratio must be within ±30% of bulletTimeSlowMotion; for
        // example, 0.25 accepts 0.175 to 0.325.
        Assert.InRange(slowSpeed / normalSpeed, time.bulletTimeSlowMotion * 0.7f, time.bulletTimeSlowMotion * 1.3f);
        Assert.Equal(50, fokker.GetShootingController().GetAmmoCount(0)); // the player ahead in range, no shot

        // Out of bullet time, the same held player draws fire within 0.3 s.
        time.SetBulletTime(false);
        RunFor(0.3f, ahead);
        Assert.True(fokker.GetShootingController().GetAmmoCount(0) < 50);
        Assert.Empty(EngineHost.ScriptExceptions);
    }
}
