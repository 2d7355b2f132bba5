/*
 * Runs an air combat mission as a fixed count of waves: each AdvanceWave flags the next spawn
 * until that count is reached, which counts as success.
 */
using UnityEngine;

public class AirCombatMissionController : MissionController {

    public AirCombatMissionController(int _numberOfWaves) : base (_numberOfWaves)
    {

    }

    public override void AdvanceWave()
    {
        if (currentWave < numberOfWaves)
        {
            currentWave++;
            shouldSpawnWave = true;
        }
    }

    public override bool CheckForSuccess()
    {
        if (currentWave >= numberOfWaves)
        {
            return true;
        }
        return false;
    }

    // Not Used for this mission type
    public override void CheckForCheckPointWaveSpawn()
    {

    }
}
