/*
 * Holds mission types per team; lookups index by mission number, which starts at 1, so element 0
 * is never read.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UILevelSelectGameModeIconList: MonoBehaviour
{
    [Header("NOTE: Element 0 is not Mission 1!")]
    public List<MissionType> BrittishMissions = new List<MissionType>();
    [Header("     ")]
    public List<MissionType> GermanMissions = new List<MissionType>();
}
