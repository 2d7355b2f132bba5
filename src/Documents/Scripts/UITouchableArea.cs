/*
 * Text subclass whose Awake only calls the base Text Awake, so it adds no behavior.
 */
using UnityEngine.UI;

public class UITouchableArea : Text
{
    protected override void Awake()
    {
        base.Awake();
    }
}
