/*
 * Runs a consecutive-login reward streak. On Start it builds one icon per configured reward and
 * loads the saved check day and streak count. It then uses the current time to advance the streak,
 * reset it, or leave it unchanged. The reward is granted and the window opened only once the
 * loading screen reports it was disabled. Icon animations, the reward page, the outro and the
 * level-up screen are driven by outside calls, one step each, and progress is kept in
 * SecurePlayerPrefs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIDailyRewardSystem : MonoBehaviour
{
    private static UIDailyRewardSystem instance = null;

    public static UIDailyRewardSystem Instance
    {
        get
        {
            if (instance == null)
                instance = FindObjectOfType<UIDailyRewardSystem>();

            return instance;
        }
    }
    [Header("TEST DAY")]
	public bool TestNextDay;
	public bool ResetPlayerPrefsOnNextRun;
	[Header("REWARDS")]
    public List<DailyReward> rewardList = new List<DailyReward>();
    /// <summary>
    /// Matches rewardList by index; each entry only carries the animator of the icon built for that
    /// day.
    /// </summary>
    private List<DailyReward> rewardIconList = new List<DailyReward>();

    [Header("SCRIPT OBJECTS")]
    public UINotifyOnDisable LoadingScreen;
    public RectTransform rewardIconContainer;
    public GameObject rewardIconObject;
    public Animator DisplayPageAnimator;
    public Text TodaysRewardText;
    public Image TodaysRewardIcon;
    public Button Okay;
    

    private DateTime currentTime = DateTime.UtcNow;
    private TimeSpan UTCOffset;
    private DateTime lastCheckDay;

    private int currentDailyRewardDay;
    private int currentDayRefrence;
    private int currentIconAnimationIndex;

    private bool showOnDay0 = false;
    private bool giveReward;

    private static bool showWindow = false;
    public static bool GamepadTutorialOpen = false;
    private List<UIDailyRewardIcon> UIRewardIconList = new List<UIDailyRewardIcon>();
    private UIMenuComicAnimation uIMenuComicAnimation;

    private void Start()
    {
        showWindow = false;

        setupRewardIcons();
        // Must run before CheckIfWithinTimeLimit, which compares against the loaded lastCheckDay.
        // currentTime still holds its UtcNow initializer here, so a missing saved day falls back
        // to today's UTC date.
        getPlayerPrefs();

        currentTime = DateTime.Now;
        giveReward = CheckIfWithinTimeLimit();

        LoadingScreen.AddOnDisabledListener(OnLoadingScreenDisabled);
        uIMenuComicAnimation = FindObjectOfType<UIMenuComicAnimation>();
    }

    public void OnLoadingScreenDisabled()
    {
        if(UIManager.Instance != null)
        {
            if (giveReward)
            {
                // Cleared afterwards so a later disable of the loading screen cannot grant the
                // same day twice.
                GiveRewardBasedOnDay();
                giveReward = false;
            }
            ShowDailyRewardWindow();
        }
    }

    private void setupRewardIcons()
    {
        for (int i = 0; i < rewardList.Count; i++)
        {
            DailyReward tempReward = new DailyReward();

            GameObject iconObject = Instantiate(rewardIconObject);
            iconObject.transform.SetParent(rewardIconContainer, false);
            iconObject.transform.localScale = Vector3.one;
            UIDailyRewardIcon uIReward = iconObject.GetComponent<UIDailyRewardIcon>();
            uIReward.DisplayImage.sprite = rewardList[i].RewardIcon_Small;
            UIRewardIconList.Add(uIReward);
            // Experience labels read value then TextToAdd; every other type puts TextToAdd first.
            if (rewardList[i].rewardType == DailyRewardType.EXPERIENCE)
            {
                uIReward.DisplayValueXP.gameObject.SetActive(true);
                uIReward.DisplayValueXP.text = rewardList[i].value.ToString() + " " + rewardList[i].TextToAdd;
            }
            else
            {
                uIReward.DisplayValueLootBox.gameObject.SetActive(true);
                uIReward.DisplayValueLootBox.text = rewardList[i].TextToAdd + rewardList[i].value.ToString();
            }

            uIReward.DisplayDay.text = uIReward.DisplayDay.GetComponent<LanguageScriptController>().GetText("day") + " " + (i + 1).ToString();

            tempReward.rewardIconAnimator = iconObject.GetComponent<Animator>();
            rewardIconList.Add(tempReward);
        }
    }

    /// <summary>
    /// Checks if consecutive login is within 24 hours after last daily login.
    /// </summary>
    /// <returns>Returns true if consecutive login is completed. false if it's past the cut off point.</returns>
    private bool CheckIfWithinTimeLimit()
    {
        // Example: lastCheckDay Monday 00:00 gives a window from Tuesday 00:00 to Wednesday 00:00.
        // A Tuesday login advances the streak, one after Wednesday 00:00 resets it, and one still
        // on Monday changes nothing. Times exactly on either boundary fall to the last branch.
        DateTime deadline = lastCheckDay.AddDays(1);
        DateTime resetLine = lastCheckDay.AddDays(2);

        // Hidden by default; only the reward-granting branch leaves it hidden.
        Okay.gameObject.SetActive(false);

        // && binds tighter than ||, so showOnDay0 alone also takes this branch; it only counts if
        // ShowDay0OnFirstPlay ran before Start.
        if (currentTime > deadline && currentTime < resetLine || showOnDay0)
        {
            SetNextRewardDayAndAllowReward();
            showWindow = true;

            return true;
        }
        else if (currentTime > resetLine)
        {
            Okay.gameObject.SetActive(true);
            // The streak drops to 0 and the check day moves to today, so the next day's login
            // counts as day 1.
            ResetRewardDayAndCheckDay();
            showWindow = true;
            return false;
        }
        else
        {
            if(currentDailyRewardDay > 0)
            {
                Okay.gameObject.SetActive(true);
            }
            else if (showOnDay0)
            {
                showWindow = true;
                Okay.gameObject.SetActive(true);

            }

            // This path always ends with the button shown and the unchanged progress saved.
            Okay.gameObject.SetActive(true);
            savePlayerPrefs();
            return false;
        }
    }

    private void SetNextRewardDayAndAllowReward()
    {
        // Not saved here; GiveRewardBasedOnDay saves after granting.
        lastCheckDay = SetDateTimeToToday();
        currentDailyRewardDay++;
        // Keeps the day just reached for reward lookup and icon animation, even after the streak
        // counter is reset.
        currentDayRefrence = currentDailyRewardDay;
        giveReward = true;
    }

    private void ResetRewardDayAndCheckDay()
    {
        lastCheckDay = SetDateTimeToToday();
        currentDailyRewardDay = 0;
        savePlayerPrefs();
    }

    private void GiveRewardBasedOnDay()
    {
        // Days are 1-based: day 1 reads rewardList[0].
        DailyReward todaysReward = rewardList[currentDayRefrence - 1];

        if (todaysReward.rewardType == DailyRewardType.EXPERIENCE)
        {
            ExperienceManager.Instance.IncreaseXP(todaysReward.value);
            ExperienceManager.Instance.RefreshAllLevelDisplays(ExperienceManager.Instance.GetCurrentPlayerLevel());
            ExperienceManager.Instance.RefreshAllSkillPointsDisplays();
            ExperienceManager.Instance.SaveXPAndLevel();
        }
        else if (todaysReward.rewardType == DailyRewardType.LOOTBOX)
        {
            UILootboxController.Instance.AddLootBox(todaysReward.value);
        }
        savePlayerPrefs();

        // After the last configured day the streak restarts. With 7 rewards, day 7 grants
        // rewardList[6] and then saves the count as 0, while currentDayRefrence stays 7 for the
        // animations.
        if(currentDayRefrence == rewardList.Count)
        {
            ResetRewardDayAndCheckDay();
        }
    }

    public void ShowDay0OnFirstPlay()
    {
        showOnDay0 = true;
    }

    private DateTime SetDateTimeToToday()
    {
        // Drops the time of day, so the windows above are measured from midnight.
        return new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, 0, 0, 0);
    }

    /// <summary>
    /// Each call animates the next icon and advances the index. With currentDayRefrence 3, indexes
    /// 0 and 1 play the previously-awarded state, and index 2 or any later index plays the
    /// active-today state. With 0, nothing plays but the index still advances.
    /// </summary>
    public void ActivateNextIconAnimation()
    {
        if (currentDayRefrence != 0)
        {
            if (currentIconAnimationIndex + 1 < currentDayRefrence)
            {
                rewardIconList[currentIconAnimationIndex].rewardIconAnimator.Play("DailyRewardPreviouslyAwarded");
            }
            else{
                rewardIconList[currentIconAnimationIndex].rewardIconAnimator.Play("DailyRewardActiveToday");
            }
        }

        currentIconAnimationIndex++;
    }

    public void ShowDailyRewardWindow()
    {
        if (showWindow && !GamepadTutorialOpen)
        {
            gameObject.SetActive(true);
            UIManager.Instance.ActivateUIMenu("DailyReward");
        }
    }

    public void PlayOutro()
    {
        uIMenuComicAnimation.PlayComicIntro();
    }

    public void ShowTodaysReward()
    {
        DisplayPageAnimator.Play("DailyReward_ShowReward");
    }

    public void showLevelUpScreen()
    {
        UILevelUpScreenController.Instance.ShowLevelUpScreen();
    }

    #region SAVE_LOAD
    private void getPlayerPrefs()
    {
        // If parsing fails, lastCheckDay stays default and is replaced below.
        DateTime.TryParse(SecurePlayerPrefs.GetString("DailyRewardsUnlockDay"), out lastCheckDay);
        currentDailyRewardDay = SecurePlayerPrefs.GetInt("currentDailyRewardCount");

        if (lastCheckDay == default(DateTime))
            lastCheckDay = SetDateTimeToToday();
    }

    private void savePlayerPrefs()
    {
        // Only the date survives ToLongDateString, which matches the midnight values
        // SetDateTimeToToday produces.
        SecurePlayerPrefs.SetString("DailyRewardsUnlockDay", lastCheckDay.ToLongDateString());
        SecurePlayerPrefs.SetInt("currentDailyRewardCount", currentDailyRewardDay);
        SecurePlayerPrefs.Save();
    }
    #endregion

    public static bool GetShowWindow()
    {
        return showWindow;
    }

    public void ManuallyChangeLanguage()
    {
        // Reapplies the current language's day word in the same "day N" format that
        // setupRewardIcons used.
        for(int i = 0; i < UIRewardIconList.Count; ++i)
        {
            UIDailyRewardIcon uiDailyRewardIcon = UIRewardIconList[i];
            uiDailyRewardIcon.DisplayDay.text = uiDailyRewardIcon.DisplayDay.GetComponent<LanguageScriptController>().GetText("day") + " " + (i + 1).ToString();
        }
    }
}
