/*
 * Shows a button as unlocked when no loot box is available and as new otherwise, rechecking the
 * static availability on Start and each time the object is enabled.
 */
using UnityEngine;

public class UILootboxAvailable : MonoBehaviour
{
    public UIButtonSetVisualStatus uIButtonSetVisualStatus;

    private void Start()
    {
        Refresh(UILootboxController.IsNoLootBoxAvailableStatic());
    }

    private void OnEnable()
    {
        Refresh(UILootboxController.IsNoLootBoxAvailableStatic());
    }
    
    public void Refresh(bool isNoLootBoxAvailable)
    {
        if (isNoLootBoxAvailable)
        {
            uIButtonSetVisualStatus.SetUnlocked();
        }
        else
        {
            uIButtonSetVisualStatus.SetNew();
        }
    }
}
