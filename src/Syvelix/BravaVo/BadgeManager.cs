/*
 * Tracks a new, ready or none mark for each video of each show (wagon) in a static in-memory map,
 * saves that map as JSON in the app's persistent data folder and raises notifyUpdateWagonFlag when
 * marks change. ReadBadgeInfo loads the saved marks at startup. AddWagon then rebuilds each show
 * from fresh server data and keeps the old marks. GetWagonState folds a show's video marks into
 * one flag for display. SetVideoState and DeleteBadgeInfo change marks; only SetVideoState saves
 * at once, and AddWagon changes nothing on disk until the next Write.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using UnityEngine;
using MiniJSON;

namespace Syvelix.BravaVo
{
	public class BadgeManager
	{
		/// <summary>
		/// Keyed by show id; every public method reads or replaces entries here, and Write saves
		/// all of them at once.
		/// </summary>
		private static Dictionary<string, WagonBadgeInfo> _wagons = new Dictionary<string, WagonBadgeInfo>();
			
		private const string BadgeInfoDirectoryName = "/Data/";
		private const string BadgeInfoFileName = "badge.info";
		
		public static event Action notifyUpdateWagonFlag;
		
		public static WagonBadgeInfo.FlagState GetWagonState(string characterId)
		{
			// These two flags collect results across all videos, so one New video and one Ready
			// video give ReadyAndNew.
			bool isNew = false;
			bool isReady = false;
			
			// A null, empty or unknown id falls through to None.
			if (!string.IsNullOrEmpty(characterId))
			{
				if(_wagons.ContainsKey(characterId))
				{				
					foreach(VideoBadgeInfo video in _wagons[characterId].videos)
					{
						isNew = isNew || video.state == VideoBadgeInfo.BadgeState.New;
						isReady = isReady || video.state == VideoBadgeInfo.BadgeState.Ready;
					}
				}
			}
			
			if(isNew && isReady)
			{
				return WagonBadgeInfo.FlagState.ReadyAndNew;
			}
			if(isNew)
			{
				return WagonBadgeInfo.FlagState.New;
			}
			if(isReady)
			{
				return WagonBadgeInfo.FlagState.Ready;
			}
			
			return WagonBadgeInfo.FlagState.None;
		}
		
		public static VideoBadgeInfo.BadgeState GetVideoState(string characterId, string videoId)
		{
			// Returns None when the show or the video is unknown, the same as a video that has no
			// mark.
			if(_wagons.ContainsKey(characterId))
			{
				foreach(VideoBadgeInfo video in _wagons[characterId].videos)
				{
					if(string.Equals(video.id, videoId))
					{
						return video.state;
					}
				}
			}
			
			return VideoBadgeInfo.BadgeState.None;
		}
		
		public static void SetVideoState(string characterId, string videoId, VideoBadgeInfo.BadgeState state)
		{
			if(_wagons.ContainsKey(characterId))
			{
				foreach(VideoBadgeInfo video in _wagons[characterId].videos)
				{
					// Saves once for each video whose mark actually changes. The event below fires
					// for any known show, even when nothing changed.
					if(string.Equals(video.id, videoId) && video.state != state)
					{
						video.state = state;
						Write();
					}
				}
				
				notifyUpdateWagonFlag.Fire();
			}
		}
		
		public static void Write()
		{
			BadgeInfo badgeInfo = new BadgeInfo();
			// Takes a snapshot of the current values in dictionary order; the saved file holds
			// only what is in memory now.
			badgeInfo.wagons = new WagonBadgeInfo[_wagons.Count];
			_wagons.Values.CopyTo(badgeInfo.wagons, 0);
			
			WriteBadgeInfo(badgeInfo);
		}

		public static void WriteBadgeInfo(BadgeInfo badgeInfo)
		{
			string directory = Application.persistentDataPath + BadgeInfoDirectoryName;
			string path = directory + BadgeInfoFileName;
			string fileContent = badgeInfo.ToJson();
			
			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}
			
			// Replaces the whole file each time, so the file always matches the last snapshot.
			File.WriteAllText(path, fileContent, Encoding.UTF8);
		}
		
		public static void AddWagon(VideoResponse videoResponse)
		{
			if(videoResponse != null && videoResponse.data != null)
			{		
				string wagonId = videoResponse.data.id;
				WagonBadgeInfo wagon = new WagonBadgeInfo();
				wagon.id = wagonId;
				wagon.videos = new VideoBadgeInfo[videoResponse.data.videos.Length];
				
				for(int i=0; i<videoResponse.data.videos.Length; i++)
				{
					wagon.videos[i] = new VideoBadgeInfo();
					
					try
					{
					    string videoId = videoResponse.data.videos[i].id;
						wagon.videos[i].id = videoId;
						
                        // Age in whole days, with any part day dropped: a video published 6 days
                        // 23 hours ago counts as 6 and can still be New.
                        int daysFromPublishDate = DaysFromNow(videoResponse.data.videos[i].publishDate);						
						
						VideoBadgeInfo videoBadgeInfo = FindVideoBadgeInfoInWagonBadgeInfo(wagonId, videoId);
						if(videoBadgeInfo != null)
						{
							// A New mark expires after a week. A video marked New and published 8
							// days ago becomes None, while Ready and None marks carry over
							// unchanged.
							if(videoBadgeInfo.state == VideoBadgeInfo.BadgeState.New && daysFromPublishDate >= 7)
							{
								wagon.videos[i].state = VideoBadgeInfo.BadgeState.None;
							}
							else
							{
								wagon.videos[i].state = videoBadgeInfo.state;
							}
						}
						else
						{
							// A video seen for the first time is New only if it is under 7 days
							// old.
							wagon.videos[i].state = (daysFromPublishDate >= 7) ? VideoBadgeInfo.BadgeState.None : VideoBadgeInfo.BadgeState.New;
						}
					}catch(Exception ex){
						Debug.LogWarning("BadgeManager: error " + ex.Message);
					}
				}
				
				_wagons[wagonId] = wagon;
			}
		}
		
		private static VideoBadgeInfo FindVideoBadgeInfoInWagonBadgeInfo(string characterId, string videoId)
		{
			if(_wagons.ContainsKey(characterId))
			{
				WagonBadgeInfo wagonBadgeInfo = _wagons[characterId];
				if(wagonBadgeInfo != null)
				{
					for(int i=0; i<wagonBadgeInfo.videos.Length; i++)
					{
						if(string.Equals(wagonBadgeInfo.videos[i].id, videoId))
						{
							return wagonBadgeInfo.videos[i];
						}
					}
				}
			}
			
			return null;
		}
		
		private static int DaysFromNow(long unixTimeStamp)
		{
			// The publish date is read as milliseconds since 1970 and is measured against the
			// local clock.
			DateTime dateTime = (new DateTime(1970, 1, 1)).AddMilliseconds ((double)unixTimeStamp);
			var timeSpan = DateTime.Now - dateTime;
			return timeSpan.Days;
		}
		
		public static void ReadBadgeInfo()
		{
			try
			{
				string path = Application.persistentDataPath + BadgeInfoDirectoryName + BadgeInfoFileName;
				if (File.Exists(path))
				{
					string fileContent = File.ReadAllText(path, Encoding.UTF8);
					BadgeInfo badgeInfo = BadgeInfo.FromJson(fileContent);
					
					if(badgeInfo != null)
					{
						foreach(WagonBadgeInfo wagon in badgeInfo.wagons)
						{
							// Add throws on a show id that is already present. The catch below
							// then logs it, and the shows added before that point stay loaded.
							_wagons.Add(wagon.id, wagon);
						}
					}
				}
			}
			catch(Exception e)
			{
				Debug.Log("BadgeManager Error: Could not read badge info: " + e.Message);
			}
		}
		
		public static void DeleteBadgeInfo()
		{
			try
			{
				string path = Application.persistentDataPath + BadgeInfoDirectoryName + BadgeInfoFileName;
				if (File.Exists(path))
				{
					// Ready marks become None in memory; New marks are kept. This reset runs only
					// when a saved file existed.
					File.Delete(path);
					
					// let's change all ready badges to not ready badges
					foreach(WagonBadgeInfo wagon in _wagons.Values)
					{
						foreach(VideoBadgeInfo video in wagon.videos)
						{
							if(video.state == VideoBadgeInfo.BadgeState.Ready)
							{
								video.state = VideoBadgeInfo.BadgeState.None;
							}	
						}
					}
				}
				
				// Listeners are notified even when there was no file to delete.
				notifyUpdateWagonFlag.Fire();
			}
			catch(Exception e)
			{
				Debug.Log("BadgeManager Error: Could not delete badge info: " + e.Message);
			}
		}
	}
}
