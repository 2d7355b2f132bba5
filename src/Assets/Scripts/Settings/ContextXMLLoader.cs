/*
 * Deserializes a Contexts XML document from raw bytes into a revision number and an array of
 * context strings.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[XmlRoot("Contexts")]
public class ContextXMLLoader
{
	[XmlIgnore]
	public const string FILE_PATH = "Assets/Data/Context.xml";

	[XmlAttribute]
	public int revision;

	[XmlArray("ContextStrings")]
	[XmlArrayItem("String")]
	public string[] contexts;


	/// <summary>
	/// This one-element array stays as the value if the XML has no ContextStrings element.
	/// </summary>
	public ContextXMLLoader()
	{
		contexts = new string[1];
	}

	public static ContextXMLLoader Load(byte[] _fileData)
	{
		XmlSerializer upgradeSerializer= new XmlSerializer(typeof(ContextXMLLoader));

		using (MemoryStream textReader = new MemoryStream(_fileData))
		{
			XmlReaderSettings readerSettings = new XmlReaderSettings();
			// A null resolver stops the reader from fetching external DTDs or entities named in
			// the data.
			readerSettings.XmlResolver = null;

			using (XmlReader xmlReader = XmlReader.Create(textReader, readerSettings))
			{
				return upgradeSerializer.Deserialize(xmlReader) as ContextXMLLoader;
			}
		}
	}
}
