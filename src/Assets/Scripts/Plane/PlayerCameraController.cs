using UnityEngine;

/// <summary>
/// The player's view of his plane (PlayerCameraMode). After a model loads it applies the saved view
/// (PlayerPrefs "PlayerCameraMode", else the default); a reset goes back to the default view.
/// A view shows its own objects and hides the other view's.
/// </summary>
public class PlayerCameraController : MonoBehaviour
{
	private const string CAMERA_MODE_KEY = "PlayerCameraMode";

	public PlayerCameraMode defaultCameraMode = PlayerCameraMode.THIRD_PERSON;
	public GameObject[] firstPersonObjects;
	public GameObject[] thirdPersonObjects;

	private PlayerCameraMode cameraMode;

	public void LoadCameraMode()
	{
		cameraMode = defaultCameraMode;

		if (PlayerPrefs.HasKey(CAMERA_MODE_KEY))
		{
			int savedMode = PlayerPrefs.GetInt(CAMERA_MODE_KEY);
			if (savedMode == (int)PlayerCameraMode.FIRST_PERSON || savedMode == (int)PlayerCameraMode.THIRD_PERSON)
			{
				cameraMode = (PlayerCameraMode)savedMode;
			}
		}

		ApplyCameraMode();
	}

	public void ResetCameraMode()
	{
		cameraMode = defaultCameraMode;
		ApplyCameraMode();
	}

	private void ApplyCameraMode()
	{
		SetObjectsActive(firstPersonObjects, cameraMode == PlayerCameraMode.FIRST_PERSON);
		SetObjectsActive(thirdPersonObjects, cameraMode != PlayerCameraMode.FIRST_PERSON);
	}

	private void SetObjectsActive(GameObject[] _objects, bool _active)
	{
		if (_objects == null)
			return;

		for (int i = 0; i < _objects.Length; i++)
		{
			if (_objects[i] != null)
			{
				_objects[i].SetActive(_active);
			}
		}
	}
}
