/*
 * Static helpers that assemble string-to-string property dictionaries for analytics events, either
 * by filling a dictionary the caller passes in or by returning a new one. Several builders read
 * singleton managers for account, scenario, video and connection state, and stamp the current
 * local hour. Android-only helpers flatten dictionaries and lists into single strings and return
 * empty results on other platforms. Zero-based positions are sent one-based.
 */
using System.Collections.Generic;

public class MixpanelTool
{
    /// <summary>
    /// Maps internal game identifiers to the names sent in the play event; BuildPlayAGameEvent
    /// indexes it directly, so a name missing from this table throws KeyNotFoundException.
    /// </summary>
    private static readonly Dictionary<string, string> _gameNames = new Dictionary<string, string>() { 
        { "AnimalsGame", "LupiAndAnimals" }, 
        { "ColoringBookGame", "ColoringBook" }, 
        { "ConnectDotsGame", "ConnectStars" }, 
        { "LearnToDrawGame", "LearnToDraw" }, 
        { "MagicPianoGame", "MagicPiano" }, 
        { "MemoryGame", "Memory" }, 
        { "PuzzlesGame", "Puzzle" }, 
        { "ShadowsGame", "Shadows" } };
    /// <summary>
    /// Formats as year-MM-ddTHH:mm:ss in 24-hour time with no time zone; month, day and time parts
    /// are zero-padded to two digits but the year is not, so hour 7, minute 5, second 9 gives a
    /// T07:05:09 suffix.
    /// </summary>
    public static string ConvertToMixpanelDate(System.DateTime date)
    {
        string value = date.Year.ToString() + "-" + date.Month.ToString("00") + "-" + date.Day.ToString("00") + "T" + date.Hour.ToString("00") + ":" + date.Minute.ToString("00") + ":" +
                       date.Second.ToString("00");
        return value;
    }

