/*
 * Turns a touch inside a screen zone into a virtual joystick reading each frame. RefreshControls
 * pulls sensitivity, reset speed and the fixed-or-floating mode from GameSettings and picks the
 * matching touch zone; Awake runs it first, so touchZone and screenScale exist before Update runs.
 * Update picks the controlling finger, measures its offset from a start point, converts that to
 * reference-resolution units, applies sensitivity and a dead zone, limits it to unit length and
 * shapes it with rampCurve. Other scripts poll GetLatestInput or GetLatestRawInput for the result.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIJoystickController : MonoBehaviour
{
    public float joystickResetSpeed;
    public Vector2 sensitivity;

    /// <summary>
    /// Per-axis dead zone, in the same scaled units as the measured offset; only x and y are read.
    /// </summary>
    public Vector3 deadZone = new Vector3(5f, 5f, 0f);

    private RectTransform touchZone;
    public RectTransform touchZoneMoveable;
    public RectTransform touchZoneFixed;

    public RectTransform joystickDisplay;
	public RectTransform joystickParent;

    public RectTransform joystickFixedTarget;

    public AnimationCurve rampCurve;

    public CanvasScaler canvasScaler;
    private Vector2 screenScale;

    public float maxMovement = 65f;

    private bool isTouchActive;
    private Vector2 touchStartPosition;
    private Vector2 currentInput;
	private Vector2 currentRawInput;
	
	private bool isFixedJoystick;
	private Vector3 orgPosition;
	private float joystickResetSpeedModifier;

	/// <summary>
	/// Finger id of the touch currently steering the stick, or -1 when no finger is tracked.
	/// </summary>
	private int touchID;
	
	protected void Awake()
	{
		orgPosition = joystickParent.anchoredPosition;
		this.touchID = -1;
        RefreshControls();
	}

    public void RefreshControls()
    {
		sensitivity = Vector2.one * GameSettings.Instance.ControlSensitivity;

        // Ratio of reference resolution to real screen size: a 1920-wide reference on a
        // 960-pixel-wide screen gives 2, so offsets are measured in canvas units rather than
        // pixels.
        screenScale = new Vector2(canvasScaler.referenceResolution.x / Screen.width, canvasScaler.referenceResolution.y / Screen.height);

        joystickResetSpeedModifier = GameSettings.Instance.JoystickResetSpeed;

        isFixedJoystick = GameSettings.Instance.FixedJoystick;

        // Fixed mode parks the stick at the fixed target and listens only on the fixed zone;
        // floating mode uses the moveable zone and places the stick wherever the finger lands.
        if (isFixedJoystick)
        {
            joystickParent.anchoredPosition = joystickFixedTarget.anchoredPosition;
            touchZone = touchZoneFixed;
            touchZoneFixed.gameObject.SetActive(true);
            touchZoneMoveable.gameObject.SetActive(false);
        }
        else
        {
            touchZone = touchZoneMoveable;
            touchZoneFixed.gameObject.SetActive(false);
            touchZoneMoveable.gameObject.SetActive(true);
        }
    }

	protected void Update()
	{
		int activeTouchIndex = -1;

        int numberOfTouchesInControlArea = 0;
        // Counted first so the next loop knows whether any touch is inside the zone at all.
        for(int i = 0; i < Input.touchCount; ++i)
        {
            if(RectTransformUtility.RectangleContainsScreenPoint(touchZone, Input.touches[i].position))
            {
                numberOfTouchesInControlArea++;
            }
        }

        for (int i = 0; i < Input.touchCount; ++i) 
		{
            // A touch qualifies if it is inside the zone or, when no touch is inside, if it is the
            // finger already tracked, so a drag that slides out of the zone keeps control. The
            // first qualifying touch wins.
            if ((numberOfTouchesInControlArea == 0 && Input.touches[i].fingerId == touchID) ||
                RectTransformUtility.RectangleContainsScreenPoint(touchZone, Input.touches[i].position))
            {
                activeTouchIndex = i;

                // A new finger or a fresh press resets the start point; a continuing drag keeps
                // the old one.
                if(!isTouchActive ||
                   Input.touches[i].fingerId != touchID)
                {
                    this.touchID = Input.touches[i].fingerId;
                    if(!isFixedJoystick)
                    {
                        touchStartPosition = Input.touches[i].position;
                        joystickParent.transform.position = touchStartPosition;

                        isTouchActive = true;
                    }
                    else
                    {
                        // Fixed mode measures from the stick's current position, with each
                        // coordinate raised to at least maxMovement.
                        touchStartPosition = joystickParent.transform.position;
                        if (touchStartPosition.x < maxMovement)
                        {
                            touchStartPosition.x = maxMovement;
                        }
                        if (touchStartPosition.y < maxMovement)
                        {
                            touchStartPosition.y = maxMovement;
                        }
                    }
                }
                break;
            }
		}

        Vector2 touchPosition = Vector2.zero;
        // Recomputed from this frame's search in both modes, so the flag set only in the floating
        // branch above is overwritten here.
        isTouchActive = activeTouchIndex != -1;

        if (!isTouchActive)
        {
            this.touchID = -1;
        }
        else
        {
            touchPosition = Input.touches[activeTouchIndex].position;
        }

		if (isTouchActive)
		{
			Vector2 result = touchPosition - touchStartPosition;
            // Scaling happens before the dead zone, so deadZone is in sensitivity-scaled canvas
            // units.
            result = Vector2.Scale(Vector2.Scale(result, screenScale), sensitivity);

            // The dead zone is subtracted rather than just cut off, so output starts from zero at
            // its edge: with deadZone 5, x = 8 becomes 3, x = 4 becomes 0 and x = -8 becomes -3.
            if (result.x > 0f)
            {
                if (result.x <= deadZone.x)
                {
                    result.x = 0f;
                }
                else
                {
                    result.x -= deadZone.x;
                }
            }
            else if (result.x < 0f)
            {
                if (result.x >= -deadZone.x)
                {
                    result.x = 0f;
                }
                else
                {
                    result.x += deadZone.x;
                }
            }

            if (result.y > 0f)
            {
                if (result.y <= deadZone.y)
                {
                    result.y = 0f;
                }
                else
                {
                    result.y -= deadZone.y;
                }
            }
            else if (result.y < 0f)
            {
                if (result.y >= -deadZone.y)
                {
                    result.y = 0f;
                }
                else
                {
                    result.y += deadZone.y;
                }
            }

            // Maps the offset to at most unit length: with maxMovement 65, (32.5, 0) becomes (0.5,
            // 0), while anything 65 or longer keeps only its direction.
            if (result.magnitude >= maxMovement)
            {
                result = result.normalized;
            }
            else
            {
                result = result / maxMovement;
            }
			
			// The knob sits at most half of maxMovement from the centre.
			joystickDisplay.anchoredPosition = result * maxMovement * 0.5f;

			// The curve is evaluated on each axis's magnitude in 0..1 and the sign is restored
			// afterwards.
			currentInput.x = rampCurve.Evaluate(Mathf.Abs(result.x)) * Mathf.Sign(result.x);
			currentInput.y = rampCurve.Evaluate(Mathf.Abs(result.y)) * Mathf.Sign(result.y);

			currentRawInput = currentInput;
        }
		else
		{
            // After release the knob slides home at joystickResetSpeed times the settings
            // modifier, in units per second; the smoothed input follows the knob's position, while
            // the raw input drops to zero at once.
            joystickDisplay.anchoredPosition = Vector2.MoveTowards(joystickDisplay.anchoredPosition, Vector2.zero, joystickResetSpeed * joystickResetSpeedModifier * Time.deltaTime);
            currentInput = Vector2.Scale(joystickDisplay.anchoredPosition / maxMovement, sensitivity);
			currentRawInput = Vector2.zero;
		}
	}
	
	public Vector2 GetLatestInput()
	{
        return currentInput;
	}
	
	public Vector2 GetLatestRawInput()
	{
		return currentRawInput;
	}
}
