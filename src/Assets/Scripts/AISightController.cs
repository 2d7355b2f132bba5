using UnityEngine;
using System.Collections.Generic;

/*************************
 * AI SIGHT TARGET CLASS *
 *************************/

//target class with all the values we need to store for a target for ai sight
public class AISightTarget {
    //the target we are meant to see
    public GameObject target;
    //the health of that target for ease of access
    public HealthController targetHealth;
    //the ai target if it has one, to determine what health the target has for missions
    public AIPlaneEntity ai;
    //the amount of time that has passed since this target was seen within line of sight of this plane
    public float timeSinceLastSeen;
}


/// <summary>
/// Tracks opposing planes within sight range, keyed by plane id, and keeps one active target until
/// it expires or is forgotten.
/// </summary>
public class AISightController : MonoBehaviour {

    //the plane manager for easy reference to all planes in the scene
    private static PlaneManager planeManager;
    //the ai controller that this sight controller is serving
    private AIPlaneEntity aiController;
    //dictionary of all the targets this plane can see and what time that target was last seen at
    private Dictionary<int, AISightTarget> sightTargets;
    //the target that is deemed closest to this plane
    private AISightTarget activeTarget;

    //whether or not this should be scanning for new targets
    private bool isLooking = false;
    //whether or not we are ignoring the player in favor of ally planes
    private bool ignorePlayer;

    //planes that is checked against this plane's sight
    private List<AIPlaneEntity> planes;
    //list of sight ids that we need to remove periodically
    private List<int> toRemove;

    //reference to the follow state of the controller
    [HideInInspector]
    public AIFollowTargetState followState;

    /*************************
     * MONOBEHAVIOUR METHODS *
     *************************/

    private void Start () {
        sightTargets = new Dictionary<int, AISightTarget>();

        //get the plane manager for iteration later
        if (planeManager == null) {
            planeManager = PlaneManager.Instance;
        }

        aiController = GetComponent<AIPlaneEntity>();

        //init the toRemove list
        toRemove = new List<int>();

        isLooking = true;
    }

    private void Update () {
        if (isLooking) {
            //the sight controller references all planes of the opposite type
            planes = planeManager.GetActivePlanesOfType(aiController.planeType == AIPlaneType.ENEMY ? AIPlaneType.ALLY : AIPlaneType.ENEMY);

            //store the playing field, as it gets tested against all ai
            for (int i = 0; i < planes.Count; i++) {
                CheckPlaneAgainstLineOfSight(planes[i].gameObject, planes[i].GetID());
            }

            //if we are an enemy, we check against the escort planes also, since we are escorting an ally
            if (aiController.planeType == AIPlaneType.ENEMY) {

                if (MissionManager.Instance.GetMissionType() == MissionType.ESCORT_ALLIES) {
                    //store the playing field, as it gets tested against all ai
                    planes = planeManager.GetAllEscortPlanes();
                    for (int i = 0; i < planes.Count; i++) {
                        if (!planes[i].IsInEscortStandby()) {
                            CheckPlaneAgainstLineOfSight(planes[i].gameObject, planes[i].GetID());
                        }
                        
                    }
                }

                //use -1 as the key for the player because the plane managers don't have them in their list
                CheckPlaneAgainstLineOfSight(planeManager.GetPlayerPlane(), -1);
            }

            AISightTarget target = null;

            //clear the list of indeces to remove
            toRemove.Clear();

            //go through all the targets we have and update their time
            foreach (KeyValuePair<int, AISightTarget> entry in sightTargets) {
                target = entry.Value;
                // Every entry ages each frame. CheckPlaneAgainstLineOfSight resets the age to 0
                // while the plane stays in range.
                target.timeSinceLastSeen += Time.deltaTime;

                //if this target is expired, mark it as to remove
                if (target.targetHealth == null || !target.targetHealth.IsAlive() || target.timeSinceLastSeen >= aiController.parameters.sightTimeToForgetTarget || (target.ai != null && target.ai.IsInEscortStandby())) {
                    // Keys are collected here and removed after the loop, because a Dictionary
                    // cannot be modified during foreach.
                    toRemove.Add(entry.Key);

                    if (target == activeTarget) {
                        activeTarget = null;
                    }
                }

            }

            //remove any expired targets from the list
            for (int i = 0; i < toRemove.Count; i++) {
                sightTargets.Remove(toRemove[i]);
            }

            //if we don't have an active target, set the closest target (which should be an enemy, unless in escort mission, where there might be enemy ai spawned), even if there is nothing in the list (will set to null)
            if (activeTarget == null) {
                // A new target is chosen only once the old one is gone, so a closer plane
                // appearing later does not replace a live active target.
                ChooseClosestTarget();
            }
        }
    }

