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
				retVal = languageManager.GetTranslation(translationKeys[i]) ?? retVal;
				break;
			}
		}
		return retVal;
	}
    public string GetTextFormatted(string _keyName, string[] _args)
    {
        string temp = GetText(_keyName);

        for (int i = 0; i < _args.Length; ++i)
        {
            if (temp.Contains("%f"))
            {
                int temp2 = temp.IndexOf("%f");
                temp = temp.Substring(0, temp2) + _args[i] + temp.Substring(temp2 + 2);
            }
        }

        return temp;
    }
}
