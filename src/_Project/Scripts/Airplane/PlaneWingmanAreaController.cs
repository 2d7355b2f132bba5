/*
 * Tracks one nearby ally plane as a candidate and at most one recruited wingman, and keeps a UI
 * button in step as DISABLED, GROUP_UP or DISPERSE. Trigger enter and exit with an ally's
 * PlanePlayAreaTriggerController set or clear the candidate, but only while no wingman is
 * recruited. A click on the button runs ToggleWingman, which recruits the candidate or releases
 * the wingman. Update drops either reference once its plane is no longer alive. Start must run
 * before any click or recruit, since it wires the listener and caches the camera controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaneWingmanAreaController : MonoBehaviour 
{
    public UIWingmanButton targetButton;
    public PlaneMovementController movementController;

    /// <summary>
    /// Candidate ally in range; while a wingman is recruited it usually points at that same plane.
    /// </summary>
    private AIPlaneEntity targetWingman;
    private AIPlaneEntity activeWingman;
    private CameraFollowController cameraFollowController;

    void Start()
    {
        targetButton.button.onClick.AddListener(ToggleWingman);
        cameraFollowController = Camera.main.GetComponent<CameraFollowController>();
    }

    void Update()
    {
        // The candidate died before being recruited, so nothing is left to offer.
        if ((activeWingman == null) && (targetWingman != null) && !targetWingman.IsAlive())
        {
            targetWingman = null;
            targetButton.SwitchState(WingmanButtonState.DISABLED);
        }

        if ((activeWingman != null) && !activeWingman.IsAlive())
        {
            // If the dead wingman was also the candidate, the button goes DISABLED; a different
            // live candidate leaves it on GROUP_UP.
            if (activeWingman == targetWingman)
            {
                targetWingman = null;
            }
            activeWingman = null;
            targetButton.SwitchState((targetWingman == null) ? WingmanButtonState.DISABLED : WingmanButtonState.GROUP_UP);
        }
    }

    
    public void AddWingMan(AIPlaneEntity aIPlaneEntity)
    {
        // Recruits without the range check; both fields point at the plane, so the next toggle
        // releases it.
        targetWingman = activeWingman = aIPlaneEntity;
        aIPlaneEntity.MakeWingman(this.transform, movementController, this);
        targetButton.SwitchState(WingmanButtonState.DISPERSE);
        cameraFollowController.SetWingManActive(true);
    }

    public void OnTriggerEnter(Collider _collider)
    {
        // A second ally entering range replaces the earlier candidate.
        if(activeWingman == null)
        {
            PlanePlayAreaTriggerController playAreaController = _collider.gameObject.GetComponent<PlanePlayAreaTriggerController>();
            if(playAreaController != null)
            {
                AIPlaneEntity aIPlaneEntity = playAreaController.aiController;
                // Only allies that are not in escort standby can be offered.
                if ((aIPlaneEntity != null) && (aIPlaneEntity.GetPlaneType() == AIPlaneType.ALLY) && !aIPlaneEntity.IsInEscortStandby())
                {
                    targetWingman = aIPlaneEntity;
                    targetButton.SwitchState(WingmanButtonState.GROUP_UP);
                }
            }
        }
    }


    public void OnTriggerExit(Collider _collider)
    {
        if(activeWingman == null)
        {
            PlanePlayAreaTriggerController playAreaController = _collider.gameObject.GetComponent<PlanePlayAreaTriggerController>();
            // Leaving the area of some other ally keeps the current candidate.
            if((playAreaController != null) && (targetWingman == playAreaController.aiController))
            {
                targetWingman = null;
                targetButton.SwitchState(WingmanButtonState.DISABLED);
            }
        }
    }    
    
    public void ToggleWingman()
    {
        // With no candidate and no wingman, a click does nothing.
        if ((activeWingman == null) && (targetWingman != null))
        {
            activeWingman = targetWingman;
            activeWingman.MakeWingman(this.transform, movementController, this);
            targetButton.SwitchState(WingmanButtonState.DISPERSE);
            cameraFollowController.SetWingManActive(true);

            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Wingman Gained", LevelManager.Instance.GetCurrentLevelName(), 0);
            }
        }
        else if (activeWingman != null)
        {
            activeWingman.RemoveWingman();
            activeWingman = null;
            // The released plane stays the candidate, so the button offers GROUP_UP again.
            targetButton.SwitchState(WingmanButtonState.GROUP_UP);
            PlaneFormationController formationController = movementController.gameObject.GetComponent<PlaneFormationController>();
            // The camera keeps its wingman mode while the formation still holds other wingmen.
            if (formationController.GetWingmanCount() == 0)
            {
                cameraFollowController.SetWingManActive(false);
            }

            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogEvent("Gameplay", "Wingman Lost", LevelManager.Instance.GetCurrentLevelName(), 0);
            }
        }
    }

    public AIPlaneEntity GetWingman()
    {
        return activeWingman;
    }

    public PlaneShootingController GetShootingController()
    {
        // Returns null when no wingman is recruited.
        return (activeWingman == null) ? null : activeWingman.GetShootingController();
    }

}
