using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Mission set-up, waves, air combat and escort rules, victory, results, game over, pause.</summary>
public class MissionTests : GameTest
{
    // ------------------------------------------------------------------ set-up, models, wave 0

    [Fact]
    public void SetUpPlacesTheLoadedPlayerHidesTheMarkersAndSpawnsWaveZero()
    {
        StartMission("B", 1);
        MissionManager mission = MissionManager.Instance;
        PlaneManager planes = PlaneManager.Instance;
        GameObject player = planes.GetPlayerPlane();
        Assert.Equal(MissionType.AIR_COMBAT, mission.GetMissionType());
        Assert.Equal(LanguageManager.Instance.GetTranslation("eliminate_enemy_planes"), CoreScene.Last.notification.label.text);

        // The player on its marker's line (flown a little since); markers hidden; wave 0 flying, wave 1 waiting
        DevPlane[] markers = mission.devPlanes;
        // The nine markers are the player, three enemies and three allies in wave 0, and two
        // enemies in wave 1.
        Assert.Equal(9, markers.Length);
        DevPlane playerMarker = markers.Single(m => m.isPlayer);
        Assert.InRange(player.transform.position.x, -20f, 20f);
        Assert.InRange(player.transform.position.z, playerMarker.transform.position.z, playerMarker.transform.position.z + 400f);
        Assert.All(markers, m => Assert.False(m.gameObject.activeSelf));
        foreach (DevPlane m in markers.Where(m => !m.isPlayer))
            Assert.Equal(m.waveNum == 0, m.GetPlaneItHasSpawned() != null);

        // Player: the hangar's plane, parented, engine sound, guns on the player's layer, no sticky aim on itself
        PlaneModelLoader loader = player.GetComponent<PlaneModelLoader>();
        PlaneModel model = loader.lastObjectLoaded.GetComponent<PlaneModel>();
        Assert.Equal(CachePlayerSelection.GetPlaneModelTypeSelection(), loader.planeModel);
        Assert.Same(loader.displayParent, model.transform.parent);
        Assert.Same(model.engineClip, player.GetComponent<PlaneAudioController>().engineSource.clip);
        Assert.All(model.collisionControllers, c => Assert.True(c.isPlayer));
        Assert.All(model.shootingControllers, c => Assert.Equal(24, c.gameObject.layer));
        Assert.False(model.stickyAimCollider.activeSelf);
        // The camera follows the first shooting controller, not the plane root.
        Assert.Same(model.shootingControllers[0].transform, planes.GetPlayerFollowTransform());

        // AI: marker's model, difficulty and side; enemies sticky-aimed on layer 26 and shoot at 24, allies the reverse
        foreach (DevPlane m in markers.Where(m => m.waveNum == 0 && !m.isPlayer))
        {
            AIPlaneEntity ai = m.GetPlaneItHasSpawned().GetComponent<AIPlaneEntity>();
            PlaneModelLoader aiLoader = ai.GetComponent<PlaneModelLoader>();
            PlaneModel aiModel = aiLoader.lastObjectLoaded.GetComponent<PlaneModel>();
            bool enemy = m.aiPlaneType == AIPlaneType.ENEMY;
            Assert.Equal(m.planeModelType, aiLoader.planeModel);
            Assert.Equal(m.difficulty, ai.difficulty);
            Assert.Equal(m.aiPlaneType, ai.planeType);
            Assert.False(ai.isAce || ai.isEscortPlane);
            Assert.Contains(ai, planes.GetActivePlanesOfType(m.aiPlaneType));
            Assert.Same(aiModel.collisionControllers, ai.crashColliders);
            Assert.All(aiModel.collisionControllers, c => Assert.Equal(m.aiPlaneType, c.planeType));
            Assert.Equal(enemy, aiModel.stickyAimCollider.activeSelf);
            Assert.Same(ai, aiModel.stickyAimCollider.GetComponent<PlaneStickyAimCollisionController>().aiController);
            Assert.All(aiModel.shootingControllers, c => Assert.Equal(enemy ? 26 : 24, c.gameObject.layer));
            // A mask of one layer is that layer's bit, so layer 24 gives 1 << 24 = 16777216 and
            // layer 26 gives 67108864.
            Assert.Equal(LayerMask.GetMask(LayerMask.LayerToName(enemy ? 24 : 26)), ai.GetComponent<PlaneShootingController>().shootingLayer.value);
        }
        AICountControllerView counts = UnityEngine.Object.FindObjectOfType<AICountControllerView>();
        Assert.Equal("3", counts.enemyCount.text);
        Assert.Equal("3", counts.allyCount.text);

        // Unload: the model goes back to its pool and is handed out again; a plane without a model type loads nothing
        AIPlaneEntity first = planes.GetActivePlanesOfType(AIPlaneType.ENEMY)[0];
        PlaneModelLoader firstLoader = first.GetComponent<PlaneModelLoader>();
        GameObject firstModel = firstLoader.lastObjectLoaded;
        PlaneModelType firstType = firstLoader.planeModel;
        // Unloading returns the model to its pool and resets the model type to NONE.
        firstLoader.UnloadModel();
        Assert.Equal(PlaneModelType.NONE, firstLoader.planeModel);
        Assert.False(firstModel.activeSelf);             // back under its pool, switched off
        Assert.NotSame(firstLoader.displayParent, firstModel.transform.parent);
        firstLoader.UnloadModel();                       // twice: nothing more to return
        // NONE loads nothing, so the loader keeps its last reference and the pooled model stays
        // switched off.
        firstLoader.LoadModel(PlaneModelType.NONE, true, true);
        Assert.Same(firstModel, firstLoader.lastObjectLoaded);
        Assert.False(firstModel.activeSelf);
        firstLoader.LoadModel(firstType, true, true);
        Assert.Same(firstModel, firstLoader.lastObjectLoaded);
        Assert.True(firstModel.activeSelf);
        Assert.Same(firstLoader.displayParent, firstModel.transform.parent);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void WithLeadshotAnEnemysHitCollidersLeadItAndKeepTheirSizeOnReload()
    {
        // The mod is set before the mission starts so the models spawned in wave 0 already carry
        // it.
        GameSettings.Instance.SetDifficultyModActive(DifficultyModType.Leadshot, true);   // tapped on the Difficulty page
        StartMission("B", 1);
        AIPlaneEntity enemy = PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY)[0];
        PlaneModelLoader loader = enemy.GetComponent<PlaneModelLoader>();
        PlaneModel model = loader.lastObjectLoaded.GetComponent<PlaneModel>();
        Transform shot = model.shootingControllers[0].transform, prop = model.propObjectTarget[0];
        // Thirty frames let the enemy build up speed, so the lead is long enough to tell apart
        // from the prop position.
        EngineHost.RunFrames(30);
        // The model stays on its plane; the hit collider sits ahead of the prop by the plane's velocity over the bullet's flight (speed 400)
        Assert.True(Vector3.Distance(loader.displayParent.position, model.transform.position) < 0.01f);
        // Bullet flight time at speed 400: an enemy 200 units from the player gives 0.5 s, and at
        // a velocity of 60 the lead is 30 units, inside the 5 to 100 range checked next.
        float flight = Vector3.Distance(prop.position, PlaneManager.Instance.GetPlayerPlane().transform.position) / 400f;
        Vector3 lead = enemy.GetComponent<VelocityController>().GetCurrentVelocity() * flight;
        Assert.InRange(lead.magnitude, 5f, 100f);
        Assert.True(Vector3.Distance(prop.position + lead, shot.parent.position) < 0.5f);
        // The pooled model loaded again keeps the sticky-aim and hit colliders at x1.4 and x1.6
        PlaneModelType type = loader.planeModel;
        loader.UnloadModel();
        loader.LoadModel(type, true, true);
        Assert.Same(model.gameObject, loader.lastObjectLoaded);
        // Vector3.Equals compares each component exactly, so a scale applied again on reload (1.4
        // × 1.4 = 1.96) fails here, not just a large drift.
        Assert.Equal(Vector3.one * 1.4f, model.stickyAimCollider.transform.localScale);
        Assert.Equal(Vector3.one * 1.6f, shot.localScale);
    }