    /// <summary>
    /// On Android, joins each entry as key/value followed by a semicolon, so entries a:1 and b:2
    /// give "a/1;b/2;" in the dictionary's enumeration order; on any other platform, and for an
    /// empty dictionary, it returns an empty string.
    /// </summary>
    public static string BuildStringParameters(Dictionary<string,string> values)
    {
        string parameters = string.Empty;
        if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            foreach(KeyValuePair<string,string> entry in values)
            {
                parameters += entry.Key + "/" + entry.Value + ";";
            }
        }
        return parameters;
    }
    
    /// <summary>
    /// On Android, joins items with commas and no trailing separator, so [x, y, z] gives "x,y,z"
    /// and a single item gives itself; other platforms get an empty string without the list being
    /// read.
    /// </summary>
    public static string BuildListParameter(List<string> values)
    {
        string parameters = string.Empty;
        if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            for(int i=0; i<values.Count; i++)
            {
                parameters += values[i];
                if(i < values.Count-1)
                {
                    parameters += ",";
                }
            }
            
            UnityEngine.Debug.Log("converted parameters are " + parameters);
        }
        return parameters;
    }
    
    /// <summary>
    /// Adds the shared properties into the caller's dictionary only when it and the subscription,
    /// scenario and video managers all exist; otherwise it only logs. Because Dictionary.Add throws
    /// on an existing key, the dictionary must not already hold any of these keys.
    /// </summary>
    public static void BuildDefaultSuperProperties(Dictionary<string,string> superProperties, int sessionNumber, int daysSinceInstall)
    {
        if(superProperties != null && SubscriptionManager.Instance!=null && ScenarioManager.Instance!=null && VideoManager.Instance!=null)
        {
            superProperties.Add("account_type", (SubscriptionManager.Instance.Subscribed ? "subscribed" : "free"));
            // Session number is included only when AnalyticsManager reports
            // InstalledAfterMixpanelUpdate.
            if(AnalyticsManager.Instance.InstalledAfterMixpanelUpdate)
            {
                superProperties.Add("session_number", sessionNumber.ToString());
            }
            superProperties.Add("scenario_id", ScenarioManager.Instance.GetCurrentScenarioId().ToString());
            superProperties.Add("skin", SkinManager.Instance.CurrentSkin.ToString());
            superProperties.Add("free_videos_amount", VideoManager.Instance.GetNumberOfFreeVideos().ToString());
            superProperties.Add("days_since_install", daysSinceInstall.ToString());
            superProperties.Add("streaming_on", VideoManager.Instance.StreamVideos.ToString());
            superProperties.Add("test_version", "3");
        }
        else
        {
            UnityEngine.Debug.Log("super properties dic null");
        }
    }

    /// <summary>
    /// The default "none" means no character reached the subscription, and then the character key
    /// is left out; a null dictionary is ignored.
    /// </summary>
    public static void BuildSubscriptionExtraProperties(Dictionary<string, string> extraProperties, string scenarioEvent, string characterThatAchievedSub="none")
    {
        if(extraProperties != null)
        {
            extraProperties.Add("scenario_event", scenarioEvent);
            
            if(!characterThatAchievedSub.Equals("none"))
            {
                extraProperties.Add("character", characterThatAchievedSub);
            }
        }
    }

    /// <summary>
    /// Fills the caller's dictionary with watch details and the current local hour; a negative
    /// videoPosition omits video_position, and 0 is sent as "1". Booleans come out as "True" or
    /// "False".
    /// </summary>
    public static void BuildWatchExtraProperties(Dictionary<string, string> extraProperties, string character, string videoType, string source, 
                                                    string videoID, string videoName, int videoPosition, bool isNewVideo, int videoLength)
    {
        if(extraProperties != null)
        {
            extraProperties.Add("character", character);
            extraProperties.Add("video_type", videoType);
            extraProperties.Add("source", source);
            extraProperties.Add("video_id", videoID);
            extraProperties.Add("video_name", videoName);
            extraProperties.Add("hour", System.DateTime.Now.Hour.ToString());
            if(videoPosition >= 0)
            {
                extraProperties.Add("video_position", (videoPosition+1).ToString());
            }
            extraProperties.Add("is_new_video", isNewVideo.ToString());
            extraProperties.Add("video_length", videoLength.ToString());
        }
    }

    /// <summary>
    /// Returns a new dictionary; colorTemplate is lowercased, so "Blue" and "blue" are both
    /// reported as "native", and a null template throws. Purchase type is "optin" for a carrier
    /// flow with opt-in, "carrier" for one without, and "google" otherwise.
    /// </summary>
    public static Dictionary<string, string> BuildShowSubscriptionBannerEvent(string colorTemplate, bool isOnlineChar = false)
    {
        string purchaseType = (AnalyticsManager.Instance.IsCarrierFlow ? (AnalyticsManager.Instance.HasOptin ? "optin" : "carrier") : "google");
        Dictionary<string, string> showValues = new Dictionary<string, string>();
        colorTemplate = colorTemplate.ToLower();
        if(colorTemplate.Equals("blue"))
        {
            colorTemplate = "native";
        }

        showValues.Add("popup_template", colorTemplate);
        showValues.Add("purchase_type", purchaseType);

        return showValues;
    }

    public static Dictionary<string, string> BuildClickedSubscribeButtonEvent(string textUsed, string sku)
    {
        Dictionary<string, string> showValues = new Dictionary<string, string>();
        showValues.Add("text", textUsed);
        showValues.Add("product_sku", sku);

        return showValues;
    }

    /// <summary>
    /// Off Android returns an empty dictionary. On Android, FindAll builds a new list without empty
    /// strings (null entries stay), so the caller's list is untouched, and the remainder is sent
    /// comma-joined.
    /// </summary>
    public static Dictionary<string, string> BuildUserCompletedSubscription(int numberOfVideosWatched, List<string> charactersWatched)
    {
        Dictionary<string, string> completed = new Dictionary<string, string>();
        if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
        {
            charactersWatched = charactersWatched.FindAll(c => c != string.Empty);
        
            completed.Add("hour", System.DateTime.Now.Hour.ToString());
            completed.Add("number_of_videos_watched", numberOfVideosWatched.ToString());
            completed.Add("characters_watched", BuildListParameter(charactersWatched));
        }
        return completed;
    }

    /// <summary>
    /// cartPosition is zero-based; 2 is sent as "3".
    /// </summary>
    public static Dictionary<string, string> BuildOpenedVideoCart(int cartPosition, string characterName, bool hasNewVideos)
    {
        Dictionary<string, string> opened = new Dictionary<string, string>();
        opened.Add("position", (cartPosition+1).ToString());
        opened.Add("character", characterName);
        opened.Add("has_new_videos", hasNewVideos.ToString());

        return opened;
    }

    /// <summary>
    /// video_type is looked up from ScenarioManager by video id, giving "free" or "premium";
    /// connection_type is the name of Unity's current internet reachability value.
    /// </summary>
    public static Dictionary<string, string> BuildDownloadVideoBeginsEvent(string characterName, string accountType, int videoPosition, string videoId, string videoName, int videoDuration, bool isNewVideo)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("character", characterName);
        dic.Add("video_type", ((ScenarioManager.Instance.IsVideoFree(videoId) ? "free" : "premium")));
        dic.Add("connection_type", UnityEngine.Application.internetReachability.ToString());
        dic.Add("hour_video_was_downloaded", System.DateTime.Now.Hour.ToString());
        dic.Add("video_id", videoId);
        dic.Add("video_name", videoName);
        dic.Add("video_position", (videoPosition+1).ToString());
        dic.Add("video_length", videoDuration.ToString());
        dic.Add("is_new_video", isNewVideo.ToString());
        
        return dic;
    }

    /// <summary>
    /// Mirrors the begin event but reports elapsed seconds and file size instead of hour, position
    /// and length.
    /// </summary>
    public static Dictionary<string, string> BuildDownloadVideoEndsEvent(string characterName, string accountType, int secondsElapsed, string videoId, string videoName, int videoSize, bool isNewVideo)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("character", characterName);
        dic.Add("video_type", ((ScenarioManager.Instance.IsVideoFree(videoId) ? "free" : "premium")));
        dic.Add("connection_type", UnityEngine.Application.internetReachability.ToString());
        dic.Add("time_elapsed", secondsElapsed.ToString());
        dic.Add("video_id", videoId);
        dic.Add("video_name", videoName);
        dic.Add("video_size", videoSize.ToString());
        dic.Add("is_new_video", isNewVideo.ToString());
        
        return dic;
    }

    /// <summary>
    /// Records watch time and whether the video was opened from the cart, with the same free or
    /// premium lookup as the download events.
    /// </summary>
    public static Dictionary<string, string> BuildWatchedAVideoEvent(string characterName, string accountType, int watchedTime, bool isFromCart, string videoId, 
                                                                     string videoName, bool isNewVideo, int videoDuration)
    {
        Dictionary<string, string> dic = new Dictionary<string, string>();
        dic.Add("character", characterName);
        dic.Add("video_type", ((ScenarioManager.Instance.IsVideoFree(videoId) ? "free" : "premium")));
        dic.Add("video_name", videoName);
        dic.Add("connection_type", UnityEngine.Application.internetReachability.ToString());
        dic.Add("time", watchedTime.ToString());
        dic.Add("is_source_from_cart", isFromCart.ToString());
        dic.Add("video_id", videoId.ToString());
        dic.Add("is_new_video", isNewVideo.ToString());
        
        return dic;
    }

    /// <summary>
    /// This and the following clock-based builders stamp DateTime.Now.Hour, the local hour from 0
    /// to 23.
    /// </summary>
    public static Dictionary<string, string> BuildTVClickedEvent(int numberOfAvailableVideos)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("hour", System.DateTime.Now.Hour.ToString());
        values.Add("number_of_available_videos", numberOfAvailableVideos.ToString());
        return values;
    }
    
    public static Dictionary<string, string> BuildOpensPlaygroundEvent()
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("hour", System.DateTime.Now.Hour.ToString());
        return values;
    }
    
    /// <summary>
    /// game_type is always "downloaded"; the display name comes from the lookup table above.
    /// </summary>
    public static Dictionary<string, string> BuildPlayAGameEvent(string gameName)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("game_name", _gameNames[gameName]);
        values.Add("game_type", "downloaded");
        values.Add("hour", System.DateTime.Now.Hour.ToString());
        
        return values;
    }
    
    /// <summary>
    /// Here the hour is supplied by the caller instead of read from the clock.
    /// </summary>
    public static Dictionary<string, string> BuildOpensBookCarEvent(int hourWhenClicked)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("hour", hourWhenClicked.ToString());
        return values;
    }
    
    /// <summary>
    /// Title, start hour and page count are sent exactly as given.
    /// </summary>
    public static Dictionary<string, string> BuildStartReadingBookEvent(string titleOfTheBook, int hourStartedReading, int pagesRead)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("title", titleOfTheBook);
        values.Add("hour", hourStartedReading.ToString());
        values.Add("pages", pagesRead.ToString());
        return values;
    }
    
    public static Dictionary<string, string> BuildListensToLullabyEvent(string songTitle, int hourWhenStartedListening, int durationInMinutes)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("song", songTitle);
        values.Add("hour", hourWhenStartedListening.ToString());
        values.Add("duration", durationInMinutes.ToString());
        return values;
    }

    /// <summary>
    /// Adds the caller's click hour, the current connection type and the error text, which is
    /// stored as passed, null included.
    /// </summary>
    public static Dictionary<string, string> BuildClickOnlineShowCartEvent(int hourWhenClicked, string errorMessage)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("hour_when_clicked", hourWhenClicked.ToString());
        values.Add("connection_type", UnityEngine.Application.internetReachability.ToString());
        values.Add("error", errorMessage);
        return values;
    }

    /// <summary>
    /// Calls ToString on the character string, so a null character throws.
    /// </summary>
    public static Dictionary<string, string> BuildClicksOnlineShowCharacterEvent(string character)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("character", character.ToString());
        return values;
    }

    public static Dictionary<string, string> BuildClicksOnlineShowVideoEvent(string character, string videoName)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("character", character);
        values.Add("video_name", videoName);
        
        return values;
    }

    /// <summary>
    /// Same keys as the click event plus the connection type at the time of the call.
    /// </summary>
    public static Dictionary<string, string> BuildWatchesOnlineShowVideoEvent(string character, string videoName)
    {
        Dictionary<string, string> values = new Dictionary<string, string>();
        values.Add("character", character);
        values.Add("video_name", videoName);
        values.Add("connection_type", UnityEngine.Application.internetReachability.ToString());
        
        return values;
    }

}
