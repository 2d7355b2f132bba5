/*
 * Shows one pooled reward entry as a button in the plane customization list. InitButton stores the
 * entry and sets its tinted thumbnail. Refresh asks the reward manager for the entry's unlock
 * status and current selection to pick the visual state and scale, and ButtonPressed asks the
 * manager to equip the entry. InitButton must run first, because the other methods use the stored
 * entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlaneCustomizeButton : MonoBehaviour
{
    public UIButtonSetVisualStatus uIButtonSetVisualStatus;
    private RewardManager.RewardObject rewardObject;
	private RewardManager rewardManager;
	private RectTransform rectTransform;
	private PooledObject pooledObject;

    void Start ()
    {
		rectTransform = GetComponent<RectTransform>();
		pooledObject = GetComponent<PooledObject>();
	}

    public void InitButton(RewardManager.RewardObject RewardObject, Color ColorTint)
    {
        rewardManager = RewardManager.Instance;

        rewardObject = RewardObject;

        uIButtonSetVisualStatus.SetButtonDisplayThumbnail(rewardObject.thumbnailSprite);
        uIButtonSetVisualStatus.SetTintButtonDisplayThumbnail(ColorTint); 
    }

    public void Refresh()
    {
		rewardManager = RewardManager.Instance;

		int unlockStatus = rewardManager.GetItemUnlockStatus(rewardObject);

        // These checks are independent, so a status that matches none of them leaves the previous
        // visual state unchanged.
        if (unlockStatus == (int)RewardManager.UnlockStatus.locked) { uIButtonSetVisualStatus.SetLocked(); }
        if (unlockStatus == (int)RewardManager.UnlockStatus.notNew) { uIButtonSetVisualStatus.SetUnlocked(); }
        if (unlockStatus == (int)RewardManager.UnlockStatus.isNew) { uIButtonSetVisualStatus.SetNew(); }

        RewardManager.RewardObject currentlySelected = rewardManager.CurrentlySelectedReward(rewardObject.typeOfReward, rewardObject.specificRewardPlaneModelType);
        if (currentlySelected == rewardObject)
		{
			uIButtonSetVisualStatus.SetSelected();
		}

		// Refresh can be called before Start has cached the transform, so it is fetched here when
		// missing.
		if (rectTransform == null)
		{
			rectTransform = GetComponent<RectTransform>();
		}
		// Icon rewards keep their scale. Any other reward is full size when it is the one applied
		// in the plane display cache, and scaled to 0.8 otherwise.
		if (rewardObject.typeOfReward != RewardManager.TypeOfReward.icons)
		{
			if (UIPlaneDisplayController.Instance.ApplyiedRewardToCache == rewardObject)
			{
				rectTransform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				rectTransform.localScale = new Vector3(.8f, .8f, .8f);
			}
		}
    }

    public void ButtonPressed()
    {
		rewardManager.EquipItem(rewardObject);
    }

	public void ReturnToPool()
	{
		if (pooledObject == null)
		{
			pooledObject = GetComponent<PooledObject>();
		}
		pooledObject.ReturnToPool();
	}
}
