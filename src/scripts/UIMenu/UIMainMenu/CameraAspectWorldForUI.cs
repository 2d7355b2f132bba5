using UnityEngine;

public class CameraAspectWorldForUI : MonoBehaviour
{
    public float aspectWide;
    public float aspectSquare;                  //fov values for the two extreme aspect views
    public Camera cameraToChangeAspect;        //the camera whose aspect we're changing: main menu camera
	
    void Start()
    {
        float aspectDifferential = cameraToChangeAspect.aspect - 1.33f;
        cameraToChangeAspect.fieldOfView = Mathf.Lerp(aspectSquare, aspectWide, (aspectDifferential/.44f));
    }
}
