/*
 * Writes the application version string into a text field once, on start.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPrintVersionNumber : MonoBehaviour
{
    public Text textVersion;

    private void Start()
    {
        textVersion.text = Application.version;
    }
}
