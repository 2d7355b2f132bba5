/*
 * Keeps a label translated. On each language update it looks up its key in the active language,
 * turns <break> into newlines, and uppercases the text when a CapitalizeAllText component is
 * present.
 */
using UnityEngine;

public class LanguageTextController : MonoBehaviour, ILanguageEventHandler
{
	public UnityEngine.UI.Text targetLabel;
	public string translationKey;
	private LanguageManager languageManager;
	
	void Start()
	{
		languageManager = LanguageManager.Instance;
		languageManager.AddLanguageEventHandler(this);
	}
	
	void Update()
	{
		
	}
	
	void OnDestroy()
	{
		if(languageManager != null)
			languageManager.RemoveLanguageEventHandler(this);
	}
	
	public void OnLanguageUpdated(LanguageType _language)
	{
		string s = languageManager.GetTranslation(translationKey);
		if (s != null) {
			s = s.Replace("<break>", "\n");

			if (GetComponent<CapitalizeAllText> () != null) {
				s = s.ToUpper ();
			}
		}

		// A missing key logs an error and leaves the label's existing text unchanged.
		if (s == null) {
			Debug.LogError ("Missing translation for string: \"" + targetLabel.text + "\" in " + _language.ToString ());
		} else {
			targetLabel.text = s;
		}
	}
}
