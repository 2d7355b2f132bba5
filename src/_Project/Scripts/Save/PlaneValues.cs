/*
 * Holds game-wide tuning numbers for player planes, weapons, bullet time, crashes and AI
 * behaviour, serialized to and from XML under a "PlaneValues" root. Each public field becomes an
 * element; Vector2 fields are written through their x and y fields. Save and Load work on either a
 * byte array or a file path, and loading does not resolve external XML resources.
 */
using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine;

[XmlRoot("PlaneValues")]
public class PlaneValues
{
    /// <summary>
    /// Static, so it is not part of the serialized XML.
    /// </summary>
    public static string FILE_PATH = "Assets/Data/PlaneValues.xml";

    //Better Plane Calculations
    public Vector2 healthBounds;
    public Vector2 healthRegenBounds;
    public Vector2 moveSpeedBounds;
    public Vector2 throttleSpeedModBounds;
    public Vector2 turnSpeedBounds;

    public Vector2 bulletDamageBounds;
    public Vector2 weaponSpeedBounds;
    public Vector2 weaponAccuracyBounds;
    public Vector2 weaponSpreadBounds;
    /// <summary>
    /// A single value rather than a pair, unlike the weapon fields around it.
    /// </summary>
    public float reloadDuration;

    public Vector2 weaponClipSizeBounds;
    public Vector2 bulletTimeDurationBounds;
    public Vector2 criticalHitChanceBounds;
    /// <summary>
    /// One multiplier shared by every plane, not a pair.
    /// </summary>
    public float criticalHitDamageMultiplier;
    
    public float bulletTimeChargeDuration;
    public float bulletTimeXPBonusPercent;
    
    public float playerCrashDamageValue;
    public float aiCrashDamageValue;
    
    //New AI British Airman Controller
    public Vector2 aiHealthModBounds;
    public Vector2 aiTurnSpeedModBounds;
    public Vector2 aiBulletDamageModBounds;
    public Vector2 aiWeaponSpeedModBounds;
    public Vector2 aiWeaponAccuracyModBounds;
    public Vector2 aiReloadDurationModBounds;
    /// <summary>
    /// AI fields hold mod pairs, separate from the player values above.
    /// </summary>
    public Vector2 aiAggressivenessBounds;

    
    //AI Flight Controller
    public Vector2 aiSightDistanceBounds;
    public Vector2 aiSightFOVBounds;
    public Vector2 aiSightTimeBounds;
    public Vector2 aiShootingFOVBounds;
    public Vector2 aiShootingDistanceBounds;
    public Vector2 aiShootingSlowDownBounds;
    public Vector2 aiAutoAimIntensityBounds;
    public Vector2 aiLeadTimeBounds;
    public Vector2 aiLeadChanceHealthBounds;
    public Vector2 aiManeuverCooldownDuration;

    //AI Path Controller
    public Vector2 aiPathMinScaleBounds;
    public Vector2 aiPathMaxScaleBounds;

    //Commodity Buy AI
    public float aiAceWeaponDamage;
    public float aiAceBaseHealth;
    public float aiAceAggressiveness;

    public void Save(ref byte[] _fileData)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlaneValues));

        using (MemoryStream stream = new MemoryStream())
        {
            serializer.Serialize(stream, this);
            // The serialized bytes replace the caller's array through the ref parameter.
            _fileData = stream.ToArray();
        }
    }

    public static PlaneValues Load(byte[] _fileData)
    {
        var serializer = new XmlSerializer(typeof(PlaneValues));
        XmlReaderSettings settings = new XmlReaderSettings();
        // With no resolver, external entities and DTDs named in the data are not fetched.
        settings.XmlResolver = null;
        using (MemoryStream stream = new MemoryStream(_fileData))
        using (XmlReader reader = XmlReader.Create(stream, settings))
        {
            // Using "as" means a result of another type comes back as null instead of throwing.
            return serializer.Deserialize(reader) as PlaneValues;
        }
    }
    
    public void Save(string _path)
    {
        XmlSerializer serializer = new XmlSerializer(typeof(PlaneValues));
        Encoding encoding = Encoding.GetEncoding("UTF-8");

        // Passing false overwrites any existing file instead of appending.
        using (StreamWriter stream = new StreamWriter(_path, false, encoding))
        {
            serializer.Serialize(stream, this);
        }
    }

    public static PlaneValues Load(string _path)
    {
        var serializer = new XmlSerializer(typeof(PlaneValues));
        XmlReaderSettings settings = new XmlReaderSettings();
        settings.XmlResolver = null;
        // FileMode.Open throws if the file does not exist.
        using (FileStream stream = new FileStream(_path, FileMode.Open))
        using (XmlReader reader = XmlReader.Create(stream, settings))
        {
            return serializer.Deserialize(reader) as PlaneValues;
        }
    }
}
