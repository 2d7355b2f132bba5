using UnityEngine;

/// <summary>
/// Switches between the named menus (canvas roots) of a scene: one shown, the others hidden.
/// Lives on a GameObject named "UIManager".
/// </summary>
public class UIManager : MonoBehaviour
{
	private static UIManager instance;

	[System.Serializable]
	public class UIMenu
	{
		public string name;
		public GameObject menuObject;
		public Animator introAnimator;
		public string introStateName;
	}

	/// <summary>
	/// The menus by name. Several entries may share a name (a menu made of several canvases),
	/// and one object may appear under several names (shown when any of them is active).
	/// </summary>
	public UIMenu[] menus;

	/// <summary>
	/// Name of the active menu; set it in the inspector for the menu shown when the scene starts.
	/// </summary>
	public string currentState;

	private string previousState = string.Empty;

	public static UIManager Instance
	{
		get
		{
			if(instance == null)
			{
				// try to find an instance of the script in the scene
				instance = GameObject.FindObjectOfType<UIManager>();
			}
			
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Shows the named menu, hides every other one and remembers the menu it replaces.
	/// With _playIntro the menu's intro state is played (if it has one).
	/// </summary>
	public void ActivateUIMenu(string _menu, bool _playIntro = true)
	{
		if (!HasUIMenu(_menu))
		{
			Debug.LogWarning("UIManager: no menu named \"" + _menu + "\"");
			return;
		}

		if (currentState != _menu)
		{
			previousState = currentState;
			currentState = _menu;
		}

		for (int i = 0; i < menus.Length; i++)
		{
			if (menus[i].menuObject != null)
			{
				menus[i].menuObject.SetActive(IsObjectInMenu(menus[i].menuObject, _menu));
			}
		}

		if (_playIntro)
		{
			for (int i = 0; i < menus.Length; i++)
			{
				if (menus[i].name == _menu && menus[i].introAnimator != null && !string.IsNullOrEmpty(menus[i].introStateName))
				{
					menus[i].introAnimator.Play(menus[i].introStateName, 0, 0f);
				}
			}
		}
	}

	/// <summary>
	/// Goes back to the menu shown before the current one.
	/// </summary>
	public void ActivatePervousUIMenu()
	{
		if (!string.IsNullOrEmpty(previousState))
		{
			ActivateUIMenu(previousState);
		}
	}

	/// <summary>
	/// Shows or hides the named menu without changing the current state.
	/// </summary>
	public void SetEnabledUIMenu(string _menu, bool _enabled)
	{
		for (int i = 0; i < menus.Length; i++)
		{
			if (menus[i].name == _menu && menus[i].menuObject != null)
			{
				menus[i].menuObject.SetActive(_enabled);
			}
		}
	}

	/// <summary>
	/// Returns true if a menu of that name is listed.
	/// </summary>
	public bool HasUIMenu(string _menu)
	{
		for (int i = 0; i < menus.Length; i++)
		{
			if (menus[i].name == _menu)
			{
				return true;
			}
		}
		return false;
	}

	private bool IsObjectInMenu(GameObject _object, string _menu)
	{
		for (int i = 0; i < menus.Length; i++)
		{
			if (menus[i].menuObject == _object && menus[i].name == _menu)
			{
				return true;
			}
		}
		return false;
	}
}
