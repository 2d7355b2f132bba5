/*
 * Creates the core scene's prefabs in code and keeps them as fields of one PlanePrefabs object
 * returned by Build. Build makes the holder first, then the effect prefabs, propeller and pilot,
 * one model per plane type, the AI paths, maneuvers and UI prefabs, and the AI plane last, because
 * its components take references to the effect prefabs made before it. Every object is created
 * through Prefab or Child, which parent it under the holder or another object, and its components
 * are wired to blank materials, sprites, textures and clips. AddPlaneComponents is public and
 * equips any plane object handed to it the same way it equips the AI plane here.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The prefabs that the core scene's pools and loaders instantiate: plane models (one per PlaneModelType),
/// the AI plane, engine/shot/hit/crash effects, the pilot, AI lead paths, maneuvers, tracking icons and
/// XP popups. A prefab is a GameObject kept under the inactive "Prefabs" holder of the scene being built
/// (so it is inactive itself and never runs); blank placeholder art.
/// </summary>
public class PlanePrefabs
{
    // Layers: 23 plane bodies (crash contacts), 24 player/ally shot colliders, 25 ignored
    // volumes (play area, AI area, waypoints), 26 enemy shot colliders; 28, 29 and 31 are ignored by the
    // avoidance and crash colliders: sticky-aim volumes, avoidance volumes, the wingman-area tag collider.
    public const int PlaneBodyLayer = 23;
    public const int PlayerShotLayer = 24;
    public const int IgnoredVolumeLayer = 25;
    public const int EnemyShotLayer = 26;
    public const int StickyAimLayer = 28;
    public const int AvoidanceLayer = 29;
    public const int PlaneTagLayer = 31;

    /// <summary>
    /// Root that every prefab below is parented to; Build creates it with no parent.
    /// </summary>
    public Transform holder;
    public GameObject[] models;            // indexed by (int)PlaneModelType; [0] (NONE) is null
    public GameObject aiPlane;
    public GameObject engineSmoke, halfDamageSmoke, deadSmoke, muzzleFlash, bulletTrail, bulletTracer;
    public GameObject onHit, crashExplosion, airCrashExplosion, pilot, prop;
    /// <summary>
    /// Two entries, built in Build: DeathFire at index 0, DeathDebris at index 1.
    /// </summary>
    public GameObject[] deathEffects;
    /// <summary>
    /// Index 0 is the climbing path (climb factor 1), index 1 the diving one (climb factor -1).
    /// </summary>
    public GameObject[] aiPaths;
    public GameObject loopManeuver, splitSManeuver;
    public GameObject trackIcon;
    public GameObject xpPopup;
    public GameObject resultRow;

    public static PlanePrefabs Build()
    {
        PlanePrefabs p = new PlanePrefabs();
        // Built first, because every later Prefab call parents its object under this transform.
        p.holder = SceneKit.Obj("Prefabs", null, false).transform;

        // Both damage smokes pass true, so they are built as ManualParticles objects with their
        // ParticleSystem on a child.
        p.engineSmoke = Particles("EngineSmoke", p.holder);
        p.halfDamageSmoke = Smoke("HalfDamageSmoke", p.holder, true);
        p.deadSmoke = Smoke("DeadEngineSmoke", p.holder, true);
        p.muzzleFlash = ManualParticles("MuzzleFlash", p.holder);
        // The trail moves at 400 for 0.4 and the tracer at 800 for 0.2; these are stored on
        // BulletTrailController.
        p.bulletTrail = Bullet("BulletTrail", p.holder, 400f, 0.4f);
        p.bulletTracer = Bullet("BulletTracer", p.holder, 800f, 0.2f);
        p.onHit = Particles("HitSparks", p.holder);
        p.crashExplosion = Particles("CrashExplosion", p.holder);
        p.airCrashExplosion = Particles("AirCrashExplosion", p.holder);
        p.deathEffects = new[] { Particles("DeathFire", p.holder), Particles("DeathDebris", p.holder) };
        p.pilot = Pilot(p.holder);
        p.prop = Prefab("Propeller", p.holder);
        // The propeller is an empty object with only a renderer and the blank material.
        p.prop.AddComponent<MeshRenderer>().sharedMaterial = SceneKit.BlankMaterial();

        // The loop starts at 1, so each type from 1 up to COUNT - 1 gets its own model.
        p.models = new GameObject[(int)PlaneModelType.COUNT];
        for (int i = 1; i < p.models.Length; i++)
            p.models[i] = Model((PlaneModelType)i, p.holder);

        p.aiPaths = new[] { Path("AIPath_Climb", p.holder, 1f), Path("AIPath_Dive", p.holder, -1f) };
        p.loopManeuver = Maneuver("Maneuver_Loop", p.holder, "Loop");
        p.splitSManeuver = Maneuver("Maneuver_SplitS", p.holder, "SplitS");
        p.trackIcon = TrackIcon(p.holder);
        p.xpPopup = XPPopup(p.holder);
        p.resultRow = ResultRow(p.holder);
        // Must come after the effect, prop, pilot and maneuver prefabs: AddPlaneComponents and
        // AIPlane copy those fields, and calling it earlier would store nulls.
        p.aiPlane = AIPlane(p);
        return p;
    }

    // ------------------------------------------------------------------ plane parts

    /// <summary>A plane model prefab laid out as PlaneModel describes it (anchors, colliders on their layers).</summary>
    public static GameObject Model(PlaneModelType _type, Transform _holder)
    {
        // The skin material is shared through sharedMaterial, so it is not copied per renderer.
        GameObject go = Prefab("Model_" + _type, _holder);
        Material skinMaterial = SceneKit.BlankMaterial();
        MeshRenderer body = Child("Body", go.transform, Vector3.zero).AddComponent<MeshRenderer>();
        body.sharedMaterial = skinMaterial;

        PlaneModel model = go.AddComponent<PlaneModel>();
        model.planeAnimator = go.AddComponent<Animator>();
        model.engineClip = new AudioClip("Engine_" + _type);
        model.displayName = _type.ToString();
        model.defaultRenderer = body;

        // Two anchors, left at x = -4 and right at x = +4, each holding a child with a
        // TrailRenderer.
        Transform[] trails = new Transform[2];
        for (int i = 0; i < 2; i++)
        {
            trails[i] = Child(i == 0 ? "WingTrailLeft" : "WingTrailRight", go.transform, new Vector3(i == 0 ? -4f : 4f, 0f, 0f)).transform;
            TrailRenderer trail = Child("Trail", trails[i], Vector3.zero).AddComponent<TrailRenderer>();
            Material trailMaterial = SceneKit.BlankMaterial();
            // Each trail gets its own material, tinted white at half alpha.
            trailMaterial.SetColor("_TintColor", new Color(1f, 1f, 1f, 0.5f));
            trail.sharedMaterial = trailMaterial;
        }
        model.wingTrailTargets = trails;
        // Each of these anchors is the only entry of its array and sits at a fixed local offset.
        model.bulletSpawnTargets = new[] { Child("Guns", go.transform, new Vector3(0f, 0.5f, 2.5f)).transform };
        model.propObjectTarget = new[] { Child("PropAnchor", go.transform, new Vector3(0f, 0f, 3f)).transform };
        model.pilotObjectTarget = Child("PilotAnchor", go.transform, new Vector3(0f, 0.8f, -0.5f)).transform;
        model.engineEffectTarget = Child("EngineAnchor", go.transform, new Vector3(0f, 0f, 2.8f)).transform;
        model.muzzleFlashTarget = Child("MuzzleAnchor", go.transform, new Vector3(0f, 0.5f, 3f)).transform;

        // Box of 8 by 2 by 6 on the plane body layer; its PlaneCollisionController is the single
        // entry of collisionControllers.
        GameObject crash = Child("CrashCollider", go.transform, Vector3.zero);
        crash.layer = PlaneBodyLayer;
        crash.AddComponent<BoxCollider>().size = new Vector3(8f, 2f, 6f);
        model.collisionControllers = new[] { crash.AddComponent<PlaneCollisionController>() };

        // A 20 radius sphere on the avoidance layer; its controller's volume is what
        // AICollisionAvoidanceController subscribes to.
        GameObject avoid = Child("AvoidanceVolume", go.transform, Vector3.zero);
        avoid.layer = AvoidanceLayer;
        avoid.AddComponent<SphereCollider>().radius = 20f;
        model.avoidanceController = avoid.AddComponent<PlaneAvoidanceVolumeController>();

        // The shot colliders in a holder of their own at the prop, which PlaneLeadingController moves ahead (Leadshot mod)
        Transform shotHolder = Child("BulletColliders", go.transform, new Vector3(0f, 0f, 3f)).transform;
        // The holder sits at z = 3 and this collider at local z = -3, so until the holder is moved
        // the collider is centred on the plane's origin.
        GameObject shot = Child("ShotCollider", shotHolder, new Vector3(0f, 0f, -3f));
        shot.AddComponent<SphereCollider>().radius = 4f;
        model.shootingControllers = new[] { shot.AddComponent<PlaneShootingCollisionController>() };

        // Small 2 radius sphere on the tag layer, read by PlanePlayAreaTriggerController.
        GameObject tag = Child("PlayAreaTrigger", go.transform, Vector3.zero);
        tag.layer = PlaneTagLayer;
        tag.AddComponent<SphereCollider>().radius = 2f;
        model.playAreaController = tag.AddComponent<PlanePlayAreaTriggerController>();

        // A 12 radius sphere on the sticky-aim layer; the object itself, not the controller, is
        // stored on the model.
        GameObject sticky = Child("StickyAim", go.transform, Vector3.zero);
        sticky.layer = StickyAimLayer;
        sticky.AddComponent<SphereCollider>().radius = 12f;
        sticky.AddComponent<PlaneStickyAimCollisionController>();
        model.stickyAimCollider = sticky;

        // The skin controller recolours only the body renderer, at material index 0; its locked
        // list is empty.
        PlaneSkinController skin = go.AddComponent<PlaneSkinController>();
        skin.planeType = _type;
        skin.targetRenderers = new Renderer[] { body };
        skin.targetMaterialIndices = new[] { 0 };
        skin.lockedTargetRenderers = new Renderer[0];
        return go;
    }

    /// <summary>
    /// One body renderer; the swapper holds a British and a German material plus its own animator.
    /// </summary>
    static GameObject Pilot(Transform _holder)
    {
        GameObject go = Prefab("Pilot", _holder);
        PilotTextureSwapper swapper = go.AddComponent<PilotTextureSwapper>();
        MeshRenderer renderer = Child("PilotBody", go.transform, Vector3.zero).AddComponent<MeshRenderer>();
        renderer.sharedMaterial = SceneKit.BlankMaterial();
        swapper.targetRenderers = new Renderer[] { renderer };
        swapper.britishTexture = new Material("PilotBritish");
        swapper.germanTexture = new Material("PilotGerman");
        swapper.animator = go.AddComponent<Animator>();
        return go;
    }

    /// <summary>The components every plane (player or AI) carries, with the inspector values their jobs need.</summary>
    public static void AddPlaneComponents(GameObject _plane, PlanePrefabs _p, out Transform _display)
    {
        // Display is a child of Roll, so anything parented under Display inherits the rotation
        // applied to Roll.
        Transform roll = Child("Roll", _plane.transform, Vector3.zero).transform;
        _display = Child("Display", roll, Vector3.zero).transform;

        PlaneMovementController movement = _plane.AddComponent<PlaneMovementController>();
        movement.rollTransform = roll;
        // A straight 0 to 1 line, so the curve returns its input unchanged, e.g. 0.5 gives 0.5.
        movement.rollCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        movement.autoAimIntensity = 0.6f;
        movement.proAutoAimIntensity = 0.3f;

        _plane.AddComponent<PlaneSpeedController>().maxPitchSpeedAdjustment = 0.3f;
        _plane.AddComponent<VelocityController>();

        PlaneShootingController shooting = _plane.AddComponent<PlaneShootingController>();
        PlaneWeaponInfo gun = new PlaneWeaponInfo();
        gun.criticalDamageMultiplier = 2f;
        gun.maxBulletTravelDistance = 150f;
        gun.idealBulletTravelDistance = 40f;
        gun.clipSize = 60;
        gun.tracerInterval = 3;
        // Linear from 1 at 0 to 0.4 at 1: at 0.5 the multiplier is 1 - 0.6 * 0.5 = 0.7.
        gun.bulletDamageFalloffCurve = AnimationCurve.Linear(0f, 1f, 1f, 0.4f);
        shooting.weapons = new[] { gun };

        HealthController health = _plane.AddComponent<HealthController>();
        health.startingHealth = 100;
        health.currentHealth = 100;
        health.timeSinceDamagedRegenThreshold = 4f;
        // Three ascending fractions of starting health: 33, 66 and 100.
        health.regenPoints = new[] { 0.33f, 0.66f, 1f };
        // Linear from 0.2 at 0 to 1 at 1, so an input of 0.5 gives 0.6.
        health.collisionDamageFalloffCurve = AnimationCurve.Linear(0f, 0.2f, 1f, 1f);

        PlaneEffectsController effects = _plane.AddComponent<PlaneEffectsController>();
        effects.bulletTrailPrefab = _p.bulletTrail;
        effects.defaultEngineParticlesPrefab = _p.engineSmoke;
        effects.halfDamagedEngineParticlesPrefab = _p.halfDamageSmoke;
        effects.deadEngineParticlesPrefab = _p.deadSmoke;
        effects.wingTrailMinAngle = 20f;
        effects.wingTrailMaxAngle = 60f;
        effects.propObjectPrefab = _p.prop;
        effects.pilotObjectPrefab = _p.pilot;
        effects.britishPilotTexture = SceneKit.BlankTexture();
        effects.germanPilotTexture = SceneKit.BlankTexture();
        effects.muzzleFlashPrefab = _p.muzzleFlash;
        effects.bulletTracerPrefab = _p.bulletTracer;
        // The one effect object created per plane rather than taken from PlanePrefabs: a child
        // with its own ParticleSystem.
        effects.damageParticles = Child("DamageParticles", _plane.transform, Vector3.zero).AddComponent<ParticleSystem>();
        effects.onHitPrefab = _p.onHit;
        effects.damageMaterials = new Material[0];
        effects.crashExplosionPrefab = _p.crashExplosion;
        effects.airCrashExplosionPrefab = _p.airCrashExplosion;
        effects.deathEffects = _p.deathEffects;
        // These lists are assigned empty arrays rather than left null.
        effects.enableOnDeath = new GameObject[0];
        effects.disableOnDeath = new GameObject[0];
        effects.disableOnDeathDefaultState = new bool[0];
        // Two death animations, a spin at roll speed 180 and a flip at roll speed 90, each naming
        // its animator state.
        DeathAnimationData spin = new DeathAnimationData();
        spin.animStateName = "Death_Spin";
        spin.rollSpeed = 180f;
        DeathAnimationData flip = new DeathAnimationData();
        flip.animStateName = "Death_Flip";
        flip.rollSpeed = 90f;
        effects.deathAnimations = new[] { spin, flip };
        // Each is set to 0.5.
        effects.chanceOfDeathEffect = 0.5f;
        effects.chanceOfDeathAnimation = 0.5f;

        PlaneAudioController audio = _plane.AddComponent<PlaneAudioController>();
        // Engine and wind sources loop; the shoot, hit, reload, cloud, death and collide sources
        // do not.
        audio.engineSource = Audio("EngineAudio", _plane.transform, true);
        audio.engineSourcePitchRange = new Vector2(0.8f, 1.4f);
        audio.shootSources = new[] { Audio("ShootAudio", _plane.transform, false) };
        audio.shootSourcePitchRange = new Vector2(0.9f, 1.1f);
        audio.reloadingSource = Audio("ReloadAudio", _plane.transform, false);
        audio.windSource = Audio("WindAudio", _plane.transform, true);
        audio.enemyHitSource = Audio("EnemyHitAudio", _plane.transform, false);
        audio.hitSources = new[] { Audio("HitAudio", _plane.transform, false) };
        audio.hitSourcePitchRange = new Vector2(0.9f, 1.1f);
        audio.enterExitCloudSource = Audio("CloudAudio", _plane.transform, false);
        audio.planeDeathSource = Audio("DeathAudio", _plane.transform, false);
        audio.planeCollideSource = Audio("CollideAudio", _plane.transform, false);

        // The loader gets the Display transform as its displayParent.
        PlaneModelLoader loader = _plane.AddComponent<PlaneModelLoader>();
        loader.displayParent = _display;

        PlaneManeuverController maneuvers = _plane.AddComponent<PlaneManeuverController>();
        maneuvers.cooldownDuration = 5f;
    }

    static GameObject AIPlane(PlanePrefabs _p)
    {
        GameObject go = Prefab("AIPlane", _p.holder);
        Transform display;
        // Same components as any plane, then the AI-only ones; the Display transform it returns is
        // not used here.
        AddPlaneComponents(go, _p, out display);
        AIPlaneEntity ai = go.AddComponent<AIPlaneEntity>();
        ai.hideOnDeath = new GameObject[0];
        ai.splitSPrefab = _p.splitSManeuver;
        go.AddComponent<AISightController>();
        go.AddComponent<AICollisionAvoidanceController>();
        go.AddComponent<PlaneLeadingController>();
        return go;
    }

    // ------------------------------------------------------------------ effects

    static GameObject Particles(string _name, Transform _holder)
    {
        // The ParticleSystem and its renderer both sit on the prefab root.
        GameObject go = Prefab(_name, _holder);
        go.AddComponent<ParticleSystem>();
        go.AddComponent<ParticleSystemRenderer>().sharedMaterial = SceneKit.BlankMaterial();
        return go;
    }

    /// <summary>
    /// Unlike Particles, the system sits on a child named Particles and is the only entry of the
    /// controller's systems array; no renderer is added here.
    /// </summary>
    static GameObject ManualParticles(string _name, Transform _holder)
    {
        GameObject go = Prefab(_name, _holder);
        ManualParticleController manual = go.AddComponent<ManualParticleController>();
        manual.systems = new[] { Child("Particles", go.transform, Vector3.zero).AddComponent<ParticleSystem>() };
        return go;
    }

    /// <summary>
    /// With _manual true, the system is on the child, so GetComponentInChildren finds it there and
    /// the new renderer goes on that child.
    /// </summary>
    static GameObject Smoke(string _name, Transform _holder, bool _manual)
    {
        GameObject go = _manual ? ManualParticles(_name, _holder) : Particles(_name, _holder);
        ParticleSystemRenderer renderer = go.GetComponentInChildren<ParticleSystem>().gameObject.AddComponent<ParticleSystemRenderer>();
        renderer.sharedMaterial = SceneKit.BlankMaterial();
        go.AddComponent<SmokeFadeController>().smokeRenderers = new Renderer[] { renderer };
        return go;
    }

    /// <summary>
    /// Speed and lifetime are only stored on BulletTrailController; a TrailRenderer with a blank
    /// material is the only other component.
    /// </summary>
    static GameObject Bullet(string _name, Transform _holder, float _speed, float _lifetime)
    {
        GameObject go = Prefab(_name, _holder);
        BulletTrailController trail = go.AddComponent<BulletTrailController>();
        trail.speed = _speed;
        trail.lifetime = _lifetime;
        go.AddComponent<TrailRenderer>().sharedMaterial = SceneKit.BlankMaterial();
        return go;
    }

    // ------------------------------------------------------------------ paths, maneuvers, HUD prefabs

    /// <summary>An AI lead path: five points in flying order, climbing (or diving) in a turn.</summary>
    static GameObject Path(string _name, Transform _holder, float _climb)
    {
        GameObject go = Prefab(_name, _holder);
        Transform[] points = new Transform[5];
        for (int i = 0; i < points.Length; i++)
        {
            // The five points step 45 degrees apart, from 0 to 180, so the path is a half turn.
            float angle = i * 45f;
            float rad = angle * Mathf.Deg2Rad;
            // Points lie on a circle of radius 60 centred at x = 60: i = 0 gives (0, 0, 0), i = 2
            // gives (60, 20 * climb, 60), i = 4 gives (120, 40 * climb, 0), rising or falling 10
            // per point.
            Vector3 pos = new Vector3(60f * (1f - (float)System.Math.Cos(rad)), _climb * 10f * i, 60f * Mathf.Sin(rad));
            points[i] = Child("Point" + i, go.transform, pos).transform;
            // Yaw equals the step angle, so each point faces along the curve: 0 faces +z at the
            // start, 90 faces +x at the side; the pitch of -10 times the climb factor tilts the
            // nose up for 1 and down for -1.
            points[i].localRotation = Quaternion.Euler(-_climb * 10f, angle, 0f);
        }
        // The points array is in flying order, which is the order AIPathController reads them.
        go.AddComponent<AIPathController>().points = points;
        return go;
    }

    static GameObject Maneuver(string _name, Transform _holder, string _state)
    {
        GameObject go = Prefab(_name, _holder);
        Transform pivot = Child("Pivot", go.transform, Vector3.zero).transform;
        // The pivot is yawed -90 degrees and the target sits at the pivot's origin.
        pivot.localRotation = Quaternion.Euler(0f, -90f, 0f);
        ManeuverController maneuver = go.AddComponent<ManeuverController>();
        maneuver.targetTransform = Child("Target", pivot, new Vector3(0f, 0f, 0f)).transform;
        maneuver.animator = go.AddComponent<Animator>();
        maneuver.cameraOffset = new Vector3(0f, 5f, -20f);
        maneuver.animStateName = _state;
        return go;
    }

    /// <summary>
    /// The marker Image is on the root and the eye is a separate child picture.
    /// </summary>
    static GameObject TrackIcon(Transform _holder)
    {
        GameObject go = Prefab("TrackPlaneIcon", _holder);
        Image marker = go.AddComponent<Image>();
        Image eye = SceneKit.Picture("Eye", go.transform);
        TrackPlaneOnScreenIcon icon = go.AddComponent<TrackPlaneOnScreenIcon>();
        icon.iconImage = marker;
        icon.eyeIcon = eye.gameObject;
        // Both sprite arrays get one blank sprite per SpriteType value, so neither array holds
        // nulls.
        int types = System.Enum.GetValues(typeof(TrackPlaneOnScreenIcon.SpriteType)).Length;
        icon.iconSprites = new Sprite[types];
        icon.arrowSprites = new Sprite[types];
        for (int i = 0; i < types; i++)
        {
            icon.iconSprites[i] = SceneKit.BlankSprite();
            icon.arrowSprites[i] = SceneKit.BlankSprite();
        }
        return go;
    }

    /// <summary>
    /// Only a label child, a reference to it and an animator; the popup's text is not set here.
    /// </summary>
    static GameObject XPPopup(Transform _holder)
    {
        GameObject go = Prefab("XPPopup", _holder);
        go.AddComponent<RectTransform>();
        Text label = SceneKit.Label("Label", go.transform);
        // Points at the label so a copy of the popup can reach its text object through this
        // component.
        go.AddComponent<ComponentReferenceHolder>().childObject = label.gameObject;
        go.AddComponent<Animator>();
        return go;
    }

    /// <summary>
    /// Four child widgets: name, count and XP labels and an icon picture.
    /// </summary>
    static GameObject ResultRow(Transform _holder)
    {
        GameObject go = Prefab("ResultRow", _holder);
        go.AddComponent<RectTransform>();
        UIResultScreenAchievementIcon row = go.AddComponent<UIResultScreenAchievementIcon>();
        row.displayName = SceneKit.Label("Name", go.transform);
        row.amountOfTimeAchieved = SceneKit.Label("Count", go.transform);
        row.xPEarned = SceneKit.Label("XP", go.transform);
        row.displayImage = SceneKit.Picture("Icon", go.transform);
        return go;
    }

    // ------------------------------------------------------------------ helpers

    /// <summary>
    /// A prefab root under the (inactive) holder: inactive in the hierarchy, so its scripts never run, while the
    /// copies that Instantiate makes come out active, as copies of a prefab asset do.
    /// </summary>
    public static GameObject Prefab(string _name, Transform _holder)
    {
        return SceneKit.Obj(_name, _holder);
    }

    /// <summary>
    /// Parents first, then sets the local position, so the offset is relative to _parent.
    /// </summary>
    public static GameObject Child(string _name, Transform _parent, Vector3 _localPosition)
    {
        GameObject go = SceneKit.Obj(_name, _parent);
        go.transform.localPosition = _localPosition;
        return go;
    }

    static AudioSource Audio(string _name, Transform _parent, bool _loop)
    {
        AudioSource source = Child(_name, _parent, Vector3.zero).AddComponent<AudioSource>();
        source.loop = _loop;
        // Looping sources are given a clip created with 0 and the others one created with 0.3.
        source.clip = new AudioClip(_name, _loop ? 0f : 0.3f);
        return source;
    }
}
