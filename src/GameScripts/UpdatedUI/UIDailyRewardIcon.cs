/*
 * Relays calls from a daily reward icon to the UIDailyRewardSystem singleton, so hooks on the icon
 * can drive the reward screen without holding their own reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIDailyRewardIcon : MonoBehaviour
{
    public Image DisplayImage;
    public Text DisplayValueXP;
    public Text DisplayValueLootBox;
    public Text DisplayDay;

    public Animator animator;

    public void CloseDailyRewardScreen()
    {
        // The level-up screen is requested before the outro starts.
        UIDailyRewardSystem.Instance.showLevelUpScreen();
        UIDailyRewardSystem.Instance.PlayOutro();
    }

    public void PlayClaimAnimation()
    {
        // Plays the animator state by name, so the controller must contain a state with it.
        animator.Play("DailyRewardPrizeAwarded");
    }

    public void showNextDailyReward()
    {
        UIDailyRewardSystem.Instance.ActivateNextIconAnimation();
    }

    public void ShowDailyRewardWindow()
    {
        UIDailyRewardSystem.Instance.ShowDailyRewardWindow();
    }

    public void closeDailyRewardWindow()
    {
        UIDailyRewardSystem.Instance.PlayOutro();
    }

    public void showRewardPopup()
    {
        UIDailyRewardSystem.Instance.ShowTodaysReward();
    }
}
