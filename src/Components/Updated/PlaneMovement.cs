/*
 * Flies the object forward under player input. Update reads three axes from the PlayerInputManager
 * singleton and accumulates them into pitch and yaw. FixedUpdate then moves the object, applies
 * the angles and eases roll toward its goal.
 */
using UnityEngine;

public class PlaneMovement : MonoBehaviour {

    public float forwardSpeed = 10;
    
    public float XValue;
    public float YValue;
    public float ZValue;

    public float ZValueGoal;

    private PlayerInputManager playerInputManager;

    void Start ()
    {
        playerInputManager = PlayerInputManager.Instance;
    }

	void Update ()
    {
        SetInput(new Vector2(playerInputManager.GetAxisState(PlayerInputAxisType.HORIZONTAL_MOVEMENT), playerInputManager.GetAxisState(PlayerInputAxisType.VERTICAL_MOVEMENT)));
        SetForwardSpeed(playerInputManager.GetAxisState(PlayerInputAxisType.SPEED_MODIFIER));
    }

    void FixedUpdate ()
    {
        transform.Translate(Vector3.forward * forwardSpeed * Time.deltaTime);

        transform.rotation = Quaternion.Euler(XValue, YValue, ZValue);

        // Roll closes 2.5 times the step time of the remaining gap each step, so a 0.02 second
        // step moves ZValue 5% toward ZValueGoal.
        ZValue = Mathf.Lerp(ZValue, ZValueGoal, 2.5f * Time.deltaTime);
	}


    public void SetInput(Vector3 Input)
    {
        XValue += -Input.y;
        YValue += Input.x;

        if (Input.x < -1)
        {
            ZValueGoal = 50;
        }
        else if(Input.x > 1)
        {
            ZValueGoal = -50;
        }
        else
        {
            ZValueGoal = 0;
        }
    }

    public void SetForwardSpeed(float _value)
    {
        forwardSpeed = _value;
    }
}
