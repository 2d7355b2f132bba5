using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Receives events fired by the lootbox animation clip and passes them to the controller. Each
/// event's function name in the clip must match one of these public method names.
/// </summary>
public class UILootboxAnimationEvent : MonoBehaviour
{
    public UILootboxController uILootboxController;
    public Animator FlashAnimator;

    //This method is called by a specific point in the lootbox animation.
    public void DisplayRareity()
    {
        uILootboxController.DisplayRareity();
    }

    //This method is called by a specific point in the lootbox animation.
    public void DisplayIsDuplicate()
    {
        uILootboxController.DisplayIfDuplicate();
    }

    //This method is called by a specific point in the lootbox animation.
    public void DisplayPrizeResult()
    {
        uILootboxController.DisplayPrizeResult();
    }

    public void DisplayScreenFlash()
    {
        FlashAnimator.Play("LootBox_WhiteFlash");
    }

    /// <summary>
    /// Plays on the Animator of this same GameObject, looked up on every call. The state name must
    /// exist in that Animator.
    /// </summary>
    public void PlayAnimationOnSelf(string _animationToPlay)
    {
        GetComponent<Animator>().Play(_animationToPlay);
    }
}
