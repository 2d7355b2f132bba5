/*
 * Shows the currently selected pilot icon reward as a sprite on an image and refreshes a linked
 * new-content badge. On Start it registers with the icon refresh singleton, which then refreshes
 * every registered icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotUpgradeIconApply : MonoBehaviour
{
    public Image pilotPhotoImage;
    public UIPlaneNewContentAvailable uIPlaneNewContentAvailable;
    private RewardManager rewardManager;

    // Use this for initialization
    void Start ()
    {
        // Refresh runs here only when no reward manager was cached yet; registering below triggers
        // another refresh anyway.
        if (this.rewardManager == null)
        {
            this.rewardManager = RewardManager.Instance;
            this.Refresh();
        }

        UIPilotUpgradeIconRefresh.Instance.AddMissingUIPilotUpgradeIconApply(this);
    }
	
	public void Refresh ()
    {
        if (this.rewardManager == null)
        {
            this.rewardManager = RewardManager.Instance;
        }

        if (this.rewardManager != null)
        {
            RewardManager.RewardObject tempReward = this.rewardManager.CurrentlySelectedReward(RewardManager.TypeOfReward.icons, PlaneModelType.NONE);
            Texture2D tempTexture = tempReward.rewardObjectToApply as Texture2D;
            // Builds a new sprite on each refresh covering the whole texture, with the pivot at
            // its centre.
            Sprite tempSprite = Sprite.Create(tempReward.rewardObjectToApply as Texture2D, new Rect(0, 0, tempTexture.width, tempTexture.height), new Vector2(0.5f, 0.5f));
            this.pilotPhotoImage.sprite = tempSprite;

            if (uIPlaneNewContentAvailable != null)
            {
                this.uIPlaneNewContentAvailable.Refresh();
            }
        }
    }
}
