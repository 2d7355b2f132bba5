/*
 * Sets a label once at start to a key's translation in a fixed, inspector-chosen language.
 */
using UnityEngine;

public class LanguageStaticTextController : MonoBehaviour
{
	public UnityEngine.UI.Text targetLabel;
	public string translationKey;
	public LanguageType language;
	
	void Start()
	{
		targetLabel.text = LanguageManager.Instance.GetTranslation(translationKey, language);
	}
}
