/*
 * Holds the version number and CRC of one downloadable zip and converts them to and from JSON
 * through MiniJSON. FromJson parses the text and hands the resulting dictionary to FromDictionary,
 * which starts from a zeroed instance and overwrites both fields only when a dictionary is
 * present. ZipDownloader fills one of these from the zip's companion .json file and passes the crc
 * on to the zip download call.
 */
using System.Collections.Generic;

using MiniJSON;

using Syvelix.BravaVo;

/// <summary>
/// Asset zip properties, containing the information about the asset zip version and CRC
/// </summary>
public class AssetZipProperties
{
    /// <summary>
    /// Compared with the stored installed version; FromDictionary reads it as a long and narrows it
    /// with an int cast, so values outside the int range do not keep their value.
    /// </summary>
    public int version;
    public long crc;

    /// <summary>
    /// Default constructor
    /// </summary>
    public AssetZipProperties()
    {
        this.version = 0;
        this.crc = 0;
    }

    /// <summary>
    /// Returns a JSON from the asset zip information
    /// </summary>
    /// <returns> JSON from the asset zip information</returns>
    public string ToJson()
    {
        Dictionary<string, object> dictionarizedData = new Dictionary<string, object>();

        dictionarizedData["version"] = this.version;
        dictionarizedData["crc"] = this.crc;

        return Json.Serialize(dictionarizedData);
    }

    /// <summary>
    /// Decode an asset zip information from a JSON
    /// </summary>
    /// <param name="json"> JSON to be decoded</param>
    /// <returns> A created AssetZipProperties from a JSON</returns>
    public static AssetZipProperties FromJson(string json)
    {
        var dictionariedData = Json.Deserialize(json) as Dictionary<string, object>;
        return FromDictionary(dictionariedData);
    }

    /// <summary>
    /// Build an asset zip from a dictionary
    /// </summary>
    /// <param name="dictionariedData"> AssetZipProperties dictionary</param>
    /// <returns> A build AssetZipProperties</returns>
    public static AssetZipProperties FromDictionary(Dictionary<string, object> dictionariedData)
    {
        AssetZipProperties properties = new AssetZipProperties();

        // A null dictionary, as when the JSON text is not an object, leaves version and crc at 0.
        if (dictionariedData != null)
        {
            // Build the object from data dictionary
            properties.version = (int)DictionaryUtils.GetLong(dictionariedData, "version");
            properties.crc = DictionaryUtils.GetLong(dictionariedData, "crc");
        }

        return properties;
    }
}
