/*
 * Builds the level-select grid at Start. Each page gets a British row and a German row of mission
 * buttons, and each button is initialised with its mission number, team string, saved state and
 * mission type. The grid is then snapped to unlocked pages, and a warning can be toggled while the
 * page in view is locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelSelectPageController : MonoBehaviour
{
    public GameObject pageObject;
    public GameObject buttonObject;
    public GameObject pageGridObject;

    public int amountOfPages;
    public int amountOfMissionsPerPage;

    public UILevelSelectGameModeIconList GameModeIconList;
    public UIButtonSnapThroughGrid uIButtonSnapThroughGrid;
    public GameObject canNotProgressWarning;

    private MissionType tempMissionModeContainer;

    LevelManager levelManager;

    void Start()
    {
        levelManager = LevelManager.Instance;

        for (int i = 0; i < amountOfPages; i++)
        {
            GameObject page = Instantiate(pageObject);
            page.transform.SetParent(pageGridObject.transform, false);
            page.transform.localScale = new Vector3(1f, 1f, 1f);                  

            // Child 0 holds the British buttons and child 1 the German ones, using the same
            // mission numbers. With 5 missions per page, page index 1 gets missions 6 to 10.
            SpawnButtonsPerPage(page.transform.GetChild(0).gameObject, amountOfMissionsPerPage * i, true);
            SpawnButtonsPerPage(page.transform.GetChild(1).gameObject, amountOfMissionsPerPage * i, false);

        }

        // Snaps to each unlocked page in turn, so the grid ends on the highest-index unlocked
        // page.
        for (int i = 0; i < amountOfPages; i++)
        {
            if(levelManager.IsPageUnlocked(i))
                uIButtonSnapThroughGrid.SnapToIndex(i);
        }
    }

    private void SpawnButtonsPerPage(GameObject ParentObject, int MissionNunOffset, bool _isBritish)
    {
        // j runs from 1, so numbers go from offset plus 1 to offset plus amountOfMissionsPerPage.
        for (int j = 1; j < amountOfMissionsPerPage+1; j++)
        {
            GameObject gameObject = Instantiate(buttonObject);
            gameObject.transform.SetParent(ParentObject.transform, false);

            MissionState thisMissionState = levelManager.GetMissionState(j + MissionNunOffset, _isBritish);
            string thisTeamString = LevelManager.Instance.MissionBoolToString(_isBritish);
            gameObject.GetComponent<UILevelSelectButton>().SetButtonInit(j + MissionNunOffset, thisTeamString, thisMissionState, GetMissionTypeOfMission(j + MissionNunOffset, thisTeamString));

        }
    }

    public void UpdateCannotContiuneMessage()
    {
        // The warning is shown only while the page at the grid's current index is locked.
        canNotProgressWarning.SetActive(!levelManager.IsPageUnlocked(uIButtonSnapThroughGrid.GetCurrentIndex()));
    }

    /// <summary>
    /// The mission number is used directly as the list index. A number past the list end, or a team
    /// string other than "B" or "G", yields AIR_COMBAT.
    /// </summary>
    private MissionType GetMissionTypeOfMission(int _missionNumber, string _missionTeam)
    {
        tempMissionModeContainer = MissionType.AIR_COMBAT;

        if (_missionTeam == "B")
        {
            if (_missionNumber < GameModeIconList.BrittishMissions.Count)
            {

                tempMissionModeContainer = GameModeIconList.BrittishMissions[_missionNumber];

            }
            else
            {
                return MissionType.AIR_COMBAT;
            }
        }
        else if (_missionTeam == "G")
        {
            if (_missionNumber < GameModeIconList.GermanMissions.Count)
            {

                tempMissionModeContainer = GameModeIconList.GermanMissions[_missionNumber];

            }
            else
            {
                return MissionType.AIR_COMBAT;
            }
        }

        return tempMissionModeContainer;
    }
}
