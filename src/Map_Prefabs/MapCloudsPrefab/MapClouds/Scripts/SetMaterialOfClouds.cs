using UnityEngine;

/// <summary>
/// Sits on the map's cloud prefab and hands out the outer cloud material of the current map,
/// so the planes' cloud-burst particles match the map's clouds.
/// </summary>
public class SetMaterialOfClouds : MonoBehaviour {

    private static SetMaterialOfClouds instance;
    public static SetMaterialOfClouds Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SetMaterialOfClouds>();
            }
            return instance;
        }
    }

    public Material outerCloudMaterial;

    void Awake()
    {
        instance = this;
    }

    public Material GetOuterCloudMaterial()
    {
        return outerCloudMaterial;
    }
}
