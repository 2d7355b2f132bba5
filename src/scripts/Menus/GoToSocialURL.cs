/*
 * Opens whatever URL string it is given through Application.OpenURL.
 */
using UnityEngine;

public class GoToSocialURL : MonoBehaviour 
{
	public void OpenURLPage(string URLToOpen)
	{
		Application.OpenURL(URLToOpen);
	}
}
