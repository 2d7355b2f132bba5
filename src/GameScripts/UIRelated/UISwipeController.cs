/*
 * Detects one swipe per press: the pointer travel from down to up, in reference-resolution units,
 * is classified by its larger axis and sent to every registered ISwipeHandler. Handlers may be
 * added before Start, since both Start and AddSwipeHandler create the list on demand.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface ISwipeHandler
{
    void OnSwipe(SwipeType _type);
}

public enum SwipeType
{
    NONE = 0,
    LEFT = 1,
    UP = 2,
    RIGHT = 3,
    DOWN = 4
}

public class UISwipeController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{

    public float minimumSwipeDistance;
    public CanvasScaler canvasScaler;

    private List<ISwipeHandler> swipeHandlers;
    private Vector2 swipeStartPos;

    private Vector2 screenScale;

    // Use this for initialization
    void Start()
    {
        if (swipeHandlers == null)
        {
            swipeHandlers = new List<ISwipeHandler>();
        }

        screenScale = new Vector2(canvasScaler.referenceResolution.x / Screen.width, canvasScaler.referenceResolution.y / Screen.height);
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void AddSwipeHandler(ISwipeHandler _handler)
    {
        if (swipeHandlers == null)
        {
            swipeHandlers = new List<ISwipeHandler>();
        }

        swipeHandlers.Add(_handler);
    }

    public void OnPointerDown(PointerEventData _data)
    {
        swipeStartPos = _data.position;
    }

    public void OnPointerUp(PointerEventData _data)
    {
        Vector2 swipeVector = Vector2.Scale( _data.position - swipeStartPos, screenScale);

        // Shorter strokes send nothing, so handlers never receive NONE from here.
        if (swipeVector.magnitude >= minimumSwipeDistance)
        {
            SwipeType swipeType = SwipeType.NONE;

            // Example at scale 1: down at (100,100) and up at (300,150) give (200,50), length
            // about 206; if that meets minimumSwipeDistance, x dominates and RIGHT is sent. Equal
            // axes count as vertical.
            if (Mathf.Abs(swipeVector.x) > Mathf.Abs(swipeVector.y))
            {
                swipeType = swipeVector.x > 0f ? SwipeType.RIGHT : SwipeType.LEFT;
            }
            else
            {
                swipeType = swipeVector.y > 0f ? SwipeType.UP : SwipeType.DOWN;
            }

            for (int i = 0; i < swipeHandlers.Count; ++i)
            {
                swipeHandlers[i].OnSwipe(swipeType);
            }
        }
    }
}
