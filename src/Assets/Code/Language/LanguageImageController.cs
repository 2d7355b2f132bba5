/*
 * Swaps a UI image's sprite whenever the language manager reports a language, registering at start
 * and unregistering on destroy.
 */
using UnityEngine;

public class LanguageImageController : MonoBehaviour, ILanguageEventHandler
{
	public UnityEngine.UI.Image targetImage;
	public Sprite[] languageSprites;
	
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
	
	public void OnLanguageUpdated(LanguageType _newLang)
	{
		// Indexed by the enum's integer value, so the sprite order must match LanguageType.
		targetImage.sprite = languageSprites[(int)_newLang];
	}
}
