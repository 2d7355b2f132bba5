using UnityEngine;

// The gamepad-remapping panel of the options' Controls page.
public class UIControllerMapping : MonoBehaviour
{
	// The panel that is shown or hidden (a child, so this component stays findable)
	public GameObject remappingMenu;

	public void SetRemappingMenuActive(bool _active)
	{
		if (remappingMenu != null)
		{
			remappingMenu.SetActive(_active);
		}
	}
}
