using UnityEngine;

/// <summary>
/// Shows a new-item prompt and, on press, opens the store at the chosen plane.
/// </summary>
public class UIBuyPlaneFromLootBox : MonoBehaviour
{
    //This script is placed on a window to inform about new items
    public PlaneModelType planeModelType;

    public void SetPlaneModelType(PlaneModelType _PlaneModelType, string _skinName)
    {
        this.planeModelType = _PlaneModelType;
        // Stores the skin name in PlayerPrefs under "skin_prompt" so it outlives this window.
        PlayerPrefs.SetString("skin_prompt", _skinName);
    }

    public void ButtonPressed()
    {
        // The store menu is activated before snapping to the plane model.
        UIManager.Instance.ActivateUIMenu("Store");
        UIStoreController.Instance.SnapToPlane(planeModelType);
    }
}
