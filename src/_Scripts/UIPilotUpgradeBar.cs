/*
 * Drives one pilot skill's upgrade row: progress bar, price text, upgrade button and maxed-out
 * star. The skill level lives in GameSettings and indexes priceArray for the next price; Refresh
 * recomputes every widget from that level, SpendUpgrade raises the level, deducts points and asks
 * the controller to refresh all bars, and Update eases the bar toward the target Refresh set.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPilotUpgradeBar : MonoBehaviour {

    public Image progressBar;
    public Button upgradeButton;
    public Text priceOfUpgradeText;
    public Text currentSkillpointText;
    public Image priceUpgradeCompleteStarImage;
    public UIPilotUpgradeController uIPilotUpgradeController;
    public UIPilotSkillValueDisplay uIPilotSkillDisplaySolver;
    public PilotSkillType skillType;
    public string displayValueEnding;
    public int[] priceArray;

    private PlaneManager planeMgr;
    /// <summary>
    /// Indexed by the numeric value of skillType when logging an upgrade.
    /// </summary>
    private static readonly string[] PILOT_STAT_NAMES = { "Accuracy", "Health Regen", "Rate of Fire", "Ammo Clip Size", "Bullet Time Duration", "Critical Hit Chance" };

    private float targetProgressBarLength;

    // Use this for initialization
    void Start()
    {
        Refresh();
    }

    // Update is called once per frame
    void Update()
    {
        // Uses unscaled time so the bar keeps easing when time scale is zero; each frame closes a
        // share of the gap of about five times the frame time.
        this.progressBar.fillAmount = Mathf.Lerp(this.progressBar.fillAmount, this.targetProgressBarLength, 5 * Time.unscaledDeltaTime);
    }

    public void ResetPoints()
    {
        GameSettings.Instance.SetPilotSkillLevel(skillType, 0);
        Refresh();
    }

    public void Refresh()
    {
        if (planeMgr == null)
        {
            planeMgr = PlaneManager.Instance;
        }

        int priceResult = GetNextPrice();
        int skillLevel = GameSettings.Instance.GetPilotSkillLevel(this.skillType);

        this.priceOfUpgradeText.text = priceResult.ToString();

        // Fraction of upgrades bought, for example level 2 of 5 prices gives 0.4; the casts avoid
        // integer division.
        this.targetProgressBarLength = (float) skillLevel / (float) this.priceArray.Length;

        if (this.currentSkillpointText != null)
        {
            this.currentSkillpointText.text = this.uIPilotSkillDisplaySolver.GetPlayerSkillValue(planeMgr, skillType, displayValueEnding);
        }


        // A level at or past the price count means no further price exists, so the price hides,
        // the button locks and the star shows.
        bool hasReachedMaxUpgrade = skillLevel >= this.priceArray.Length;
        this.priceOfUpgradeText.enabled = !hasReachedMaxUpgrade;
        this.upgradeButton.interactable = !hasReachedMaxUpgrade && GameSettings.Instance.CanAffordSkillPoints(priceResult);
        this.priceUpgradeCompleteStarImage.enabled = hasReachedMaxUpgrade;
    }

    public void SpendUpgrade()
    {
        int priceResult = GetNextPrice();
        if (GameSettings.Instance.CanAffordSkillPoints(priceResult))
        {
            GameSettings.Instance.SetPilotSkillLevel(skillType, GameSettings.Instance.GetPilotSkillLevel(skillType) + 1);
            GameSettings.Instance.ModCurrentSkillPoints(-priceResult);
            uIPilotUpgradeController.RefreshAllPilotUpgradeButtons();

            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent("Pilot", PILOT_STAT_NAMES[(int) skillType] + " Upgraded", "" + GameSettings.Instance.GetPilotSkillLevel(skillType), 0);
            }
        }
    }

    public bool CanPlayerAffordThisUpgrade()
    {
        int priceResult = GetNextPrice();
        // A zero price means the skill is maxed, so it is not counted as affordable.
        if (priceResult > 0 && GameSettings.Instance.CanAffordSkillPoints(priceResult))
        {
            return true;
        }

        return false;
    }

    private int GetNextPrice()
    {
        int skillLevel = GameSettings.Instance.GetPilotSkillLevel(this.skillType);
        if (skillLevel < this.priceArray.Length)
        {
            return this.priceArray[skillLevel];
        }
        else
        {
            // Zero stands for no next upgrade; callers treat it as maxed.
            return 0;
        }
    }

    private void SetSkillAmount(int _amount)
    {
        _amount = Mathf.Clamp(_amount, 0, priceArray.Length);
        GameSettings.Instance.SetPilotSkillLevel(skillType, _amount);
    }
}
