/*
 * Loads per-key translation arrays from an XML text asset through LanguageXMLLoader into a
 * dictionary and answers lookups by key and LanguageType. Loading runs once, in either
 * constructor, and afterwards every stored array holds exactly LanguageType.COUNT strings, so a
 * language index is always in range.
 */
using UnityEngine;
using System.Collections.Generic;

public class LanguageDictionary
{
	public Dictionary<string, string[]> translations;
	private TextAsset fileData;
	
	public LanguageDictionary()
	{
		LoadDictionary();
	}
	
	public LanguageDictionary(TextAsset _fileData)
	{
		fileData = _fileData;
		LoadDictionary();
	}
	
	public TextAsset GetFileData()
	{
		return fileData;
	}
	
	private void LoadDictionary()
	{
		LanguageXMLLoader translationsData = null;
			// A null asset skips parsing and uses an empty-constructed loader, so the default
			// constructor still ends with a non-null translations dictionary.
			translationsData = fileData != null ? LanguageXMLLoader.Load(fileData.bytes) : new LanguageXMLLoader();
			translations = new Dictionary<string, string[]>();
			
			for(int i = 0; i < translationsData.translations.Length; ++i)
			{
			string[] curString = translationsData.translations[i].languageStrings;
            if (curString != null)
            {
				// Pad any missing languages with empty strings
				if(curString.Length != (int)LanguageType.COUNT)
				{
					string[] oldString = curString;
					// Short rows are padded with empty strings and long rows are cut to COUNT
					// entries, which keeps temp[(int)_language] in GetTranslation in range.
					curString = new string[(int)LanguageType.COUNT];
					for(int j = 0; j < curString.Length; ++j)
					{
						if(j < oldString.Length)
							curString[j] = oldString[j];
						else
							curString[j] = string.Empty;
					}
				}
				// The first row for a key is kept; any later row with the same key is dropped.
				if (!translations.ContainsKey(translationsData.translations[i].key)) //This is so that the game does not crash if two identical keys are found in the excel sheet.
				{
					translations.Add(translationsData.translations[i].key, curString);
				}
			}
			}
	}

	public void SaveDictionary()
	{
	}
	
	public string GetTranslation(string _key, LanguageType _language)
	{
		string translation = null;
		string[] temp = null;
      
      // A null key, an empty key or an unknown key all return null;
      // LanguageScriptController.GetText falls back to its default text on that null.
      if (_key != null && _key.Length > 0){
		if(translations.TryGetValue(_key, out temp))
		{
          translation = temp[(int)_language];
		}
      }
		
		return translation;
	}
	
	public bool HasEntry(string _key)
	{
		return translations.ContainsKey(_key);
	}
	
	public void AddEntry(string _key, string _englishText)
	{
		string[] result = new string[(int)LanguageType.COUNT];
		result[0] = _englishText;
		// Only slot 0 gets the given text and every other slot gets a placeholder; an existing key
		// is never overwritten.
		for(int i = 1; i < result.Length; ++i) result[i] = "NO TRANSLATION";
		if(!translations.ContainsKey(_key))
			translations.Add(_key, result);
	}
}
