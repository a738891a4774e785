/*
 * Runs the per-character video shelf. When the scene manager activates it, it loads the
 * character's video list and creates one video box per video on a two-row grid under a fresh
 * parent. It also sizes the tiled background and starts coroutines that download the banner and
 * each thumbnail once its box is visible. Every frame UpdateVideoStates syncs each box with
 * VideoManager's badge and download state. Box taps go to PlayVideo, which plays, downloads or
 * opens the locked-video flow. Deactivation unhooks events and destroys the boxes and the banner
 * texture. The static Character must be set before activation.
 */
using System;
using System.Collections;
using System.IO;
using Syvelix.BravaVo;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class WagonManager : MonoBehaviour, IDayCycleListener, ISceneLifeCycleListener
{
    private const string ThumbsFolder = "Thumbs";
    private const string BannerFolder = "Banner";
    private const string VideoPrefix = "Thumb_";
    private const string CharsV3Folder = "chars_v3";
    private const string CharsFolder = "chars";
    public Camera _camera;
    public int _shelfY = 320;
    public Color _dayColor;
    public Color _nightColor;
    public VideoBoxController _videoBoxPrefab;
    public UIScrollView _scrollView;
    private Transform _cleanupParent;
    public Transform _root;
    public Transform _hierarchy;
    private float _originalCenterSize = -1.0f;
    private Vector3 _leftBackgroundVector;
    private Vector3 _rightBackgroundVector;
    public UISprite _leftBackground;
    public UISprite _centerBackgroundSprite;
    public UISprite _rightBackground;
    private Vector3 _bannerLocationVector;
    public UITexture _bannerLocation;
    public Texture2D _tumbsMask;
    public Shader _shaderTumb;
    private string _folderName;
    private int _numberOfVideos;
    /// <summary>
    /// WagonDragBehaviour reads this statically each frame; while it is true, the strip ignores
    /// input.
    /// </summary>
    private static bool _blockDrag = false;
    private VideoBoxController[] _videoBoxController;
    private Vector3 _shelfFirstPositionUpVector;
    private Vector3 _shelfFirstPositionDownVector;
    public Transform _shelfFirstPositionUp;
    public Transform _shelfFirstPositionDown;
    public float _distanceBetweenVideoBoxes;
    /// <summary>
    /// Activated, InitilizeWagon and GetBanner all read this, so it must hold a character before
    /// the scene activates.
    /// </summary>
    private static CharacterData _character = null;
    public BackButton _backButton;
    private static WagonManager _instance = null;
    private float _videoBoxSizeX;
    private VideoResponse _response;
    private bool _androidBackPressed = false;

    public static bool BlockDrag
    {
        get { return _blockDrag; }
        set { _blockDrag = value; }
    }

    public static CharacterData Character
    {
        get { return WagonManager._character; }
        set { WagonManager._character = value; }
    }

    /// <summary>
    /// This is a lazy fallback lookup: Awake sets the field directly and OnDestroy clears it. If no
    /// instance exists, it logs a warning and returns null.
    /// </summary>
    public static WagonManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = (WagonManager) FindObjectOfType(typeof (WagonManager));
                if (_instance == null)
                {
                    Debug.LogWarning("WagonManager: Something is realy wrong here!");
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Runs on each activation. It logs the opening, fades the background music down (GoToWorld
    /// fades it back up), clears the back-press flag and builds the shelf for the current
    /// Character.
    /// </summary>
    public void Activated(bool reuse, string lastSceneName)
    {
        AnalyticsManager.Instance.LogEvent(Character.id + " opened", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.DecreaseBackgroundVolumeWithFade(0.1f);
        }

        _androidBackPressed = false;
        ConfigureWagon();
    }

    public void Desactived()
    {
        CleanupWagon();
    }

    /// <summary>
    /// Creates the Thumbs, Banner and Banner/chars_v3 folders under persistent data, plus one
    /// thumbnail folder per character. Spaces are removed from each character id, matching how
    /// _folderName is built. Directory.CreateDirectory leaves existing folders as they are.
    /// </summary>
    private void CreateDirectories()
    {
        Directory.CreateDirectory(Application.persistentDataPath + "/" + ThumbsFolder);
        Directory.CreateDirectory(Application.persistentDataPath + "/" + BannerFolder);
        Directory.CreateDirectory(Application.persistentDataPath + "/" + BannerFolder + "/" + CharsV3Folder + "/");

        var characters = WagonCharacterDataProvider.Instance.CharacterResponse.data.characters;

        foreach (var character in characters)
        {
            Directory.CreateDirectory(Application.persistentDataPath + "/" + ThumbsFolder + "/" + character.id.Replace(" ", string.Empty));
        }
    }

    public void Destroyed()
    {
    }

    private void Awake()
    {
        _instance = this;
        SceneManager.RegisterLifeCycleListener(gameObject, this);
        CreateDirectories();
    }

    private void CleanupWagon()
    {
        // Coroutines stop first, so no visibility loop or download callback touches the box array
        // after it is cleared below.
        StopAllCoroutines();
        _backButton.TouchNotification -= GoToWorld;
        if (_videoBoxController.Length > 0)
        {
            foreach (var t in _videoBoxController)
            {
                if (t.PlayVideo != null)
                {
                    t.PlayVideo -= PlayVideo;
                }
            }
        }
        _videoBoxController = null;
        _numberOfVideos = 0;
        _videoBoxSizeX = 0;
        // Unity defers Destroy to the end of the frame, so the grid on this parent can still be
        // repositioned on the next line.
        Destroy(_cleanupParent.gameObject);
        _cleanupParent.GetComponent<UIGrid>().Reposition();
        // Only a Texture2D banner is destroyed, and the banner object is hidden only in that case.
        var texture2D = _bannerLocation.mainTexture as Texture2D;
        if (texture2D != null)
        {
            _bannerLocation.mainTexture = null;
            Destroy(texture2D);
            _bannerLocation.gameObject.active = false;
        }
        // Releases textures and assets that nothing references once the boxes and banner are gone.
        Resources.UnloadUnusedAssets();
    }

    private void ConfigureWagon()
    {
        // Must run first, because every later step uses _response, _numberOfVideos, the box array
        // and the new parent.
        InitilizeWagon();
        StartCoroutine(CreateBackground());
        StartCoroutine(GetBanner());
        CreateVideoBoxes();
        UpdateVideoStates();
        StartCoroutine(CreateVideoThumbs());
        _backButton.TouchNotification += GoToWorld;
        ShowInformationPopup();
    }

    private void InitilizeWagon()
    {
        _response = WagonVideoDataProvider.Instance.GetVideoResponseById(Character.id);
        // A new parent on each activation holds every box, so cleanup can destroy them in one
        // call. It also carries the UIGrid that lays them out.
        _cleanupParent = new GameObject().transform;
        // The parent is raised by _shelfY in world space before parenting, and SetParent keeps
        // that world position.
        _cleanupParent.transform.localPosition += new Vector3(0, _shelfY, 0);
        _cleanupParent.SetParent(_hierarchy);
        _cleanupParent.name = "CleanupParent";
        _cleanupParent.gameObject.AddComponent<UIGrid>();
        // The box array is sized from the response, so its indices match the response's video
        // indices.
        _numberOfVideos = _response.data.videos.Length;
        _videoBoxController = new VideoBoxController[_numberOfVideos];
        _videoBoxSizeX = _videoBoxPrefab.GetSize().x;
        // Spaces are stripped so this name matches the folders made in CreateDirectories and the
        // locked-video origin.
        _folderName = Character.id.Replace(" ", string.Empty);
    }

    private IEnumerator CreateBackground()
    {
        yield return null;
        // The original center width is cached on the first run, so later activations start from it
        // and not from an already widened sprite.
        if (_originalCenterSize < 0)
        {
            _originalCenterSize = _centerBackgroundSprite.width;
        }
        // Boxes sit in two rows, so half the total length is needed, with at least a 4:3 width
        // from the UI root's maximum height. For example, 10 videos of width 200 with spacing 40
        // give 1200. With maximumHeight 768 the screen width is 1024, so 1200 wins, and a 300-wide
        // tile yields 4 tiles.
        var totalVideoBoxLength = (_videoBoxSizeX + _distanceBetweenVideoBoxes)*_numberOfVideos/2;
        float screenSize = _root.GetComponent<UIRoot>().maximumHeight*4/3;
        totalVideoBoxLength = Mathf.Max(totalVideoBoxLength, screenSize);
        var numberOfTiles = totalVideoBoxLength/_originalCenterSize;

        // Fallback for a tile count that is not positive: the width then becomes five center
        // tiles.
        if (numberOfTiles <= 0)
        {
            var emptySpace = screenSize - (_leftBackground.width + _rightBackground.width);
            var numberOfCenterTiles = 0;
            while (emptySpace > 0)
            {
                numberOfCenterTiles++;
                emptySpace -= _originalCenterSize;
            }
            numberOfTiles = 5;
        }

        // The casts truncate, so 4.7 tiles become a width of 4 tiles.
        _centerBackgroundSprite.width = (int) _originalCenterSize*(int) numberOfTiles;

        yield return null;
        _scrollView.ResetPosition();
        _scrollView.panel.Refresh();

        _rightBackground.width++;
        _rightBackground.width--;
    }

    private void CreateVideoBoxes()
    {
        // Even j goes to the bottom row, named from 0 upward. Odd j goes to the top row, named
        // from ceil(n/2). With 5 videos, j 0,2,4 become Thumb_0..2 and j 1,3 become Thumb_3..4.
        // Sorting by name therefore lists the whole bottom row first, while VideoIndex keeps the
        // data index.
        var downIndex = 0;
        var upIndex = (_numberOfVideos + 1)/2;
        for (var j = 0; j < _numberOfVideos; j++)
        {
            var up = false;
            var go = Instantiate(_videoBoxPrefab.gameObject) as GameObject;
            if (j%2 > 0)
            {
                up = true;
            }
            var boxNumber = up ? upIndex : downIndex;
            go.name = VideoPrefix + boxNumber;
            go.transform.SetParent(_cleanupParent);
            _videoBoxController[j] = go.GetComponent<VideoBoxController>();
            _videoBoxController[j].PlayVideo += PlayVideo;
            _videoBoxController[j].VideoIndex = j;

            _videoBoxController[j].Unavailable();

            if (up)
            {
                upIndex++;
            }
            else
            {
                downIndex++;
            }
        }
        var uiGrid = _cleanupParent.GetComponent<UIGrid>();
        // Both branches give ceil(n/2), for example 5 → 3 and 4 → 2, so each grid line holds one
        // row.
        if (_numberOfVideos%2 > 0)
        {
            uiGrid.maxPerLine = (_numberOfVideos + 1)/2;
        }
        else
        {
            uiGrid.maxPerLine = _numberOfVideos/2;
        }

        // Cells take their size from box 0's thumbnail sprite, so at least one video is required.
        uiGrid.cellWidth = _videoBoxController[0].Thumb.GetComponent<UISprite>().width + _distanceBetweenVideoBoxes;
        uiGrid.cellHeight = _videoBoxController[0].Thumb.GetComponent<UISprite>().height + 100;
        StartCoroutine(RepositionGrid(uiGrid));
    }

    private IEnumerator RepositionGrid(UIGrid grid)
    {
        // Waits one frame, then installs the numeric name sort before repositioning.
        yield return null;
        grid.repositionNow = true;
        grid.sorting = UIGrid.Sorting.Custom;
        grid.onCustomSort = CompareVideoGrid;
        grid.Reposition();
    }

    /// <summary>
    /// The number after the prefix is parsed, so a name in any other form makes int.Parse throw.
    /// The result is 1, 0 or -1 in ascending order.
    /// </summary>
    public int CompareVideoGrid(Transform left, Transform right)
    {
        var leftNumber = int.Parse(left.name.Replace(VideoPrefix, string.Empty));
        var rightNumber = int.Parse(right.name.Replace(VideoPrefix, string.Empty));

        return leftNumber > rightNumber ? 1 : rightNumber == leftNumber ? 0 : -1;
    }

    /// <summary>
    /// Runs once in ConfigureWagon and then every frame from Update. A Ready badge shows only if
    /// the video is available. An unavailable video shows as locked whether or not it is
    /// downloaded. An available video that is not downloaded can be played when streaming is on and
    /// allowed for it; otherwise it offers a download.
    /// </summary>
    public void UpdateVideoStates()
    {
        for (var i = 0; i < _numberOfVideos; i++)
        {
            var isVideoAvailable = VideoManager.Instance.IsVideoAvailable(_response.data.videos[i]);
            var isStreamingAvailable = VideoManager.Instance.IsVideoAvailableForStream(_response.data.videos[i].id);
            var state = VideoManager.Instance.GetVideoState(Character.id, i);
            var badge = VideoManager.Instance.GetVideoBadgeState(Character.id, i);

            switch (badge)
            {
                case VideoBadgeInfo.BadgeState.New:
                    _videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.New);
                    break;
                case VideoBadgeInfo.BadgeState.Ready:
                    if (isVideoAvailable)
                    {
                        _videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.Ready);
                    }
                    else
                    {
                        _videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.None);
                    }
                    break;
                case VideoBadgeInfo.BadgeState.None:
                    _videoBoxController[i].SetBadge(VideoBadgeInfo.BadgeState.None);
                    break;
            }

            switch (state)
            {
                case VideoManager.VideoState.Downloaded:
                    if (isVideoAvailable)
                    {
                        _videoBoxController[i].ReadyToPlay();
                    }
                    else
                    {
                        _videoBoxController[i].Locked();
                    }
                    break;
                case VideoManager.VideoState.Downloading:
                    // Progress is applied every frame while downloading, since Update calls this
                    // method continuously.
                    var progress = VideoManager.Instance.GetVideoDownloadProgress(Character.id, i);
                    _videoBoxController[i].Downloading();
                    _videoBoxController[i].SetProgress(progress);
                    break;
                default:
                    if (isVideoAvailable)
                    {
                        if (VideoManager.Instance.StreamVideos && isStreamingAvailable)
                        {
                            _videoBoxController[i].ReadyToPlay();
                        }
                        else
                        {
                            _videoBoxController[i].ReadyToDownload();
                        }
                    }
                    else
                    {
                        _videoBoxController[i].Locked();
                    }
                    break;
            }
        }
    }

    private void ShowInformationPopup()
    {
        if (!string.IsNullOrEmpty(_response.message))
        {
            WindowsManager.Instance.ShowInformationPopup(_response.message, 10.0f);
        }
    }

    private void PlayVideo(int id)
    {
        // Taps are ignored while any video is playing.
        if (!VideoManager.playingVideo)
        {
            var videoState = VideoManager.Instance.GetVideoState(Character.id, id);
            var isVideoAvailable = VideoManager.Instance.IsVideoAvailable(_response.data.videos[id]);
            if (isVideoAvailable)
            {
                // An available video that is not already downloading is marked downloading and
                // handed to VideoManager to play or fetch. A repeat tap during a download plays a
                // voice clip instead.
                if (videoState != VideoManager.VideoState.Downloading)
                {
                    _videoBoxController[id].Downloading();
                    VideoManager.Instance.PlayOrDownloadVideo(Character.id, id);
                }
                else
                {
                    AudioManager.Instance.PlayIfUnique("LupiSpeak03");
                }
            }
            else
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play("Select");
                }
                // The locked-video flow receives an origin of "Wagon - " plus the folder name.
                SubscriptionUtils.Origin = "Wagon - " + _folderName;
                AnalyticsManager.Instance.LogEvent("Locked video clicked", AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_MIDALIA);
                ScenarioManager.Instance.HandleOnClickLockedVideo(_folderName);
            }
        }
    }

    private void Update()
    {
        UpdateVideoStates();
    }

    private IEnumerator CreateVideoThumbs()
    {
        // The row is chosen by parity and the column is i/2. For example, i=5 goes to the top row,
        // column 2, at x = firstUp.x + 2*(box width + spacing)*scale.x.
        var firstVideoPositionUp = _shelfFirstPositionUp.localPosition;
        var firstVideoPositionDown = _shelfFirstPositionDown.localPosition;
        var scale = _shelfFirstPositionUp.localScale;
        for (var i = 0; i < _numberOfVideos; i++)
        {
            var up = false;
            if (i%2 == 1)
            {
                up = true;
            }
            var lineIndex = i/2;
            var videoPosition = up ? firstVideoPositionUp : firstVideoPositionDown;
            var xOffset = (lineIndex*(_videoBoxController[i].Size.x + _distanceBetweenVideoBoxes))*scale.x;
            videoPosition.x += xOffset;
            _videoBoxController[i].transform.localPosition = videoPosition;
        }
        yield return StartCoroutine(GetImages());
    }

    private IEnumerator GetImages()
    {
        yield return StartCoroutine(GetThumbs());
    }

    private string GetThumbFolder()
    {
        return Application.persistentDataPath + "/" + ThumbsFolder + "/" + _folderName + "/";
    }

    private string GetBannerFolder()
    {
        string folder = Application.persistentDataPath + "/" + BannerFolder + "/";
        if (SkinManager.Instance.UseBannerV3())
        {
            folder += CharsV3Folder + "/";
        }

        return folder;
    }

    private IEnumerator GetThumbs()
    {
        for (var i = 0; i < _numberOfVideos; i++)
        {
            // All thumbnail loads start together without waiting, so this coroutine finishes after
            // one frame.
            StartCoroutine(GetThumb(i, _response.data.videos));
        }

        yield return null;
    }

    private bool VideoBoxIsVisible(int index, UIPanel panel)
    {
        // An empty slot counts as not visible, so GetThumb keeps waiting.
        if (_videoBoxController[index] != null)
        {
            var sprite = _videoBoxController[index].Thumb.GetComponent<UISprite>();
            var corners = sprite.worldCorners;
            return panel.IsVisible(corners[0], corners[1], corners[2], corners[3]);
        }
        return false;
    }

    private IEnumerator GetThumb(int index, VideoData[] videos)
    {
        // Each thumbnail waits until its box's sprite is visible in the scroll panel, so
        // off-screen thumbnails load only after scrolling into view.
        while (!VideoBoxIsVisible(index, _scrollView.panel))
        {
            yield return null;
        }

        var imageUrl = videos[index].imageUrl;
        var uri = new System.Uri(imageUrl);
        // The cache path is this character's thumb folder plus the file name from the URL's path.
        var filePath = GetThumbFolder() + Path.GetFileName(uri.LocalPath);
        var thumbImage = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        // The first callback applies the texture as the box preview with the thumbnail shader and
        // mask. The second destroys the texture.
        yield return StartCoroutine(DownloadManager.Instance.DownloadImage(filePath, imageUrl, thumbImage, () =>
        {
            _videoBoxController[index].SetPreview(_shaderTumb, thumbImage, _tumbsMask);
        }, () => Destroy(thumbImage)));
    }

    private IEnumerator GetBanner()
    {
        // When v3 banners are in use, the /chars/ path segment becomes /chars_v3/. This matches
        // GetBannerFolder, so the two banner sets are cached apart.
        var imageUrl = _character.bannerImageUrl;

        if (SkinManager.Instance.UseBannerV3())
        {
            imageUrl = imageUrl.Replace("/" + CharsFolder + "/", "/" + CharsV3Folder + "/");
        }

        var uri = new System.Uri(imageUrl);
        var filePath = GetBannerFolder() + Path.GetFileName(uri.LocalPath);
        var banner = new Texture2D(1, 1, TextureFormat.ARGB32, false);
        // The banner stays hidden until the download callback assigns the texture and shows it.
        _bannerLocation.gameObject.active = false;
        yield return
            StartCoroutine(DownloadManager.Instance.DownloadImage(filePath, imageUrl, banner,
                                                                  () =>
                                                                      {
                                                                          _bannerLocation.mainTexture = banner;
                                                                          _bannerLocation.gameObject.active = true;
                                                                      }, () => Destroy(banner)));
    }

    private void GoToWorld()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Back");
            // Fades the music back up, undoing the fade started in Activated.
            AudioManager.Instance.IncreaseBackgroundVolumeWithFade(1.0f);
        }
        SceneManager.Instance.LoadScene(SceneData.SceneCategory.World, true);
    }

    private void OnDestroy()
    {
        // Clearing the static reference lets Instance search again, and unsubscribing keeps the
        // back button from calling a destroyed manager.
        _instance = null;
        _backButton.TouchNotification -= GoToWorld;
        StopAllCoroutines();
    }

    private void OnEnable()
    {
        DayCycleManager.RegisterWorldTimeListener(this);
    }

    private void OnDisable()
    {
        DayCycleManager.UnregisterWorldTimeListener(this);
    }

    public void HandleNight()
    {
        // The day cycle only changes the camera's clear color here.
        _camera.backgroundColor = _nightColor;
    }

    public void HandleDay()
    {
        _camera.backgroundColor = _dayColor;
    }
}
