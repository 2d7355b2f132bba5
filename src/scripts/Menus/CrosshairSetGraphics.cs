/*
 * Replaces this object's UI Image sprite at start with the texture currently selected for the
 * crosshairs reward. The texture is wrapped in a sprite that covers the whole texture and has a
 * centred pivot.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrosshairSetGraphics : MonoBehaviour
{
	private RewardManager rewardManager;
	private RewardManager.TypeOfReward typeOfReward;
	private RewardManager.RewardObject[] rewardChrosshair;

	// Use this for initialization
	void Start ()
	{

		// When no reward manager instance exists, the Image keeps the sprite it already has.
		if (RewardManager.Instance != null)
		{
			rewardManager = RewardManager.Instance;
            // Get Our Graphic From Resource
            var currentReward = rewardManager.CurrentlySelectedReward(RewardManager.TypeOfReward.crosshairs, PlaneModelType.NONE);
           
            Texture2D texture = currentReward.rewardObjectToApply as Texture2D;

           
            // Convert our Texture to a Sprite
            Sprite newSprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));

            GetComponent<Image>().sprite = newSprite;

		}
	}	
}
