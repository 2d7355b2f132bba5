/*
 * Preloads one plane model per configured entry, hides them all, and later shows a chosen one with
 * a skin for a single on-demand camera render. Start fills each entry's modelToDisplayInStore from
 * the loader, then ClearAllPlanes deactivates them; LoadInRewardPlane reactivates one and renders,
 * and ClearAllPlanes hides them again between rewards.
 */
using System;
using UnityEngine;

public class UILootboxRenderPlaneReward: MonoBehaviour
{
    public PlaneModelLoader planeModelLoader;
    public Camera cameraRender;
    public RenderTexture renderTexture;

    public PlaneStoreData[] planeStoreData;

    [Serializable]
    public class PlaneStoreData
    {
        public PlaneModelType planeModelType;
        public GameObject modelToDisplayInStore;
    }

    // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < planeStoreData.Length; i++)
        {
            this.planeModelLoader.LoadModel(planeStoreData[i].planeModelType, false, false);
            // Reads the loader's most recently loaded object right after LoadModel, so this relies
            // on LoadModel producing it before returning.
            this.planeStoreData[i].modelToDisplayInStore = this.planeModelLoader.lastObjectLoaded;

            Transform[] allObjectsWithInModel = this.planeStoreData[i].modelToDisplayInStore.GetComponentsInChildren<Transform>();
            for (int j = 0; j < allObjectsWithInModel.Length; j++)
            {
                allObjectsWithInModel[j].gameObject.layer = 20;// UI Layer
            }

            Animator[] animationsWithinPlaneModel = this.planeStoreData[i].modelToDisplayInStore.GetComponentsInChildren <Animator>();
            for (int j = 0; j < animationsWithinPlaneModel.Length; j++)
            {
                animationsWithinPlaneModel[j].updateMode = AnimatorUpdateMode.UnscaledTime;// UI Time is invariant
            }
        }

        ClearAllPlanes();
    }

    // Update is called once per frame
    void Update ()
    {
		
	}

    public void LoadInRewardPlane(PlaneModelType _PlaneModelType, Texture2D _TextureToApply)
    {
        GameObject _GameObjectPlane = null;
        // The loop does not stop at the first match, so if two entries share a type the later one
        // is shown.
        for (int i = 0; i < planeStoreData.Length; i++)
        {
            if (planeStoreData[i].planeModelType == _PlaneModelType)
            {
                _GameObjectPlane = planeStoreData[i].modelToDisplayInStore;
            }
        }
        // Other entries keep their active state here, so a previous reward stays visible unless
        // ClearAllPlanes ran first.
        _GameObjectPlane.SetActive(true);

        PlaneSkinController planeSkinController = _GameObjectPlane.GetComponentInChildren<PlaneSkinController>();
        planeSkinController.ApplySkin(_TextureToApply);

        // Renders the camera once on demand so the output reflects the newly activated and skinned
        // model.
        cameraRender.Render();
    }

    public void ClearAllPlanes()
    {
        for (int i = 0; i < planeStoreData.Length; i++)
        {
            this.planeStoreData[i].modelToDisplayInStore.SetActive(false);
        }
    }
}
