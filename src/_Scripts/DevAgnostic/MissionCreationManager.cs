/*
 * Editor helper for building mission scenes. While the editor is not in play mode, each Update
 * refreshes every DevPlane's visuals and rebuilds the escort target list. Its public methods run
 * checks and bulk operations over all DevPlanes: ValidateMission logs a red line for each problem
 * it finds and one green line only when none is found.
 */
using UnityEngine;
using System.Linq;

/// <summary>
/// ExecuteInEditMode lets Update run in edit mode, and the isPlaying check in Update keeps the
/// refresh out of play mode.
/// </summary>
[ExecuteInEditMode]
public class MissionCreationManager : MonoBehaviour {

    public bool displayMoreAceDiffcultyIcons;
    private void Update()
    {
        if(Application.isEditor && !Application.isPlaying)
        {
            RefreshAllPlanes();
            SetEscortTarget();
        }
    }

    /// <summary>
    /// Requires an object named "PlayArea" with a SphereCollider; the sphere's world centre is
    /// taken as the collider's local centre added to the transform position.
    /// </summary>
    public void ValidateMission () {
        GameObject PlayArea = GameObject.Find("PlayArea");
        bool isMissionBroken = false;
        DevPlane[] devPlaneList = FindObjectsOfType<DevPlane>();
        
        bool scenePlaneFound = false;
        bool enemyFound = false;
        int biggestWaveNum = 0;
        
        //Get all colliders in the spere
        Collider[] hitColliders = Physics.OverlapSphere(PlayArea.GetComponent<SphereCollider>().center
            + PlayArea.transform.position,
            PlayArea.GetComponent<SphereCollider>().radius);

        // Every plane is checked in full, so one run can log several problems at once, for example
        // two players and a plane outside the play area.
        for (int i = 0; i < devPlaneList.Length; i++)
        {
            //Check to see if player is planned to be in the scene
            if (devPlaneList[i].isPlayer)
            {
                if(scenePlaneFound)
                {
                    PrintRedErrorMessage("MORE THAN ONE PLAYER IN SCENE");
                    isMissionBroken = true;
                } else
                {
                    scenePlaneFound = true;
                }
            }

            // Only a non-player plane of type ENEMY counts toward the requirement that the mission
            // has enemies.
            if (devPlaneList[i].aiPlaneType == AIPlaneType.ENEMY && !devPlaneList[i].isPlayer)
            {
                enemyFound = true;
            }

          

            //Check to see if the plane is not out out the bounds of play area
            if (CheckIfPlaneOutOfPlayArea(devPlaneList[i].gameObject, hitColliders))
            {
                isMissionBroken = true;
            }

            //Logic to find the largest wave num. 
            if (biggestWaveNum < devPlaneList[i].waveNum)
            {
                biggestWaveNum = devPlaneList[i].waveNum;
            }
        }
        //Checks to see if all the waves are valid. 
        if (CheckIfWaveIsMissing(biggestWaveNum, devPlaneList))
        {
            isMissionBroken = true;
        }

        if(!enemyFound)
        {
            PrintRedErrorMessage("MISSING ENEMIES");
            isMissionBroken = true;
        }

        if(!scenePlaneFound)
        {
            PrintRedErrorMessage("MISSING PLAYER IN MISSION SCENE");
            isMissionBroken = true;
        }

        // The green message appears only when no check set isMissionBroken.
        if(!isMissionBroken)
        {
            PrintGreenGoMessage("ALL GREEN, MISSION CHECKS OUT");
        }
    }

    //Checks to see if all the waves are valid. 
    private bool CheckIfWaveIsMissing(int BiggestWaveNum, DevPlane[] DevPlanes)
    {
        // Each wave from 0 to BiggestWaveNum needs at least one ENEMY plane, and the search stops
        // at the first gap. For example, enemies in waves 0 and 2 log "MISSING WAVE NUM 1" and
        // return true, and an ally alone in wave 3 makes wave 3 count as missing.
        bool foundWave = false;
        bool missingWave = false;
        for (int i = 0; i < BiggestWaveNum + 1; i++)
        {
            foundWave = false;
            //Look through the list of planes, and check of i th wavenum is there
            for (int j = 0; j < DevPlanes.Length; j++)
            {
                //if the dev plane is enemy type
                if (DevPlanes[j].waveNum == i && DevPlanes[j].aiPlaneType == AIPlaneType.ENEMY)
                {
                    foundWave = true;
                    break;
                }
            }
            //if we didnt find the wave, we print an error
            if(!foundWave)
            {
                PrintRedErrorMessage("MISSING WAVE NUM " + i);
                missingWave = true;
                break;
            }
        }
        //IF we did not find a wave, then return true (signaling mission is missing a wave). 
        return missingWave;
    }

 

