/*
 * Forwards out-of-bounds changes to one assigned handler: the AI plane controller if set,
 * otherwise the player controller.
 */
using UnityEngine;

public class PlanePlayAreaTriggerController : MonoBehaviour
{
    public PlayerOutOfBoundsController outOfBoundsController;
    public AIPlaneEntity aiController;

    bool isOutOfBounds = false;

	// Use this for initialization
	void Start()
    {
		
	}
	
	// Update is called once per frame
	void Update()
    {

    }

    public void SetIsOutOfBounds(bool _outOfBounds)
    {
        // If neither handler is assigned, the call does nothing.
        if (aiController != null)
        {
            aiController.SetIsOutOfBounds(_outOfBounds);
        }
        else if (outOfBoundsController != null)
        {
            outOfBoundsController.SetIsOutOfBounds(_outOfBounds);
        }
    }

}
