/*
 * Runs an escort mission in which registered escort planes fly through an ordered list of
 * waypoints. At each intermediate waypoint they wait in standby until every surviving escort has
 * arrived or died, and then all of them are sent to the next waypoint. Arrivals come in through
 * OnEscortPlaneReachedWaypoint and deaths through the PlaneManager kill listener; both update the
 * dead, standby and escaped counters and call AdvanceWaypoint once CheckForWaypointSuccess holds.
 * Advancing spawns the first checkpoint wave of the waypoint being left, and
 * CheckForCheckPointWaveSpawn spawns each later wave only after the previous one is wiped out.
 */
using UnityEngine;
using System.Collections.Generic;

public class EscortMissionController : MissionController
{
    private List<AIPlaneEntity> escortPlanes;
    private ExperienceManager experienceManager;
    private MissionManager missionManager;

    private int deadEscortPlaneCount;
    /// <summary>
    /// Escorts waiting at the current intermediate waypoint, zeroed on each advance.
    /// </summary>
    private int standbyEscortPlaneCount;
    /// <summary>
    /// Escorts that reached the final waypoint.
    /// </summary>
    private int escapedEscortPlaneCount;

    private int startEscortPlaneCount;

    private int currentWaypoint;
    private EscortTargetController[] waypoints;

    //Checkpoint wave
    private EscortTargetController.CheckpointWave[] currentCheckPointWaves = null;
    /// <summary>
    /// Index into currentCheckPointWaves of the wave now in the air, reset to 0 on each waypoint
    /// advance.
    /// </summary>
    private int indexOfCheckpointWave;

    // XP Awards
    private GameObject lastPlaneToHitWaypoint;
    private bool hasAnAllyBeenLost = false;

    public EscortMissionController(int _numWaves, int _startEscortPlaneCount, GameObject[] _waypoints) : base(_numWaves)
    {
        startEscortPlaneCount = _startEscortPlaneCount;

        // Initalize Escort Planes List And Add Death Listener
        escortPlanes = new List<AIPlaneEntity>();

        // Initalize Waypoints
        currentWaypoint = 0;
        // Every waypoint object must carry an EscortTargetController.
        waypoints = new EscortTargetController[_waypoints.Length];
        for (int i = 0; i < waypoints.Length; i++)
        {
            waypoints[i] = _waypoints[i].GetComponent<EscortTargetController>();
            // Only the first waypoint is shown at the start.
            waypoints[i].SetVisualActive(i == 0);
        }
        PlaneManager.Instance.AddPlaneKilledListener(new OnPlaneKilled(OnPlaneKilled));
        experienceManager = ExperienceManager.Instance;
        missionManager = MissionManager.Instance;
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
        // Example: with 4 escorts, 1 dead and 3 escaped gives 4 ≥ 4 with escapes, so the mission
        // succeeds. If all 4 die there are no escapes, and CheckForFailure handles that case.
        if(deadEscortPlaneCount + escapedEscortPlaneCount >= startEscortPlaneCount)
        {
            if(escapedEscortPlaneCount > 0)
            {
                return true;
            }
        }
        return false;
    }

    public override bool CheckForFailure()
    {
        if(base.CheckForFailure())
        {
            return true;
        }
        // If all the escort planes have died, mission fails
        if(deadEscortPlaneCount >= startEscortPlaneCount)
        {
            return true;
        }
        return false;
    }

    // Only used to check an individual waypoint
    public bool CheckForWaypointSuccess()
    {
        // Example: with 3 escorts, 1 dead and 2 waiting gives 3 ≥ 3, so the group moves on.
        // Standby must be above zero, so an all-dead group does not advance.
        if (deadEscortPlaneCount + standbyEscortPlaneCount >= startEscortPlaneCount)
        {
            if (standbyEscortPlaneCount > 0)
            {
                return true;
            }
        }
        return false;
    }

    public int GetCurrentWaypoint()
    {
        return currentWaypoint;
    }

    public int GetEscortPlanesRemaining()
    {
        // Escaped escorts are not subtracted, so they still count as remaining.
        return startEscortPlaneCount - (deadEscortPlaneCount + standbyEscortPlaneCount);
    }

    // Called Externally
    public void RegisterEscortPlane(AIPlaneEntity _plane) { 
        escortPlanes.Add(_plane);
        // New escorts always head for the first waypoint.
        _plane.SetEscortWaypoint(waypoints[0]);
    }

    // Called Internally
    public void OnPlaneKilled(AIPlaneEntity _ai)
    {
        if (_ai.isEscortPlane)
        {
            deadEscortPlaneCount++;
            //a plane shot down while waiting at a waypoint no longer waits there
            if (_ai.IsInEscortStandby())
            {
                // A plane shot down while waiting leaves whichever counter it was in (escaped at
                // the final waypoint, standby otherwise), so it is counted only as dead.
                if (currentWaypoint >= waypoints.Length - 1)
                {
                    escapedEscortPlaneCount--;
                }
                else
                {
                    standbyEscortPlaneCount--;
                }
            }
            escortPlanes.Remove(_ai);
            hasAnAllyBeenLost = true;
            // A death can complete a waypoint, e.g. with 3 escorts and 2 waiting, the third dying
            // gives 1 + 2 ≥ 3.
            if (CheckForWaypointSuccess())
            {
                AdvanceWaypoint();
            }
        }
    }

