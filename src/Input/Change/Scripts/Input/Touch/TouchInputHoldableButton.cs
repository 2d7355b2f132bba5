/*
 * Turns pointer down and up events on a UI element into a per-frame button state for the given
 * button type. Pointer events only set a flag; Update advances the state once per frame. DOWN and
 * UP each last exactly one frame, with HELD and IDLE in between. A press and release that both
 * arrive between two Updates leave the state unchanged.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class TouchInputHoldableButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
	public PlayerInputButtonType buttonType;
	PlayerInputButtonState buttonState;
	private bool isDown;

	// Use this for initialization
	void Start()
	{
		buttonState = PlayerInputButtonState.IDLE;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (isDown)
		{
			if (buttonState == PlayerInputButtonState.IDLE || buttonState == PlayerInputButtonState.UP)
			{
				buttonState = PlayerInputButtonState.DOWN;
			}
			else
			{
				buttonState = PlayerInputButtonState.HELD;
			}
		}
		else
		{
			if(buttonState == PlayerInputButtonState.DOWN || buttonState == PlayerInputButtonState.HELD)
			{
				buttonState = PlayerInputButtonState.UP;
			}
			else
			{
				buttonState = PlayerInputButtonState.IDLE;
			}
		}
	}

	public void OnPointerDown(PointerEventData _data)
	{
		isDown = true;
	}
	public void OnPointerUp(PointerEventData _data)
	{
		isDown = false;
	}
	public PlayerInputButtonState GetButtonState()
	{
		return buttonState;
	}
}
