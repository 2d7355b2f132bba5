/*
 * Methods that activate or deactivate a target object, or this object when no target is set.
 */
using UnityEngine;

public class UISetCanvasActiveFromAnimation : MonoBehaviour
{
    public GameObject target;
    public bool disableObjectAfterAnimation;

    public void SetCanvasEnabled()
    {
        // When disableObjectAfterAnimation is false, both methods do nothing and the active state
        // is left to other code.
        if ( disableObjectAfterAnimation == true )
        {
            if ( target != null )
            {
                target.SetActive ( true );
            }
            else
            {
                gameObject.SetActive ( true ); 
            }
        }
    }

    public void SetCanvasDisabled()
    {
        if ( disableObjectAfterAnimation == true )
        {
            if ( target != null )
            {
                target.SetActive ( false );
            }
            else
            {
                gameObject.SetActive ( false );
            }
        }
    }
}
