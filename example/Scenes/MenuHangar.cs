using UnityEngine;

/// <summary>
/// The menu's 3D part: the hangar (one model loader per plane slot, camera rig with its anchors, the hangar camera
/// with CameraFollow) and the loot-box prize rig (a loader holding every plane, a render camera and texture).
/// Hangar planes are display models only: body, LOD group, skin controller, pilot seat (no gameplay colliders).
/// </summary>
partial class MenuBuilder
{
    // Planes the player can fly, by side, in hangar order (the store sells the others of these).
    internal static readonly PlaneModelType[] BritishHangar =
    {
        PlaneModelType.SOPWITH_STRUTTER, PlaneModelType.SOPWITH_PUP, PlaneModelType.NIEUPORT_17,
        PlaneModelType.SOPWITH_TRIPLANE, PlaneModelType.BRISTOL
    };
    internal static readonly PlaneModelType[] GermanHangar =
    {
        PlaneModelType.FOKKER_III, PlaneModelType.HALBERSTADT_D_II, PlaneModelType.ALBATROS_I,
        PlaneModelType.ALBATROS_II, PlaneModelType.ALBATROS_III
    };

    const float SlotSpacing = 25f;

    // Hangar objects the PlaneSelect menu refers to
    PlaneModelLoader[] hangarLoaders;
    Transform[] planeAnchors;
    Transform cameraRig, cameraSpot, lookAt, paintSpot, crosshairSpot, crosshairLook;
    CameraFollow hangarCamera;
    SpriteRenderer crosshairPreview;
    GameObject unlockParticles;
    UILootboxRenderPlaneReward prizeRig;
    RenderTexture prizeTexture;
    GameObject pilotPrefab;

    void BuildHangar()
    {
        pilotPrefab = PilotPrefab();
        planeManager.planeModelPrefabs = new GameObject[(int)PlaneModelType.COUNT];
        for (int i = 1; i < planeManager.planeModelPrefabs.Length; i++)
            planeManager.planeModelPrefabs[i] = PlaneModelPrefab((PlaneModelType)i);

        Transform hangar = Root("Hangar").transform;
        int slots = System.Math.Max(BritishHangar.Length, GermanHangar.Length);
        hangarLoaders = new PlaneModelLoader[slots];
        planeAnchors = new Transform[slots];
        for (int i = 0; i < slots; i++)
        {
            hangarLoaders[i] = Loader("PlaneSlot" + i, hangar, new Vector3(i * SlotSpacing, 0f, 0f));
            planeAnchors[i] = hangarLoaders[i].transform;
        }

        cameraRig = Thing("CameraRig", hangar, Vector3.zero).transform;
        cameraSpot = Thing("CameraSpot", cameraRig, new Vector3(0f, 3f, -12f)).transform;
        lookAt = Thing("LookAt", cameraRig, new Vector3(0f, 1f, 0f)).transform;
        paintSpot = Thing("PaintSpot", cameraRig, new Vector3(8f, 2f, -6f)).transform;
        crosshairSpot = Thing("CrosshairSpot", cameraRig, new Vector3(0f, 1.5f, -3f)).transform;
        crosshairLook = Thing("CrosshairLook", cameraRig, new Vector3(0f, 1.5f, 10f)).transform;
        crosshairPreview = Thing("CrosshairPreview", cameraRig, new Vector3(0f, 1.5f, 5f)).AddComponent<SpriteRenderer>();
        crosshairPreview.sprite = SceneKit.BlankSprite();
        crosshairPreview.enabled = false;
        unlockParticles = Thing("UnlockParticles", cameraRig, Vector3.zero, false);
        unlockParticles.AddComponent<ParticleSystem>();

        GameObject cameraObject = Thing("Main Camera", hangar, cameraSpot.localPosition);
        cameraObject.tag = "MainCamera";
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.fieldOfView = 60f;
        hangarCamera = cameraObject.AddComponent<CameraFollow>();
        hangarCamera.gameObjectToFollow = cameraSpot.gameObject;
        hangarCamera.gameObjectToLookat = lookAt.gameObject;
        CameraAspectWorldForUI aspect = cameraObject.AddComponent<CameraAspectWorldForUI>();
        aspect.aspectWide = 50f;
        aspect.aspectSquare = 65f;
        aspect.cameraToChangeAspect = camera;

        // Loot-box prize: every plane (skins of any plane can be won), rendered into a texture for the prize window
        GameObject rig = Root("LootboxPrizeRig");
        rig.transform.position = new Vector3(0f, -200f, 0f);
        prizeRig = rig.AddComponent<UILootboxRenderPlaneReward>();
        prizeRig.planeModelLoader = Loader("PrizePlane", rig.transform, Vector3.zero);
        Camera render = Thing("PrizeCamera", rig.transform, new Vector3(0f, 2f, -10f)).AddComponent<Camera>();
        render.enabled = false; // renders on demand (Render), never the main camera
        prizeRig.cameraRender = render;
        prizeTexture = new RenderTexture(512, 512, 16);
        prizeRig.renderTexture = prizeTexture;
        prizeRig.planeStoreData = new UILootboxRenderPlaneReward.PlaneStoreData[(int)PlaneModelType.COUNT - 1];
        for (int i = 0; i < prizeRig.planeStoreData.Length; i++)
        {
            prizeRig.planeStoreData[i] = new UILootboxRenderPlaneReward.PlaneStoreData();
            prizeRig.planeStoreData[i].planeModelType = (PlaneModelType)(i + 1);
        }
    }

