/*
 * Drives a wingman command button that is hidden when disabled and otherwise shows either a
 * group-up or a disperse icon. It starts disabled. It forces itself back to disabled during any
 * player maneuver and refuses to enable while one is running. Showing an icon also asks
 * TutorialManager for the matching tutorial, anchored to that icon.
 */
using UnityEngine;
using UnityEngine.UI;

public enum WingmanButtonState
{
    DISABLED,
    GROUP_UP,
    DISPERSE
}

public class UIWingmanButton : MonoBehaviour
{
    public Button button;
    public GameObject groupUpIcon;
    public GameObject disperseIcon;
    public string key;

    public PlaneManeuverController playerManeuvers;

    WingmanButtonState state;
    // Start is called before the first frame update
    void Start()
    {
        SwitchState( WingmanButtonState.DISABLED );
    }

    // Update is called once per frame
    void Update()
    {
        if ( playerManeuvers.IsPerforming() && state != WingmanButtonState.DISABLED )
        {
            SwitchState( WingmanButtonState.DISABLED );
        }
    }

    public void SetStateFromInput()
    {
        // Lets input fire the same handlers as a click, but only while the button is shown.
        if ( state != WingmanButtonState.DISABLED )
        {
            button.onClick.Invoke();
        }
    }
    
    public void SwitchState( WingmanButtonState _state )
    {
        // A request to disable always goes through. A request to enable is ignored while a
        // maneuver runs, which leaves the previous state in place.
        if ( _state != WingmanButtonState.DISABLED && playerManeuvers != null && playerManeuvers.IsPerforming() )
        {
            return;
        }
        state = _state;
        button.gameObject.SetActive( state == WingmanButtonState.GROUP_UP || state == WingmanButtonState.DISPERSE );
        disperseIcon.SetActive( state == WingmanButtonState.DISPERSE );
        groupUpIcon.SetActive( state == WingmanButtonState.GROUP_UP );
        // Checked after the SetActive calls, so only the icon just shown, at most one, triggers
        // its tutorial.
        if ( groupUpIcon.activeSelf == true )
        {
            TutorialManager.Instance.ShowTutorial( TutorialIdentifier.GroupUp, groupUpIcon.GetComponent<RectTransform>() );
        }
        if ( disperseIcon.activeSelf == true )
        {
            TutorialManager.Instance.ShowTutorial( TutorialIdentifier.Ungroup, disperseIcon.GetComponent<RectTransform>() );
        }
    }
}
