/*
 * Switches the plane customization menu between a default view, a paint (skin) view and a
 * crosshair view. Each public Set...State method may log a screen name to analytics. SetState then
 * resets both lists and buttons, points the shared CameraFollow at the chosen state's position and
 * look-at objects, shows that state's list and disables its button. The paint and crosshair paths
 * also refresh the displayed model and show the reward currently selected, either for skins on the
 * current plane or for crosshairs.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPlaneCategoryController : MonoBehaviour
{
    public UIPlaneDisplayController uIPlaneDisplayController;

	public CategoryState defaultState;
    public CategoryState paintState;
    public CategoryState crosshairState;

	public RewardManager rewardManager;

    /// <summary>
    /// CameraFollow is found on the first SetState call and reused after that, so SetDefaultState
    /// logs analytics only once some state has already been set.
    /// </summary>
    private CameraFollow cameraFollow;

	[System.Serializable]
	public class CategoryState
	{
		public GameObject cameraTargetPos;
		public GameObject cameraTargetLookat;

		public GameObject scrollToSetActive;

		public Button categoryButton;
	}

	void Start()
	{
		rewardManager = RewardManager.Instance;
	}

	private void RefreshCategories()
    {
        // The paint and crosshair lists and buttons are used here without null checks, so both
        // states need them assigned, even though SetState allows a target state such as the
        // default one to lack them.
        paintState.scrollToSetActive.SetActive(false);
        crosshairState.scrollToSetActive.SetActive(false);
        paintState.categoryButton.interactable = true;
        crosshairState.categoryButton.interactable = true;

        // The crosshair preview is hidden on every switch, and SetCrosshairState turns it back on
        // after SetState.
        uIPlaneDisplayController.SetCrosshairVisable(false);
    }

    private void SetState(CategoryState targetState)
    {
        if (cameraFollow == null)
        {
            cameraFollow = FindObjectOfType<CameraFollow>();
        }

        // The reset runs before the target is enabled, so only the chosen state's list stays
        // visible and only its button stays non-interactable.
        RefreshCategories();
        cameraFollow.gameObjectToFollow = targetState.cameraTargetPos;
        cameraFollow.gameObjectToLookat = targetState.cameraTargetLookat;

        if (targetState.scrollToSetActive != null)
        {
            targetState.scrollToSetActive.SetActive(true);
        }
        if (targetState.categoryButton != null)
        {
            targetState.categoryButton.interactable = false;
        }
    }

    public void SetDefaultState()
    {
        if (cameraFollow != null)
        {
            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogScreen("Plane Select");
            }
        }

        SetState(defaultState);
    }

    public void SetPaintState ()
    {
        if (GoogleAnalyticsV4.instance != null)
        {
            GoogleAnalyticsV4.instance.LogScreen("Plane Skin Select");
        }

		// The instance is fetched again in case this runs before Start.
		if (rewardManager == null)
		{
			rewardManager = RewardManager.Instance;
		}

        uIPlaneDisplayController.RefreshModel();
        uIPlaneDisplayController.SetApplyiedRewardToCache(rewardManager.CurrentlySelectedReward(RewardManager.TypeOfReward.skins, uIPlaneDisplayController.GetCurrentPlane()));
        SetState(paintState);
        uIPlaneDisplayController.DisplayNameOfReward(rewardManager.CurrentlySelectedReward(RewardManager.TypeOfReward.skins, uIPlaneDisplayController.GetCurrentPlane()));
    }

    public void SetCrosshairState ()
    {
        if (GoogleAnalyticsV4.instance != null)
        {
            GoogleAnalyticsV4.instance.LogScreen("Plane Crosshair Select");
        }

		if (rewardManager == null)
		{
			rewardManager = RewardManager.Instance;
		}

        uIPlaneDisplayController.RefreshModel();
        // Crosshairs are not tied to a plane, so the lookup passes PlaneModelType.NONE.
        uIPlaneDisplayController.SetApplyiedRewardToCache(rewardManager.CurrentlySelectedReward(RewardManager.TypeOfReward.crosshairs, PlaneModelType.NONE));
        SetState(crosshairState);
        // This has to follow SetState, because the RefreshCategories call inside SetState hides
        // the crosshair.
        uIPlaneDisplayController.SetCrosshairVisable(true);
        uIPlaneDisplayController.DisplayNameOfReward(rewardManager.CurrentlySelectedReward(RewardManager.TypeOfReward.crosshairs, PlaneModelType.NONE));
    }
}
