/*
 * Models badge state for wagons and their videos and converts it to and from JSON through MiniJSON
 * dictionaries and lists. ToJson builds a root object with a "wagons" list, where each wagon holds
 * its id and a "videos" list of ids and numeric states. FromJson reads the same shape back into
 * arrays. The state enum travels as its integer value, stored as long because that is the type
 * FromJson unboxes.
 */
using System.Collections.Generic;
using System;
using Syvelix.BravaVo;

namespace Syvelix.BravaVo
{
    public class WagonBadgeInfo
    {
        public string id;
        public VideoBadgeInfo[] videos;

        public WagonBadgeInfo()
        {
        }

        /// <summary>
        /// Has four values with ReadyAndNew as 2, while the video BadgeState below uses 2 for None,
        /// so the two enums' numbers do not line up.
        /// </summary>
        public enum FlagState
        {
            New = 0,
            Ready = 1,
            ReadyAndNew = 2,
            None = 3
        };
    }

    public class VideoBadgeInfo
    {
        public enum BadgeState
        {
            New = 0,
            Ready = 1,
            None = 2
        };

        public string id;
        public BadgeState state;
    }

    public class BadgeInfo
    {
        public WagonBadgeInfo[] wagons;

        public BadgeInfo()
        {
        }

        /// <summary>
        /// wagons and every wagon's videos must be non-null, since both loops enumerate them. An
        /// instance built by FromJson from JSON without "wagons" has a null wagons array.
        /// </summary>
        public string ToJson()
        {
            // Convert information to a easier to parse dictionary format
            Dictionary<string, object> root = new Dictionary<string, object>();

            List<Dictionary<string, object>> wagonsDictionaryList = new List<Dictionary<string, object>>();
            foreach (WagonBadgeInfo info in wagons)
            {
                Dictionary<string, object> wagonDictionary = new Dictionary<string, object>();

                wagonDictionary["id"] = info.id;

                List<Dictionary<string, object>> videosDictionaryList = new List<Dictionary<string, object>>();
                foreach (VideoBadgeInfo videoInfo in info.videos)
                {
                    Dictionary<string, object> videoDictionary = new Dictionary<string, object>();
                    videoDictionary["id"] = videoInfo.id;
                    // Widened to long, so Ready becomes 1L, matching the type FromJson unboxes.
                    videoDictionary["state"] = (long)videoInfo.state;
                    videosDictionaryList.Add(videoDictionary);
                }

                wagonDictionary["videos"] = videosDictionaryList;
                wagonsDictionaryList.Add(wagonDictionary);
            }

            root["wagons"] = wagonsDictionaryList;

            // Convert dictionary to json

            string json = MiniJSON.Json.Serialize(root);

            return json;
        }

        public static BadgeInfo FromJson(string json)
        {
            BadgeInfo badgeInfo = new BadgeInfo();

            // Convert Json to dictionary
            Dictionary<string, object> root = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;

            // Convert dictionary
            if (root.ContainsKey("wagons"))
            {
                // Wagon and video lists become fixed-size arrays with the same order and count as
                // in the JSON.
                List<object> wagonsDictionaryList = root["wagons"] as List<object>;
                badgeInfo.wagons = new WagonBadgeInfo[wagonsDictionaryList.Count];
                for (int i = 0; i < wagonsDictionaryList.Count; i++)
                {
                    Dictionary<string, object> wagonDictionary = wagonsDictionaryList[i] as Dictionary<string, object>;
                    WagonBadgeInfo info = new WagonBadgeInfo();

                    info.id = wagonDictionary["id"] as string;

                    List<object> videosDictionaryList = wagonDictionary["videos"] as List<object>;
                    info.videos = new VideoBadgeInfo[videosDictionaryList.Count];
                    for (int j = 0; j < videosDictionaryList.Count; j++)
                    {
                        Dictionary<string, object> videoDictionary = videosDictionaryList[j] as Dictionary<string, object>;
                        VideoBadgeInfo videoInfo = new VideoBadgeInfo();

                        videoInfo.id = videoDictionary["id"] as string;
                        long stateInt = (long)videoDictionary["state"]; // Perhaps there could be an exception here as the key may not be found
                        // Any integer converts: 1 becomes Ready, while a number outside 0 to 2,
                        // such as 7, gives an enum value with no name.
                        videoInfo.state = (VideoBadgeInfo.BadgeState)(int)stateInt;

                        info.videos[j] = videoInfo;
                    }
                    badgeInfo.wagons[i] = info;
                }
            }

            return badgeInfo;
        }
    }
}
