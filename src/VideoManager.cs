/*
 * Tracks, per character id, a status record for each of that character's videos, and turns a tap
 * on a video into playback or a download. AddCharacterVideos builds the records from the
 * provider's video list, marking each one Downloaded or Empty by whether its .mp4 exists under the
 * persistent data path. PlayOrDownloadVideo either streams, or runs DownloadVideo. DownloadVideo
 * plays all downloaded videos of the character starting at the tapped one, or else hands the
 * status record to DownloadManager and reacts to the State it ends with. Playback goes through
 * Play or PlayStream, which may wait for a confirm sound before handing a path or URL list to the
 * Android activity. A snapshot of the records lets the erase methods delete the files of
 * characters or videos that vanished after the list was rebuilt.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using Syvelix.BravaVo;
using System.Collections;
/// <summary>
/// A video has 3 states: Empty, path exists but file doesn't -> user needs to download
/// Downloading, user is downloading this video and download progress is returning a value
/// Downloaded, user downloaded the video to the internal device memory, video can be played.
/// </summary>
public class VideoManager : MonoBehaviour
{
    /// <summary>
    /// Folder under Application.persistentDataPath that holds one subfolder per character.
    /// </summary>
    private const string VideoFolder = "Videos";
    private const int MEGA_BYTES_FOR_STREAM = 2000;
    /// <summary>
    /// PlayerPrefs key written by the StreamVideos setter.
    /// </summary>
    private const string _streamVideoKey = "STREAM_VIDEOS";

    private static VideoManager _instance = null;
    /// <summary>
    /// Cleared when an already downloaded video is about to be played.
    /// </summary>
    public static bool loadingVideo = false;
    public float downloadPercentage = 0.0f;

    public enum VideoState
    {
        Empty,
        Downloading,
        Downloaded,
        None
    }

    private string videoFile = "";
    private string videoFolder = "";

    /// <summary>
    /// Mirrors the application pause state through OnApplicationPause.
    /// </summary>
    public static bool playingVideo = false;

    /// <summary>
    /// Set only by waitAndOpenVideoScreen; PlayVideo and PlayVideoStream use a local variable of
    /// the same name instead.
    /// </summary>
    private static AndroidJavaObject activityInstance;

    public bool canRun;
    public bool checkUi = false;

    public bool checking;

    /// <summary>
    /// Mutable status of one video. DownloadVideo passes this same instance to DownloadManager, so
    /// any changes it makes to State and Progress are what GetVideoState and
    /// GetVideoDownloadProgress report.
    /// </summary>
    public class VideoStatus
    {
        private string _videoId;
        private VideoState _state;
        private float _progress;
        private VideoBadgeInfo.BadgeState _badgeState;

        public string VideoId { get { return _videoId; } set { _videoId = value; } }
        public VideoState State { get { return _state; } set { _state = value; } }
        public float Progress { get { return _progress; } set { _progress = value; } }
        public VideoBadgeInfo.BadgeState BadgeState { get { return _badgeState; } set { _badgeState = value; } }
    }

    /// <summary>
    /// The key is the character id. Array position v matches position v in that character's
    /// VideoResponse video list, and every lookup by index relies on that.
    /// </summary>
    private Dictionary<string,VideoStatus []> _videos = new Dictionary<string, VideoStatus[]>();
    /// <summary>
    /// Snapshot made by MakeVideoListCopy. It holds references to the same VideoStatus objects, not
    /// copies, until _videos is cleared and rebuilt with new ones.
    /// </summary>
    private Dictionary<string,VideoStatus[]> _videosCopy = new Dictionary<string, VideoStatus[]>();
    /// <summary>
    /// Callback chains per collection id, combined and split with delegate + and -.
    /// </summary>
    private Dictionary<string, Action<int>> _videoStateNotifications;

    /// <summary>
    /// Count of downloads in flight across all characters; the count is capped by
    /// MaximumVideoDownloadAllowed.
    /// </summary>
    private int _numberOfDownloadingVideos;

    private DataUseHelper _dataUseManager = new DataUseHelper();

    private string[] _videosPaths;
    private string[] _videosURLs;

    public static VideoManager Instance
    {
        get
        {
            // Falls back to a scene search when Awake has not yet assigned the instance. If no
            // VideoManager exists, it logs a warning and returns null.
            if( _instance == null )
            {
                _instance = ( VideoManager )FindObjectOfType( typeof( VideoManager ) );
                if( _instance == null )
                {
                    Debug.LogWarning( "VideoManager: Something is realy wrong here!" );
                }
            }
            return _instance;
        }
    }
    /// <summary>
    /// Shared by the file and stream paths, and read only when the Android call is finally made.
    /// </summary>
    private int _startIndex;

    /// <summary>
    /// True between a Play or PlayStream request and the launch, so taps made while the confirm
    /// sound plays are ignored.
    /// </summary>
    private bool _playVideoClicked;
    private bool _videoManagerReady;
    public bool stopedVideo = true;

    private int _freeVideos;

    /// <summary>
    /// Starts true, but Awake sets it to false.
    /// </summary>
    private bool _streamVideos = true;

    public bool StreamVideos
    {
        get { 
            return _streamVideos;
        }
        set {
            _streamVideos = false;
            PlayerPrefs.SetInt(_streamVideoKey, _streamVideos ? 1 : 0);
            PlayerPrefs.Save();
        }
    }

    public bool VideoManagerReady
    {
        get { return _videoManagerReady; }
        set { _videoManagerReady = value; }
    }

    void Awake()
    {
        // Assigned here so Instance needs no scene search later. DontDestroyOnLoad keeps the
        // records and any running download coroutines alive across scene loads.
        _instance = this;
        DontDestroyOnLoad( this );

        // The notification dictionary must exist before any Subscribe or Unsubscribe call, because
        // both index it directly.
        InitNotificationSystem();

        _streamVideos = false;

        Debug.Log("stream is " + _streamVideos);
    }

    void Update()
    {
    }

    public void InitNotificationSystem()
    {
        _videoStateNotifications = new Dictionary<string, Action<int>>();
    }

    public void SubscribeVideoSatausNotification( string collectionId, Action<int> notificationCallback )
    {
        Action<int> callbacks;
        _videoStateNotifications.TryGetValue( collectionId, out callbacks );
        // TryGetValue leaves callbacks null for a new id, and null + callback gives just that
        // callback, so the first subscription needs no special case.
        _videoStateNotifications[collectionId] = callbacks + notificationCallback;
    }

    public void UnsubscribeVideoSatausNotification( string collectionId, Action<int> notificationCallback )
    {
        Action<int> callbacks;
        _videoStateNotifications.TryGetValue( collectionId, out callbacks );
        // Removing the last callback stores null under the id rather than deleting the key. A
        // later subscribe still works, since null + callback is the callback.
        _videoStateNotifications[collectionId] = callbacks - notificationCallback;
    }
    
    private string GetVideoPath( string characterId, string videoId )
    {
        // Spaces are stripped from the character id only. For example, character "Red Car" with
        // video "v1" gives <persistentDataPath>/Videos/RedCar/v1.mp4. AddCharacterVideos builds
        // the same folder path separately.
        string characterVideosDataPath = "/" + VideoFolder + "/" + characterId.Replace( " ", string.Empty );
        string videoPath = Application.persistentDataPath + characterVideosDataPath + "/" + videoId + ".mp4";
        return videoPath;
    }

    public void AddCharacterVideos( string characterId )
    {
        VideoResponse characterVideos = WagonVideoDataProvider.Instance.GetVideoResponseById( characterId );

        if( characterVideos != null )
        {
            BadgeManager.AddWagon( characterVideos );
            // Rebuilds this character's records from scratch, replacing any earlier array stored
            // for the id.
            _videos[characterId] = new VideoStatus[characterVideos.data.videos.Length];
            for( int v = 0; v < _videos[characterId].Length; ++v )
            {
                _videos[characterId][v] = new VideoStatus();

                string path = GetVideoPath( characterId, characterVideos.data.videos[v].id );
                _videos[characterId][v].BadgeState = BadgeManager.GetVideoState( characterId, characterVideos.data.videos[v].id );

                // A file on disk makes the record Downloaded and anything else makes it Empty; no
                // record starts as Downloading.
                if( File.Exists( path ) )
                {
                    _videos[characterId][v].State = VideoState.Downloaded;
                }
                else
                {
                    _videos[characterId][v].State = VideoState.Empty;
                }

                _videos[characterId][v].VideoId = characterVideos.data.videos[v].id;

                // _freeVideos is never reset here, so it keeps growing across calls until
                // ClearVideoList zeroes it.
                if ( ScenarioManager.Instance.IsVideoFree( _videos[characterId][v].VideoId ) )
                    _freeVideos++;
            }   

            // Made after the records so a later download has a folder to write into. It is the
            // same folder GetVideoPath points into.
            string folderPath = Application.persistentDataPath + "/" + VideoFolder + "/" + characterId.Replace( " ", string.Empty );
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }   
        }
        else
        {
            Debug.Log( "Download problem: no video response for " + characterId );
        }
    }

    private IEnumerator hideUi()
    {
        yield return null;
    }

	public VideoState GetVideoState( string collectionId, int index )
	{
        // Unknown ids and indexes past the end return None instead of throwing.
        if( _videos.ContainsKey( collectionId ) && index < _videos[collectionId].Length )
			return _videos[collectionId][index].State;
		
		return VideoState.None;
	}

    public VideoBadgeInfo.BadgeState GetVideoBadgeState( string collectionId, int index )
    {
        if( _videos.ContainsKey( collectionId ) && index < _videos[collectionId].Length )
            return _videos[collectionId][index].BadgeState;

        return VideoBadgeInfo.BadgeState.None;
    }

    public void ResetVideoBadgeState()
    {
        if (_videos == null)
            return;

        // Only Ready badges are cleared; New badges stay, and BadgeManager is not told of the
        // change.
        foreach( VideoStatus[] status in _videos.Values )
        {
            foreach( VideoStatus s in status )
            {
                if( s.BadgeState == VideoBadgeInfo.BadgeState.Ready )
                    s.BadgeState = VideoBadgeInfo.BadgeState.None;
            }
        }
    }

	public float GetVideoDownloadProgress( string collectionId, int index )
	{
        // Unknown ids and indexes past the end report 0.
        if( _videos.ContainsKey( collectionId ) && index < _videos[collectionId].Length )
			return _videos[collectionId][index].Progress;
		
		return 0;
	}

    public void PlayOrDownloadVideo( string characterId, int videoIndex )
	{
		
        // StreamVideos returns _streamVideos, which Awake has set to false, so taps normally take
        // the download path.
        if (StreamVideos)
        {
            Debug.Log("entered stream video via dl or play");
            StreamVideo(characterId, videoIndex);
        }
        else
        {
            StartCoroutine(DownloadVideo(characterId, videoIndex));
        }
    }

    /// <summary>
    /// Runs as a coroutine so it can wait for the download and for a drag release. A character that
    /// has a response but no records gets no action and no error sound. The error sound plays only
    /// when the response is missing or the download ends Empty.
    /// </summary>
    IEnumerator DownloadVideo( string characterId, int videoIndex)
    {
        VideoResponse characterVideos = WagonVideoDataProvider.Instance.GetVideoResponseById( characterId );
        bool error = false;

        if ( characterVideos != null )
        {
            if( _videos.ContainsKey( characterId ) )
            {
                string videoPath = GetVideoPath( characterId, characterVideos.data.videos[videoIndex].id );

                VideoStatus status = _videos[characterId][videoIndex];

                // The file is already on disk, so the tap plays the video instead of downloading
                // it.
                if( status.State == VideoState.Downloaded )
                {
                    loadingVideo = false;
                    List<string> pathList = new List<string>();
                    int videoIndexInList = 0;
                    VideoData videoData = null;
                    // Builds the playlist from downloaded videos only, so the start index is the
                    // tapped video's position among them. With videos 0, 2 and 3 downloaded and
                    // index 2 tapped, the list holds the paths of 0, 2 and 3, and videoIndexInList
                    // is 1.
                    for( int i = 0; i < characterVideos.data.videos.Length; ++i )
                    {
                        if( _videos[characterId][i].State == VideoState.Downloaded )
                        {
                            if( i == videoIndex )
                            {
                                videoData = characterVideos.data.videos[i];
                                var filename = GetVideoPath( characterId, videoData.id );
                                FileInfo fi = new FileInfo( filename );
                                videoIndexInList = pathList.Count;
                            }
                            pathList.Add( GetVideoPath( characterId, characterVideos.data.videos[i].id ) );
                        }
                    }

                    AnalyticsManager.Instance.WatchedCharacter();
                    // videoData is set inside the loop when i reaches videoIndex. That always
                    // happens, because the tapped video's status was just seen as Downloaded.
                    AnalyticsManager.Instance.BuildVideoWatchExtraProperties(
                        characterId,
                        ScenarioManager.Instance.IsVideoFree(videoData.id) ? "Free" : "Paid",
                        "car",
                        videoData.id,
                        videoData.name,
                        videoIndex,
                        status.BadgeState == VideoBadgeInfo.BadgeState.New,
                        videoData.duration
                    );

                    // The repeat setting comes from PlayerPrefs at this moment, and the "Confirm"
                    // sound, if known, plays before the launch.
                    Play( pathList.ToArray(), videoIndexInList, "Confirm", PlayerPrefs.GetInt( "auto_repeat", 0 ) );
                    
                    //if the video has already been downloaded the wagon badge has no need to be updated.
                    _videos[characterId][videoIndex].BadgeState = VideoBadgeInfo.BadgeState.None;
                    BadgeManager.SetVideoState( characterId, characterVideos.data.videos[videoIndex].id, VideoBadgeInfo.BadgeState.None );
                }
                else
                {
                    // Global cap: a download beyond the limit is refused with a voice line, and
                    // the coroutine ends before any state changes.
                    if( _numberOfDownloadingVideos >= MaximumVideoDownloadAllowed )
                    {
                        AudioManager.Instance.PlayIfUnique("LupiSpeak03");
                        yield break;
                    }
                    else
                    {
                        // Picks the voice line by whether this character already has another video
                        // Downloading; the tapped one is not marked yet.
                        if (DownloadingVideo(characterVideos, characterId))
                            AudioManager.Instance.PlayIfUnique("LupiSpeak02");
                        else
                        {
                            AudioManager.Instance.PlayIfUnique("LupiSpeak01");
                            AnalyticsManager.Instance.LogEvent("Video to download clicked", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
                        }
                    }

                    if (AudioManager.Instance != null)
                        AudioManager.Instance.Play("Select");
                    
                    string videoURL = characterVideos.data.videos[videoIndex].videoDownloadUrl;
                    
                    // On platforms that allow high resolution, the HQ URL replaces the standard
                    // one.
                    if( PortabilityConstraints.UseHighResolutionVideos() )
                        videoURL = characterVideos.data.videos[videoIndex].videoHQDownloadUrl;

                    // remove the ignore=offline reference for the video
                    videoURL = videoURL.Replace("?ignore=offline", string.Empty);

                    // State and counter change before the wait. The UI refresh right after then
                    // shows this video as downloading, and later taps see the raised count against
                    // the cap.
                    status.State = VideoState.Downloading;
                    status.Progress = 0;
                    _numberOfDownloadingVideos++;

                    WagonManager.Instance.UpdateVideoStates();

                    VideoData videoData = characterVideos.data.videos[videoIndex];
                    AnalyticsManager.Instance.LogEvent(
                        "download_video_begins",
                        MixpanelTool.BuildDownloadVideoBeginsEvent(
                            characterId,
                            SubscriptionManager.Instance.CurrentSubscriptionType.ToString(),
                            videoIndex,
                            videoData.id,
                            videoData.name,
                            videoData.duration,
                            status.BadgeState == VideoBadgeInfo.BadgeState.New
                        ),
                        AnalyticsManager.TYPE_MIXPANEL,
                        AnalyticsManager.PRODUCT_BRAVAVO,
                        true
                    );

                    // Wall-clock times around the wait give the whole seconds reported in the
                    // download_video_ends event.
                    DateTime timeBeforeDownload = System.DateTime.Now;

                    int totalVideoSize = 0;

                    // Waits for DownloadManager's coroutine to finish. It receives this status
                    // record and reports a size through the callback, and the State the record
                    // ends with decides the branches below.
                    yield return StartCoroutine(DownloadManager.Instance.DownloadVideo(videoURL, videoPath, status, (value) => totalVideoSize = value));

                    // Integer division by 1024 before logging, so a reported 3,000,000 becomes
                    // 2929.
                    totalVideoSize = totalVideoSize / 1024;

                    DateTime timeAfterDownload = System.DateTime.Now;
                    TimeSpan timeTookToDownload  = timeAfterDownload - timeBeforeDownload;
                    
                    // Runs after the wait whatever the outcome, so a failed download frees its
                    // slot too.
                    _numberOfDownloadingVideos--;
                    
                    // Empty after the wait counts as a failure; any state other than Empty or
                    // Downloaded takes neither branch.
                    if( status.State == VideoState.Empty )
                    {
                        error = true;
                    }
                    
                    if( status.State == VideoState.Downloaded )
                    {
                        AnalyticsManager.Instance.LogEvent( characterId + " - " + characterVideos.data.videos[videoIndex].id + " downloaded", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);

                        /* Analytics mapping from Continuum to Mixpanel */
                        AnalyticsManager.Instance.LogEvent(
                            "download_video_ends",
                            MixpanelTool.BuildDownloadVideoEndsEvent(
                                characterId,
                                SubscriptionManager.Instance.CurrentSubscriptionType.ToString(),
                                (int)timeTookToDownload.TotalSeconds,
                                characterVideos.data.videos[videoIndex].id,
                                characterVideos.data.videos[videoIndex].name,
                                totalVideoSize,
                                status.BadgeState == VideoBadgeInfo.BadgeState.New
                            ),
                            AnalyticsManager.TYPE_MIXPANEL,
                            AnalyticsManager.PRODUCT_BRAVAVO,
                            true
                        );
                        // The Ready badge is set both in the local record and in BadgeManager, so
                        // the two agree.
                        _videos[characterId][videoIndex].BadgeState = VideoBadgeInfo.BadgeState.Ready;
                        BadgeManager.SetVideoState( characterId, characterVideos.data.videos[videoIndex].id, VideoBadgeInfo.BadgeState.Ready );

                        // Holds the coroutine one frame at a time until WorldManager reports a
                        // released drag, and only then enables the random TV button.
                        while( WorldManager.DragReleased == false )
                            yield return null;

                        RandomTvButton randomTV = RandomTvButton.Instance;
                        if( randomTV != null ) randomTV.Enable();
                    }
                }

            }
        }
        else
        {
            error = true;
            Debug.Log( "Error: could not download video - " + characterId + "not found!" );
        }

        if( error )
        {
            // Stops the earlier click voice lines so the error line is not drowned out, then plays
            // it unless it is already playing.
            AudioManager.Instance.Stop( "LupiSpeak01" );
            AudioManager.Instance.Stop( "LupiSpeak02" );
            AudioManager.Instance.PlayIfDifferent( "LupiSpeak04" );
        }
    }

    /// <summary>
    /// Requires network reachability; offline, it only plays a voice line. Unlike the download
    /// path, every video of the character goes into the URL list, so videoIndexInList always equals
    /// videoIndex. The standard videoDownloadUrl is used even on platforms that download the HQ
    /// file.
    /// </summary>
    void StreamVideo(string characterId, int videoIndex)
    {
        VideoResponse characterVideos = WagonVideoDataProvider.Instance.GetVideoResponseById( characterId );
        bool error = false;

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {

            if ( characterVideos != null )
            {
                // A character with a response but no records ends here silently, with no error
                // sound.
                if( _videos.ContainsKey( characterId ) )
                {
                    VideoStatus status = _videos[characterId][videoIndex];

                    List<string> urlList = new List<string>();
                    int videoIndexInList = 0;
                    VideoData videoData = null;
                    for (int i = 0; i < characterVideos.data.videos.Length; ++i)
                    {
                        if (i == videoIndex)
                        {
                            videoData = characterVideos.data.videos[i];
                            videoIndexInList = urlList.Count;
                        }

                        Debug.Log("Adding url: " + characterVideos.data.videos[i].videoDownloadUrl);

                        urlList.Add(characterVideos.data.videos[i].videoDownloadUrl);
                        
                    }

                    AnalyticsManager.Instance.WatchedCharacter();
                    AnalyticsManager.Instance.BuildVideoWatchExtraProperties(
                        characterId,
                        ScenarioManager.Instance.IsVideoFree(videoData.id) ? "Free" : "Paid",
                        "car",
                        videoData.id,
                        videoData.name,
                        videoIndex,
                        status.BadgeState == VideoBadgeInfo.BadgeState.New,
                        videoData.duration
                    );
        
                    PlayStream(urlList.ToArray(), videoIndexInList, "Confirm");
                }
            }
            else
            {
                error = true;
                Debug.Log("Error: could not stream video - " + characterId + "not found!");
            }
            
            if (error)
            {
                AudioManager.Instance.Stop("LupiSpeak01");
                AudioManager.Instance.Stop("LupiSpeak02");
                AudioManager.Instance.PlayIfDifferent("LupiSpeak04");
            }
        }
        else {
            AudioManager.Instance.PlayIfUnique("LupiSpeak09");
        }
    }

	public void EraseAllVideos()
	{
        // The callees change only fields of the records, not the key set, so enumerating Keys here
        // does not fail.
        foreach( string characterIdKey in _videos.Keys )
		{
            EraseAllVideos( characterIdKey );
        }
	}

    public int GetNumberOfVideos()
    {
        return _videos.Count;
    }

    public int GetNumberOfFreeVideos()
    {
        return _freeVideos;
    }

    public void EraseAllVideos( string characterId )
    {
        EraseAllVideos( characterId, _videos );
    }

    /// <summary>
    /// Takes the dictionary as a parameter so the same loop can also erase through the _videosCopy
    /// snapshot.
    /// </summary>
    private void EraseAllVideos( string characterId, Dictionary<string, VideoStatus[]> videos )
    {
        for( int i = 0; i < videos[characterId].Length; ++i )
        {
            EraseVideo( characterId, i, videos );
        }
    }

    public void EraseVideo( string characterId, int idx )
    {
        EraseVideo( characterId, idx, _videos );
    }

    private void EraseVideo( string characterId, int idx, Dictionary<string, VideoStatus[]> videos )
    {
        // Only Downloaded records touch the disk. A record becomes Empty only when EraseFile
        // reports success, so a failed delete leaves it Downloaded.
        if( videos[characterId][idx].State == VideoState.Downloaded )
        {
            string videoPath = GetVideoPath( characterId, videos[characterId][idx].VideoId );
            if( DownloadManager.Instance.EraseFile( videoPath ) )
            {
                videos[characterId][idx].State = VideoState.Empty;
            }
        }
    }

    /// <summary>
    /// Must run before ClearVideoList and the rebuild, because both erase methods that compare
    /// lists check this snapshot against the new _videos.
    /// </summary>
    public void MakeVideoListCopy()
    {
        _videosCopy.Clear();
        foreach( string characterId in _videos.Keys )
        {
            _videosCopy[characterId] = new VideoStatus[_videos[characterId].Length];
            for( int v = 0; v < _videosCopy[characterId].Length; ++v )
            {
                // Copies the reference, so the snapshot and _videos share the same record objects
                // until _videos is rebuilt.
                _videosCopy[characterId][v] = _videos[characterId][v];
            }
        }
    }

    public void ClearVideoList()
    {
        _videos.Clear();
        // Also zeroes the free-video counter that AddCharacterVideos keeps adding to.
        _freeVideos = 0;
    }

    /// <summary>
    /// Erases every file of characters that are in the snapshot but missing from the rebuilt list.
    /// </summary>
    public void EraseVideosFromRemovedCharacters()
    {
        foreach( string characterId in _videosCopy.Keys)
        {
            if( !_videos.ContainsKey(characterId) )
            {
                EraseAllVideos( characterId, _videosCopy );
            }
        }
    }

    /// <summary>
    /// For characters still present, erases each snapshot video whose VideoId no longer appears in
    /// the new list. Matching is by id, not position, so a video that only moved is kept.
    /// </summary>
    public void EraseVideosRemovedFromCharacters()
    {
        foreach( string characterId in _videosCopy.Keys )
        {
            if( _videos.ContainsKey( characterId ) )
            {
                for( int vCopy = 0; vCopy < _videosCopy[characterId].Length; ++vCopy )
                {
                    bool equal = false;
                    // The inner search stops at the first id match.
                    for( int v = 0; v < _videos[characterId].Length && !equal; ++v )
                    {
                        if( _videosCopy[characterId][vCopy].VideoId.Equals( _videos[characterId][v].VideoId ) )
                        {
                            equal = true;
                        }
                    }
                    if( !equal )
                    {
                        EraseVideo( characterId, vCopy, _videosCopy );
                    }
                }
            }
        }
    }

    /// <summary>
    /// Streaming must be on, and the video must be free or the user must hold any subscription
    /// other than NONE.
    /// </summary>
    public bool IsVideoAvailableForStream(string videoId)
    {
        if (_streamVideos
            && (ScenarioManager.Instance.IsVideoFree(videoId) || SubscriptionManager.Instance.CurrentSubscriptionType != SubscriptionType.NONE))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public List<string> GetVideosInfoRandom()
    {
		List<string> paths = new List<string> ();

        foreach( string characterId in _videos.Keys )
		{
            VideoResponse characterVideos = WagonVideoDataProvider.Instance.GetVideoResponseById( characterId );
			// Records and response videos are paired by position, so both lists must have the same
			// length.
			for( int i = 0; i < _videos[characterId].Length; ++i )
			{
                // A video qualifies if it is not premium, if the user is subscribed, or if
                // streaming allows it. It is then added as a URL when streaming is on, and
                // otherwise only when its file is downloaded.
                if( IsVideoAvailable( characterVideos.data.videos[i]) || IsVideoAvailableForStream(characterVideos.data.videos[i].id))
                {
                    if (_videos[characterId][i].State == VideoState.Downloaded || _streamVideos)
                    {
                        string mediaPath = string.Empty;
                        if (_streamVideos)
                        {
                            mediaPath = characterVideos.data.videos[i].videoDownloadUrl;
                        }
                        else
                        {
                            mediaPath = GetVideoPath(characterId, characterVideos.data.videos[i].id);
                        }
                        paths.Add( mediaPath );
                    }
                }
			}
		}

		// The list goes through the Shuffle extension before it is returned.
		paths.Shuffle ();
		return paths;
    }

    public bool IsVideoAvailable( VideoData video )
    {
        if( video == null )
            return false;

        // Subscribers get every video. Otherwise only an accountType exactly equal to "premium"
        // (case-sensitive) blocks a video.
        if( SubscriptionManager.Instance.Subscribed )
            return true;

        if( string.Equals( video.accountType, "premium" ) )
            return false;

        return true;
    }

    public bool HasAvailableVideos()
    {
        // Builds the whole list just to test that it is not empty.
        return (GetVideosInfoRandom().Count == 0) == false;
    }

    public void PlayRandom()
	{
		List<string> paths = Instance.GetVideosInfoRandom ();
        if( paths.Count > 0 )
		    Play (paths.ToArray (), 0, "ClickTv", 0);
	}

    public void StreamRandom()
    {
        List<string> urls = Instance.GetVideosInfoRandom();
        if (urls.Count > 0)
            PlayStream(urls.ToArray(), 0, "ClickTv");
    }

    private void Play( string[] videosPaths, int startIndex, string audioName, int auto_repeat )
    {
        // A request made while one is pending is dropped, not queued.
        if (_playVideoClicked == false)
        {
            _playVideoClicked = true;
            _videosPaths = videosPaths;
            _startIndex = startIndex;
            if( AudioManager.Instance != null && AudioManager.Instance.GetAudioDataById( audioName ) != null )
            {
                // The lambda captures auto_repeat, so the value chosen now is used when the sound
                // ends.
                AudioManager.Instance.Play( audioName, ( id ) => { PlayVideo( auto_repeat ); } );
            }
            else
            {
                PlayVideo( auto_repeat );
            }
        }
    }

    private void PlayStream(string[] videosURLs, int startIndex, string audioName)
    {
        if (_playVideoClicked == false)
        {
            _playVideoClicked = true;
            _videosURLs = videosURLs;

            _startIndex = startIndex;
            if (AudioManager.Instance != null && AudioManager.Instance.GetAudioDataById(audioName) != null)
            {
                // The stream callback carries no repeat argument; PlayVideoStream reads
                // auto_repeat from PlayerPrefs when it launches.
                AudioManager.Instance.Play(audioName, PlayStreamCallback);
            }
            else
            {
                Debug.Log("entering PlayVideoStream");
                PlayVideoStream();
            }
        }
    }

    private void PlayStreamCallback(string id)
    {
        PlayVideoStream();
    }

    private void PlayVideo()
    {
        // Reads the saved repeat preference at call time.
        PlayVideo( PlayerPrefs.GetInt( "auto_repeat", 0 ) );
    }

    private void PlayVideo(int auto_repeat)
    {
        // The flag is cleared first, even when there is no list, so a later tap can play again.
        _playVideoClicked = false;
        if( _videosPaths != null && _videosPaths.Length > 0 )
        {
            int baby_mode = PlayerPrefs.GetInt( "baby_mode", 0 );

            using( AndroidJavaClass unityPlayerClass = new AndroidJavaClass( "com.unity3d.player.UnityPlayer" ) )
            {
                AndroidJavaObject activityInstance = unityPlayerClass.GetStatic<AndroidJavaObject>( "currentActivity" );
                SceneManager.Instance.DontReturnToWorld = true;
                // Calls playVideo on the current Android activity with repeat, baby mode, start
                // index and paths in that order, which must match the Java method's parameters.
                // DontReturnToWorld is set just before the handoff.
                activityInstance.Call( "playVideo", auto_repeat, baby_mode, _startIndex, _videosPaths );
            }
        }
    }

    private void PlayVideoStream()
    {
        _playVideoClicked = false;
        if (_videosURLs != null && _videosURLs.Length > 0)
        {
            int auto_repeat = PlayerPrefs.GetInt("auto_repeat", 0);
            int baby_mode = PlayerPrefs.GetInt("baby_mode", 0);

            Debug.Log("Will Call Plugin. "+_videosURLs.Length);
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                AndroidJavaObject activityInstance = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
                SceneManager.Instance.DontReturnToWorld = true;
                Debug.Log("activity instance is " + activityInstance);
                // Same handoff as PlayVideo, but through playStream with the URL list.
                activityInstance.Call("playStream", auto_repeat, baby_mode, _startIndex, _videosURLs);
            }
        }
    }

	// Believe it or not, some Android devices took more than a second to return from the videoPlayer back to unity.
	// This prevents the worldScreen from playing fade-out sound after videoScreen.
    private IEnumerator waitAndOpenVideoScreen()
	{
        yield return new WaitForSeconds(0.5f);

		using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) 
		{
			activityInstance = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
			activityInstance.Call ("setVideoScreenNormal");
        }

    }

    void OnApplicationPause( bool pauseStatus ) {
        if( pauseStatus ){
            // playingVideo is true while the application is paused and false once it resumes.
            playingVideo = true;
        } else{
            playingVideo = false;
        }
    }

    private bool DownloadingVideo(Syvelix.BravaVo.VideoResponse response, string characterId )
    {
        // Looks for another video of this character already Downloading. The loop bound comes from
        // the response, so records and response must have equal length.
        for( int i = 0; i < response.data.videos.Length; ++i )
        {
            if( _videos[characterId][i].State == VideoState.Downloading )
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Limit on _numberOfDownloadingVideos, checked before each new download starts.
    /// </summary>
    private const int MaximumVideoDownloadAllowed = 3;

}
