/*
 * Shows mission XP on the results screen. DisplayResults runs once: it records post-game awards,
 * adds a row per earned award and adds difficulty bonuses to the base total. It then commits and
 * saves the XP. StartResultCounter lets Update count the visual XP up to total in accelerating
 * steps, then the level-up screen and two tutorials show once. StartResultCounter reads total, so
 * it belongs after DisplayResults.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIResultScreenTotal : MonoBehaviour
{
	private int total;
	private float totalTemp;
	public Text xPEarnedDuringMissionText;
	public Text xPTotalEarned;
	public UIPilotUpgradeLevelDisplayIcon uIPilotUpgradeLevelDisplayIcon;
	public Text PlayerLevelNext;
	public Image PlayerLevelProgressBar;
	public float playerLevelProgressBarGoal;
	public float timerLimit = 0.5f;
	public float scrollSpeed;
	public AudioSource audioSource;

	private bool resultScreenUp;
	private float increasedXP; 
	private bool hasShowLevelUp;
	public GameObject textAccompObject;

	private System.Collections.Generic.List<UIResultScreenAchievementIcon> uIResultScreenAchievementIcons = new System.Collections.Generic.List<UIResultScreenAchievementIcon> ();
	private ExperienceManager experienceManager;
	private UILevelUpScreenController uILevelUpScreenController;
	
	private int totalBonus;
	private int totalBonusPercent;
	public HealthController playerHealthController;
	public Text totalBonusPercentTextDisplay;
	public Text totalBonusXPTextDisplay;
	private int amountOfRewardsPerPage = 3;
	public UIButtonScrollThoughList uIButtonScrollThoughList;
	private int amountOfRewardsToScrollThrough;
	private float timerSpeed = 2f;
	private float timerSpeedIncreaseRate = 1f;
	private bool hasDisplayedResults;
	private bool hasShowlLootboxTutorial;

	public void StartResultCounter ()
	{
		resultScreenUp = true;
		// Total 300 gives 1 + 300/150 = 3, so bigger totals accelerate faster; before
		// DisplayResults total is 0 and the rate stays 1.
		timerSpeedIncreaseRate += total / 150f;
	}

	public void DisplayResults ()
	{

		// Stops a second call from adding the XP and reporting mission stats again.
		if (hasDisplayedResults) {

			return;

		}

		hasDisplayedResults = true;

		experienceManager = ExperienceManager.Instance;
		uILevelUpScreenController = UILevelUpScreenController.Instance;

		//SET UP DATA BEFORE EXP MANAGER interfiles
		PlayerLevelProgressBar.fillAmount = experienceManager.GetPercentageProgressToNextLevel ();

		// Post-game awards are recorded before the total is calculated and before the award list
		// becomes rows.
		ApplyPostGameRewards();


		//CALCULATE XP AND BONUSES

		total = experienceManager.CalculateTotalXpEarned ();


		for (int i = 0; i < experienceManager.xPAwardsEarnedInGame.Count; i++) {
			PrintAccomp (experienceManager.xPAwardsEarnedInGame [i]);
		}
		
		
		
		totalBonusPercent = 0;
		totalBonus = 0;
		// Each active mod's bonus is computed from the base total, so bonuses don't compound;
		// total grows only after the loop.
		for (int i = 0; i < (int)DifficultyModType.COUNT; i++) {
			if (GameSettings.Instance.IsDifficultyModActive ((DifficultyModType)i)) {
				totalBonusPercent += experienceManager.GetDifficultyModXPPercent ((DifficultyModType)i);
				totalBonus += experienceManager.CalculateDifficultyModXP ((DifficultyModType)i, total);
			}
		}
		
		total += totalBonus;
		
		totalBonusPercentTextDisplay.text = totalBonusPercent.ToString () + " %";
		totalBonusXPTextDisplay.text = total.ToString ();
		
		// Rounds up: 7 rows at 3 per page gives 3 pages, 0 rows gives 0.
		uIButtonScrollThoughList.SetAmountOfPages (Mathf.CeilToInt (uIResultScreenAchievementIcons.Count * 1f / (amountOfRewardsPerPage * 1f)));
		
		

		//ACTUALLY IMPLIMENT DATA RESULTS TO LevelUI

		uILevelUpScreenController.ResetCachedValues ();
		// The real XP is committed here; Update only moves the visual values.
		experienceManager.IncreaseXP (Mathf.RoundToInt(total));
		experienceManager.SaveXPAndLevel ();

		MissionStatsManager.Instance.ReportMissionStats (true);

		UpdateDisplay ();

	}

	void Update ()
	{
		if (resultScreenUp) {
			
			if (totalTemp < total) {
				// Reset while counting so the level-up screen shows once counting finishes;
				// unscaledDeltaTime keeps counting when time scale is zero.
				hasShowLevelUp = false;
				increasedXP += Time.unscaledDeltaTime * timerSpeed;
				if (increasedXP >= 1f) {
					
					// increasedXP is at least 1, so each step adds XP: timerSpeed 2 over a 0.6 s
					// frame gives 1.2, rounding to 1, and the fraction is dropped.
					int temp = Mathf.RoundToInt (increasedXP);
					increasedXP = 0;
					experienceManager.IncreaseXPVisual (temp);
					
					StartPlayingXPAudio ();
					
					totalTemp += temp;
					timerSpeed += timerSpeedIncreaseRate;
					// The last step can overshoot total, so visual XP and level snap to the real
					// values.
					if (totalTemp >= total) {
						experienceManager.currentXPVisual = experienceManager.currentXP;
						experienceManager.currentPlayerLevelVisual = experienceManager.currentPlayerLevel;
					}

					UpdateDisplay ();
				}
				
				
			} else {
				StopPlayingXPAudio ();

				if (!hasShowLevelUp) {
					uILevelUpScreenController.ShowLevelUpScreen ();
					hasShowLevelUp = true;
				}

				if (!hasShowlLootboxTutorial) {

					TutorialManager.Instance.ShowTutorial (TutorialIdentifier.OpenLootboxVictory, null);
					TutorialManager.Instance.ShowTutorial (TutorialIdentifier.OpenPilotScreen, null);
					hasShowlLootboxTutorial = true;
				}
			}
			
		}
	}

	public void StartPlayingXPAudio ()
	{
		// Pitch rises from 0.5 with progress through the level: 50 of 200 XP gives 0.75.
		audioSource.pitch = ( (experienceManager.currentXPVisual * 1f)/(experienceManager.GetNextLevelReqXP (experienceManager.currentPlayerLevelVisual) * 1f) ) + 0.5f;

		if (audioSource.enabled && !audioSource.isPlaying) {
			audioSource.Play ();
		}
	}

	public void StopPlayingXPAudio ()
	{
		if (audioSource.enabled && audioSource.isPlaying) {
			audioSource.Stop ();
		}
	}

	/// <summary>
	/// Draws from the visual values, so everything but the mission total follows the count-up
	/// rather than the committed XP.
	/// </summary>
	public void UpdateDisplay ()
	{


		xPEarnedDuringMissionText.text = "+" + total.ToString () + "xp";
		uIPilotUpgradeLevelDisplayIcon.Refresh(experienceManager.currentPlayerLevelVisual);
		PlayerLevelNext.text = (experienceManager.currentPlayerLevelVisual + 1).ToString ();
		xPTotalEarned.text = experienceManager.currentXPVisual.ToString () + "/" + experienceManager.GetNextLevelReqXP (experienceManager.currentPlayerLevelVisual).ToString ();
		PlayerLevelProgressBar.fillAmount = (experienceManager.currentXPVisual * 1f)/(experienceManager.GetNextLevelReqXP (experienceManager.currentPlayerLevelVisual) * 1f);



	}

	//XP Display and Functions
	void PrintAccomp (ExperienceManager.XPAwardEarned _XPAwardEarned)
	{
		
		GameObject temp = Instantiate (textAccompObject);
		// False keeps the prefab's local layout instead of its world position under this
		// transform.
		temp.transform.SetParent (this.transform, false);
		temp.GetComponent<UIResultScreenAchievementIcon> ().InitAchievement (experienceManager.GetTranslatedDisplayName (_XPAwardEarned.xPAward.displayName),
		                                                                     _XPAwardEarned.count,
		                                                                     experienceManager.CalculateXpForAward (_XPAwardEarned),
		                                                                     _XPAwardEarned.xPAward.icon,
			_XPAwardEarned.xPAward.isAPostGameReward);
		uIResultScreenAchievementIcons.Add (temp.GetComponent<UIResultScreenAchievementIcon> ());
		
	}

	/// <summary>
	/// Each passed check records one award type, all with the same fixed arguments.
	/// </summary>
	private void ApplyPostGameRewards(){

		if (playerHealthController.DoesPlayerReceivesNearDeathXPAward ()) {

			experienceManager.AddXPAwardEarned (ExperienceManager.XPAwardsType.NearDeath, false, AIDifficulty.LEVEL_1, false);

		}

		if (playerHealthController.DoesPlayerReceivesNoDamageXPAward ()) {

			experienceManager.AddXPAwardEarned (ExperienceManager.XPAwardsType.NoDamage, false, AIDifficulty.LEVEL_1, false);
		}

		if (TimeManager.Instance.DoesPlayerReceivesNoBulletTimeXPAward ()) {
			experienceManager.AddXPAwardEarned (ExperienceManager.XPAwardsType.NoBulletTime, false, AIDifficulty.LEVEL_1, false);
		}

		if (MissionManager.Instance.DoesPlayerReceivesNoAllyLostXPAward()) {
			experienceManager.AddXPAwardEarned (ExperienceManager.XPAwardsType.NoAllyLost, false, AIDifficulty.LEVEL_1, false);
		}

		if (playerHealthController.DoesPlayerReceivesEvadeMasterXPAward ()) {
			experienceManager.AddXPAwardEarned (ExperienceManager.XPAwardsType.EvadeMaster, false, AIDifficulty.LEVEL_1, false);
		}
	}
}
