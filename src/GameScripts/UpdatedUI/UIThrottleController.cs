/*
 * Ties a UI slider to the player plane's speed multiplier, with every slider change pushed into
 * PlaneSpeedController.SpeedMod. Releasing the slider snaps it to the nearest quarter, which
 * becomes the idle value; in touch mode the slider then drifts back to idle whenever it is not
 * held. Each frame the wingman count caps the slider, and WasActive reports a manual change within
 * the last activityTimeout seconds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIThrottleController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// This is the UI SLIDER, setting the SPEED SPEED SPEED... only 'idle' speed, typically 50%, is typically handled here
    /// </summary>

    public Slider slider;
    /// <summary>
    /// Drift speed toward idle, in slider units per second.
    /// </summary>
    public float neutralSpeed;
    public PlaneMovementController playerMovement;

	public PlaneFormationController planeFormationController;
	/// <summary>
	/// Caps are slider fractions, applied by wingman count.
	/// </summary>
	public float speedWithOneWingman = 0.75f;
	public float speedWithTwoWingman = 0.5f;
	
    private PlaneSpeedController playerSpeed;
    public bool snapToDifferentSpeeds;
	
    private bool isBeingPressed;
    private bool wasActive;
    public float activityTimeout;
    private float timeSinceLastActivity;

    /// <summary>
    /// Rest point the slider drifts back to; set by the release snap.
    /// </summary>
    private float idleValue = 0.5f;
    private float maxSpeedValue = 1f;

    private void Start()
    {
        playerSpeed = playerMovement.GetComponent<PlaneSpeedController>();
        slider.onValueChanged.AddListener(UpdatePlayerSpeed);
        RefreshControls();
    }

    public void RefreshControls()
    {
        // Any stored type other than controller, including no stored value, turns drifting on.
        if (PlayerPrefs.GetString("InputType") == PlayerInputType.CONTROLLER.ToString())
        {
            snapToDifferentSpeeds = false;
        }
        else
        {
            snapToDifferentSpeeds = true;
        }
    }

    public void UpdatePlayerSpeed( float _value )
    {
        playerSpeed.SpeedMod = _value;
    }

    private void Update()
    {
        if (!isBeingPressed && slider.value != idleValue && snapToDifferentSpeeds)
        {
            // Drift passes true so it does not count as player activity.
            SetThrottleValue(Mathf.MoveTowards(slider.value, idleValue, neutralSpeed * Time.deltaTime), true);
        }

        //Middle value of 50% speed until certain time passes, snapping back to middle value.
        if (wasActive)
        {
            this.timeSinceLastActivity += Time.deltaTime;
            if (this.timeSinceLastActivity >= activityTimeout)
            {
                wasActive = false;
            }
        }
		
		// Without a formation controller the last cap stays; three or more wingmen restore the
		// full cap of 1.
		if(planeFormationController != null)
		{
			if( planeFormationController.GetWingmanCount() == 1 )
			{
				maxSpeedValue = speedWithOneWingman;
			}
			else if( planeFormationController.GetWingmanCount() == 2 )
			{
				maxSpeedValue = speedWithTwoWingman;
			}
			else
			{
				maxSpeedValue = 1f;
			}
		}
		
        if(slider.value > maxSpeedValue)
        {
            // Setting the slider fires onValueChanged, so SpeedMod follows the cap too.
            slider.value = maxSpeedValue;
        }
    }

    public void SetIdleValue(float _idleValue, bool _preventTimeReset = false)
    {
        // Acts only on a new value; setting the slider also fires UpdatePlayerSpeed through the
        // listener.
        if (_idleValue != idleValue)
        {
            idleValue = _idleValue;
            slider.value = idleValue;
            if (!_preventTimeReset) {
                wasActive = true;
                timeSinceLastActivity = 0f;
            }
        }
    }

    //Middle value of 50% speed until certain time passes, snapping back to middle value.
    public bool WasActive()
    {
        return wasActive;
    }

    public void SetThrottleValue( float _SliderValue, bool _preventTimeReset = false)
    {
        if (_SliderValue > maxSpeedValue)
        {
            _SliderValue = maxSpeedValue;
        }

        slider.value = _SliderValue;
        // SpeedMod is also written directly, so it holds even when the value did not change and no
        // event fires.
        playerSpeed.SpeedMod = slider.value;

        if (!_preventTimeReset)
        {
            wasActive = true;
            timeSinceLastActivity = 0f;
        }
    }

    /// <summary>
    /// Piecewise linear: minMoveSpeed maps to 0, startMoveSpeed to 0.5, maxMoveSpeed to 1. With 20,
    /// 40 and 80, a target of 60 gives 0.5 + 20 / 40 / 2 = 0.75 and 30 gives 10 / 20 / 2 = 0.25;
    /// results are not clamped.
    /// </summary>
    public float CalculateThrottleForSpeed( float _targetSpeed)
    {
        PlaneParameters currentPlaneModel = playerMovement.GetPlaneParameters();

        float resultSpeed = 0.5f;
        if( _targetSpeed > currentPlaneModel.startMoveSpeed )
        {
            resultSpeed = 0.5f + (_targetSpeed - currentPlaneModel.startMoveSpeed) / (currentPlaneModel.maxMoveSpeed - currentPlaneModel.startMoveSpeed) / 2f;
        }
        else if( _targetSpeed < currentPlaneModel.startMoveSpeed )
        {
            resultSpeed = (_targetSpeed - currentPlaneModel.minMoveSpeed) / (currentPlaneModel.startMoveSpeed - currentPlaneModel.minMoveSpeed) / 2f;
        }

        return resultSpeed;
    }

    public float GetThrottleValue()
    {
        if(slider.value > maxSpeedValue)
        {
            return maxSpeedValue;
        }

        return slider.value;
    }

    public void OnPointerDown(PointerEventData _data)
    {
        isBeingPressed = true;
    }

    public void OnPointerUp(PointerEventData _data)
    {
        isBeingPressed = false;

		// Rounds to the nearest quarter: 0.6 gives index 2, base 0.5 and remainder 0.1, so 0.5;
		// 0.63 leaves 0.13 and rounds up to 0.75; a remainder of exactly 0.125 rounds down.
		int lastIndexSwitchAt = Mathf.FloorToInt( slider.value / 0.25f );
		float currentSnapIndex = lastIndexSwitchAt * 0.25f;
		float middleOfTwoSnaps = slider.value - currentSnapIndex;
		
		if( middleOfTwoSnaps > 0.125f )
		{
			currentSnapIndex += 0.25f;
		}
		
        // If the snap equals the current idle value, SetIdleValue does nothing and Update drifts
        // the slider back.
        SetIdleValue(currentSnapIndex, false);
    }
}
