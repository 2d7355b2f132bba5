/*
 * Coordinates all pilot upgrade bars against a shared pool of skill points. Awake can reset
 * current points to the total and push one price list to every bar, also setting the level cap the
 * value display divides by. Refresh and respec update the point text, every bar, the respec button
 * and the level and experience displays.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotUpgradeController : MonoBehaviour {

    public Text skillPointText;
    public UIPilotUpgradeBar[] upgradeBars;
    public bool overrideStartPoints;
    public bool overwriteBarCosts;
    public int[] upgradePrices;
    public UIPilotUpgradeLevelBar uIPilotUpgradeLevelBar;
    public Button respecButton;

    /// <summary>
    /// Runs in Awake so bars see the shared prices before their own Start calls Refresh.
    /// </summary>
    void Awake()
    {
        if (overrideStartPoints)
        {
            GameSettings.Instance.CurrentSkillPoints = GameSettings.Instance.TotalSkillPoints;
        }

        if (overwriteBarCosts)
        {
            for (int i = 0; i < upgradeBars.Length; i++)
            {
                upgradeBars[i].priceArray = upgradePrices;
            }

            GameSettings.Instance.PilotSkillLevelCap = upgradePrices.Length;
        }
    }

    public void RefreshAllPilotUpgradeButtons()
    {
        skillPointText.text = GameSettings.Instance.CurrentSkillPoints.ToString();
        for (int i = 0; i < upgradeBars.Length; i++)
        {
            upgradeBars[i].Refresh();
        }

        RefreshRespecButton();
        uIPilotUpgradeLevelBar.RefreshPilotLevelBar();
        ExperienceManager.Instance.RefreshAllSkillPointsDisplays();
    }

    public void RespecSkillPoints()
    {
        // Returns every spent point, then each bar sets its level back to zero and refreshes
        // itself.
        GameSettings.Instance.CurrentSkillPoints = GameSettings.Instance.TotalSkillPoints;
        this.skillPointText.text = GameSettings.Instance.CurrentSkillPoints.ToString();

        for (int i = 0; i < upgradeBars.Length; i++)
        {
            upgradeBars[i].ResetPoints();
        }

        ExperienceManager.Instance.RefreshAllSkillPointsDisplays();
        RefreshRespecButton();

        if (GoogleAnalyticsV4.instance != null)
        {
            GoogleAnalyticsV4.instance.LogEvent("Pilot", "Skills Reset", "" + GameSettings.Instance.CurrentPlayerLevel, 0);
        }
    }

    public bool CanPlayAffordAnything()
    {
        for (int i = 0; i < upgradeBars.Length; i++)
        {
            if (upgradeBars[i].CanPlayerAffordThisUpgrade())
            {
                return true;
            }
        }
        return false;
    }

    public void RefreshRespecButton()
    {
        // Respec is only useful once some points are spent, that is when current differs from
        // total.
        respecButton.interactable = !(GameSettings.Instance.CurrentSkillPoints == GameSettings.Instance.TotalSkillPoints);
    }
}
