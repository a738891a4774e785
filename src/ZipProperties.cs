/*
 * Parses the shared properties JSON into per-pack version entries; only the learntodrawresources
 * entry exists. A fresh instance carries an empty version, so IsValid is false until a parsed
 * version is copied in, which is what ZipManager's retry loop waits for.
 */
using System.Collections.Generic;

using MiniJSON;

using Syvelix.BravaVo;

public class ZipProperties
{
    #region Public properties
    public ZipInformation learntodrawresources;
    #endregion

    public ZipProperties()
    {
        this.learntodrawresources = new ZipInformation(string.Empty);
    }

    public static ZipProperties FromJson(string json)
    {
        var dictionariedData = Json.Deserialize(json) as Dictionary<string, object>;
        return FromDictionary(dictionariedData);
    }

    public static ZipProperties FromDictionary(Dictionary<string, object> dictionariedData)
    {
        ZipProperties properties = new ZipProperties();

        if (dictionariedData != null)
        {
            // The key is read with the indexer, so JSON without it throws KeyNotFoundException; a
            // value that is not an object yields an empty version.
            properties.learntodrawresources = ZipInformation.FromDictinary(dictionariedData["learntodrawresources"] as Dictionary<string, object>);
        }

        return properties;
    }

    public void ShallowCopy(ZipProperties properties)
    {
        // Shares the same ZipInformation object instead of copying its version.
        this.learntodrawresources = properties.learntodrawresources;
    }

    public bool IsValid()
    {
        bool isValid = true;
        if (this.learntodrawresources == null)
        {
            isValid = false;
        }
        else
        {
            // Valid only when the version string is non-empty.
            isValid = string.IsNullOrEmpty(this.learntodrawresources.version) == false;
        }

        return isValid;
    }

    #region Internal classes
    public class ZipInformation
    {
        public string version;

        public ZipInformation(string version)
        {
            this.version = version;
        }

        public static ZipInformation FromDictinary(Dictionary<string, object> dictionariedData)
        {
            ZipInformation information = new ZipInformation(string.Empty);

            if (dictionariedData != null)
            {
                // Build the object from data dictionary
                information.version = DictionaryUtils.GetString(dictionariedData, "version");
            }

            return information;
        }
    }
    #endregion
}
