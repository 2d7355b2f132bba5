/*
 * Turns a throttle value into the plane's current move speed every frame and writes it back
 * through PlaneMovementController. SpeedMod, kept in 0..1, picks a speed between the min, start
 * and max speeds. That speed is then scaled by a pitch factor unless preventPitchMod is set.
 */
using UnityEngine;

public class PlaneSpeedController : MonoBehaviour 
{
    [SerializeField]
    private float speedMod;
    public float SpeedMod { 
        get {
            return speedMod;
        } 
        set {
            speedMod = Mathf.Clamp(value, 0.0f, 1.0f);
        } 
    }
    public float maxPitchSpeedAdjustment;

    [HideInInspector]
    public bool preventPitchMod = false;
    private PlaneMovementController movementController;
	// Use this for initialization
	void Start () 
    {
        movementController = GetComponent<PlaneMovementController>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        PlaneParameters parms = movementController.GetPlaneParameters();
        float currentX = transform.eulerAngles.x;

        if (currentX <= -360.0f)
        {
            currentX += 360.0f;
        }

        if (currentX >= 360.0f)
        {
            currentX -= 360.0f;
        }

        // Pitch within ten degrees of level counts as level, so small wobbles leave the speed
        // unchanged.
        if ((currentX >= 350.0f) || ((currentX <= 10.0f) && (currentX >= -10.0f)))
        {
            currentX = 0.0f;
        }
        

        // Example: a pitch of 30 with maxPitchSpeedAdjustment 0.5 gives 1 + 0.5 * 0.5 = 1.25, and
        // a pitch of 330 gives 1 - 0.25 = 0.75.
        float pitchAdjust = 1.0f + (Mathf.Sin(currentX * Mathf.Deg2Rad) * maxPitchSpeedAdjustment);

        float speedVal = parms.startMoveSpeed;
        // A speedMod of 0.5 maps to the start speed; above it the speed blends toward max, below
        // it toward min. With speedMod 0.75 the speed is start + 0.5 * (max - start), and speedMod
        // 0 gives exactly min.
        if (speedMod > 0.5)
        {
            speedVal += ((speedMod * 2.0f) - 1.0f) * (parms.maxMoveSpeed - parms.startMoveSpeed);
        }
        else if (speedMod < 0.5f)
        {
            speedVal += (1.0f - (speedMod * 2.0f)) * (parms.minMoveSpeed - parms.startMoveSpeed);
        }
        parms.currentMoveSpeed = preventPitchMod ? speedVal : speedVal * pitchAdjust;
        movementController.SetPlaneParameters(parms);
	}
}
