/*
 * Holds Inspector links to a velocity controller, an AI plane and a sticky-aim target transform;
 * Start and Update do nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlaneStickyAimCollisionController : MonoBehaviour 
{
    public VelocityController velocityController;
    public AIPlaneEntity aiController;
    
    public Transform stickyAimTarget;
    
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update () 
    {
	
    }
}