    // ------------------------------------------------------------------ air combat won, level-up

    [Fact]
    public void KillsCountWavesFollowThenVictoryKillCamResultsAndLevelUp()
    {
        // Set before the start so the wave 1 markers flagged for hard mode spawn as aces and the
        // bonus counts on the total.
        GameSettings.Instance.SetDifficultyModActive(DifficultyModType.MoreAce, true);
        StartMission("B", 1);
        PlaneManager planes = PlaneManager.Instance;
        MissionManager mission = MissionManager.Instance;
        ExperienceManager xp = ExperienceManager.Instance;
        AICountControllerView counts = UnityEngine.Object.FindObjectOfType<AICountControllerView>();
        List<AIPlaneEntity> heard = new List<AIPlaneEntity>();
        planes.AddPlaneKilledListener(ai => heard.Add(ai));
        AIPlaneEntity[] wave0 = planes.GetActivePlanesOfType(AIPlaneType.ENEMY).ToArray();
        DevPlane[] wave1Markers = mission.devPlanes.Where(m => m.waveNum == 1).ToArray();

        // A dead plane leaves its list, the listeners hear it, the HUD count falls
        Kill(wave0[0]);
        // The list, listener and HUD checks only hold after the two frames that follow a kill.
        EngineHost.RunFrames(2);
        Assert.Equal(new[] { wave0[0] }, heard);
        Assert.DoesNotContain(wave0[0], planes.GetActivePlanesOfType(AIPlaneType.ENEMY));
        Assert.Same(wave0[0].gameObject, planes.GetLastEnemyPlaneKilled());
        Assert.Equal("2", counts.enemyCount.text);
        AIPlaneEntity ally = planes.GetActivePlanesOfType(AIPlaneType.ALLY)[0];
        Kill(ally);
        EngineHost.RunFrames(2);
        Assert.Equal("2", counts.allyCount.text);
        Assert.Same(wave0[0].gameObject, planes.GetLastEnemyPlaneKilled());   // an ally is no enemy kill

        // One enemy left is above the threshold (0): no new wave; none left: wave 1, with its MoreAce ace
        Kill(wave0[1]);
        EngineHost.RunFrames(2);
        // One enemy is still alive, so no wave 1 marker has spawned a plane.
        Assert.All(wave1Markers, m => Assert.Null(m.GetPlaneItHasSpawned()));
        Kill(wave0[2]);
        EngineHost.RunFrames(2);
        Assert.All(wave1Markers, m => Assert.NotNull(m.GetPlaneItHasSpawned()));
        Assert.All(wave1Markers, m => Assert.Equal(m.isAceForHardMode, m.GetPlaneItHasSpawned().GetComponent<AIPlaneEntity>().isAce));
        Assert.Equal(LanguageManager.Instance.GetTranslation("wave_incoming"), CoreScene.Last.notification.label.text);
        // The two enemies of wave 1 replace the count of 0.
        Assert.Equal("2", counts.enemyCount.text);
        Assert.False(mission.GetMissionComplete());

        // The last wave shot down in bullet time: victory ends bullet time and starts the end of level once
        TimeManager.Instance.ModBulletTimeCharge(1f);
        TimeManager.Instance.SetBulletTime(true);
        Assert.True(TimeManager.Instance.IsInBulletTime());
        foreach (DevPlane m in wave1Markers)
        {
            Kill(m.GetPlaneItHasSpawned().GetComponent<AIPlaneEntity>());
            EngineHost.RunFrames(2);
        }
        Assert.True(mission.GetMissionComplete());
        Assert.False(TimeManager.Instance.IsInBulletTime());
        Assert.Equal(MissionState.FINISHED, LevelManager.Instance.GetMissionState(1, true));
        // HUD and controls off, music off, the open kill streak counted, the kill cam films the last kill first
        Assert.Equal("ClearGameplay", UIManager.Instance.currentState);
        Assert.False(counts.gameObject.activeInHierarchy);
        Assert.False(CoreScene.Last.shootButton.gameObject.activeInHierarchy);
        Assert.False(MusicManager.Instance.musicSource.isPlaying);
        // This range check relies on the streak awards lying next to each other in the enum,
        // between these two values.
        Assert.Contains(xp.xPAwardsEarnedInGame, a => a.xPAward.xPAwardType >= ExperienceManager.XPAwardsType.DoubleKill
            && a.xPAward.xPAwardType <= ExperienceManager.XPAwardsType.SexKill);   // the streak still open at the end
        Assert.Same(wave1Markers.Last().GetPlaneItHasSpawned(), planes.GetLastEnemyPlaneKilled());
        HealthController playerHealth = planes.GetPlayerPlane().GetComponent<HealthController>();
        // Ten thousand points is enough to kill in one hit. The source is a dead enemy, and the
        // victory is already decided.
        playerHealth.Damage(10000, wave0[0].gameObject, playerHealth.transform.position, Vector3.up, 0f, true, false);
        EngineHost.RunFrames(30);                       // the player dies after the victory: no game over
        Assert.False(playerHealth.IsAlive());
        Assert.Equal("ClearGameplay", UIManager.Instance.currentState);
        int level = xp.currentPlayerLevel;
        // The kill cam plays first, so the Victory state can take several seconds.
        Assert.True(Program.RunUntil(() => UIManager.Instance.currentState == "Victory", 10f, null));
        Assert.Equal("Victory_Intro", CoreScene.Last.resultScreen.animator.GetPlayingState(0));

        // One row per award, no NoBulletTime (it was used), the MoreAce bonus on the total; the XP added and saved
        UIResultScreenTotal total = CoreScene.Last.resultScreen.uIResultScreenTotal;
        Assert.DoesNotContain(xp.xPAwardsEarnedInGame, a => a.xPAward.xPAwardType == ExperienceManager.XPAwardsType.NoBulletTime);
        // Passing true counts inactive rows too, so a hidden row still counts against the award
        // list.
        Assert.Equal(xp.xPAwardsEarnedInGame.Count, total.GetComponentsInChildren<UIResultScreenAchievementIcon>(true).Length);
        // The shown totals add the bonus to the earned XP. With 500 earned and a bonus of 100,
        // both texts read 600, as "600" and "+600xp".
        int earned = xp.CalculateTotalXpEarned();
        int bonus = xp.CalculateDifficultyModXP(DifficultyModType.MoreAce, earned);
        Assert.True(bonus > 0);
        Assert.Equal(xp.GetDifficultyModXPPercent(DifficultyModType.MoreAce) + " %", total.totalBonusPercentTextDisplay.text);
        Assert.Equal((earned + bonus).ToString(), total.totalBonusXPTextDisplay.text);
        Assert.Equal("+" + (earned + bonus) + "xp", total.xPEarnedDuringMissionText.text);
        Assert.True(xp.currentPlayerLevel > level);
        Assert.Equal(xp.currentXP, GameSettings.Instance.CurrentXP);
        Assert.Equal(1, MissionStatsManager.Instance.GetTotalMissionsWon());
        Assert.Equal(1, MissionStatsManager.Instance.GetTotalMissionsAttempted());
        // A second call must neither add rows nor count another win.
        total.DisplayResults();                                   // once only
        Assert.Equal(xp.xPAwardsEarnedInGame.Count, total.GetComponentsInChildren<UIResultScreenAchievementIcon>(true).Length);
        Assert.Equal(1, MissionStatsManager.Instance.GetTotalMissionsWon());

        // The XP counter: runs up with a rising pitch, then the level-up popup
        CoreScene.Last.resultScreen.StartResultCounter();
        EngineHost.RunFrames(10);
        // A pitch above 0.5 after ten frames shows the counter is already running.
        Assert.True(total.audioSource.pitch > 0.5f);
        Assert.True(Program.RunUntil(() => xp.currentXPVisual == xp.currentXP && xp.currentPlayerLevelVisual == xp.currentPlayerLevel, 20f, null));
        EngineHost.RunFrames(3);
        UILevelUpScreenController popup = UILevelUpScreenController.Instance;
        Assert.Equal("LevelUp_Intro", popup.animator.GetPlayingState(0));
        // One Victory timing event per mission, even with the level-up popup on top.
        Assert.Equal(1, GoogleAnalyticsV4.Calls.Count(c => c.Method == "LogTiming" && c.Label == "Victory"));

        // The popup's particles run on real time while time stands still; its close button hides it
        ParticleSystem sparkles = popup.GetComponentInChildren<ParticleSystem>();
        float played = sparkles.time;
        EngineHost.RunFrames(3);
        Assert.True(Time.timeScale < 0.01f);
        // The host steps 30 frames a second, so three frames advance the particles by 0.1 s of
        // real time even though the time scale is near 0. For example, 0.50 becomes 0.60, compared
        // to two decimals.
        Assert.Equal(played + 3f / 30f, sparkles.time, 2);
        Assert.True(popup.GetComponentInChildren<UnityEngine.UI.Button>().Click());
        Assert.Equal("LevelUp_Outro", popup.animator.GetPlayingState(0));
        Assert.False(popup.gameObject.activeSelf);
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void WavesMayStartAfterWaveZero()
    {
        PlayerPrefs.SetInt("seenTutorials", -1);
        // Registering every scene first lets the next line override only mission B1.
        Scenes.RegisterAll();   // British mission 1 with only the player in wave 0
        // Scene 2 is registered again with every AI marker moved one wave later, so wave 0 holds
        // only the player and no kill is there to trigger the next wave.
        EngineHost.RegisterScene(2, "MissionB1", () => { MissionScenes.BuildB1(); foreach (DevPlane m in UnityEngine.Object.FindObjectsOfType<DevPlane>()) m.waveNum += m.isPlayer ? 0 : 1; });
        UnityEngine.SceneManagement.SceneManager.LoadScene(Scenes.MenuIndex);
        Assert.True(Program.LoadMission("B", 1));
        EngineHost.RunFrames(2);
        // The three enemies arrived without a single kill, so the mission started the next wave on
        // its own.
        Assert.Equal(3, PlaneManager.Instance.GetActivePlanesOfTypeCount(AIPlaneType.ENEMY));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ escort, skipped kill cam

    [Fact]
    public void EscortsEarnTheirAwardsCallTheCheckpointWaveAndWinHomeThenTheKillCamIsSkipped()
    {
        // Mission 2 opens only when mission 1 is finished and mission 2 is unlocked. Saving writes
        // both before the menu reads them.
        SecurePlayerPrefs.SetInt("Level1B", (int)MissionState.FINISHED);
        SecurePlayerPrefs.SetInt("Level2B", (int)MissionState.UNLOCKED);
        SecurePlayerPrefs.Save();
        StartMission("B", 2);
        PlaneManager planes = PlaneManager.Instance;
        MissionManager mission = MissionManager.Instance;
        ExperienceManager xp = ExperienceManager.Instance;
        Assert.Equal(MissionType.ESCORT_ALLIES, mission.GetMissionType());
        Assert.Equal(LanguageManager.Instance.GetTranslation("escort_your_allies"), CoreScene.Last.notification.label.text);
        // FindObjectsOfType returns objects in no fixed order, so the waypoints are sorted by
        // name.
        EscortTargetController[] waypoints = UnityEngine.Object.FindObjectsOfType<EscortTargetController>().OrderBy(w => w.name).ToArray();
        AIPlaneEntity[] escorts = planes.GetAllEscortPlanes().ToArray();
        Assert.Equal(2, escorts.Length);
        Assert.Equal(2, mission.GetEscortPlanesRemaining());
        Assert.Same(waypoints[0].gameObject, mission.GetCurrentWayPointObject());
        Assert.True(waypoints[0].VisualObject.activeSelf);
        Assert.False(waypoints[1].VisualObject.activeSelf);
        int enemies = planes.GetActivePlanesOfTypeCount(AIPlaneType.ENEMY);

        // One escort at the first waypoint (not in formation with the player: no chaperone award): it waits there
        mission.OnEscortPlaneReachedWaypoint(escorts[0]);
        Assert.Equal(1, Award(ExperienceManager.XPAwardsType.AllyCheckpoint).count);
        Assert.Null(Award(ExperienceManager.XPAwardsType.AllyChaperone));
        Assert.True(escorts[0].IsInEscortStandby());
        Assert.Equal(1, mission.GetEscortPlanesRemaining());
        // The checkpoint wave waits until every escort still flying has reached the waypoint, so
        // the enemy count is unchanged.
        Assert.Equal(enemies, planes.GetActivePlanesOfTypeCount(AIPlaneType.ENEMY));
        // The second: the checkpoint wave comes, the next waypoint is shown and both fly on
        mission.OnEscortPlaneReachedWaypoint(escorts[1]);
        Assert.Equal(2, Award(ExperienceManager.XPAwardsType.AllyCheckpoint).count);
        // The checkpoint wave adds exactly one enemy.
        Assert.Equal(enemies + 1, planes.GetActivePlanesOfTypeCount(AIPlaneType.ENEMY));
        Assert.Equal(LanguageManager.Instance.GetTranslation("wave_incoming"), CoreScene.Last.notification.label.text);
        Assert.Same(waypoints[1].gameObject, mission.GetCurrentWayPointObject());
        Assert.False(waypoints[0].VisualObject.activeSelf);
        Assert.True(waypoints[1].VisualObject.activeSelf);
        Assert.False(escorts[0].IsInEscortStandby() || escorts[1].IsInEscortStandby());
        Assert.Equal(2, mission.GetEscortPlanesRemaining());
        int icons = UnityEngine.Object.FindObjectsOfType<TrackPlaneOnScreenIcon>().Length;
        waypoints[0].SetVisualActive(false);   // hidden again: the arrow it gave back stays with its new owner
        Assert.Equal(icons, UnityEngine.Object.FindObjectsOfType<TrackPlaneOnScreenIcon>().Length);
        EngineHost.RunFrames(2);
        Assert.False(mission.GetMissionComplete());

        // Home: one is not enough while the other still flies; the second wins
        mission.OnEscortPlaneReachedWaypoint(escorts[0]);
        EngineHost.RunFrames(2);
        Assert.Equal(1, Award(ExperienceManager.XPAwardsType.AllyHome).count);
        Assert.False(mission.GetMissionComplete());
        mission.OnEscortPlaneReachedWaypoint(escorts[1]);
        EngineHost.RunFrames(2);
        Assert.Equal(2, Award(ExperienceManager.XPAwardsType.AllyHome).count);
        Assert.True(mission.GetMissionComplete());
        Assert.Same(escorts[1].gameObject, mission.GetLastEscortPlaneToHitWaypoint());
        Assert.Equal("ClearGameplay", UIManager.Instance.currentState);   // the kill cam films the last escort home

        // The skip button shows the results at once, time stopped, the main camera off
        UIResultScreenController results = CoreScene.Last.resultScreen;
        // The skip button goes straight to the results, without waiting for the kill cam to end.
        Assert.True(CoreScene.Last.skipKillCamButton.Click());
        Assert.Equal("Victory", UIManager.Instance.currentState);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(results.mainCamera.enabled);
        Assert.NotNull(Award(ExperienceManager.XPAwardsType.NoAllyLost));
        Assert.Equal(xp.xPAwardsEarnedInGame.Count, results.uIResultScreenTotal.GetComponentsInChildren<UIResultScreenAchievementIcon>(true).Length);
        // Ninety frames are three seconds at 30 frames a second, long enough for the kill cam's
        // own end to come and go.
        EngineHost.RunFrames(90);                        // the kill cam's end shows nothing twice
        Assert.Equal("Victory", UIManager.Instance.currentState);
        Assert.True(xp.currentXPVisual > 0);             // the counter started
        Assert.Equal(1, MissionStatsManager.Instance.GetTotalMissionsWon());
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    [Fact]
    public void ALostEscortLetsTheOtherFlyOnAndLosingBothIsADefeat()
    {
        SecurePlayerPrefs.SetInt("Level1B", (int)MissionState.FINISHED);
        SecurePlayerPrefs.SetInt("Level2B", (int)MissionState.UNLOCKED);
        SecurePlayerPrefs.Save();
        StartMission("B", 2);
        PlaneManager planes = PlaneManager.Instance;
        MissionManager mission = MissionManager.Instance;
        AIPlaneEntity[] escorts = planes.GetAllEscortPlanes().ToArray();
        GameObject first = mission.GetCurrentWayPointObject();

        // One shot down in the frame it reaches the waypoint doesn't wait there: the other is still awaited
        Kill(escorts[1]);
        mission.OnEscortPlaneReachedWaypoint(escorts[1]);
        EngineHost.RunFrames(2);
        Assert.Same(first, mission.GetCurrentWayPointObject());

        // One waits at the waypoint, the other is shot down: the survivor is enough to go on
        mission.OnEscortPlaneReachedWaypoint(escorts[0]);
        // The kill comes while the first escort waits, so the wait ends with one escort instead of
        // two.
        Kill(escorts[1]);
        EngineHost.RunFrames(2);
        Assert.NotSame(first, mission.GetCurrentWayPointObject());
        Assert.False(escorts[0].IsInEscortStandby());
        // Only the survivor is counted as an active escort.
        Assert.Equal(1, planes.GetActivePlanesOfTypeCountEscort());
        Assert.False(mission.GetMissionComplete());
        // Losing any escort forfeits the NoAllyLost award, even if the mission goes on.
        Assert.False(mission.DoesPlayerReceivesNoAllyLostXPAward());

        // The last escort lost while the player lives: defeat
        Kill(escorts[0]);
        EngineHost.RunFrames(2);
        Assert.True(planes.GetPlayerPlane().GetComponent<HealthController>().IsAlive());
        // The mission is over with the player still alive, because the last escort is gone.
        Assert.True(mission.GetMissionComplete());
        Assert.Equal(1, GoogleAnalyticsV4.Calls.Count(c => c.Method == "LogTiming" && c.Label == "Failure"));
        Assert.True(Program.RunUntil(() => UIManager.Instance.currentState == "GameOver", 5f, null));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ pause, defeat

    [Fact]
    public void PauseFreezesAndResumesThenThePlayersDeathEndsInGameOver()
    {
        StartMission("G", 1);
        GameManager game = GameManager.Instance;
        MissionManager mission = MissionManager.Instance;
        GameObject player = PlaneManager.Instance.GetPlayerPlane();

        // The pause button shows the Pause menu and stops the plane; pressing pause again changes nothing
        CoreScene.Last.pauseButton.Click();
        Assert.True(game.IsGamePaused());
        Assert.Equal("Pause", UIManager.Instance.currentState);
        Assert.Equal(0f, Time.timeScale);
        Vector3 parked = player.transform.position;
        EngineHost.RunFrames(10);
        // With the time scale at 0, the plane must not move at all, so the positions are compared
        // exactly.
        Assert.Equal(parked, player.transform.position);
        // Pausing again while paused leaves the Pause state as it is.
        game.SetPause(true);
        Assert.Equal("Pause", UIManager.Instance.currentState);
        CoreScene.Last.resumeButton.Click();
        Assert.False(game.IsGamePaused());
        Assert.Equal("HUD", UIManager.Instance.currentState);
        Assert.Equal(1f, Time.timeScale);
        EngineHost.RunFrames(2);
        // Two frames at full speed are enough to move the plane off its parked spot.
        Assert.NotEqual(parked, player.transform.position);
        game.TogglePause();
        Assert.Equal("Pause", UIManager.Instance.currentState);
        game.TogglePause();
        Assert.Equal("HUD", UIManager.Instance.currentState);

        // The player's death is a defeat; HUD off and the death cam first, the GameOver menu after 3 s
        AIPlaneEntity enemy = PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY)[0];
        HealthController health = player.GetComponent<HealthController>();
        health.Damage(10000, enemy.gameObject, player.transform.position, Vector3.up, 0f, true, false);
        EngineHost.RunFrames(2);
        Assert.True(mission.GetMissionComplete());
        Assert.Equal("ClearGameplay", UIManager.Instance.currentState);
        Assert.False(CoreScene.Last.shootButton.gameObject.activeInHierarchy);
        Assert.Equal(1, GoogleAnalyticsV4.Calls.Count(c => c.Method == "LogTiming" && c.Label == "Failure"));
        foreach (AIPlaneEntity ai in PlaneManager.Instance.GetActivePlanesOfType(AIPlaneType.ENEMY).ToArray())
            Kill(ai);                                    // too late: the mission is over once
        EngineHost.RunFrames(60);
        Assert.Equal("ClearGameplay", UIManager.Instance.currentState);
        // The attempt is not recorded yet. It is written only when the GameOver menu appears.
        Assert.Equal(0, MissionStatsManager.Instance.GetTotalMissionsAttempted());
        Assert.True(Program.RunUntil(() => UIManager.Instance.currentState == "GameOver", 3f, null));
        Assert.Equal("GameOverPlane_Intro", mission.uIGameOverScreenController.animator.GetPlayingState(0));
        Assert.False(MusicManager.Instance.musicSource.isPlaying);
        Assert.Equal(1, MissionStatsManager.Instance.GetTotalMissionsAttempted());
        Assert.Equal(0, MissionStatsManager.Instance.GetTotalMissionsWon());
        // Time stops only some time after the GameOver menu appears.
        Assert.True(Program.RunUntil(() => Time.timeScale == 0f, 5f, null));
        // A lost mission keeps its unlocked state and is not marked finished.
        Assert.Equal(MissionState.UNLOCKED, LevelManager.Instance.GetMissionState(1, false));
        Assert.Equal(0, GoogleAnalyticsV4.Calls.Count(c => c.Method == "LogTiming" && c.Label == "Victory"));
        Assert.Empty(EngineHost.ScriptExceptions);
    }

    // ------------------------------------------------------------------ helpers

    static void StartMission(string _side, int _number)
    {
        // The value -1 marks every tutorial as seen, so no tip stops time during a test.
        PlayerPrefs.SetInt("seenTutorials", -1);        // a player who has seen every tip: time runs on
        Play.Mission(_side, _number);
        EngineHost.RunFrames(2);
    }

    static void Kill(AIPlaneEntity _ai)
    {
        GameObject player = PlaneManager.Instance.GetPlayerPlane();
        // The hit is credited to the player plane, which the kill counts and streak awards expect.
        // Ten thousand points kills in one hit.
        _ai.GetComponent<HealthController>().Damage(10000, player, _ai.transform.position, Vector3.up, 0f, true, false);
    }

    static ExperienceManager.XPAwardEarned Award(ExperienceManager.XPAwardsType _type)
    {
        // List.Find returns null when the award was never earned, and the null checks in the
        // escort test rely on that.
        return ExperienceManager.Instance.xPAwardsEarnedInGame.Find(a => a.xPAward.xPAwardType == _type);
    }
}
