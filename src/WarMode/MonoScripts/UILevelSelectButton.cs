using UnityEngine;
using UnityEngine.UI;

public class UILevelSelectButton : MonoBehaviour {

    UIManager uIManager;

    private int levelNumber;
    private string missionTeam;

    public Button button;
    public Text textNum;
    public Sprite britishSprite;
    public Sprite germanSprite;


    public UIButtonSetVisualStatus uIButtonSetVisualStatus;
    public Image GameModeIcon;
    public Sprite[] missionIcons;
    private MissionState missionState;


    // Use this for initialization
    void Start () {
        // Needs a scene object named exactly "UIManager" carrying UIManager; otherwise this call
        // throws.
        uIManager = GameObject.Find("UIManager").GetComponent<UIManager>();
    }
	
	// Update is called once per frame
	void Update () {
        // Any team string other than "B" is queried as the non-British side, matching the sprite
        // choice in SetButtonInit.
        MissionState _missionState = LevelManager.Instance.GetMissionState(this.levelNumber, this.missionTeam == "B");
        // Visuals are reapplied only on a change. SetButtonInit does not store its state here, so
        // the first poll reapplies unless it matches the field's default.
        if(_missionState != missionState)
        {
            switch (_missionState)
            {
                case MissionState.LOCKED:
                    uIButtonSetVisualStatus.SetLocked();
                    break;

                case MissionState.UNLOCKED:
                    uIButtonSetVisualStatus.SetUnlocked();
                    break;

                case MissionState.FINISHED:
                    uIButtonSetVisualStatus.SetSelected();
                    break;
                default:
                    break;
            }
            missionState = _missionState;
        }
    }

    
    /// <summary>
    /// Initialize the LevelSelector Button
    /// </summary>
    /// <param name="_LevelNumber">Identifier of the level according to the rest of the world</param>
    /// <param name="_MissionTeam">Team exclusive to this mission</param>
    /// <param name="_missionStatus">Status of the mission, to decide if locked or unlocked</param>
    public void SetButtonInit(int _LevelNumber, string _MissionTeam, MissionState _missionStatus, MissionType _MissionIconEnum)
    {
        levelNumber = _LevelNumber;
        missionTeam = _MissionTeam;
        textNum.text = _LevelNumber.ToString();
        // The enum value is used as an array index, so missionIcons must hold one sprite per
        // MissionType value in enum order, or this throws.
        GameModeIcon.sprite = missionIcons[(int)_MissionIconEnum];
        //Set the sprite of the button
        if (_MissionTeam == "B")
            button.GetComponent<Image>().sprite = britishSprite;
        else
            button.GetComponent<Image>().sprite = germanSprite;



        switch (_missionStatus)
        {
            case MissionState.LOCKED:
                uIButtonSetVisualStatus.SetLocked();
                break;

            case MissionState.UNLOCKED:
                uIButtonSetVisualStatus.SetUnlocked();
                break;

            case MissionState.FINISHED:
                uIButtonSetVisualStatus.SetSelected();
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Function called on Button Click Event
    /// </summary>
    public void SetButtonPressed()
    { 
        // Before SetButtonInit runs, this sends level 0 and a null team.
        LevelManager.Instance.SetCurrentLevelSelection(this.levelNumber, this.missionTeam);
        uIManager.ActivateUIMenu("PlaneSelect");
    }
}
