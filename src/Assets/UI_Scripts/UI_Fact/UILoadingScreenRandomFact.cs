/*
 * Shows a random plane picture with its display name and a random fact from an XML text asset. The
 * chosen indexes live in static fields, so a pick is shared across instances. DisplayPlaneAndFact
 * loads the facts once per instance and makes one pick on the very first call. After that it
 * either shows a pending pick or draws a new one.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILoadingScreenRandomFact : MonoBehaviour
{
    [System.Serializable]
    public class PlaneDisplayLoading
    {
        public Sprite planeDisplayImage;
        public PlaneModelType planeModelType;
    }

    public Image planeDisplay;
    public Text planeName;
    public Text factLabel;
    public TextAsset factFile;
    public PlaneDisplayLoading[] planeDisplayLoadingArray;

    /// <summary>
    /// -1 means no pending pick, so the next DisplayPlaneAndFact draws fresh values.
    /// </summary>
    private static int lastRandomPlaneChosen = -1;
    private static int lastRandomFactChosen = 0;
    private static bool firstTimeOpenning;

    private FactsXMLLoader factLoader;

    public void PickRandomFirstTime()
    {
        if (!firstTimeOpenning)
        {
            GetRandomValues();
            firstTimeOpenning = true;
        }
    }

    public void DisplayPlaneAndFact()
    {
        if (factLoader == null)
        {
            factLoader = FactsXMLLoader.Load(factFile.bytes);
        }

        PickRandomFirstTime();

        SetObjectActive(true);

        // A freshly drawn pick stays pending and is shown again on the following call. That call
        // then clears it to -1, so the call after draws anew.
        if (lastRandomPlaneChosen == -1)
        {
            GetRandomValues();
            SetValuesOnScreen();
        }
        else
        {
            SetValuesOnScreen();
            lastRandomPlaneChosen = -1;
            lastRandomFactChosen = -1;
        }
    }

    private void DisplayFact(string _FactDisplayLoading)
    {
        // Wraps the prefix in rich-text italic tags.
        if(_FactDisplayLoading.StartsWith("Dicta Boelcke:"))
        {
            _FactDisplayLoading = _FactDisplayLoading.Replace("Dicta Boelcke:", "<i>Dicta Boelcke:</i>");

        }
        factLabel.text = _FactDisplayLoading;
    }

    public void GetRandomValues()
    {
        // Integer Random.Range excludes its upper bound, so both indexes are valid when the arrays
        // are non-empty.
        lastRandomPlaneChosen = Random.Range(0, planeDisplayLoadingArray.Length);
        lastRandomFactChosen = Random.Range(0, factLoader.data.Length);
    }

    public void SetValuesOnScreen()
    {
        DisplayPlane(planeDisplayLoadingArray[lastRandomPlaneChosen]);
        // The fact's body array is indexed by the active language's enum value.
        DisplayFact(factLoader.data[lastRandomFactChosen].body[(int)GameSettings.Instance.ActiveLanguage]);
    }

    public void SetObjectActive(bool _IsActive)
    {
        gameObject.SetActive(_IsActive);
    }

    private void DisplayPlane(PlaneDisplayLoading _PlaneDisplayLoading)
    {
        this.planeDisplay.sprite = _PlaneDisplayLoading.planeDisplayImage;
        this.planeName.text = PlaneManager.Instance.GetPlaneDisplayName(_PlaneDisplayLoading.planeModelType);
    }
}
