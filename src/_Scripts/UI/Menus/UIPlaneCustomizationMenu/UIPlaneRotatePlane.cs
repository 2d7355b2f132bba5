/*
 * Turns a horizontal drag into camera rotation about the vertical axis, using the offset from the
 * drag's start scaled to canvas units; releasing stops rotation and clears the start.
 */
using UnityEngine;
using UnityEngine.EventSystems;


public class UIPlaneRotatePlane : MonoBehaviour, IPointerUpHandler, IDragHandler
{
	public CameraFollow cameraFollow;
	public UnityEngine.UI.CanvasScaler canvasScaler;
	private Vector2 screenScale;

	private Vector2 touchStartPos;
	private Vector2 touchCurrentPos;

	private bool setStartOffset;

	void Start(){
		// A 1920-wide reference on a 960-pixel screen gives 2, so a 100-pixel drag counts as 200.
		screenScale = new Vector2 (canvasScaler.referenceResolution.x / Screen.width, canvasScaler.referenceResolution.y / Screen.height);
	}

	public void OnDrag (PointerEventData _data)
	{
		if (!setStartOffset) {
			touchStartPos = _data.position;
			setStartOffset = true;
		}

		touchCurrentPos = _data.position - touchStartPos;
		touchCurrentPos = Vector2.Scale (touchCurrentPos, screenScale);

		cameraFollow.TurnOnCameraRotate ();
		Vector3 distanceDiff = new Vector3 (0, touchCurrentPos.x, 0);
		cameraFollow.SetRotationOfCamera (distanceDiff);
	}

	public void OnPointerUp (PointerEventData _data)
	{
		cameraFollow.TurnOffCameraRotate ();

		setStartOffset = false;
	}

	



}
