/*
 * Shows the player's current and next level and XP progress from the experience manager cached in
 * Start, so RefreshPilotLevelBar depends on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotUpgradeLevelBar : MonoBehaviour
{
    public Text PlayerLevelCurrent;
    public Text PlayerLevelNext;
    public Text xPTotalEarned;
    public Image PlayerLevelProgressBar;

    private ExperienceManager experienceManager;

    // Use this for initialization
    void Start ()
    {
        this.experienceManager = ExperienceManager.Instance;
    }
	
    public void RefreshPilotLevelBar()
    {
        this.PlayerLevelCurrent.text = this.experienceManager.currentPlayerLevel.ToString();
        this.PlayerLevelNext.text = (this.experienceManager.currentPlayerLevel+1).ToString();
        this.xPTotalEarned.text = this.experienceManager.currentXP.ToString() + "/" + this.experienceManager.GetNextLevelReqXP(this.experienceManager.currentPlayerLevel).ToString();
        // Fill is XP over the current level's requirement, for example 150 of 300 gives 0.5; the
        // casts keep it fractional.
        this.PlayerLevelProgressBar.fillAmount = (float)this.experienceManager.currentXP/ (float)this.experienceManager.GetNextLevelReqXP(this.experienceManager.currentPlayerLevel);
    }
}
