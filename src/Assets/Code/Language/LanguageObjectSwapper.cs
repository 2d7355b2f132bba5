/*
 * Registers with LanguageManager on Start and, on each language update, activates englishObjects
 * only for ENGLISH and frenchObjects only for FRENCH, so any other language hides both sets.
 */
using UnityEngine;

public class LanguageObjectSwapper : MonoBehaviour, ILanguageEventHandler
{
	public GameObject[] englishObjects;
	public GameObject[] frenchObjects;
	
	void Start()
	{
		LanguageManager.Instance.AddLanguageEventHandler(this);
	}
	
	void OnDestroy()
	{
		if(LanguageManager.Instance != null)
			LanguageManager.Instance.RemoveLanguageEventHandler(this);
	}
	
	public void OnLanguageUpdated(LanguageType _language)
	{
		for(int i = 0; i < englishObjects.Length; ++i)
		{
			englishObjects[i].SetActive(_language==LanguageType.ENGLISH);
		}
		
		for(int i = 0; i < frenchObjects.Length; ++i)
		{
			frenchObjects[i].SetActive(_language==LanguageType.FRENCH);
		}
	}
}
