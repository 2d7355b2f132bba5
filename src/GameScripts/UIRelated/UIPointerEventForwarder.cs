/*
 * Catches pointer events on this object and hands them to the down and up handlers found on two
 * other objects. Start looks those handlers up, so both objects must be assigned and carry such
 * components before any event arrives.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIPointerEventForwarder : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
{
    public bool forwardDownEvents = false;
    public GameObject pointerDownObject;

    public bool forwardUpEvents = false;
    public GameObject pointerUpObject;

    private IPointerDownHandler pointerDownTarget;
    private IPointerUpHandler pointerUpTarget;

    private bool containsPointer;

    // Use this for initialization
    void Start ()
    {
        pointerDownTarget = pointerDownObject.GetComponent<IPointerDownHandler>();
        pointerUpTarget = pointerUpObject.GetComponent<IPointerUpHandler>();
    }

    // Update is called once per frame
    void Update ()
    {
    }

    public void OnPointerDown(PointerEventData _data)
    {
        // Set only by a press here and cleared by exit.
        containsPointer = true;

        if (forwardDownEvents)
        {
            pointerDownTarget.OnPointerDown(_data);
        }
    }

    public void OnPointerUp(PointerEventData _data)
    {
        // Up is passed on when forwarding is on, or when the pointer left after its press, because
        // exit clears containsPointer.
        if (!containsPointer || forwardUpEvents) {
            pointerUpTarget.OnPointerUp(_data);
        }
    }

    public void OnPointerExit(PointerEventData _data)
    {
        containsPointer = false;
    }
}
