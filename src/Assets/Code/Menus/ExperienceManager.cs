/*
 * Tracks pilot XP and level. Kills and other events add XPAwardEarned entries for the current
 * game, and these entries can be summed, formatted for display and passed to IncreaseXP, which
 * levels the pilot up and grants loot boxes and skill points. A second, visual level and XP pair
 * runs the same level-up arithmetic so that displays can animate apart from the real values;
 * ResetXPAndLevelVisual copies the real values back into it. Kills reported within
 * muiltKillDuration of each other build a multi-kill streak, which Update awards once the timer
 * runs out. Start reads the real values from GameSettings, and only SaveXPAndLevel writes them
 * back.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ExperienceManager : MonoBehaviour
{

	private static ExperienceManager instance;

	public float xPToNextLevelIncreaseRate = 1.14f;
	public int xPToNextLevelAmount = 31;
	public int xPToStart = 50;
	public XPAward[] xPAwards;
	public DifficultyMod[] difficultyMods;
	
	public ObjectPool uIXPDisplayPool;
	
	public int currentPlayerLevel;
	public int currentXP;
	
	/// <summary>
	/// The visual pair moves through IncreaseXPVisual and never touches GameSettings.
	/// </summary>
	public int currentPlayerLevelVisual;	
	public int currentXPVisual;
	
	/// <summary>
	/// Built in Start: index N holds the XP needed to leave level N, and levels past the end reuse
	/// the last entry.
	/// </summary>
	public int[] xPToNextLevel;
	public List<XPAwardEarned> xPAwardsEarnedInGame;
	
	private UIPilotUpgradeLevelDisplay[] uIPilotUpgradeLevelDisplay;
	private UIPilotUpgradeSkillPointsDisplay[] uIPilotUpgradeSkillPointsDisplay;
	private LanguageScriptController translator;
	private TimeManager timeManager;

	private float bulletTimeChargeBonusPerXP;

	public float muiltKillDuration = 5;
	private float muiltKillTimer;
	private int muiltKillCounter;
	/// <summary>
	/// The counter stops at 6, so SexKill is the largest streak award.
	/// </summary>
	private int muiltKillCounterMax = 6;
	private bool muiltKillActive;
	private AIDifficulty highestAIDuringMuiltKill;

	public GameObject levelUpObject;
	public Animator levelUpAnimation;

	public UILootboxController uILootboxController;

	private PlaneUnlockManager planeUnlockManager;

	private UILevelUpScreenController uILevelUpScreenController;

	[System.Serializable]
	public class XPAward
	{
		public string displayName;
		public XPAwardsType xPAwardType;
		public float xPAmountToReward;
		public bool isAPostGameReward;

		public Sprite icon;
	}
	
	[System.Serializable]
	public class DifficultyMod
	{
		public string displayName;
		public DifficultyModType difficultyModType;
		public float percentageBonusWorth;
	}
	[System.Serializable]
	public class XPAwardEarned
	{
		public XPAward xPAward;
		public bool isAILevelBasedReward;
		public int levelOfAIKilled;
		public int bonusRewards;
		public int count;
	}

	[System.Serializable]
	public enum XPAwardsType
	{
		//Kills
		Level1Kill,
		AceKill,
		Evade,
		DoubleKill,
		TripleKill,
		QuadraKill,
		PentaKill,
		SexKill,
		
		//Timed
		AllySave,
		BlindKill,
		AllyCheckpoint,
		AllyHome,
		AllyChaperone,
		
		//Generic
		KillAssist,
		BodySlamKill,
		NearDeath,
		
		//Post Game
		NoDamage,
		NoBulletTime,
		NoAllyLost,
		EvadeMaster
		
	}
	
	public static ExperienceManager Instance
	{
		get
		{
			if(instance == null)
			{
				// try to find an instance of the script in the scene
				instance = GameObject.FindObjectOfType<ExperienceManager>();
			}
			
			return instance;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		instance = this;
		xPToNextLevel = new int[xPToNextLevelAmount];
		// Index 0 stays 0, index 1 gets xPToStart, and each later entry is the previous one times
		// the rate, rounded. With the defaults the entries are 50, round(57.0)=57,
		// round(64.98)=65, and so on up to index 30.
		for (int i = 1; i < xPToNextLevel.Length-1; i++) {
			if(i == 1)
				xPToNextLevel[i] = xPToStart;
			xPToNextLevel[i+1] = Mathf.RoundToInt(xPToNextLevel[i]*xPToNextLevelIncreaseRate);
		}

		currentXP = GameSettings.Instance.CurrentXP;
		currentPlayerLevel = GameSettings.Instance.CurrentPlayerLevel;
		planeUnlockManager = PlaneUnlockManager.Instance;
		translator = GetComponent<LanguageScriptController>();
		xPAwardsEarnedInGame = new List<XPAwardEarned>();
		
		uILevelUpScreenController = UILevelUpScreenController.Instance;
		
		currentXPVisual = currentXP;
		currentPlayerLevelVisual = currentPlayerLevel;

		timeManager = TimeManager.Instance;
		PlaneManager planeManager = PlaneManager.Instance;
		if (planeManager != null) {
			bulletTimeChargeBonusPerXP = planeManager.GetRawValues().bulletTimeXPBonusPercent;
		}

		RefreshAllLevelDisplays(currentPlayerLevel);
		uIPilotUpgradeSkillPointsDisplay = FindObjectsOfType<UIPilotUpgradeSkillPointsDisplay>();
	}
	
	void Update()
	{
		// The timer counts down between kills; once it reaches zero while a streak is open, the
		// streak is awarded with a display and closed.
		if(muiltKillTimer > 0)
		{
			muiltKillTimer -= Time.deltaTime;
		}
		else if(muiltKillActive)
		{
			ApplyMultiKill(highestAIDuringMuiltKill, true);
			muiltKillActive = false;
		}
	}

	public void ReportMuiltKill(AIDifficulty _aIDifficulty)
	{
		// Each kill restarts the full timer, so a streak lasts as long as kills keep coming within
		// muiltKillDuration of each other.
		muiltKillTimer = muiltKillDuration;
		muiltKillActive = true;

		if(highestAIDuringMuiltKill < _aIDifficulty)
			highestAIDuringMuiltKill = _aIDifficulty;

		if(muiltKillCounter < muiltKillCounterMax)
			muiltKillCounter++;
	}

	public void ApplyMuiltKillAtEndOfLevel()
	{
		ApplyMultiKill(highestAIDuringMuiltKill, false);
	}

	public void ApplyMultiKill(AIDifficulty _aIDifficulty, bool _displayAward = true)
	{
		// A count of 0 or 1 earns nothing. Either way, the streak count and its highest difficulty
		// are reset.
		switch(muiltKillCounter)
		{
		case 2:
			AddXPAwardEarned(XPAwardsType.DoubleKill, true, _aIDifficulty, _displayAward);
			break;
		case 3:
			AddXPAwardEarned(XPAwardsType.TripleKill, true, _aIDifficulty, _displayAward);
			break;
		case 4:
			AddXPAwardEarned(XPAwardsType.QuadraKill, true, _aIDifficulty, _displayAward);
			break;
		case 5:
			AddXPAwardEarned(XPAwardsType.PentaKill, true, _aIDifficulty, _displayAward);
			break;
		case 6:
			AddXPAwardEarned(XPAwardsType.SexKill, true, _aIDifficulty, _displayAward);
			break;
		}
		muiltKillCounter = 0;
		highestAIDuringMuiltKill = AIDifficulty.LEVEL_1;
	}

	/// <summary>
	/// Each type passed in must have an entry in xPAwards, because the returned award is read
	/// without a null check.
	/// </summary>
	public void AddXPAwardEarned(XPAwardsType xPAwardsType, bool IsAILevelBasedReward, AIDifficulty aIDifficulty = 0, bool _displayAward = true)
	{
		XPAward award = GetXPAwardFromType(xPAwardsType);


		XPAwardEarned tempAward = new XPAwardEarned();
		tempAward.xPAward = award;
		tempAward.isAILevelBasedReward = IsAILevelBasedReward;
		tempAward.levelOfAIKilled = ((int)aIDifficulty + 1);
		tempAward.count = 1;

		if(IsAILevelBasedReward)
		{
			// The bonus is the award scaled by the AI level, minus the base. For example, a base
			// of 10 against a difficulty with enum value 2 gives level 3 and a bonus of
			// round(30)-10=20, so the award is worth 30 in total.
			tempAward.bonusRewards = (Mathf.RoundToInt(award.xPAmountToReward * tempAward.levelOfAIKilled))-(int)award.xPAmountToReward;
		}

		bool found = false;
		// Awards of the same type merge into one entry: its count goes up and its bonus adds up,
		// and levelOfAIKilled keeps the value from the first kill.
		for(int i = 0; i < xPAwardsEarnedInGame.Count; i++)
		{
			if(xPAwardsEarnedInGame[i].xPAward.xPAwardType == xPAwardsType)
			{
				xPAwardsEarnedInGame[i].count++;
				xPAwardsEarnedInGame[i].bonusRewards += tempAward.bonusRewards;
				found = true;
				break;
			}
		}
		if(!found)
		{
			xPAwardsEarnedInGame.Add(tempAward);
		}

		// Give player bullet time charge
		if (timeManager != null) {
			// bulletTimeChargeBonusPerXP is a percentage of this award's XP. For example, 2
			// percent of 30 XP adds 0.6 charge.
			timeManager.ModBulletTimeCharge(bulletTimeChargeBonusPerXP * (award.xPAmountToReward + tempAward.bonusRewards) / 100.0f);
		}

		if(_displayAward)
		{
			// Writes the formatted award text into the Text on the pooled object's referenced
			// child.
			GameObject tempXPDisplayObject = uIXPDisplayPool.GetRandomObject();
			tempXPDisplayObject.transform.GetComponent<ComponentReferenceHolder>().childObject.GetComponent<Text>().text =
				FormatXpAwardString(tempAward);
		}
	}

	public XPAward GetXPAwardFromType(XPAwardsType _XPAwardsType)
	{
		for(int i = 0; i < xPAwards.Length; i++)
		{
			if(xPAwards[i].xPAwardType == _XPAwardsType)
				return xPAwards[i];
		}
		return null;
	}
	
	public DifficultyMod GetDifficultyModFromType(DifficultyModType _DifficultyModType)
	{
		for(int i = 0; i < difficultyMods.Length; i++)
		{
			if(difficultyMods[i].difficultyModType == _DifficultyModType)
				return difficultyMods[i];
		}

		return null;
	}

	public int CalculateTotalXpEarned()
	{
		int result = 0;
		for(int i = 0; i < xPAwardsEarnedInGame.Count; i++)
		{
			result += CalculateXpForAward(xPAwardsEarnedInGame[i]);
		}
		return result;
	}

	public int CalculateXpForAward(XPAwardEarned _award)
	{
		// For example, a count of 2, a base of 10 and an accumulated bonus of 40 give
		// round(20+40)=60.
		return Mathf.RoundToInt(_award.count * _award.xPAward.xPAmountToReward + _award.bonusRewards);
	}

	public string[] GetXpAwardStrings()
	{
		string[] result = new string[xPAwardsEarnedInGame.Count];
		for(int i = 0; i < xPAwardsEarnedInGame.Count; i++)
		{
			result[i] = FormatXpAwardString(xPAwardsEarnedInGame[i]);
		}

		return result;
	}

	public string FormatXpAwardString(XPAwardEarned _award)
	{
		return translator.GetText(_award.xPAward.displayName) + (_award.count > 1 ? " x " + _award.count : string.Empty) + 
			" <size=14>+ " + CalculateXpForAward(_award) + translator.GetText("xp_display") + "</size>";
	}

	public string FormatTotalXpString(int _xp)
	{
		return "<size=25>" + translator.GetText("total") + " " + _xp + 
			translator.GetText("xp_display") + "</size>";
	}

	public string FormatGrandTotalXpString(int _xp)
	{
		return "<size=25>" + translator.GetText("grand_total") + " " + _xp + 
			translator.GetText("xp_display") + "</size>";
	}

	public string FormatDifficultyModRewardString(DifficultyModType _mod, int _totalXP)
	{
		// These formatters index difficultyMods by the enum value, unlike
		// GetDifficultyModFromType, so the array order must match DifficultyModType.
		return translator.GetText(difficultyMods[(int)_mod].displayName) +
			" (" + difficultyMods[(int)_mod].percentageBonusWorth + "%) <size=14>+ " + CalculateDifficultyModXP(_mod, _totalXP) + 
			" " + translator.GetText("xp_display") + "</size>";
	}

	public string GetTranslatedDisplayName(string _DisplayName)
	{
		return translator.GetText(_DisplayName);
	}

	public int CalculateDifficultyModXP(DifficultyModType _mod, int _totalXP)
	{
		// Rounds up. For example, 15 percent of 150 gives 22.5, which becomes 23.
		return Mathf.CeilToInt(_totalXP * difficultyMods[(int)_mod].percentageBonusWorth * 0.01f);
	}

	public int GetDifficultyModXPPercent(DifficultyModType _mod)
	{
		return (int)difficultyMods[(int)_mod].percentageBonusWorth;
	}
	
	public void IncreaseXPVisual(int XP)
	{
		currentXPVisual += XP;
		// Same carry-over as IncreaseXP, but for the visual pair, and it only refreshes displays.
		if(currentXPVisual >= GetNextLevelReqXP(currentPlayerLevelVisual))
		{
			int leftoverXP = 0;
			leftoverXP = currentXPVisual-GetNextLevelReqXP(currentPlayerLevelVisual);
			currentXPVisual = 0;
			PlayerLevelUpVisual();
			IncreaseXPVisual(leftoverXP);
		}
	}
	
	public void PlayerLevelUpVisual()
	{
		currentPlayerLevelVisual++;
		RefreshAllLevelDisplays(currentPlayerLevelVisual);
		RefreshAllSkillPointsDisplays();
	}
	
	public void ResetXPAndLevelVisual()
	{
		currentXPVisual = currentXP;
		currentPlayerLevelVisual = currentPlayerLevel;
	}
	
	public void IncreaseXP(int XP)
	{
		currentXP += XP;
		// The surplus carries into the next level recursively. For example, at level 1 with 40 XP,
		// adding 70 gives 110; that passes 50 and leaves 60, which passes 57 for level 2 and
		// leaves 3 at level 3. Each step runs PlayerLevelUp. Nothing is saved here.
		if(currentXP >= GetNextLevelReqXP(currentPlayerLevel))
		{
			int leftoverXP = 0;
			leftoverXP = currentXP-GetNextLevelReqXP(currentPlayerLevel);
			currentXP = 0;
			PlayerLevelUp();
			IncreaseXP(leftoverXP);
		}
	}
	
	public void PlayerLevelUp()
	{
		currentPlayerLevel++;

		planeUnlockManager.CheckIfShouldUnlockPlane();

		// The 1 loot box and 5 skill points granted here match the figures passed to the level-up
		// screen below.
		uILootboxController.AddLootBox(1);
		
		GameSettings.Instance.CurrentSkillPoints += 5;
		GameSettings.Instance.TotalSkillPoints += 5;

		if (GoogleAnalyticsV4.instance != null) {
						GoogleAnalyticsV4.instance.LogEvent ("Pilot", "Level Up", "New Level: "+currentPlayerLevel, 0);
				}


		//Display the lvlup screen
		uILevelUpScreenController.SetIncreaseDisplayRewards(1, 5, planeUnlockManager.GetCachePlaneThatWasUnlocked());
	
	}
	
	public void SaveXPAndLevel()
	{
		GameSettings.Instance.CurrentXP = currentXP;
		GameSettings.Instance.CurrentPlayerLevel = currentPlayerLevel;
	}
	
	public int GetCurrentXP()
	{
		return currentXP;
	}

	public int GetNextLevelReqXP(int CurrentLevel)
	{
		// Level 0 needs 0 XP, and any level beyond the table uses the final requirement.
		if(CurrentLevel<xPToNextLevel.Length)
		{return xPToNextLevel[CurrentLevel]; }
		else
		{return xPToNextLevel[xPToNextLevel.Length-1]; }
	}

	public float GetPercentageProgressToNextLevel()
	{
		return GetCurrentXP() * 1f/(GetNextLevelReqXP(GetCurrentPlayerLevel())*1f);
	}

	public int GetCurrentPlayerLevel()
	{
		return currentPlayerLevel;
	}
	
	public void RefreshAllLevelDisplays(int LevelToDisplay)
	{
		
		// The list is found on first use, because Start refreshes the level displays before it
		// searches for any displays itself.
		if(uIPilotUpgradeLevelDisplay==null)
			uIPilotUpgradeLevelDisplay = FindObjectsOfType<UIPilotUpgradeLevelDisplay>();
		for(int i = 0; i < uIPilotUpgradeLevelDisplay.Length; ++i)
			uIPilotUpgradeLevelDisplay[i].Refresh(LevelToDisplay);
	}

	public void RefreshAllSkillPointsDisplays()
	{
		
		if(uIPilotUpgradeSkillPointsDisplay==null)
			uIPilotUpgradeSkillPointsDisplay = FindObjectsOfType<UIPilotUpgradeSkillPointsDisplay>();
		for(int i = 0; i < uIPilotUpgradeSkillPointsDisplay.Length; ++i)
			uIPilotUpgradeSkillPointsDisplay[i].Refresh();
	}
	
	public void CheatPlayerXP()
	{
		// Adds the XP through the normal level-up path, so every level gained also grants its
		// rewards, and then saves.
		IncreaseXP(350000);
		SaveXPAndLevel();
	}

	public void CheatPlayerLootBoxes()
	{
		uILootboxController.AddLootBox (100);
		SaveXPAndLevel();
	}

	public void AIDiffcultyToXPAward(AIDifficulty aIDifficulty)
	{
		// Each kill gives a level-scaled Level1Kill award and also extends the multi-kill streak.
		AddXPAwardEarned(XPAwardsType.Level1Kill, true, aIDifficulty);
		ReportMuiltKill(aIDifficulty);
	}

	public void InitStartingLevel()
	{
		// Only the level is reset; currentXP keeps its value when it is saved.
		currentPlayerLevel = 1;
		SaveXPAndLevel();
	}

}
