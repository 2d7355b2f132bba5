/*
 * Loads the translation dictionary from an assigned text asset and serves lookups by key, either
 * in the active language from GameSettings or in a given one. UI handlers register here. Each
 * handler gets the current language when it registers, and again after every language setter
 * writes GameSettings and dispatches.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageManager : MonoBehaviour
{
	private static LanguageManager instance;
	public TextAsset languageDictionaryFile;
	
	private List<ILanguageEventHandler> languageEventHandlers;
	private LanguageDictionary dictionary;
	
	private bool isInitialized = false;
	
	/// <summary>
	/// Falls back to searching the scene when no instance is cached, and returns null if none
	/// exists.
	/// </summary>
	public static LanguageManager Instance
	{
		get
		{
			if(instance == null)
			{
				// try to find an instance of the script in the scene
				instance = GameObject.FindObjectOfType<LanguageManager>();
			}
			
			return instance;
		}
	}
	
	
	void Start()
	{
		instance = this;
		Initialize();
	}
	
	private void Initialize()
	{
		// Guards against repeated setup, because Start, registration and lookups all call this in
		// whatever order Unity runs them.
		if(!isInitialized)
		{
			if(languageEventHandlers == null) languageEventHandlers = new List<ILanguageEventHandler>(); 
			dictionary = new LanguageDictionary(languageDictionaryFile);
			isInitialized = true;
		}
	}
	
	void Update()
	{
		
	}
	
	public void AddLanguageEventHandler(ILanguageEventHandler _handler)
	{
		Initialize();
		languageEventHandlers.Add(_handler);
		// Sends the current language at once, so a new handler shows correct content without
		// waiting for a change.
		_handler.OnLanguageUpdated(GameSettings.Instance.ActiveLanguage);
	}
	
	public void RemoveLanguageEventHandler(ILanguageEventHandler _handler)
	{
		if(languageEventHandlers != null) languageEventHandlers.Remove(_handler);
	}
	
	public void DispatchLanguageUpdatedEvent()
	{
		if(languageEventHandlers != null)
		{
			for(int i = 0; i < languageEventHandlers.Count; ++i)
			{
				languageEventHandlers[i].OnLanguageUpdated(
					GameSettings.Instance.ActiveLanguage);
			}
		}
	}
	
	public string GetTranslation(string _key)
	{
		Initialize();
		return dictionary.GetTranslation(_key, GameSettings.Instance.ActiveLanguage);
	}
	
	public string GetTranslation(string _key, LanguageType _language)
	{
		Initialize();
		return dictionary.GetTranslation(_key, _language);
	}
	
	public void SetLanguageEnglish()
	{
		// Setting must come before dispatch, since handlers read the active language back from
		// GameSettings.
		GameSettings.Instance.ActiveLanguage = LanguageType.ENGLISH;
		DispatchLanguageUpdatedEvent();

		if (GoogleAnalyticsV4.instance != null) {
			GoogleAnalyticsV4.instance.LogEvent ("Options", "Set Language", "English", 0);
		}
	}
	
	public void SetLanguageFrench()
	{
		GameSettings.Instance.ActiveLanguage = LanguageType.FRENCH;
		DispatchLanguageUpdatedEvent();

		if (GoogleAnalyticsV4.instance != null) {
			GoogleAnalyticsV4.instance.LogEvent ("Options", "Set Language", "French", 0);
		}
	}
}
