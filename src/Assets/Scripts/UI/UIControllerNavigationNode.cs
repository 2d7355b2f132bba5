/*
 * Lets a controller move focus between UI buttons through four linked neighbour nodes and press
 * the focused button with MENU_CONFIRM. It registers with PlayerInputManager in Start, which calls
 * OnInputMethodChanged immediately; from then on, only nodes marked startSelected take focus, and
 * only while the controller is the active input. A separate shortcut button can click this node's
 * button whether or not it is focused.
 */
using UnityEngine;


using UnityEngine.UI;


public class UIControllerNavigationNode : MonoBehaviour, IInputMethodChangedListener
{
	public UIControllerNavigationNode upElement, downElement, leftElement, rightElement;

	/// <summary>
	/// BUTTON_COUNT means no shortcut is assigned.
	/// </summary>
	public PlayerInputButtonType shortcutButton = PlayerInputButtonType.BUTTON_COUNT;
	public bool isSelected; 
	public bool startSelected;

	/// <summary>
	/// Set when focus arrives, so the stick push or press that moved focus here cannot confirm or
	/// move focus again until both axes return to near zero.
	/// </summary>
	private bool waitForClearedInput;

	private Button button;
	// Use this for initialization
	void Start()
	{
		PlayerInputManager.Instance.AddInputMethodChangedListener(this);
		button = GetComponent(typeof(Button)) as Button;
	}
	
	// Update is called once per frame
	void Update()
	{
		if (shortcutButton != PlayerInputButtonType.BUTTON_COUNT && PlayerInputManager.Instance.IsButtonDown(shortcutButton))
		{
			button.onClick.Invoke();
		}

		if (isSelected)
		{
			if (!waitForClearedInput && PlayerInputManager.Instance.IsButtonDown(PlayerInputButtonType.MENU_CONFIRM))
			{
				button.onClick.Invoke();
			}

			// Right is checked first, then left, up and down, so a diagonal push moves in only one
			// direction per frame.
			if (!waitForClearedInput &&
			    PlayerInputManager.Instance.GetAxisState(PlayerInputAxisType.HORIZONTAL_MOVEMENT) > 0.05f &&
				rightElement != null)
			{
				// The target's Select sets its wait flag, so it will not move focus on in the same
				// frame even if its Update runs after this one.
				rightElement.Select();
				isSelected = false;
			}
			else if (!waitForClearedInput &&
			         PlayerInputManager.Instance.GetAxisState(PlayerInputAxisType.HORIZONTAL_MOVEMENT) < -0.05f &&
			         leftElement != null)
			{
				leftElement.Select();
				isSelected = false;
			}
			else if (!waitForClearedInput &&
			         PlayerInputManager.Instance.GetAxisState(PlayerInputAxisType.VERTICAL_MOVEMENT) > 0.05f &&
			         upElement != null)
			{
				upElement.Select();
				isSelected = false;
			}
			else if (!waitForClearedInput &&
			         PlayerInputManager.Instance.GetAxisState(PlayerInputAxisType.VERTICAL_MOVEMENT) < -0.05f &&
			         downElement != null)
			{
				downElement.Select();
				isSelected = false;
			}
			else if (Mathf.Abs(PlayerInputManager.Instance.GetAxisState(PlayerInputAxisType.HORIZONTAL_MOVEMENT)) < 0.05f &&
			         Mathf.Abs(PlayerInputManager.Instance.GetAxisState(PlayerInputAxisType.VERTICAL_MOVEMENT)) < 0.05f)
			{
				waitForClearedInput = false;
			}
		}
	}

	public void Select()
	{
		isSelected = true;
		waitForClearedInput = true;
	}


	public void OnInputMethodChanged(PlayerInputType _type)
	{
		// Every node drops focus when the input method changes, so only startSelected nodes regain
		// it.
		isSelected = false; 

		if (startSelected && _type == PlayerInputType.CONTROLLER)
		{
			isSelected = true;
		}
	}

}
