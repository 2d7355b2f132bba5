/*
 * Runs registered callbacks when this object is disabled. A listener added while the object is
 * already inactive is called at once and is also kept for later disables.
 */
using UnityEngine;

public class UINotifyOnDisable : MonoBehaviour
{
    private OnDisabled onDisabledEvent;
    // Use this for initialization
    void Start ()
    {
		
	}
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    void OnDisable()
    {
        if (this.onDisabledEvent != null)
        {
            this.onDisabledEvent();
        }
    }

    public void AddOnDisabledListener(OnDisabled _onDisabled)
    {
        if (!gameObject.activeSelf)
        {
            _onDisabled();
        }

        if (onDisabledEvent == null)
        {
            onDisabledEvent = _onDisabled;
        }
        else
        {
            onDisabledEvent += _onDisabled;
        }
    }
}
