/*
 * Maps the facts XML, with a revision attribute and a Facts list of Fact entries, onto this class
 * and deserializes it from raw bytes.
 */
using UnityEngine;
using System.Xml;
using System.Xml.Serialization;
using System.IO;

[XmlRoot("FactData")]
public class FactsXMLLoader
{
	[XmlIgnore]
	public const string FILE_PATH = "Assets/Data/Facts.xml";

	[XmlAttribute]
	public int revision;
	
	[XmlArray("Facts")]
	[XmlArrayItem("Fact")] 
	public FactsData[] data;

	public FactsXMLLoader()
	{
		data = new FactsData[1];
		data[0] = new FactsData();
	}

	public static FactsXMLLoader Load(byte[] _fileData)
	{
		XmlSerializer serializer = new XmlSerializer(typeof(FactsXMLLoader));
		XmlReaderSettings settings = new XmlReaderSettings();
		// A null resolver stops external resources such as DTDs from being fetched while parsing.
		settings.XmlResolver = null;
		using(MemoryStream stream = new MemoryStream(_fileData))
		using(XmlReader reader = XmlReader.Create(stream, settings))
		{
			return serializer.Deserialize(reader) as FactsXMLLoader;
		}
	}
}
