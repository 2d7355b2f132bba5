using UnityEngine;

public class UILootboxAvailable : MonoBehaviour
{
    public UIButtonSetVisualStatus uIButtonSetVisualStatus;

    private void Start()
    {
        Refresh(UILootboxController.IsALootBoxAvailableStatic());
    }

    private void OnEnable()
    {
        Refresh(UILootboxController.IsALootBoxAvailableStatic());
    }
    
    public void Refresh(bool isLootBoxAvailable)
    {
        if (isLootBoxAvailable)
        {
            uIButtonSetVisualStatus.SetUnlocked();
        }
        else
        {
            uIButtonSetVisualStatus.SetNew();
        }
    }
}