    /// <summary>The hangar side lists of the PlaneSelect controller (models are loaded in its Start).</summary>
    static UIPlaneDisplayController.PlaneStoreData[] HangarPlanes(PlaneModelType[] types)
    {
        UIPlaneDisplayController.PlaneStoreData[] planes = new UIPlaneDisplayController.PlaneStoreData[types.Length];
        for (int i = 0; i < types.Length; i++)
        {
            planes[i] = new UIPlaneDisplayController.PlaneStoreData();
            planes[i].planeModelType = types[i];
        }
        return planes;
    }

    /// <summary>A plane slot: the model loader and the effects controller it fills (pilot only, in the menu).</summary>
    PlaneModelLoader Loader(string name, Transform parent, Vector3 localPosition)
    {
        GameObject go = Thing(name, parent, localPosition);
        PlaneModelLoader loader = go.AddComponent<PlaneModelLoader>();
        loader.displayParent = go.transform;
        PlaneEffectsController effects = go.AddComponent<PlaneEffectsController>();
        effects.pilotObjectPrefab = pilotPrefab;
        effects.britishPilotTexture = SceneKit.BlankTexture();
        effects.germanPilotTexture = SceneKit.BlankTexture();
        return loader;
    }

    /// <summary>A display model prefab: body renderer (skin slot 0), LOD group, pilot seat, animator, engine clip.</summary>
    GameObject PlaneModelPrefab(PlaneModelType type)
    {
        GameObject go = SceneKit.Obj("Model_" + type, prefabs);
        MeshRenderer body = SceneKit.Obj("Body", go.transform).AddComponent<MeshRenderer>();
        body.sharedMaterial = SceneKit.BlankMaterial();
        go.AddComponent<LODGroup>();

        PlaneModel model = go.AddComponent<PlaneModel>();
        model.planeAnimator = Anim(go);
        model.engineClip = new AudioClip("Engine_" + type, 2f);
        model.displayName = type.ToString();
        model.defaultRenderer = body;
        model.pilotObjectTarget = Thing("PilotSeat", go.transform, new Vector3(0f, 0.8f, -0.5f)).transform;

        PlaneSkinController skin = go.AddComponent<PlaneSkinController>();
        skin.planeType = type;
        skin.targetRenderers = new Renderer[] { body };
        skin.targetMaterialIndices = new[] { 0 };
        skin.lockedTargetRenderers = new Renderer[] { body };
        return go;
    }

    GameObject PilotPrefab()
    {
        GameObject go = SceneKit.Obj("Pilot", prefabs);
        PilotTextureSwapper swapper = go.AddComponent<PilotTextureSwapper>();
        MeshRenderer renderer = SceneKit.Obj("PilotBody", go.transform).AddComponent<MeshRenderer>();
        renderer.sharedMaterial = SceneKit.BlankMaterial();
        swapper.targetRenderers = new Renderer[] { renderer };
        swapper.britishTexture = new Material("PilotBritish");
        swapper.germanTexture = new Material("PilotGerman");
        swapper.animator = Anim(go);
        return go;
    }
}
