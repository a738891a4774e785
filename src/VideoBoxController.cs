/*
 * Drives one video tile's look from calls made by outside code. One of four state methods shows
 * the matching icon and sets the thumbnail and progress bar, SetProgress fills the bar, SetBadge
 * switches the badge label, and SetPreview builds the thumbnail material. Awake caches the
 * thumbnail size, fills the icon array in the same order as the State enum, hides the badges and
 * starts the tile as Locked. A click passes the stored VideoIndex to whatever PlayVideo callback
 * was assigned.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class VideoBoxController : MonoBehaviour
{
    /// <summary>
    /// The first four values double as indexes into _icons, in the order Awake fills it. None (4)
    /// matches no icon, so SetIcon with None would hide all four.
    /// </summary>
    private enum State
    {
        ReadyToPlay,
        ReadyToDownload,
        Downloading,
        Locked,
        None
    }

    public GameObject _playIcon;
    public GameObject _addIcon;
    public GameObject _downloadingIcon;
    public GameObject _lockIcon;
    public BadgeController _badgeController;

    public Action<int> PlayVideo;
    public GameObject _thumb;
    public UITexture _preview;
    public UISlider _downloadProgressBar;
    public VideoUnavailableController _unavailable;

    private Vector2 _size;
    private float _progress;
    /// <summary>
    /// Starts as None so the first state call, Locked in Awake, passes its change check and really
    /// applies.
    /// </summary>
    private State _currentState = State.None;
    private VideoBadgeInfo.BadgeState _currentBadge = VideoBadgeInfo.BadgeState.None;
    private int _videoIndex;
    private GameObject[] _icons;

    public GameObject Thumb { get { return _thumb; } }
    public UITexture Preview { get { return _preview; } }
    public Vector2 Size { get { return _size; } }
    public int VideoIndex
    {
        get { return _videoIndex; }
        set { _videoIndex = value; }
    }

    void Awake()
    {
        _size = GetSize();
        _icons = new GameObject[] { _playIcon, _addIcon, _downloadingIcon, _lockIcon };
        _badgeController.HideBadges();
        // _currentBadge is already None, so this call changes nothing; the HideBadges call above
        // is what hides the labels.
        SetBadge(VideoBadgeInfo.BadgeState.None);
        Locked();
    }

    public void OnClick()
    {
        // Without a subscriber the click does nothing.
        if (PlayVideo != null)
            PlayVideo(_videoIndex);
    }

    /// <summary>
    /// Activates exactly the icon whose array index equals the state's integer value and
    /// deactivates every other one, e.g. Downloading (2) shows only _downloadingIcon.
    /// </summary>
    private void SetIcon( State state )
    {
        for( int i = 0; i < _icons.Length; ++i )
        {
            if( i == (int)state )
            {
                _icons[i].SetActive( true );
            }
            else
            {
                _icons[i].SetActive( false );
            }
        }
    }

    public void ReadyToPlay()
    {
        // Each state method skips all work when the tile is already in that state. ReadyToPlay is
        // the only one that hides the progress bar; the other three show it full at 1.
        if (_currentState != State.ReadyToPlay)
        {
            SetIcon( State.ReadyToPlay );
            _thumb.SetActive(true);
            _downloadProgressBar.gameObject.SetActive( false );
            _currentState = State.ReadyToPlay;
        }
    }

    public void ReadyToDownload()
    {
        if( _currentState != State.ReadyToDownload )
        {
            SetIcon( State.ReadyToDownload );
            _thumb.SetActive(true);
            _downloadProgressBar.gameObject.SetActive( true );
            _downloadProgressBar.sliderValue = 1;
            _currentState = State.ReadyToDownload;
        }
    }

    public void Downloading()
    {
        if( _currentState != State.Downloading )
        {
            SetIcon( State.Downloading );
            _thumb.SetActive(true);
            _downloadProgressBar.gameObject.SetActive( true );
            _downloadProgressBar.sliderValue = 1;
            _currentState = State.Downloading;
        }
    }

    public void Locked()
    {
        if( _currentState != State.Locked )
        {
            SetIcon( State.Locked );
            _thumb.SetActive(true);
            _downloadProgressBar.gameObject.SetActive( true );
            _downloadProgressBar.sliderValue = 1;
            _currentState = State.Locked;
        }
    }

    public void Unavailable()
    {
        _unavailable.Show();
    }

    public void SetPreview( Shader shaderThumb, Texture2D previewTexture, Texture2D maskTexture )
    {
        // A new Material is made on every call, and the shader receives the preview as _MainTex
        // and the mask as _Mask. A preview being set also hides the blinking unavailable overlay.
        _preview.material = new Material(shaderThumb);
        _preview.material.SetTexture( "_MainTex", previewTexture );
        _preview.material.SetTexture( "_Mask", maskTexture );
        _unavailable.Hide();
    }

    public Vector2 GetSize()
    {
        UISprite sprite = _thumb.GetComponent<UISprite>();
        return new Vector2 { x = sprite.width, y = sprite.height };
    }

    public void SetProgress( float progress )
    {
        // The bar shows what remains rather than what is done: progress 0.25 becomes 0.75, and
        // results outside 0..1 are clamped, so 1.3 gives 0.
        progress = 1.0f - progress;
        float clamped = Mathf.Clamp( progress, 0.0f, 1.0f );
        _progress = clamped;
        _downloadProgressBar.sliderValue = _progress;
    }

    public void SetBadge( VideoBadgeInfo.BadgeState badge )
    {
        // Only a change of badge reaches the badge controller. A value other than the three cases
        // below is stored but changes no label.
        if( _currentBadge != badge )
        {
            _currentBadge = badge;
            switch( _currentBadge )
            {
                case VideoBadgeInfo.BadgeState.New:
                    _badgeController.SetNewVideoLabel();
                    break;
                case VideoBadgeInfo.BadgeState.Ready:
                    _badgeController.SetVideoReadyLabel();
                    break;
                case VideoBadgeInfo.BadgeState.None:
                    _badgeController.HideBadges();
                    break;
            }
        }
    }
}
