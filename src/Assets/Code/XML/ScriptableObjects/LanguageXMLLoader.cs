/*
 * Maps the translations XML onto serializable classes: a revision attribute and a list of key
 * entries, each holding per-language strings. Load deserializes it from raw bytes without
 * resolving external resources. Populate rebuilds the list from a key-to-strings dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[System.Serializable]
public class Translation
{
	public string key;
	public string[] languageStrings;
}

[XmlRoot("LanguageData")]
public class LanguageXMLLoader
{
	[XmlIgnore]
	public const string FILE_PATH = "Assets/Data/Translations.xml";
	
	[XmlAttribute]
	public int revision;
	
	[XmlArray("Translations")]
	[XmlArrayItem("Translation")] 
	public Translation[] translations;

	public LanguageXMLLoader()
	{
		translations = new Translation[1];
		translations[0] = new Translation();
	}

	/// <summary>
	/// Builds one entry per dictionary pair in enumeration order and replaces the whole array. An
	/// empty dictionary yields an empty array, and the string arrays are shared, not copied.
	/// </summary>
	public void Populate(Dictionary<string, string[]> _source)
	{
		List<Translation> translationList = new List<Translation>();
		Translation trans = null;
		foreach(KeyValuePair<string, string[]> pair in _source)
		{
			trans = new Translation();
			trans.key = pair.Key;
			trans.languageStrings = pair.Value;
			translationList.Add(trans);
		}
		translations = translationList.ToArray();
	}

	public static LanguageXMLLoader Load(byte[] _fileData)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(LanguageXMLLoader));
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.XmlResolver = null;
		using(MemoryStream stream = new MemoryStream(_fileData))
		using(XmlReader reader = XmlReader.Create(stream, settings))
		{
			return serializer.Deserialize(reader) as LanguageXMLLoader;
		}
	}
}
