/*
 * Resolves text through LanguageManager, but only for keys listed in translationKeys, and fills %f
 * placeholders with arguments.
 */
using UnityEngine;

public class LanguageScriptController : MonoBehaviour
{
	public string[] translationKeys;
	private LanguageManager languageManager;
	
	void Start()
	{
		languageManager = LanguageManager.Instance;
	}
	
	void Update()
	{
						
	}
	
	public string GetText(string _keyName)
	{
		if(languageManager==null)
			languageManager = LanguageManager.Instance;
		string retVal = "NO TRANSLATION";
		for(int i = 0; i < translationKeys.Length; ++i)
		{
			if(translationKeys[i] == _keyName)
			{
				// A key missing from translationKeys and a key the manager maps to null both give
				// "NO TRANSLATION".
				retVal = languageManager.GetTranslation(translationKeys[i]) ?? retVal;
				break;
			}
		}
		return retVal;
	}
    public string GetTextFormatted(string _keyName, string[] _args)
    {
        string text = GetText(_keyName);

        for (int i = 0; i < _args.Length; ++i)
        {
            // Each argument replaces the first %f still left, left to right: "%f of %f" with
            // {"3","5"} gives "3 of 5"; extra arguments are ignored and unused placeholders stay.
            if (text.Contains("%f"))
            {
                int index = text.IndexOf("%f");
                text = text.Substring(0, index) + _args[i] + text.Substring(index + 2);
            }
        }

        return text;
    }
}
