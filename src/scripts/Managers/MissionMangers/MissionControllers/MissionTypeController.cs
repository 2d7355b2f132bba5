/*
 * Inspector data for a mission: its type, escort targets and spawn wave thresholds.
 */
using UnityEngine;

public class MissionTypeController : MonoBehaviour {

    public MissionType missionType;
    public GameObject[] escortTargets;
    public int[] spawnWavesThreshold;
}
