/*
 * Sets the main texture on chosen material slots of the plane's renderers: either the skin the
 * player picked in RewardManager for this plane model, or a random common skin for AI planes.
 */
using UnityEngine;


public class PlaneSkinController : MonoBehaviour 
{
    public PlaneModelType planeType;
    public Renderer[] targetRenderers;
    public int[] targetMaterialIndices;
    public Renderer[] lockedTargetRenderers;
    /// <summary>
    /// Static, so the manager lookup is cached once and shared by every instance.
    /// </summary>
    private static RewardManager rewardManager;

    public RewardManager.TypeOfReward typeOfReward = RewardManager.TypeOfReward.skins;
    public RewardManager.RewardObject[] rewardSkins;  
    
    public void ApplyPlayerSelectedSkin()
    {
        if(rewardManager == null)
        {
            rewardManager = RewardManager.Instance;
        }

        if(rewardManager != null)
        {
            ApplySkin(rewardManager.CurrentlySelectedReward(RewardManager.TypeOfReward.skins, planeType).rewardObjectToApply as Texture2D);
        }
    }

    public void ApplySkin(Texture2D textureToApply)
    {
        // Apply the saved skin
        for (int i = 0; i < targetRenderers.Length; ++i)
        {
            // Indices are read in step with targetRenderers, so the arrays must match in length;
            // Renderer.materials gives this renderer's own material copies.
            targetRenderers[i].materials[targetMaterialIndices[i]].SetTexture("_MainTex", textureToApply);
        }
    }

    public void ApplyAISkin()
    {
       ApplySkin(RewardManager.Instance.GetRandomCommonSkin(planeType, RewardManager.RarityOfReward.common));
    }
}
