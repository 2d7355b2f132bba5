/*
 * Base for mission rules, holding the wave counters, a spawn flag and the player's health. The
 * health controller is fetched from the PlaneManager singleton on construction, so the player
 * plane must exist first. Callers read ShouldSpawnWave, then clear the flag.
 */
using UnityEngine;

public abstract class MissionController
{
    protected int currentWave;
    protected int numberOfWaves;

    protected HealthController playerHealthController;

    protected bool shouldSpawnWave;

    protected PlaneManager planeManager;

    public MissionController(int _numberOfWaves)
    {
        numberOfWaves = _numberOfWaves;
        planeManager = PlaneManager.Instance;
        playerHealthController = planeManager.GetPlayerPlane().GetComponent<HealthController>();
    }

    public abstract void AdvanceWave();

    public abstract bool CheckForSuccess();

    public abstract void CheckForCheckPointWaveSpawn();

    public virtual int GetCurrentWave()
    {
        return currentWave;
    }

    public bool ShouldSpawnWave()
    {
        return shouldSpawnWave;
    }

    public void ClearShouldSpawnWaveFlag()
    {
        shouldSpawnWave = false;
    }

    public virtual bool CheckForWaveCompletion(int spawnWaveThreshold)
    {
        // A wave is complete once active enemy planes drop to the threshold or below; a threshold
        // of 0 means all enemies are gone.
        if (planeManager.GetActivePlanesOfTypeCount(AIPlaneType.ENEMY) <= spawnWaveThreshold)
        {
            return true;
        }
        return false;
    }

    public virtual bool CheckForFailure()
    {
        return (playerHealthController.IsAlive() == false);
    }
}
