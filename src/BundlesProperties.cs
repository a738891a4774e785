/*
 * Holds a version string for each of seventeen named bundles and converts the set to and from JSON
 * with MiniJSON. Construction gives every field a BundleInformation with an empty version, so a
 * fresh instance, or one built from a null dictionary, has no null fields. FromJson decodes the
 * text and hands the resulting dictionary to FromDictionary. FromDictionary rebuilds each field
 * from the nested object stored under the same key string that ToJson writes. IsValid judges the
 * whole set by the world entry alone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Syvelix.BravaVo;

/// <summary>
/// This class is responsible to get the current version of the bundles.
/// </summary>
public class BundlesProperties
{
    /// <summary>
    /// Class that stores the information about the bundles.
    /// </summary>
    public class BundleInformation
    {
        /// <summary>
        /// Stays empty unless the source dictionary supplies a value; IsValid treats an empty world
        /// version as invalid.
        /// </summary>
        public string version;

        public BundleInformation(string version)
        {
            this.version = version;
        }

		/// <summary>
		/// Starts from an empty version, so a null dictionary still yields a usable instance rather
		/// than null; callers in this file pass the nested object found under each bundle key.
		/// </summary>
		public static BundleInformation FromDictionary(Dictionary<string, object> dictionariedData)
        {
            BundleInformation info = new BundleInformation(String.Empty);
			if (dictionariedData != null)
			{
                // GetString is an extension on the dictionary, and whatever it returns for the
                // "version" key replaces the empty default.
                info.version = dictionariedData.GetString("version");
            }

            return info;   
        }
    }

    /// <summary>
    /// There is one field per bundle, and each field name is also its JSON key in ToJson and
    /// FromDictionary, with worldClassic keeping its capital C in both.
    /// </summary>
    public BundleInformation world;
    public BundleInformation worldClassic;
    public BundleInformation wagon;
    public BundleInformation playground;
    public BundleInformation memorygame;
    public BundleInformation animalsgame;
    public BundleInformation animalsgameresources;
    public BundleInformation shadowsgame;
    public BundleInformation connectdotsgame;
    public BundleInformation magicpianogame;
    public BundleInformation coloringbookgame;
    public BundleInformation coloringbookgameresources;
    public BundleInformation puzzlesgame;
    public BundleInformation puzzlesgameresources;
    public BundleInformation learntodrawgame;
    public BundleInformation localizedaudio;
    public BundleInformation content;

    /// <summary>
    /// Every field gets its own empty-version instance, so ToJson can read .version on a new object
    /// without a null check, and IsValid reports false until world is given a version.
    /// </summary>
    public BundlesProperties()
    {
        world = new BundleInformation(String.Empty);
        worldClassic = new BundleInformation(String.Empty);
        wagon = new BundleInformation(String.Empty);
        playground = new BundleInformation(String.Empty);
        memorygame = new BundleInformation(String.Empty);
        animalsgame = new BundleInformation(String.Empty);
        animalsgameresources = new BundleInformation(String.Empty);
        shadowsgame = new BundleInformation(String.Empty);
        connectdotsgame = new BundleInformation(String.Empty);
        magicpianogame = new BundleInformation(String.Empty);
        coloringbookgame = new BundleInformation(String.Empty);
        coloringbookgameresources = new BundleInformation(String.Empty);
        puzzlesgame = new BundleInformation(String.Empty);
        puzzlesgameresources = new BundleInformation(String.Empty);
        learntodrawgame = new BundleInformation(String.Empty);
        localizedaudio = new BundleInformation(String.Empty);
        content = new BundleInformation(String.Empty);
    }

    /// <summary>
    /// Replaces the properties with a copy of the given ones.
    /// </summary>
    public void ShallowCopy(BundlesProperties properties)
	{
		// References are assigned, not cloned. Afterwards both objects share the same
		// BundleInformation instances, so setting world.version through one is seen through the
		// other. A null argument throws NullReferenceException, and null fields in the source
		// become null here.
		world = properties.world; 
        worldClassic = properties.worldClassic; 
        wagon = properties.wagon; 
        playground = properties.playground; 
        memorygame = properties.memorygame;
        animalsgame = properties.animalsgame;
        animalsgameresources = properties.animalsgameresources;
        shadowsgame = properties.shadowsgame;
        connectdotsgame = properties.connectdotsgame;
        magicpianogame = properties.magicpianogame;
        coloringbookgame = properties.coloringbookgame;
        coloringbookgameresources = properties.coloringbookgameresources;
        puzzlesgame = properties.puzzlesgame;
        puzzlesgameresources = properties.puzzlesgameresources;
        learntodrawgame = properties.learntodrawgame;
        localizedaudio = properties.localizedaudio;
        content = properties.content;
	}

    /// <summary>
    /// Only world is checked, so the other sixteen bundles may be empty or null and the result is
    /// still true. For example, a world.version of "2" gives true, while a world.version of "" or a
    /// null world gives false.
    /// </summary>
    public bool IsValid()
    {
        bool valid = true;

        // Validate the bundle properties for safety reasons.
        if (world == null)
        {
            valid = false;
        }
        else if (String.IsNullOrEmpty(world.version))
        {
            valid = false;
        }

        return valid;
    }

    /// <summary>
    /// Gets the bundle info with json format.
    /// </summary>
    public string ToJson()
    {
        // Each bundle becomes a nested object holding only its version, so a world.version of "5"
        // is written as "world":{"version":"5"}. Every field must be non-null, since .version is
        // read on each one; a null field, which ShallowCopy can carry over, throws
        // NullReferenceException.
        Dictionary<string, object> dict = new Dictionary<string, object>()
        {
            { "world",  new Dictionary<string, object>() { {"version", world.version} } },
            { "worldClassic",  new Dictionary<string, object>() { {"version", worldClassic.version} } },
            { "wagon",  new Dictionary<string, object>() { {"version", wagon.version} } },
            { "playground",  new Dictionary<string, object>() { {"version", playground.version} } },
            { "memorygame",  new Dictionary<string, object>() { {"version", memorygame.version} } },
            { "animalsgame",  new Dictionary<string, object>() { {"version", animalsgame.version} } },
            { "animalsgameresources",  new Dictionary<string, object>() { {"version", animalsgameresources.version} } },
            { "shadowsgame",  new Dictionary<string, object>() { {"version", shadowsgame.version} } },
            { "connectdotsgame",  new Dictionary<string, object>() { {"version", connectdotsgame.version} } },
            { "magicpianogame",  new Dictionary<string, object>() { {"version", magicpianogame.version} } },
            { "coloringbookgame",  new Dictionary<string, object>() { {"version", coloringbookgame.version} } },
            { "coloringbookgameresources",  new Dictionary<string, object>() { {"version", coloringbookgameresources.version} } },
            { "puzzlesgame",  new Dictionary<string, object>() { {"version", puzzlesgame.version} } },
            { "puzzlesgameresources",  new Dictionary<string, object>() { {"version", puzzlesgameresources.version} } },
            { "learntodrawgame",  new Dictionary<string, object>() { {"version", learntodrawgame.version} } },
            { "localizedaudio",  new Dictionary<string, object>() { {"version", localizedaudio.version} } },
            { "content",  new Dictionary<string, object>() { {"version", content.version} } }
        };
        return MiniJSON.Json.Serialize(dict);
    }

    /// <summary>
    /// Creates the properties from a json string.
    /// </summary>
    public static BundlesProperties FromJson(string json)
    {
        // The as cast yields null when the decoded value is not an object, for example a top-level
        // array; FromDictionary then returns the all-empty default set, which IsValid rejects.
        Dictionary<string, object> dictionariedData = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        return FromDictionary(dictionariedData);
    }

    public static BundlesProperties FromDictionary(Dictionary<string, object> dictionariedData)
    {
        // These constructor defaults are what the caller gets back when dictionariedData is null.
        BundlesProperties bundlesProperties = new BundlesProperties();
		
		// With a non-null dictionary, all seventeen fields are replaced. A bundle whose nested
		// object comes back as null still gets a new instance with an empty version through
		// BundleInformation.FromDictionary.
		if (dictionariedData != null)
		{
            bundlesProperties.world = 				BundleInformation.FromDictionary(dictionariedData.GetDictionary("world"));
            bundlesProperties.worldClassic = 		BundleInformation.FromDictionary(dictionariedData.GetDictionary("worldClassic"));
            bundlesProperties.wagon = 				BundleInformation.FromDictionary(dictionariedData.GetDictionary("wagon"));
            bundlesProperties.playground = 			BundleInformation.FromDictionary(dictionariedData.GetDictionary("playground"));
            bundlesProperties.memorygame = 			BundleInformation.FromDictionary(dictionariedData.GetDictionary("memorygame"));
            bundlesProperties.animalsgame = 		BundleInformation.FromDictionary(dictionariedData.GetDictionary("animalsgame"));
            bundlesProperties.animalsgameresources = BundleInformation.FromDictionary(dictionariedData.GetDictionary("animalsgameresources"));
            bundlesProperties.shadowsgame = 		BundleInformation.FromDictionary(dictionariedData.GetDictionary("shadowsgame"));
            bundlesProperties.connectdotsgame = 	BundleInformation.FromDictionary(dictionariedData.GetDictionary("connectdotsgame"));
            bundlesProperties.magicpianogame = 		BundleInformation.FromDictionary(dictionariedData.GetDictionary("magicpianogame"));
            bundlesProperties.coloringbookgame = 	BundleInformation.FromDictionary(dictionariedData.GetDictionary("coloringbookgame"));
            bundlesProperties.coloringbookgameresources = BundleInformation.FromDictionary(dictionariedData.GetDictionary("coloringbookgameresources"));
            bundlesProperties.puzzlesgame = 		BundleInformation.FromDictionary(dictionariedData.GetDictionary("puzzlesgame"));
            bundlesProperties.puzzlesgameresources = BundleInformation.FromDictionary(dictionariedData.GetDictionary("puzzlesgameresources"));
            bundlesProperties.learntodrawgame = 	BundleInformation.FromDictionary(dictionariedData.GetDictionary("learntodrawgame"));
            bundlesProperties.localizedaudio = 		BundleInformation.FromDictionary(dictionariedData.GetDictionary("localizedaudio"));
            bundlesProperties.content = 			BundleInformation.FromDictionary(dictionariedData.GetDictionary("content"));
		}

        return bundlesProperties;
    }
}