    //Checks if the plane is within the play area.  
    private bool CheckIfPlaneOutOfPlayArea(GameObject PlaneToTest, Collider[] hitColliders)
    {
        // Despite its name, foundPlane stays true when the plane's collider is not among the
        // overlapping colliders, so a plane with no Collider is always reported as out of the play
        // area.
        bool foundPlane = true;
        bool planeOutOfPlayArea = false;
        for (int i = 0; i < hitColliders.Length; i++)
        {
            if (PlaneToTest.GetComponent<Collider>() == hitColliders[i])
            {
                foundPlane = false;
            }
        }
        if (foundPlane)
        {
            PrintRedErrorMessage(PlaneToTest.name + " IS OUT OF PLAY AREA");
            planeOutOfPlayArea = true;
        }
        return planeOutOfPlayArea;
    }

    private void PrintRedErrorMessage(string Message)
    {
        // The color tags are rich text, so the message shows in colour in the Unity console.
        Debug.Log("<color=red> " + Message + " </color>");
    }

    private void PrintGreenGoMessage(string Message)
    {
        Debug.Log("<color=green> " + Message + " </color>");
    }

    public void RefreshAllPlanes()
    {
        DevPlane[] devPlaneList = FindObjectsOfType<DevPlane>();
        for (int i = 0; i < devPlaneList.Length; i++)
        {
            // Each plane gets its position in the FindObjectsOfType result, so the indices can
            // change whenever planes are added or removed.
            devPlaneList[i].RefreshVisualsOfPlanes(i);
        }
    }

    public void ReconnectAllPrefabsToGainChanges()
    {
        DevPlane[] devPlaneList = FindObjectsOfType<DevPlane>();
        for (int i = 0; i < devPlaneList.Length; i++)
        {
            devPlaneList[i].ReconnectPrefab();
        }
    }

    public void BreakAllPrefabsToGainChanges()
    {
        DevPlane[] devPlaneList = FindObjectsOfType<DevPlane>();
        for (int i = 0; i < devPlaneList.Length; i++)
        {
            devPlaneList[i].BreakPrefab();
        }
    }

    public void DisturbScene()
    {
        // Moves this object up one unit on each call, which changes the scene.
        this.transform.Translate(new Vector3(0, 1, 0));
    }

    public void SetEscortTarget()
    {
        MissionTypeController controller = FindObjectOfType<MissionTypeController>();
        if (controller == null)
        {
            return;
        }
        EscortTargetController[] targets = FindObjectsOfType<EscortTargetController>();
        // Names are sorted with every run of digits padded to ten characters, so numeric parts
        // order by value: "Target2" sorts before "Target10". The renaming that follows gives them
        // sequential names, so later runs keep the same order.
        var sortedResult = (from go in targets orderby(System.Text.RegularExpressions.Regex.Replace(go.name, @"\d+", m => m.Value.PadLeft(10, '0'))) select go).ToList();
        controller.escortTargets = new GameObject[sortedResult.Count];
        for (int i = 0; i < controller.escortTargets.Length; i++)
        {
            controller.escortTargets[i] = sortedResult[i].gameObject;
            controller.escortTargets[i].name = "EscortTarget" + i;
        }
    }

    /// <summary>
    /// Flips the flag, tells every DevPlane which ace icon to show, logs the new mode, and
    /// refreshes all plane visuals.
    /// </summary>
    public void SwapWhichAceIconsAreDisplayed()
    {
        displayMoreAceDiffcultyIcons = !displayMoreAceDiffcultyIcons;
        DevPlane[] devPlaneList = FindObjectsOfType<DevPlane>();
        for (int i = 0; i < devPlaneList.Length; i++)
        {
          devPlaneList[i].SetWhichAceIconToDisplay(displayMoreAceDiffcultyIcons);
        }
        if (displayMoreAceDiffcultyIcons)
        {
            PrintGreenGoMessage("Currently displaying MORE ACE Diffculty Mod Icons");
        } else {
            PrintGreenGoMessage("Currently displaying REGULAR Diffculty Mod Icons");
        }
        RefreshAllPlanes();
    }
}