    // Called Externally
    public void OnEscortPlaneReachedWaypoint(AIPlaneEntity _ai)
    {
        if(_ai.state == AIPlaneState.WINGMANING)
        {
            experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.AllyChaperone, false);
        }
        
        lastPlaneToHitWaypoint = _ai.gameObject;
        // At the final waypoint an arrival counts as escaped and just parks in standby; nothing
        // advances.
        if (currentWaypoint >= waypoints.Length - 1)
        {
            escapedEscortPlaneCount++;
            experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.AllyHome, false);
            _ai.SetEscortPlaneStandbyFormation(true);
        }
        else
        {
            experienceManager.AddXPAwardEarned(ExperienceManager.XPAwardsType.AllyCheckpoint, false);
            standbyEscortPlaneCount++;
            // Earlier arrivals park and wait, while the arrival that completes the group triggers
            // the advance.
            if (!CheckForWaypointSuccess())
            {
                _ai.SetEscortPlaneStandbyFormation(true);
            }
            else
            {
                AdvanceWaypoint();
            }
        }
    }

    //Spawns another wave if all the planes have been killed - during the escort mission
    public override void CheckForCheckPointWaveSpawn()
    {

        if (currentCheckPointWaves != null)
        {
            if (indexOfCheckpointWave < currentCheckPointWaves.Length)
            {
                bool isWaveEliminated = true;

                for (int i = 0; i < currentCheckPointWaves[indexOfCheckpointWave].waveOfPlanesToSpawn.Length; i++)
                {
                    // Requires each entry to have a DevPlane that has already spawned a plane; the
                    // wave counts as eliminated only when all of those planes are dead.
                    if (currentCheckPointWaves[indexOfCheckpointWave].waveOfPlanesToSpawn[i].GetComponent<DevPlane>().GetPlaneItHasSpawned().GetComponent<HealthController>().IsAlive() == true)
                    {
                        isWaveEliminated = false;
                    }
                }

                if (isWaveEliminated)
                {
                    // After the last wave, nothing more spawns until the next waypoint advance
                    // resets the index.
                    indexOfCheckpointWave++;

                    if (indexOfCheckpointWave < currentCheckPointWaves.Length)
                    {
                        for (int i = 0; i < currentCheckPointWaves[indexOfCheckpointWave].waveOfPlanesToSpawn.Length; i++)
                        {
                            missionManager.SpawnAIPlane(currentCheckPointWaves[indexOfCheckpointWave].waveOfPlanesToSpawn[i].GetComponent<DevPlane>());
                        }
                        missionManager.SetWaveIncomeNotification();
                    }
                }
            }
        }
        
    }

    private void AdvanceWaypoint()
    {
        indexOfCheckpointWave = 0; //reset the checkpoint wave index to 0
        // Wave 0 is spawned here, and later waves come from CheckForCheckPointWaveSpawn using the
        // stored array.
        if (waypoints[currentWaypoint].arrayOfWavesToSpawn.Length > 0)
        {
            for (int i = 0; i < waypoints[currentWaypoint].arrayOfWavesToSpawn[0].waveOfPlanesToSpawn.Length; i++)
            {
                missionManager.SpawnAIPlane(waypoints[currentWaypoint].arrayOfWavesToSpawn[0].waveOfPlanesToSpawn[i].GetComponent<DevPlane>());
            }
            currentCheckPointWaves = waypoints[currentWaypoint].arrayOfWavesToSpawn;
            missionManager.SetWaveIncomeNotification();
        }

        currentWaypoint++;
        // Standby is zeroed because every surviving escort is released and sent on to the new
        // waypoint.
        standbyEscortPlaneCount = 0;
        if (currentWaypoint < waypoints.Length)
        {
            for (int i = 0; i < escortPlanes.Count; i++)
            {
                escortPlanes[i].SetEscortPlaneStandbyFormation(false);
                escortPlanes[i].SetEscortWaypoint(waypoints[currentWaypoint]);
            }

            //set waypoint visuals
            for (int i = 0; i < waypoints.Length; i++)
            {
                waypoints[i].SetVisualActive(i == currentWaypoint);
            }
        }
    }

    public Vector3 GetCenterOfCurrentCheckpoints()
    {
        if (currentWaypoint == 0)
        {
            return waypoints[0].transform.position;
        }
        else
        {
            // After the first advance this is the midpoint of the previous and current waypoints,
            // e.g. (0,0,0) and (100,0,0) give (50,0,0).
            return Vector3.Lerp(waypoints[currentWaypoint - 1].transform.position, waypoints[currentWaypoint].transform.position, 0.5f);
        }
    }
    public GameObject GetCurrentWayPoint()
    {
        return waypoints[currentWaypoint].gameObject;
    }

    public GameObject GetLastEscortPlaneToHitWayPoint()
    {
        return lastPlaneToHitWaypoint;
    }

    public bool DoesPlayerReceivesNoAllyLostXPAward()
    {
        // True while no escort has been killed during the mission.
        return (hasAnAllyBeenLost == false);
    }
}
