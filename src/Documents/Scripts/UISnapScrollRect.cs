/*
 * Snaps a horizontal grid of equal-width cells to the nearest cell whenever the left mouse button
 * is not held. Start records the resting x position and the cell width from the grid layout. Each
 * frame, Update finds the child slot closest to the current x and eases toward it.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISnapScrollRect : MonoBehaviour
{
    public float startOffset;
    public float cellSizePerObject;
    public bool centerAfterScroll;
    public float snapForce = 2.5f;//how strong the lerp works

    // Start is called before the first frame update
    void Start()
    {
        startOffset = GetComponent<RectTransform>().anchoredPosition.x;
        cellSizePerObject = GetComponent<GridLayoutGroup>().cellSize.x;
    }

    // Update is called once per frame
    void Update()
    {
        if ( !Input.GetMouseButton ( 0 ) )
        {
            float _smallestDistanceFromSlot = 0f;
            int _indexOfClosestSlot = 0;
            for ( int i = 0; i < transform.childCount; ++i )
            {
                // Slot i rests at startOffset minus i cell widths. With an offset of 0, a width of
                // 100 and a current x of -130, slot 1 is 30 away and wins over slot 0 at 130.
                float _DistanceFromSlot = -cellSizePerObject * i + startOffset - GetComponent<RectTransform>().anchoredPosition.x;
                _DistanceFromSlot = Mathf.Abs ( _DistanceFromSlot );
                if ( i == 0 )
                {
                    _smallestDistanceFromSlot = _DistanceFromSlot;
                }
                // The >= comparison lets a tie go to the later index.
                if ( _smallestDistanceFromSlot >= _DistanceFromSlot )
                {
                    _smallestDistanceFromSlot = _DistanceFromSlot;
                    _indexOfClosestSlot = i;
                }
            }

            // Lerping by snapForce times deltaTime covers a fraction of the remaining gap each
            // frame, so movement slows near the slot; y is kept.
            GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(
                GetComponent<RectTransform>().anchoredPosition,
                new Vector2 ( -cellSizePerObject * _indexOfClosestSlot + startOffset,
                    GetComponent<RectTransform>().anchoredPosition.y ),
                    snapForce * Time.deltaTime );
        }
    }
}
