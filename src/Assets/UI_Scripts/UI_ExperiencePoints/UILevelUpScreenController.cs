/*
 * Collects level-up rewards until the screen is shown. SetIncreaseDisplayRewards may be called
 * several times, adding up loot boxes and skill points and keeping the latest unlocked plane.
 * ShowLevelUpScreen fills the texts, plane panel and level icon from those totals, clears them,
 * and plays the intro; RemoveLevelUpScreen plays the outro.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UILevelUpScreenController : MonoBehaviour
{
    private static UILevelUpScreenController singleton;
    public static UILevelUpScreenController Instance
    {
        get
        {
            if (singleton == null)
                singleton = FindObjectOfType<UILevelUpScreenController>();

            return singleton;
        }
    }

    [Serializable]
    public class UnlockPlaneDisplay
    {
        public PlaneModelType planeModelType;
        public Sprite displayImage;
        public string planeName;
    }

    public Animator animator;
    public Text lootBoxRewardText;
    public Text skillRewardText;

    public GameObject planeUnlockedObject;
    public Text planeUnlockedText;
    public Image planeUnlockedImage;

    public UIPilotUpgradeLevelDisplayIcon uIPilotUpgradeLevelDisplayIcon;

    public UnlockPlaneDisplay[] unlockPlaneDisplay;

    /* Level Up Data container */
    private bool hasPlayerLeveledUp;
    private int lootBoxCount;
    private int skillRewardCount;
    private PlaneModelType cachedPlaneUnlocked;

    /// <summary>
    /// Counts accumulate, so two level-ups of 1 loot box each show "x2". A NONE plane keeps any
    /// plane cached by an earlier call.
    /// </summary>
    public void SetIncreaseDisplayRewards(int _LootBoxIncrease, int _SkillRewardIncrease, PlaneModelType _PlaneUnlocked)
    {
        hasPlayerLeveledUp = true;

        lootBoxCount += _LootBoxIncrease;
        skillRewardCount += _SkillRewardIncrease;

        if (_PlaneUnlocked != PlaneModelType.NONE)
        {
            cachedPlaneUnlocked = _PlaneUnlocked;
        }
    }

    public void ShowLevelUpScreen()
    {
        // Nothing is shown unless SetIncreaseDisplayRewards ran since the last reset.
        if (hasPlayerLeveledUp == false)
            return;

        lootBoxRewardText.text = "x" + lootBoxCount;
        skillRewardText.text = skillRewardCount.ToString();

        if (cachedPlaneUnlocked != PlaneModelType.NONE)
        {
            planeUnlockedObject.SetActive(true);
            // Every entry is checked, so with duplicates the last match wins. With no match, the
            // panel keeps its previous image and text.
            for(int i = 0; i < unlockPlaneDisplay.Length; i++)
            {
                if (unlockPlaneDisplay[i].planeModelType == cachedPlaneUnlocked)
                {
                    planeUnlockedImage.sprite = unlockPlaneDisplay[i].displayImage;
                    planeUnlockedText.text = unlockPlaneDisplay[i].planeName;
                }
            }
        }
        else
        {
            planeUnlockedObject.SetActive(false);
        }

        uIPilotUpgradeLevelDisplayIcon.Refresh(ExperienceManager.Instance.currentPlayerLevel);

        // Totals are cleared once the texts are set, so the next level-ups start from zero.
        ResetCachedValues();

        this.gameObject.SetActive(true);
        animator.Play("LevelUp_Intro");
    }

    public void RemoveLevelUpScreen()
    {
        animator.Play("LevelUp_Outro");
    }

    public void ResetCachedValues()
    {
        hasPlayerLeveledUp = false;

        lootBoxCount = 0;
        skillRewardCount = 0;
        cachedPlaneUnlocked = PlaneModelType.NONE;
    }
}