    //helper function to iterate through all planes and see if they are within this plane's sights
    private void CheckPlaneAgainstLineOfSight(GameObject _plane, int _planeID) {
        //check if the target plane is within this plane's sight distance
        AISightTarget sightTarget = null;

        //if the target plane is within distance, try to add it to the list of targets. This is done with TryGetValue because it gets held back by around 4ms compared to if we iterated through the list with foreach (foreach takes around 8ms worth instead)
        if ((_plane.transform.position - transform.position).sqrMagnitude <= aiController.parameters.sightDistance) {
            // A plane already in the dictionary just has its age refreshed, keeping the original
            // entry object.
            if (sightTargets.TryGetValue(_planeID, out sightTarget)) {
                sightTarget.timeSinceLastSeen = 0;
            }
            else {
                sightTarget = new AISightTarget();
                sightTarget.target = _plane;
                sightTarget.targetHealth = _plane.GetComponent<HealthController>();
                sightTarget.ai = _plane.GetComponent<AIPlaneEntity>();

                sightTargets.Add(_planeID, sightTarget);
            }
        }
    }

    /*******************
     * GETTER / SETTER *
     *******************/

    public AISightTarget GetActiveTarget() {
        return activeTarget;
    }

    /*****************
     * USER FUNCTION *
     *****************/

    public void ForgetActiveTarget() {
        activeTarget = null;
    }

    public void ChooseClosestTarget() {
        float distance = 0;
        AISightTarget closestTarget = null;
        AISightTarget target = null;

        foreach (KeyValuePair<int, AISightTarget> entry in sightTargets) {
            bool skipTarget = false;
            target = entry.Value;

            //if we are ignoring the player, and this entry is the player, skip it
            if (ignorePlayer && target.target.GetComponent<PlayerInputController>()) { 
                skipTarget = true;
            }

            if (ignorePlayer && target.target.GetComponent<AIPlaneEntity>() != null && target.target.GetComponent<AIPlaneEntity>().GetAIPlaneState() == AIPlaneState.WINGMANING) {
                skipTarget = true;
            }

            if (!skipTarget) {
                //if this target is the follow target, always select it as the closest target (it gets always included in the sightTargets list anyway)
                if (target.target.transform == followState.GetFollowTarget()) {
                    closestTarget = target;
                    break;
                } else {
                    //get the distance from the target to this plane
                    float testDistance = Vector3.Distance(target.target.transform.position, transform.position);

                    //if the closestTarget is not set OR the distance from the target to this ai is closer than the current closest distance, change the closestTarget and distance and finish when the list is all iterated
                    if (closestTarget == null || testDistance < distance) {
                        closestTarget = target;
                        distance = testDistance;
                    }
                }
            }
        }

        //In escort mode, allied planes can target wingmen
        if (closestTarget != null && closestTarget.target != null) {

            PlaneFormationController controller = closestTarget.target.GetComponent<PlaneFormationController>();

            if (controller != null) {

                if (ignorePlayer) { return; }

                //if while targeting the player, they grouped up with an escort plane, reassign the active target
                GameObject wingMan = controller.GetWingman();
                // This changes the entry stored in the dictionary, because it is the same object.
                if (wingMan != null) {
                    closestTarget.target = wingMan;
                    closestTarget.targetHealth = wingMan.GetComponent<HealthController>();
                    closestTarget.ai = wingMan.GetComponent<AIPlaneEntity>();
                }
            }


        }


        activeTarget = closestTarget;

    }

    public void SetIgnorePlayer(bool _IgnorePlayer) {
        ignorePlayer = _IgnorePlayer;

        if (ignorePlayer) {
            if (activeTarget != null && activeTarget.target.GetComponent<PlayerInputController>() != null) {
                ForgetActiveTarget();
            }

            if (activeTarget != null && activeTarget.target.GetComponent<AIPlaneEntity>() != null && activeTarget.target.GetComponent<AIPlaneEntity>().GetAIPlaneState() == AIPlaneState.WINGMANING) {
                ForgetActiveTarget();
            }
        }
    }

    public bool IsIgnoringThePlayer() {
        return ignorePlayer;
    }

    public bool WasTargetingAllyWithHalfHealth() {
        if (activeTarget == null || activeTarget.ai == null || activeTarget.targetHealth == null) { return false; }
        // Exactly 50% health counts as half health.
        return (activeTarget.ai.GetPlaneType() == AIPlaneType.ALLY && activeTarget.targetHealth.GetHealthAsPercent() <= 0.5f);
    }    
}
