/*
 * Serializes an array of PlaneStats to and from XML under a "PlaneStatsList" root, with "Planes"
 * and "PlaneStats" element names. Data can be saved to a byte array or a file and loaded back from
 * either; loading does not resolve external XML resources. AddPlane and RemovePlaneAtIndex resize
 * the array by copying into a new one.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;

[XmlRoot("PlaneStatsList")]
public class PlaneStatsXmlLoader 
{
    /// <summary>
    /// Static, so XmlSerializer does not write it.
    /// </summary>
    public static string FILE_PATH = "Assets/Data/PlaneStats.xml";

    [XmlArray("Planes"), XmlArrayItem("PlaneStats")]
    public PlaneStats[] data;

    public PlaneStatsXmlLoader()
    {
        // A new instance starts with one default entry.
        data = new PlaneStats[1];
        data[0] = new PlaneStats();
    }

    public void Save(ref byte[] _fileData)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlaneStatsXmlLoader));

        using (MemoryStream stream = new MemoryStream())
        {
            serializer.Serialize(stream, this);
            // The serialized bytes replace the caller's array through the ref parameter.
            _fileData = stream.ToArray();
        }
    }

    public static PlaneStatsXmlLoader Load(byte[] _fileData)
    {
        var serializer = new XmlSerializer(typeof(PlaneStatsXmlLoader));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        using (MemoryStream stream = new MemoryStream(_fileData))
        using (XmlReader reader = XmlReader.Create(stream, settings))
        {
            // Using "as" means a result of another type comes back as null instead of throwing.
            return serializer.Deserialize(reader) as PlaneStatsXmlLoader;
        }
    }
    
    public void Save(string _path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlaneStatsXmlLoader));
        Encoding encoding = Encoding.GetEncoding("UTF-8");

        // Passing false overwrites any existing file instead of appending.
        using (StreamWriter stream = new StreamWriter(_path, false, encoding))
        {
            serializer.Serialize(stream, this);
        }
    }

    public static PlaneStatsXmlLoader Load(string _path)
    {
        var serializer = new XmlSerializer(typeof(PlaneStatsXmlLoader));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        // FileMode.Open throws if the file does not exist.
        using (FileStream stream = new FileStream(_path, FileMode.Open))
        using (XmlReader reader = XmlReader.Create(stream, settings))
        {
            return serializer.Deserialize(reader) as PlaneStatsXmlLoader;
        }
    }

    public void AddPlane()
    {
        PlaneStats[] oldData = data;
        data = new PlaneStats[data.Length + 1];
        // Existing entries are kept in order, and the one new slot at the end gets a fresh
        // PlaneStats.
        for(int i = 0; i < data.Length; ++i)
        {
            if(oldData != null && i < oldData.Length)
            {
                data[i] = oldData[i];
            }
            else
            {
                data[i] = new PlaneStats();
            }
        }
    }

    public void RemovePlaneAtIndex(int _index)
    {
        // At least one entry is always kept. Expects _index within range; for example, length 3
        // with index 1 leaves entries 0 and 2.
        if(data.Length > 1)
        {
            PlaneStats[] oldData = data;
            data = new PlaneStats[data.Length - 1];
            int counter = 0;
            for(int i = 0; i < oldData.Length; ++i)
            {
                if(i != _index)
                {
                    data[counter++] = oldData[i];
                }
            }
        }
    }
}
