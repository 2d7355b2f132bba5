/*
 * Marks one button as new when any of its reward categories still has items to view, otherwise as
 * unlocked; UIPlaneDisplayController calls Refresh from RefreshAllButtons.
 */
using UnityEngine;

public class UIPlaneNewContentAvailable : MonoBehaviour
{
	public UIButtonSetVisualStatus uIButtonSetVisualStatus;
	public RewardManager.TypeOfReward[] typeOfReward;

	private RewardManager rewardManager;
	private UIPlaneDisplayController uIPlaneDisplayController;

	public void Refresh ()
	{
		bool isAnyNew = false;
		if (rewardManager == null) {
			rewardManager = RewardManager.Instance;
		}
		if (uIPlaneDisplayController == null) {
			uIPlaneDisplayController = UIPlaneDisplayController.Instance;
		}
		

		for (int i = 0; i < typeOfReward.Length; i++) {
			string extraAccessor = string.Empty;
			if (typeOfReward [i] == RewardManager.TypeOfReward.skins) {
				// Skin keys get the current plane's type name appended, so skins are checked per
				// plane while other categories share one key.
				extraAccessor = PlaneManager.Instance.planeTypeInfo [(int)uIPlaneDisplayController.GetCurrentPlane () - 1].planeModelTypeName;
			}

			bool isNew = rewardManager.AreAnyItemNeedToBeViewed (RewardManager.typeOfRewardStrings [(int)typeOfReward [i]] + extraAccessor);
			if (isNew) {
				isAnyNew = true;
			}
		}

		if (isAnyNew) {
			uIButtonSetVisualStatus.SetNew ();
		} else {
			uIButtonSetVisualStatus.SetUnlocked ();
		}
		

	}
}
