using UnityEngine;

public class TiltController : MonoBehaviour
{
	public UnityEngine.UI.CanvasScaler canvasScaler;
	private Vector2 screenScale;
	private bool isTiltActive = false;

	private Vector2 touchStartPosition;
	private Vector2 currentTiltPosition;

	private Vector2 sensitivity;

	public Vector2 mouseEditorTiltCalibration = new Vector2(0.0080f, 0.04f);
	public Vector2 motionTiltCalibration = new Vector2(4.0f, 6.0f);

	private bool usingZAxis;
	private bool initTilt = false;
	private Vector2 currentInput;

	
	
	void Awake()
	{
		RefreshControls();
	}

	public void RefreshControls()
	{
		sensitivity = Vector2.one * GameSettings.Instance.ControlSensitivity;
		screenScale = new Vector2(canvasScaler.referenceResolution.x / Screen.width, canvasScaler.referenceResolution.y / Screen.height);
		initTilt = false;
	}


	void Update()
	{
		currentTiltPosition = Vector2.zero;
		Vector2 input = Vector2.zero;

		isTiltActive = true;

		if (!initTilt && Input.touchCount >= 1 )
		{

			if (Input.acceleration.normalized.z >= -0.7)
			{
				SetStartPosInfo(Input.acceleration.normalized.x, Input.acceleration.normalized.z);
				usingZAxis = true;
			}
			else
			{
				SetStartPosInfo(Input.acceleration.normalized.x, -Input.acceleration.normalized.y);
				usingZAxis = false;
			}
				
			initTilt = true;
		}



		if (usingZAxis)
		{	
			currentTiltPosition = new Vector2(Input.acceleration.normalized.x, Input.acceleration.normalized.z);
		}
		else
		{
			currentTiltPosition = new Vector2(Input.acceleration.normalized.x, -Input.acceleration.normalized.y);
		}

		if(isTiltActive)
		{
			Vector2 delta = currentTiltPosition - touchStartPosition;

			#if UNITY_EDITOR
			delta.x *= sensitivity.x * mouseEditorTiltCalibration.x;
			delta.y *= sensitivity.y * mouseEditorTiltCalibration.y;
			#else
			delta.x *= sensitivity.x * motionTiltCalibration.x;
			delta.y *= sensitivity.y * motionTiltCalibration.y;
			#endif

			input = delta;
		}
		else
		{
			input = Vector2.zero;
		}
		
		input.x = Mathf.Clamp(input.x, -1.0f, 1.0f);
		input.y = Mathf.Clamp(input.y, -1.0f, 1.0f);
		
		currentInput.x = Mathf.Lerp(currentInput.x, input.x, 0.1f);
		currentInput.y = Mathf.Lerp(currentInput.y, input.y, 0.2f);
	}

	public Vector2 GetLatestInput()
	{
		return currentInput;
	}

	public void SetStartPosInfo(float X, float Y)
	{
		currentTiltPosition = touchStartPosition = new Vector2(X, Y);
	}

	void TempReadOutAndReset()
	{
		if (Input.touchCount > 3)
		{
			initTilt = false;
		}
	}

	public void ResetTiltOffsets()
	{
		initTilt = false;
	}
}
