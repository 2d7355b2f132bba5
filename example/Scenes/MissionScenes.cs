/*
 * Builds each mission scene in code. Each Build method creates a Mission, places the player,
 * escorts, and allies and enemies by wave, adds any waypoints and checkpoint waves, and ends with
 * Finish. Mission's constructor creates the play area, AI area, type controller, marker parents
 * and clouds as inactive root objects and records them. Every later call adds to those roots or to
 * lists that Mission keeps. Finish must be the last call: it hands the collected waypoints and
 * wave thresholds to the MissionTypeController, and only then activates the roots, so nothing is
 * switched on before the scene is complete.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Mission scenes, loaded additively on top of the core scene. Each holds what MissionManager.Init looks for:
/// the PlayArea (PlayAreaController with its AI area), the MissionTypeController, and DevPlane markers for the
/// player and for every AI plane by wave; escort missions add their waypoints. Also the map's clouds.
/// The fight happens high up (y ~ 800): the player's HealthController kills him below y = 300.
/// </summary>
public static class MissionScenes
{
    /// <summary>
    /// Base height for every position in these missions; offsets such as Altitude + 50 stagger the
    /// planes vertically around it.
    /// </summary>
    const float Altitude = 800f;

    /// <summary>British mission 1, air combat: two waves of German planes; British allies fly with the player.</summary>
    public static void BuildB1()
    {
        // The play sphere has radius 700 and the AI sphere has radius 450, centred on the same
        // point, so the AI area lies wholly inside the play area.
        Mission m = new Mission("MissionB1", MissionType.AIR_COMBAT, new Vector3(0f, Altitude, 0f), 700f, 450f);
        // The player starts 300 behind the centre at yaw 0, facing +z, while the wave 0 enemies
        // start 600 to 650 units ahead at yaw 180, head-on.
        m.Player(new Vector3(0f, Altitude, -300f), 0f);
        // Wave 0 allies fly in a loose formation around the player, 40 to each side and 10 to 40
        // behind.
        m.Ally(0, PlaneModelType.SOPWITH_PUP, AIDifficulty.LEVEL_3, new Vector3(-40f, Altitude, -310f), 0f);
        m.Ally(0, PlaneModelType.SOPWITH_STRUTTER, AIDifficulty.LEVEL_3, new Vector3(40f, Altitude, -310f), 0f);
        m.Ally(0, PlaneModelType.NIEUPORT_17, AIDifficulty.LEVEL_3, new Vector3(0f, Altitude + 15f, -340f), 0f);
        m.Enemy(0, PlaneModelType.ALBATROS_I, AIDifficulty.LEVEL_1, new Vector3(-60f, Altitude + 20f, 300f), 180f);
        m.Enemy(0, PlaneModelType.FOKKER_III, AIDifficulty.LEVEL_1, new Vector3(0f, Altitude, 350f), 180f);
        m.Enemy(0, PlaneModelType.HALBERSTADT_D_II, AIDifficulty.LEVEL_1, new Vector3(60f, Altitude - 20f, 300f), 180f);
        // Wave 1 comes from the flanks, 350 to each side. Yaw 225 at x = 350 and yaw 135 at x =
        // -350 both point the planes inward toward -z.
        m.Enemy(1, PlaneModelType.ALBATROS_II, AIDifficulty.LEVEL_2, new Vector3(350f, Altitude + 50f, 250f), 225f);
        // Enemy returns the marker, so flags can be set on it after it is created. Only this
        // marker gets isAceForHardMode.
        DevPlane ace = m.Enemy(1, PlaneModelType.ALBATROS_III, AIDifficulty.LEVEL_2, new Vector3(-350f, Altitude + 50f, 250f), 135f);
        ace.isAceForHardMode = true;
        // Each mission passes two thresholds, both 0. Finish is called last so the thresholds and
        // escort targets are stored before the roots switch on.
        m.Finish(new[] { 0, 0 });
    }

    /// <summary>
    /// British mission 2, escort: two B.E.2c reconnaissance planes fly to two waypoints; German waves attack them,
    /// and more Germans come when the escorts reach the first waypoint.
    /// </summary>
    public static void BuildB2()
    {
        // The centre sits at the first waypoint. Waypoint2 is about 430 from it, and 500 counting
        // its radius of 70, so it stays inside the 550 AI sphere.
        Mission m = new Mission("MissionB2", MissionType.ESCORT_ALLIES, new Vector3(0f, Altitude, 150f), 800f, 550f);
        m.Player(new Vector3(0f, Altitude, -300f), 0f);
        // Escorts get LEVEL_1 and no wave number. They start 50 units ahead of the player, 25 to
        // each side.
        m.Escort(PlaneModelType.RAF_BE2C, new Vector3(-25f, Altitude - 10f, -250f), 0f);
        m.Escort(PlaneModelType.RAF_BE2C, new Vector3(25f, Altitude - 10f, -250f), 0f);
        m.Ally(0, PlaneModelType.SOPWITH_PUP, AIDifficulty.LEVEL_4, new Vector3(-60f, Altitude + 10f, -280f), 0f);
        m.Ally(0, PlaneModelType.SOPWITH_STRUTTER, AIDifficulty.LEVEL_4, new Vector3(60f, Altitude + 10f, -280f), 0f);
        m.Ally(0, PlaneModelType.NIEUPORT_17, AIDifficulty.LEVEL_4, new Vector3(0f, Altitude + 20f, -320f), 0f);
        m.Enemy(0, PlaneModelType.FOKKER_III, AIDifficulty.LEVEL_1, new Vector3(-80f, Altitude + 30f, 450f), 180f);
        m.Enemy(0, PlaneModelType.ALBATROS_I, AIDifficulty.LEVEL_1, new Vector3(80f, Altitude + 30f, 450f), 180f);
        m.Enemy(1, PlaneModelType.HALBERSTADT_D_II, AIDifficulty.LEVEL_1, new Vector3(400f, Altitude + 40f, 400f), 225f);

        // The first waypoint's object is kept so a checkpoint wave can be attached to it.
        // Waypoints enter escortTargets in creation order.
        GameObject first = m.Waypoint("Waypoint1", new Vector3(0f, Altitude, 150f), 70f);
        m.Waypoint("Waypoint2", new Vector3(250f, Altitude, 500f), 70f);
        // The Albatros marker is built with _inWaves false, so it sits under the hidden
        // CheckpointWavePlanes object. The only reference to it is this wave of the first
        // waypoint.
        m.CheckpointWave(first,
            m.Marker(AIPlaneType.ENEMY, PlaneModelType.ALBATROS_I, AIDifficulty.LEVEL_1, new Vector3(500f, Altitude + 40f, 600f), 250f, false));
        m.Finish(new[] { 0, 0 });
    }

    /// <summary>German mission 1, air combat: the mirror of British mission 1.</summary>
    public static void BuildG1()
    {
        Mission m = new Mission("MissionG1", MissionType.AIR_COMBAT, new Vector3(0f, Altitude, 0f), 700f, 450f);
        // The player marker is kept so its wingManPlanes, which Marker set to an empty array, can
        // be replaced.
        DevPlane player = m.Player(new Vector3(0f, Altitude, -300f), 0f);
        // The player's wingman, spawned with the player on his left slot
        player.wingManPlanes = new[] { m.Marker(AIPlaneType.ALLY, PlaneModelType.ALBATROS_I, AIDifficulty.LEVEL_3, new Vector3(-18f, Altitude, -312f), 0f, false).gameObject };
        // The right-hand slot at +40 matches B1. The left-hand B1 slot is taken by the wingman at
        // -18.
        m.Ally(0, PlaneModelType.HALBERSTADT_D_II, AIDifficulty.LEVEL_3, new Vector3(40f, Altitude, -310f), 0f);
        m.Ally(0, PlaneModelType.ALBATROS_II, AIDifficulty.LEVEL_3, new Vector3(0f, Altitude + 15f, -340f), 0f);
        m.Enemy(0, PlaneModelType.SOPWITH_PUP, AIDifficulty.LEVEL_1, new Vector3(-60f, Altitude + 20f, 300f), 180f);
        m.Enemy(0, PlaneModelType.SOPWITH_STRUTTER, AIDifficulty.LEVEL_1, new Vector3(0f, Altitude, 350f), 180f);
        m.Enemy(0, PlaneModelType.NIEUPORT_17, AIDifficulty.LEVEL_1, new Vector3(60f, Altitude - 20f, 300f), 180f);
        m.Enemy(1, PlaneModelType.SOPWITH_TRIPLANE, AIDifficulty.LEVEL_2, new Vector3(350f, Altitude + 50f, 250f), 225f);
        // Unlike the matching flank marker in B1, this one gets no ace flag.
        m.Enemy(1, PlaneModelType.BRISTOL, AIDifficulty.LEVEL_2, new Vector3(-350f, Altitude + 50f, 250f), 135f);
        m.Finish(new[] { 0, 0 });
    }

    /// <summary>One mission scene under construction. Objects are made inactive and switched on by Finish.</summary>
    class Mission
    {
        /// <summary>
        /// Every object Root creates, so Finish can activate them all together.
        /// </summary>
        readonly List<GameObject> roots = new List<GameObject>();
        /// <summary>
        /// Waypoint roots in creation order; Finish copies them into the type controller's
        /// escortTargets.
        /// </summary>
        readonly List<GameObject> escortTargets = new List<GameObject>();
        /// <summary>
        /// Created in the constructor; Finish writes the thresholds and escort targets into it.
        /// </summary>
        readonly MissionTypeController typeController;
        readonly Transform markers;
        /// <summary>
        /// Inactive child of markers for checkpoint-wave planes and wingmen. Finish activates only
        /// roots, so this object and its children stay hidden.
        /// </summary>
        readonly Transform hiddenMarkers;

        /// <summary>
        /// Builds the parts every mission shares, in this root order: PlayArea, MissionType,
        /// MissionCreationManager, DevPlanes and MapClouds, all inactive until Finish.
        /// </summary>
        public Mission(string _name, MissionType _type, Vector3 _centre, float _playRadius, float _aiRadius)
        {
            GameObject playArea = Root("PlayArea");
            // The play area, the AI area and the waypoint visuals all use the ignored-volume
            // layer.
            playArea.layer = PlanePrefabs.IgnoredVolumeLayer;
            playArea.transform.position = _centre;
            playArea.AddComponent<SphereCollider>().radius = _playRadius;
            PlayAreaVisualController visual = playArea.AddComponent<PlayAreaVisualController>();
            visual.meshRenderer = playArea.AddComponent<MeshRenderer>();
            // A new material for each mission, tinted red at 60% alpha and assigned as the
            // renderer's shared material.
            Material wall = new Material("PlayAreaWall");
            wall.SetColor("_TintColor", new Color(1f, 0.2f, 0.2f, 0.6f));
            wall.SetFloat("_distanceToWall", 1f);
            visual.meshRenderer.sharedMaterial = wall;
            PlayAreaController controller = playArea.AddComponent<PlayAreaController>();
            controller.visualController = visual;

            // Obj parents with worldPositionStays false and never sets a position here, so the AI
            // area sits at the play area's centre.
            GameObject aiArea = SceneKit.Obj("AIArea", playArea.transform);
            aiArea.layer = PlanePrefabs.IgnoredVolumeLayer;
            aiArea.AddComponent<SphereCollider>().radius = _aiRadius;
            aiArea.AddComponent<AIBoundsController>();
            controller.aiArea = aiArea.transform;

            // The root is still inactive, so missionType is set before anything on it is switched
            // on by Finish.
            typeController = Root("MissionType").AddComponent<MissionTypeController>();
            Root("MissionCreationManager").AddComponent<MissionCreationManager>(); // the authoring checks (inspector buttons)
            typeController.missionType = _type;
            markers = Root("DevPlanes").transform;
            hiddenMarkers = SceneKit.Obj("CheckpointWavePlanes", markers, false).transform;

            GameObject clouds = Root("MapClouds");
            clouds.AddComponent<SetMaterialOfClouds>().outerCloudMaterial = new Material("OuterCloud");
            // Cloud offsets are relative to the centre; for example, Cloud0 in B1 lands at (-200,
            // 820, 100).
            Vector3[] cloudPositions = { new Vector3(-200f, 20f, 100f), new Vector3(250f, -30f, -50f), new Vector3(50f, 40f, 400f) };
            for (int i = 0; i < cloudPositions.Length; i++)
            {
                // A cloud group: a volume holding the collider (layer 30), and the model with its LODGroup beside it
                GameObject cloud = SceneKit.Obj("Cloud" + i, clouds.transform);
                cloud.transform.position = _centre + cloudPositions[i];
                // The Volume object has no component of its own; its Collider child holds the
                // sphere of radius 45.
                GameObject collider = SceneKit.Obj("Collider", SceneKit.Obj("Volume", cloud.transform).transform);
                collider.layer = 30;
                collider.AddComponent<SphereCollider>().radius = 45f;
                GameObject model = SceneKit.Obj("Model", cloud.transform);
                model.AddComponent<LODGroup>();
                model.AddComponent<MeshRenderer>().sharedMaterial = SceneKit.BlankMaterial();
            }
        }

        /// <summary>
        /// Makes an inactive top-level object and records it for Finish. Anything that must switch
        /// on with the scene has to be created here.
        /// </summary>
        GameObject Root(string _name)
        {
            GameObject go = SceneKit.Obj(_name, null, false);
            roots.Add(go);
            return go;
        }

        /// <summary>
        /// The player is an ALLY marker with model NONE and LEVEL_1, placed among the wave markers,
        /// but no wave number is assigned.
        /// </summary>
        public DevPlane Player(Vector3 _position, float _yaw)
        {
            DevPlane plane = Marker(AIPlaneType.ALLY, PlaneModelType.NONE, AIDifficulty.LEVEL_1, _position, _yaw, true);
            plane.gameObject.name = "DevPlane Player";
            plane.isPlayer = true;
            return plane;
        }

        /// <summary>
        /// Ally and Enemy differ only in AIPlaneType; both put the marker with the wave markers and
        /// set its wave.
        /// </summary>
        public DevPlane Ally(int _wave, PlaneModelType _model, AIDifficulty _difficulty, Vector3 _position, float _yaw)
        {
            DevPlane plane = Marker(AIPlaneType.ALLY, _model, _difficulty, _position, _yaw, true);
            plane.waveNum = _wave;
            return plane;
        }

        public DevPlane Enemy(int _wave, PlaneModelType _model, AIDifficulty _difficulty, Vector3 _position, float _yaw)
        {
            DevPlane plane = Marker(AIPlaneType.ENEMY, _model, _difficulty, _position, _yaw, true);
            plane.waveNum = _wave;
            return plane;
        }

        public DevPlane Escort(PlaneModelType _model, Vector3 _position, float _yaw)
        {
            DevPlane plane = Marker(AIPlaneType.ALLY, _model, AIDifficulty.LEVEL_1, _position, _yaw, true);
            plane.escortPlane = true;
            return plane;
        }

        /// <summary>A DevPlane marker; markers of checkpoint waves and wingmen sit under an inactive object, out of MissionManager's sight.</summary>
        public DevPlane Marker(AIPlaneType _type, PlaneModelType _model, AIDifficulty _difficulty, Vector3 _position, float _yaw, bool _inWaves)
        {
            // Names are built from the enum values, for example "DevPlane ENEMY FOKKER_III".
            // _inWaves picks the DevPlanes parent or the hidden one.
            GameObject go = SceneKit.Obj("DevPlane " + _type + " " + _model, _inWaves ? markers : hiddenMarkers);
            go.transform.position = _position;
            // Yaw only, so every marker starts level.
            go.transform.rotation = Quaternion.Euler(0f, _yaw, 0f);
            DevPlane plane = go.AddComponent<DevPlane>();
            plane.aiPlaneType = _type;
            plane.planeModelType = _model;
            plane.difficulty = _difficulty;
            // Every marker gets a non-null empty array; a caller may replace it, as BuildG1 does
            // for the player.
            plane.wingManPlanes = new GameObject[0];
            go.AddComponent<SphereCollider>().radius = 5f; // the preview's collider, which ValidateMission looks for in the play area
            return plane;
        }

        /// <summary>
        /// Makes a root holding an EscortTargetController. Its Visual child carries a sphere
        /// collider of radius _radius and a blank renderer.
        /// </summary>
        public GameObject Waypoint(string _name, Vector3 _position, float _radius)
        {
            GameObject go = Root(_name);
            go.transform.position = _position;
            EscortTargetController target = go.AddComponent<EscortTargetController>();
            target.VisualObject = SceneKit.Obj("Visual", go.transform);
            target.VisualObject.layer = PlanePrefabs.IgnoredVolumeLayer;
            target.VisualObject.AddComponent<SphereCollider>().radius = _radius;
            target.VisualObject.AddComponent<MeshRenderer>().sharedMaterial = SceneKit.BlankMaterial();
            // An empty array rather than null, so CheckpointWave can copy it into a list.
            target.arrayOfWavesToSpawn = new EscortTargetController.CheckpointWave[0];
            escortTargets.Add(go);
            return go;
        }

        /// <summary>
        /// Appends one wave holding the markers' GameObjects to the waypoint; repeated calls add
        /// waves in call order. _waypoint must come from Waypoint, or GetComponent finds no
        /// controller.
        /// </summary>
        public void CheckpointWave(GameObject _waypoint, params DevPlane[] _planes)
        {
            EscortTargetController target = _waypoint.GetComponent<EscortTargetController>();
            EscortTargetController.CheckpointWave wave = new EscortTargetController.CheckpointWave();
            wave.waveOfPlanesToSpawn = new GameObject[_planes.Length];
            for (int i = 0; i < _planes.Length; i++)
                wave.waveOfPlanesToSpawn[i] = _planes[i].gameObject;
            // Arrays cannot grow, so the array is copied into a list, extended and converted back.
            List<EscortTargetController.CheckpointWave> waves = new List<EscortTargetController.CheckpointWave>(target.arrayOfWavesToSpawn);
            waves.Add(wave);
            target.arrayOfWavesToSpawn = waves.ToArray();
        }

        /// <summary>Sets the wave thresholds and escort targets, then switches the scene's objects on.</summary>
        public void Finish(int[] _spawnWavesThreshold)
        {
            // Stores the caller's array itself, not a copy.
            typeController.spawnWavesThreshold = _spawnWavesThreshold;
            typeController.escortTargets = escortTargets.ToArray();
            foreach (GameObject go in roots)
                go.SetActive(true);
        }
    }
}
