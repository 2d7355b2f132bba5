/*
 * Keeps the chosen plane model in a static field, so it is shared and outlives scene loads without
 * needing an instance.
 */
using UnityEngine;

public class CachePlayerSelection : MonoBehaviour
{

    public static PlaneModelType planeModelTypeSelection;


    public static void SetPlaneModelTypeSelection(PlaneModelType PlaneModelTypeSelection)
    {
        planeModelTypeSelection = PlaneModelTypeSelection;
    }

    public static PlaneModelType GetPlaneModelTypeSelection()
    {
        return planeModelTypeSelection;
    }
}
