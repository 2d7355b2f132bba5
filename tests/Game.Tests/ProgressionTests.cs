/*
 * Drives the game through its menu and missions on a test host and checks how player progress is
 * kept. It covers mission states in the secure save, XP and level-ups with their rewards, plane
 * unlocks by pilot level, skill points and their effect on the player's plane, and the daily login
 * reward. Each test seeds saved values through SecurePlayerPrefs or PlayerPrefs before Play.Menu
 * or Play.Mission, because loading reads them. It then reads results from the singleton managers,
 * the UI and the reloaded store. EngineHost runs frames and resets the world between starts, and
 * many tests finish by checking that no game script threw. Helpers at the end collect popup texts,
 * seed the daily-reward state and shoot down enemies until a mission ends.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Campaign progress, XP, level-ups, plane unlocks, pilot skills, daily reward.</summary>
public class ProgressionTests : GameTest
{
    const string SetUpFlag = "progress_new_save_set_up"; // GameSettings: new-save set-up done (all three bits)

    // ------------------------------------------------------------------ campaign progress loaded

    [Fact]
    public void SavedMissionStatesAreLoadedAndRepaired()
    {
        SecurePlayerPrefs.SetInt(SetUpFlag, 7);    // an old save: no new-save set-up runs
        // Mission keys are "Level" plus the mission number plus the side letter, and each holds a
        // MissionState as an int. The seed leaves gaps for the loader to repair: B2 is only
        // unlocked while B3 is open, B3 holds the buffer value, and G1 has no key at all.
        SecurePlayerPrefs.SetInt("Level1B", (int)MissionState.FINISHED);
        SecurePlayerPrefs.SetInt("Level2B", (int)MissionState.UNLOCKED);
        SecurePlayerPrefs.SetInt("Level3B", (int)MissionState.COMPATIBILITY_BUFFER);
        SecurePlayerPrefs.SetInt("Level2G", (int)MissionState.UNLOCKED); // mission 1 G missing (LOCKED)
        // Saved before the menu loads, since loading reads the stored values.
        SecurePlayerPrefs.Save();

        Play.Menu();
        LevelManager levels = LevelManager.Instance;
        Assert.Equal(MissionState.FINISHED, levels.GetMissionState(1, true));
        Assert.Equal(MissionState.FINISHED, levels.GetMissionState(2, true));  // back-filled: mission 3 is open
        Assert.Equal(MissionState.UNLOCKED, levels.GetMissionState(3, true));  // compatibility buffer
        // Missions beyond the highest open one stay locked.
        Assert.Equal(MissionState.LOCKED, levels.GetMissionState(4, true));
        Assert.Equal(MissionState.UNLOCKED, levels.GetMissionState(1, false)); // mission 1 always open
        Assert.Equal(MissionState.UNLOCKED, levels.GetMissionState(2, false)); // next is locked: not back-filled
        Assert.Equal(MissionState.LOCKED, levels.GetMissionState(25, false));
        // Finished missions of both sides are counted: B1 and B2 here, none on side G.
        Assert.Equal(2, levels.HowManyLevelsPlayerCompleted());

        // Re-reading the store makes the next asserts check what the loader wrote back, not only
        // what it holds in memory.
        SecurePlayerPrefs.GetInstance().Reload(); // the repairs are saved
        Assert.Equal((int)MissionState.FINISHED, SecurePlayerPrefs.GetInt("Level2B"));
        Assert.Equal((int)MissionState.UNLOCKED, SecurePlayerPrefs.GetInt("Level3B"));
        Assert.Equal((int)MissionState.UNLOCKED, SecurePlayerPrefs.GetInt("Level1G"));
        // The host collects exceptions raised by game scripts during the run; an empty list means
        // none threw.
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ won mission saved

    [Fact]
    public void AWonMissionIsFinishedAndTheNextOneUnlocked()
    {
        Play.Mission("B", 1);
        // Victory needs every enemy down; the helper gives up after 3000 frames or on a game over.
        KillEnemiesUntilTheMissionEnds();
        Assert.Equal("Victory", UIManager.Instance.currentState);

        Assert.Equal(MissionState.FINISHED, LevelManager.Instance.GetMissionState(1, true));
        Assert.Equal(MissionState.UNLOCKED, LevelManager.Instance.GetMissionState(2, true));
        // Winning on one side leaves the other side's states as they were; G1 counts as unlocked
        // only because mission 1 always does.
        Assert.Equal(MissionState.UNLOCKED, LevelManager.Instance.GetMissionState(1, false));
        Assert.Equal(1, LevelManager.Instance.HowManyLevelsPlayerCompleted());
        SecurePlayerPrefs.GetInstance().Reload();
        Assert.Equal((int)MissionState.FINISHED, SecurePlayerPrefs.GetInt("Level1B"));
        Assert.Equal((int)MissionState.UNLOCKED, SecurePlayerPrefs.GetInt("Level2B"));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void WinningAMissionUnlocksOnlyALockedNextOne()
    {
        Play.Menu();
        LevelManager levels = LevelManager.Instance;
        // SetLevelCompleted marks the mission picked in the menu, here G25, without flying it.
        MenuActions.PickMission("G", 25);
        levels.SetLevelCompleted();
        Assert.Equal(MissionState.FINISHED, levels.GetMissionState(25, false));
        Assert.Equal(MissionState.LOCKED, levels.GetMissionState(25, true));
        // No key is written for a mission number past 25, and the same number on side B stays
        // locked.
        Assert.False(SecurePlayerPrefs.HasKey("Level26G"));
        Assert.Equal(1, levels.HowManyLevelsPlayerCompleted());
        // B1 won again after B2 was won: B2 stays finished
        levels.SetMissionState(2, true, MissionState.FINISHED);
        MenuActions.PickMission("B", 1);
        levels.SetLevelCompleted();
        Assert.Equal(MissionState.FINISHED, levels.GetMissionState(2, true));
        // Three are finished: G25, B2 and B1.
        Assert.Equal(3, levels.HowManyLevelsPlayerCompleted());
    }

    // ------------------------------------------------------------------ pilot XP and level-ups

    [Fact]
    public void XPCarriesOverLevelsAndEachLevelUpRewards()
    {
        Play.Menu();
        ExperienceManager xp = ExperienceManager.Instance;
        Assert.Equal(1, xp.currentPlayerLevel);
        Assert.Equal(50, xp.GetNextLevelReqXP(1));
        Assert.Equal(57, xp.GetNextLevelReqXP(2));      // x1.14 per level
        // 57 × 1.14 = 64.98, so 65.
        Assert.Equal(65, xp.GetNextLevelReqXP(3));
        Assert.Equal(xp.xPToNextLevel[xp.xPToNextLevel.Length - 1], xp.GetNextLevelReqXP(500)); // past the table: last step

        xp.IncreaseXP(40);                             // below the step: no level-up
        Assert.Equal(1, xp.currentPlayerLevel);
        // 77 more makes 117 XP in all: 50 takes level 1 to 2, 57 takes level 2 to 3, and 10 is
        // carried into level 3.
        xp.IncreaseXP(50 - 40 + 57 + 10);              // two levels at once, 10 left over
        // Writes the level and XP into GameSettings, which the next asserts read.
        xp.SaveXPAndLevel();

        Assert.Equal(3, xp.currentPlayerLevel);
        Assert.Equal(10, xp.currentXP);
        Assert.Equal(3, GameSettings.Instance.CurrentPlayerLevel);
        Assert.Equal(10, GameSettings.Instance.CurrentXP);
        // Each level-up gives one loot box and 5 skill points, so two level-ups give 2 boxes and
        // 10 points.
        Assert.Equal(2, GameSettings.Instance.LootboxCount);
        Assert.Equal(10, GameSettings.Instance.CurrentSkillPoints);
        Assert.Equal(10, GameSettings.Instance.TotalSkillPoints);
        // One analytics "Level Up" event is sent per level gained.
        Assert.Equal(2, System.Linq.Enumerable.Count(GoogleAnalyticsV4.Calls, c => c.Action == "Level Up"));

        // Each level-up unlocked a plane of its level (none at 2, Sopwith Pup at 3)
        PlaneUnlockManager unlocks = PlaneUnlockManager.Instance;
        Assert.True(unlocks.IsPlaneJustUnlock(PlaneModelType.SOPWITH_PUP));
        // The cache holds the plane unlocked by the last unlock check, and NONE when that check
        // unlocked nothing.
        Assert.Equal(PlaneModelType.SOPWITH_PUP, unlocks.GetCachePlaneThatWasUnlocked());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ XP awards in a mission

    [Fact]
    public void KillsEarnXPByDifficultyAndAStreakAddsAMultiKill()
    {
        PlayerPrefs.SetInt("seenTutorials", -1);        // a player who has seen every tip: time runs on
        Play.Mission("B", 1);
        // Two frames let the mission spawn its first enemies.
        EngineHost.RunFrames(2);
        ExperienceManager xp = ExperienceManager.Instance;
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        // Copied to an array, since kills may change the active list.
        AIPlaneEntity[] enemies = PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY).ToArray();
        Assert.True(enemies.Length >= 2);
        int bonus = 0;
        // Each kill popup starts with the translated award name.
        string name = LanguageManager.Instance.GetTranslation("level1kill");
        for (int i = 0; i < 2; i++)                      // two kills by the player, in the same second
        {
            // The per-kill bonus comes from the AI's difficulty: round(10 × (value + 1)) − 10. An
            // enum value of 0 adds 0 and a value of 2 adds 20, and the popup shows the base 10
            // plus this bonus.
            int own = Mathf.RoundToInt(10 * ((int)enemies[i].difficulty + 1)) - 10;
            bonus += own;
            // The damage is far above any health and is credited to the player plane, so it counts
            // as the player's kill.
            enemies[i].GetComponent<HealthController>().Damage(10000, player, enemies[i].transform.position, Vector3.up, 0f, true, false);
            Assert.Contains(PopupTexts(), t => t.StartsWith(name + " <size=14>+ " + (10 + own)));  // the pooled "+XP" popup
        }

        ExperienceManager.XPAwardEarned kills = xp.xPAwardsEarnedInGame.Find(a => a.xPAward.xPAwardType == ExperienceManager.XPAwardsType.Level1Kill);
        Assert.Equal(2, kills.count);
        Assert.Equal(bonus, kills.bonusRewards);
        // 10 per kill for two kills, plus the summed difficulty bonuses.
        Assert.Equal(20 + bonus, xp.CalculateXpForAward(kills));

        // The streak closes after muiltKillDuration without another kill: a double kill
        for (int i = 0; i < 1000 && xp.xPAwardsEarnedInGame.Find(a => a.xPAward.xPAwardType == ExperienceManager.XPAwardsType.DoubleKill) == null; i++)
            EngineHost.RunFrame();
        // The loop runs up to 1000 frames waiting for the streak to close; only the award's
        // presence is checked, not its XP.
        Assert.NotNull(xp.xPAwardsEarnedInGame.Find(a => a.xPAward.xPAwardType == ExperienceManager.XPAwardsType.DoubleKill));

        // An award without a popup, and one with no AI level (bonus 0)
        xp.AddXPAwardEarned(ExperienceManager.XPAwardsType.AllyHome, false, AIDifficulty.LEVEL_5, false);
        Assert.DoesNotContain(PopupTexts(), t => t.StartsWith(LanguageManager.Instance.GetTranslation("allyhome")));
        // AllyHome counts 25 XP here with no bonus, even though LEVEL_5 is passed as the
        // difficulty.
        Assert.Equal(25, xp.CalculateXpForAward(xp.xPAwardsEarnedInGame.Find(a => a.xPAward.xPAwardType == ExperienceManager.XPAwardsType.AllyHome)));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ level-up popup

    [Fact]
    public void LevelUpPopupShowsTheRewardsOnceAndCloses()
    {
        Play.Menu();
        UILevelUpScreenController popup = UILevelUpScreenController.Instance;
        popup.ShowLevelUpScreen();                     // no level-up yet: nothing shows
        Assert.False(popup.gameObject.activeSelf);

        // 107 XP = 50 + 57, exactly two steps, so the player reaches level 3 with 0 XP left.
        ExperienceManager.Instance.IncreaseXP(50 + 57);  // levels 2 and 3
        popup.ShowLevelUpScreen();
        Assert.True(popup.gameObject.activeSelf);
        Assert.Equal("LevelUp_Intro", popup.animator.GetPlayingState(0));
        // The popup totals the rewards of both level-ups: 2 boxes and 10 points.
        Assert.Equal("x2", popup.lootBoxRewardText.text);
        Assert.Equal("10", popup.skillRewardText.text);
        Assert.True(popup.planeUnlockedObject.activeSelf);
        Assert.Equal("Sopwith Pup", popup.planeUnlockedText.text);
        Assert.Equal("3", popup.uIPilotUpgradeLevelDisplayIcon.levelDisplay.text);

        // 65 is exactly the level 3 step; the popup now shows only this one level's rewards.
        ExperienceManager.Instance.IncreaseXP(65);       // level 4: the other level-3 plane comes now
        popup.ShowLevelUpScreen();
        Assert.Equal("x1", popup.lootBoxRewardText.text);
        Assert.Equal("5", popup.skillRewardText.text);
        // Only one plane unlocks per check, so the second level-3 plane arrives with the level-4
        // level-up.
        Assert.Equal("Halberstadt D.II", popup.planeUnlockedText.text);
        // 74 is the level 4 step (65 × 1.14 = 74.1).
        ExperienceManager.Instance.IncreaseXP(74);       // level 5: no plane due
        popup.ShowLevelUpScreen();
        Assert.False(popup.planeUnlockedObject.activeSelf);

        // Continue closes the popup by playing its outro animation.
        GameObject.Find("Continue").GetComponent<Button>().Click();
        Assert.Equal("LevelUp_Outro", popup.animator.GetPlayingState(0));
    }

    // ------------------------------------------------------------------ pilot level display

    [Fact]
    public void PilotLevelRankAndXPBarFollowTheLevel()
    {
        Play.Menu();
        ExperienceManager xp = ExperienceManager.Instance;
        // 266 XP: the four steps 50, 57, 65 and 74 reach level 5, and 20 are left over.
        xp.IncreaseXP(50 + 57 + 65 + 74 + 20);         // level 5 with 20 XP
        xp.RefreshAllLevelDisplays(xp.currentPlayerLevel);

        UIPilotUpgradeLevelDisplayIcon rank = UnityEngine.Object.FindObjectOfType<UIPilotUpgradeLevelDisplay>().uIPilotUpgradeLevelDisplayIcon;
        Assert.Equal("5", rank.levelDisplay.text);
        // iconLevelTypes[1] is used at level 5 and [0] at level 4, so the rank icon changes
        // between these two levels.
        Assert.Same(rank.iconLevelTypes[1].iconSprite, rank.iconDisplay.sprite); // the rank from level 5
        rank.Refresh(4);
        Assert.Same(rank.iconLevelTypes[0].iconSprite, rank.iconDisplay.sprite);

        GameObject.Find("Pilot").GetComponent<Button>().Click();  // the pilot screen
        EngineHost.RunFrames(1);
        UIPilotUpgradeLevelBar bar = UnityEngine.Object.FindObjectOfType<UIPilotUpgradeLevelBar>();
        Assert.Equal("5", bar.PlayerLevelCurrent.text);
        Assert.Equal("6", bar.PlayerLevelNext.text);
        int required = xp.GetNextLevelReqXP(5);
        Assert.Equal("20/" + required, bar.xPTotalEarned.text);
        // The bar fills by the share of the current step already earned, checked to 4 decimals.
        Assert.Equal(20f / required, bar.PlayerLevelProgressBar.fillAmount, 4);
    }

    // ------------------------------------------------------------------ planes unlock by pilot level

    [Fact]
    public void PlanesUnlockAtTheirPilotLevel()
    {
        Play.Menu();
        PlaneUnlockManager unlocks = PlaneUnlockManager.Instance;
        Assert.True(unlocks.IsPlaneUnlocked(PlaneModelType.SOPWITH_STRUTTER));   // starting planes on a new save
        Assert.True(unlocks.IsPlaneUnlocked(PlaneModelType.FOKKER_III));
        Assert.True(unlocks.IsPlaneTotallyLocked(PlaneModelType.SOPWITH_PUP));
        Assert.Equal(3, unlocks.GetLevelRequiredForPlane(PlaneModelType.SOPWITH_PUP));
        Assert.Equal(0, unlocks.GetLevelRequiredForPlane(PlaneModelType.SOPWITH_STRUTTER)); // not in the list

        Assert.False(unlocks.CheckIfShouldUnlockPlane());                       // level 1: nothing due
        Assert.Equal(PlaneModelType.NONE, unlocks.GetCachePlaneThatWasUnlocked());

        // The level field is set directly, so only the unlock checks below act on it.
        ExperienceManager.Instance.currentPlayerLevel = 3;                       // two planes due at once:
        Assert.True(unlocks.CheckIfShouldUnlockPlane());                        // only the first one per check
        Assert.True(unlocks.IsPlaneJustUnlock(PlaneModelType.SOPWITH_PUP));
        Assert.True(unlocks.IsPlaneTotallyLocked(PlaneModelType.HALBERSTADT_D_II));
        // Each unlock saves the new plane as its side's last used plane, so that side's hangar
        // opens on it.
        Assert.Equal("SOPWITH_PUP", PlayerPrefs.GetString("LastBPlaneUsed"));
        Assert.True(unlocks.CheckIfShouldUnlockPlane());                        // the German level-3 plane
        Assert.Equal(PlaneModelType.HALBERSTADT_D_II, unlocks.GetCachePlaneThatWasUnlocked());
        Assert.Equal("HALBERSTADT_D_II", PlayerPrefs.GetString("LastGPlaneUsed"));
        Assert.False(unlocks.CheckIfShouldUnlockPlane());
        Assert.Equal(PlaneModelType.NONE, unlocks.GetCachePlaneThatWasUnlocked());

        // The hangar shows the new plane: it becomes owned, with the unlock animation
        MenuActions.PickMission("B", 1);
        EngineHost.RunFrames(1);
        Assert.Equal(PlaneModelType.SOPWITH_PUP, MenuScene.Last.hangar.GetCurrentPlane());
        Assert.True(unlocks.IsPlaneUnlocked(PlaneModelType.SOPWITH_PUP));
        Assert.Equal("UnlockNewPlane", MenuScene.Last.hangar.uIAnimator.GetPlayingState(1));
        Assert.True(unlocks.IsPlaneJustUnlock(PlaneModelType.HALBERSTADT_D_II));
    }

    // ------------------------------------------------------------------ spend skill points, respec

    [Fact]
    public void SkillPointsAreSpentOnUpgradesAndGivenBackByRespec()
    {
        Play.Menu();
        ExperienceManager.Instance.IncreaseXP(50);     // level 2: 5 points
        GameObject.Find("Pilot").GetComponent<Button>().Click();
        EngineHost.RunFrames(1);
        UIPilotUpgradeController pilot = UnityEngine.Object.FindObjectOfType<UIPilotUpgradeController>();
        // Bars are indexed by the PilotSkillType value.
        UIPilotUpgradeBar luck = pilot.upgradeBars[(int)PilotSkillType.LUCK];
        UIPilotUpgradeBar clip = pilot.upgradeBars[(int)PilotSkillType.CLIP_SIZE];
        Assert.Equal("5", pilot.skillPointText.text);
        Assert.False(pilot.respecButton.interactable);  // nothing spent yet

        Assert.True(luck.upgradeButton.Click());        // price 1
        Assert.True(luck.upgradeButton.Click());        // price 2
        Assert.Equal(2, GameSettings.Instance.GetPilotSkillLevel(PilotSkillType.LUCK));
        // 1 + 2 = 3 of the 5 points are spent.
        Assert.Equal(2, GameSettings.Instance.CurrentSkillPoints);
        Assert.Equal("2", pilot.skillPointText.text);
        Assert.Equal("3", luck.priceOfUpgradeText.text);
        Assert.False(luck.upgradeButton.interactable);  // 3 costs more than the 2 left
        Assert.True(clip.upgradeButton.interactable);
        Assert.True(pilot.respecButton.interactable);
        // Back returns to the main menu, where the Pilot button carries a skill-point badge.
        Assert.True(Array.Find(pilot.GetComponentsInChildren<Button>(), b => b.name == "Back").Click());
        EngineHost.RunFrames(1);
        UIPilotUpgradeSkillPointsDisplay badge = UnityEngine.Object.FindObjectOfType<UIPilotUpgradeSkillPointsDisplay>();
        Assert.Equal("2", badge.skillPointDisplay.text);   // the main menu's Pilot button
        GameObject.Find("Pilot").GetComponent<Button>().Click();
        EngineHost.RunFrames(1);

        // Calling SpendUpgrade directly still checks the price: 3 against 2 points.
        luck.SpendUpgrade();                            // unaffordable: nothing happens
        Assert.Equal(2, GameSettings.Instance.GetPilotSkillLevel(PilotSkillType.LUCK));
        Assert.Equal(2, GameSettings.Instance.CurrentSkillPoints);

        Assert.True(pilot.respecButton.Click());
        // Respec refunds all 3 spent points and sets the skill back to 0.
        Assert.Equal(5, GameSettings.Instance.CurrentSkillPoints);
        Assert.Equal(0, GameSettings.Instance.GetPilotSkillLevel(PilotSkillType.LUCK));
        Assert.True(luck.upgradeButton.interactable);
        Assert.False(pilot.respecButton.interactable);
    }

    [Fact]
    public void SkillAtItsCapShowsTheStarAndCostsNothing()
    {
        Play.Menu();
        // 15 = 1 + 2 + 3 + 4 + 5, exactly enough to raise one skill from 0 to its cap of 5.
        GameSettings.Instance.TotalSkillPoints = GameSettings.Instance.CurrentSkillPoints = 15;
        GameObject.Find("Pilot").GetComponent<Button>().Click();
        EngineHost.RunFrames(1);
        UIPilotUpgradeController pilot = UnityEngine.Object.FindObjectOfType<UIPilotUpgradeController>();
        UIPilotUpgradeBar regen = pilot.upgradeBars[(int)PilotSkillType.HEALTH_REGEN];
        for (int i = 0; i < 5; i++)
            Assert.True(regen.upgradeButton.Click());   // 1+2+3+4+5
        Assert.Equal(5, GameSettings.Instance.GetPilotSkillLevel(PilotSkillType.HEALTH_REGEN));
        Assert.Equal(0, GameSettings.Instance.CurrentSkillPoints);
        // At the cap the button is off, the price text is hidden and the star is shown in its
        // place.
        Assert.False(regen.upgradeButton.interactable);
        Assert.False(regen.priceOfUpgradeText.enabled);
        Assert.True(regen.priceUpgradeCompleteStarImage.enabled);
        Assert.Equal("3/s", regen.currentSkillpointText.text); // the top of healthRegenBounds
        Assert.True(Array.Find(pilot.GetComponentsInChildren<Button>(), b => b.name == "Back").Click());
        EngineHost.RunFrames(1);
        // With 0 points no upgrade is affordable, so the badge image is hidden.
        Assert.False(UnityEngine.Object.FindObjectOfType<UIPilotUpgradeSkillPointsDisplay>().imageToHide.enabled); // nothing affordable
    }

    // ------------------------------------------------------------------ pilot skills take effect

    [Fact]
    public void PilotSkillsShapeThePlayersPlane()
    {
        // Saved before the mission starts, so the player's plane is built with these levels.
        GameSettings.Instance.SetPilotSkillLevel(PilotSkillType.CLIP_SIZE, 5);       // of 5
        GameSettings.Instance.SetPilotSkillLevel(PilotSkillType.WEAPON_SPEED, 0);
        GameSettings.Instance.SetPilotSkillLevel(PilotSkillType.HEALTH_REGEN, 2);
        GameSettings.Instance.SetPilotSkillLevel(PilotSkillType.LUCK, 5);
        Play.Mission("G", 1);

        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        PlaneShootingController shooting = player.GetComponent<PlaneShootingController>();
        Assert.NotEmpty(shooting.weapons);
        foreach (var weapon in shooting.weapons)
        {
            Assert.Equal(80, weapon.clipSize);                 // weaponClipSizeBounds.y
            Assert.Equal(1f / 6f, weapon.timeBetweenBullets, 4);  // 1 / weaponSpeedBounds.x
            Assert.Equal(0.2f, weapon.criticalShotChance, 4);
            Assert.Equal(0.8f, weapon.accuracy, 4);            // 1 - 20/100 at accuracy level 0
            Assert.Equal(2f, weapon.reloadDuration);
        }
        HealthController health = player.GetComponent<HealthController>();
        // Regen level 2 of 5 lerps from 0.5 to 3 per second: 0.5 + 2.5 × 0.4 = 1.5.
        Assert.Equal(0.5f + (3f - 0.5f) * 2f / 5f, health.healIncreaseRate, 4);
        // The raw stats table is indexed by the plane enum value minus one; the player on side G
        // flies FOKKER_III here.
        PlaneStats fokker = PlaneManager.Instance.GetRawStats().data[(int)PlaneModelType.FOKKER_III - 1];
        // Starting health lerps from 60 to 140 by the plane's durability and is rounded.
        Assert.Equal(Mathf.RoundToInt(Mathf.Lerp(60, 140, fokker.durability)), health.startingHealth);
        Assert.Equal(0.5f, player.GetComponent<PlaneSpeedController>().SpeedMod);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ daily login reward

    [Fact]
    public void NextDayLoginGivesTheDaysRewardAfterLoading()
    {
        SetLastDailyReward(DateTime.Now.AddDays(-1), 1);  // day 1 claimed yesterday; day 2 is a loot box
        Play.Menu();
        // The streak counter moves from 1 to 2, and day 2's single box is added.
        Assert.Equal(2, SecurePlayerPrefs.GetInt("currentDailyRewardCount"));
        Assert.Equal(1, GameSettings.Instance.LootboxCount);
        // The saved day becomes today, in the same long-date format, so another start on the same
        // day gives nothing.
        Assert.Equal(DateTime.Now.ToLongDateString(), SecurePlayerPrefs.GetString("DailyRewardsUnlockDay"));
        Assert.Equal("Menu", UIManager.Instance.currentState); // the window was shown and closed

        SetLastDailyReward(DateTime.Now.AddDays(-1), 6);  // the last day's start closes before the loading screen goes
        // The first start is cut short: the menu scene loads, runs one frame, and then the world
        // is reset.
        EngineHost.ResetWorld();
        Scenes.RegisterAll();
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.MenuIndex);
        EngineHost.RunFrames(1);
        EngineHost.ResetWorld();
        Play.Menu();                                      // started again: day 7's 3 boxes, then the streak restarts
        Assert.Equal(0, SecurePlayerPrefs.GetInt("currentDailyRewardCount"));
        // The 1 box from day 2 above plus day 7's 3 boxes.
        Assert.Equal(1 + 3, GameSettings.Instance.LootboxCount);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void DailyRewardGivesXPOnDayOneRestartsAfterMissedDaysAndWaitsOnTheSameDay()
    {
        SetLastDailyReward(DateTime.Now.AddDays(-1), 0);  // day 1: 50 XP, a whole level
        Play.Menu();
        Assert.Equal(1, SecurePlayerPrefs.GetInt("currentDailyRewardCount"));
        // 50 XP is exactly the level 1 step, so the player is at level 2 with 0 XP.
        Assert.Equal(2, GameSettings.Instance.CurrentPlayerLevel);
        Assert.Equal(0, GameSettings.Instance.CurrentXP);

        EngineHost.ResetWorld();                          // next start, the same day: nothing more
        Play.Menu();
        Assert.Equal(1, SecurePlayerPrefs.GetInt("currentDailyRewardCount"));
        Assert.Equal(2, GameSettings.Instance.CurrentPlayerLevel);
        Assert.False(UIDailyRewardSystem.GetShowWindow());

        // Three days since the last claim breaks the streak.
        SetLastDailyReward(DateTime.Now.AddDays(-3), 4);  // days missed: the streak starts again, no reward
        EngineHost.ResetWorld();
        Play.Menu();
        Assert.Equal(0, SecurePlayerPrefs.GetInt("currentDailyRewardCount"));
        // The one box left is the level-up box from day 1.
        Assert.Equal(0, GameSettings.Instance.LootboxCount - 1); // only the level-up box of day 1
        // The window still shows, now for the restarted streak.
        Assert.True(UIDailyRewardSystem.GetShowWindow());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ kit

    static System.Collections.Generic.List<string> PopupTexts()
    {
        System.Collections.Generic.List<string> texts = new System.Collections.Generic.List<string>();
        // Reads the child Text of every ComponentReferenceHolder, which is how the pooled popups
        // carry their text.
        foreach (ComponentReferenceHolder holder in UnityEngine.Object.FindObjectsOfType<ComponentReferenceHolder>())
        {
            Text text = holder.childObject.GetComponent<Text>();
            // Holders whose child has no Text are skipped.
            if (text != null)
                texts.Add(text.text);
        }
        return texts;
    }

    static void SetLastDailyReward(DateTime day, int count)
    {
        // Stored as a long date string, the same format the daily-reward tests compare against.
        SecurePlayerPrefs.SetString("DailyRewardsUnlockDay", day.ToLongDateString());
        SecurePlayerPrefs.SetInt("currentDailyRewardCount", count);
        // Saved so that the next menu load reads these values.
        SecurePlayerPrefs.Save();
    }

    /// <summary>The player shoots down every enemy (one burst each) until the victory screen.</summary>
    static void KillEnemiesUntilTheMissionEnds()
    {
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        // An enemy seen for the first time is only recorded; it is shot from its second frame on,
        // after it has been active for at least one frame.
        System.Collections.Generic.HashSet<AIPlaneEntity> seen = new System.Collections.Generic.HashSet<AIPlaneEntity>();
        // Stops at victory, at game over, or after 3000 frames.
        for (int i = 0; i < 3000 && UIManager.Instance.currentState != "Victory" && UIManager.Instance.currentState != "GameOver"; i++)
        {
            // Copied with ToArray, since kills change the active list while it is being walked.
            foreach (AIPlaneEntity enemy in PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY).ToArray())
            {
                HealthController health = enemy.GetComponent<HealthController>();
                // HashSet.Add returns false for an enemy that was already seen.
                if (!seen.Add(enemy) && health.IsAlive())   // flying since the last frame at least
                    health.Damage(10000, player, enemy.transform.position, Vector3.up, 0f, true, false);
            }
            EngineHost.RunFrame();
        }
    }
}
