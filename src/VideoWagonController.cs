/*
 * Shows a video wagon that waits for its texture, video and bundle to load, and flags whether new
 * or ready videos are available. Start begins a polling coroutine that shows a spinner while
 * loading. It then either shows a reload button on error or puts the loaded texture on the image
 * and switches to the white-background sprite. Clicks retry failed loads, open the wagon once
 * loaded, or play a voice line while the bundle is still missing. Badge state comes from
 * BadgeManager and is refreshed on enable and whenever its notification fires while enabled.
 */
using UnityEngine;
using System.Collections;
using Syvelix.BravaVo;

public class VideoWagonController : WagonController {

    public SpriteRenderer _sprite;
    private SpriteRenderer _currentWagonSprite;

    public SpriteRenderer SpriteWithWhiteBackground;
    public SpriteRenderer FlagNewVideoAvailable;
    public SpriteRenderer FlagReadyVideoAvailable;
    public SpriteRenderer FlagReadyAndNewVideoAvailable;

    public GameObject _imageObject;
    public GameObject _reloadButtonObject;
    public GameObject _spinObject;
    
    public GameObject _badge;
    public UILabel _badgeLabel;

    /// <summary>
    /// LOADING while CheckAssetsStatus polls, then ERROR or SUCCESS from its result.
    /// </summary>
    WagonAssetStatus _status;

    /// <summary>
    /// Set on disable so OnEnable can tell a re-enable from the first enable.
    /// </summary>
    bool _disabled = false;

    Syvelix.BravaVo.WagonBadgeInfo.FlagState _currentflagState = Syvelix.BravaVo.WagonBadgeInfo.FlagState.None;

    public SpriteRenderer WagonSprite {
        get { 
            return _sprite;
        }
    }

    void Start() {
        base.Start();
        _currentWagonSprite  = _sprite;
        // The badge text is looked up once through LocationProvider with the key BadgeNewVideoKey.
        _badgeLabel.text = LocationProvider.Instance.GetString("BadgeNewVideoKey");
        
        StartCoroutine(CheckAssetsStatus());
        
        FlagNewVideoAvailable.gameObject.SetActive(false);
        FlagReadyVideoAvailable.gameObject.SetActive(false);
        FlagReadyAndNewVideoAvailable.gameObject.SetActive(false);

        SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
    }

    
    void OnClick() {
        if(WorldManager.DragReleased){
            if (_status == WagonAssetStatus.ERROR) {
                CharacterData character = WagonCharacterDataProvider.Instance.GetCharacterById(WagonId);
                if (character == null) {
                    Debug.LogError("[VideoWagonController] Unexpected error character not found");
                    return;
                }

                    // Only the provider that failed is reloaded, then polling restarts and shows
                    // the spinner again.
                    if (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR) {
                        StartCoroutine(WagonTextureDataProvider.Instance.Load(character));
                    }
                    if (WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR) {
                        StartCoroutine(WagonVideoDataProvider.Instance.Load(character, false));
                    }
                    StartCoroutine(CheckAssetsStatus());
                
            }
            else if (_status != WagonAssetStatus.LOADING) {

                AnalyticsManager.Instance.CurrentCharacter = this._wagonId;
                // The last argument is true when the current flag is New or ReadyAndNew.
                AnalyticsManager.Instance.LogEvent("open_video_cart", MixpanelTool.BuildOpenedVideoCart(_wagonPosition, _wagonId, _currentflagState == Syvelix.BravaVo.WagonBadgeInfo.FlagState.New || _currentflagState == Syvelix.BravaVo.WagonBadgeInfo.FlagState.ReadyAndNew));
                base.OnClick();
            }
            else {
                // Here the status is LOADING, and the voice line plays only while the bundle is
                // not ready.
                if(!BundlesManager.Instance.IsVideoWagonBundleReady()){
                     AudioManager.Instance.PlayIfUnique("LupiSpeak03");
                }
            }
        }
        
    }

    private void OnDisable() {
        BadgeManager.notifyUpdateWagonFlag -= UpdateFlag;
        _disabled = true;
    }

    private void OnEnable() {
        BadgeManager.notifyUpdateWagonFlag += UpdateFlag;
        // Deactivating the GameObject stops its coroutines, so an unfinished load is polled again;
        // otherwise the stored sprite choice is reapplied. On the first enable _disabled is false
        // and this is skipped.
        if (_disabled && !string.IsNullOrEmpty(WagonId)) {
            if (_status == WagonAssetStatus.LOADING) {
                StartCoroutine(CheckAssetsStatus());
            }
            else {
                _sprite.gameObject.SetActive(_currentWagonSprite == _sprite);
                SpriteWithWhiteBackground.gameObject.SetActive(_currentWagonSprite == SpriteWithWhiteBackground);
            }
        }
        _disabled = false;
        SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
    }

    void UpdateFlag() {
        SetWagonFlagState(BadgeManager.GetWagonState(_wagonId));
    }

    public IEnumerator CheckAssetsStatus() {
        _status = WagonAssetStatus.LOADING;
        // Polls every half second until neither provider is loading and the bundle is ready. The
        // setup inside runs whenever the spinner animation is not playing, so it repeats if that
        // animation stops before loading ends.
        while (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING || 
               WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.LOADING || !BundlesManager.Instance.IsVideoWagonBundleReady()) {
            
            if (!_spinObject.animation.isPlaying) {
                _spinObject.animation.Play();
                SwapSprite(_currentWagonSprite, _sprite);
                _spinObject.renderer.enabled = true; 
                _imageObject.renderer.enabled = false;
                _reloadButtonObject.renderer.enabled = false;
            }
            yield return new WaitForSeconds(0.5f);
        }

        // If either provider is in ERROR, the spinner and image are hidden, the reload button is
        // shown and the plain sprite stays.
        if (WagonTextureDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR ||
            WagonVideoDataProvider.Instance.GetStatus(WagonId) == WagonAssetStatus.ERROR) { 
            _spinObject.animation.Stop();
            _spinObject.renderer.enabled = false;
            _imageObject.renderer.enabled = false;
            _reloadButtonObject.renderer.enabled = true;
            _status = WagonAssetStatus.ERROR;
            SwapSprite(_currentWagonSprite, _sprite);
        }
        else {
            _imageObject.renderer.material.mainTexture = WagonTextureDataProvider.Instance.GetVideoTextureById(WagonId);
            SwapSprite(_currentWagonSprite, SpriteWithWhiteBackground);
            // Recording the white sprite lets OnEnable restore it after a re-enable.
            _currentWagonSprite = SpriteWithWhiteBackground;
            _imageObject.renderer.enabled = true;
            // After success the spinner and reload objects are destroyed and their fields cleared,
            // so only the image and the white-background sprite remain.
            Destroy(_spinObject);
            Destroy(_reloadButtonObject);
            _reloadButtonObject = null;
            _spinObject = null;
            _status = WagonAssetStatus.SUCCESS;
        }
    }

    private void SwapSprite(SpriteRenderer currentSprite, SpriteRenderer nextSprite) {
        // currentSprite may be null; nextSprite must not be.
        if (currentSprite != null)
            currentSprite.gameObject.SetActive(false);
        nextSprite.gameObject.SetActive(true);
    }

    private void SetWagonFlagState(Syvelix.BravaVo.WagonBadgeInfo.FlagState flagState) {
        _currentflagState = flagState;
        
        // Each state shows at most one of the three flags, and the badge and its label show only
        // for New and ReadyAndNew.
        switch (_currentflagState) {
            case Syvelix.BravaVo.WagonBadgeInfo.FlagState.New:
                _badge.SetActive(true);
                _badgeLabel.gameObject.SetActive(true);
                
                FlagNewVideoAvailable.gameObject.SetActive(true);
                FlagReadyVideoAvailable.gameObject.SetActive(false);
                FlagReadyAndNewVideoAvailable.gameObject.SetActive(false);
                break;
            case Syvelix.BravaVo.WagonBadgeInfo.FlagState.Ready:
                _badge.SetActive(false);
                _badgeLabel.gameObject.SetActive(false);
                
                FlagReadyVideoAvailable.gameObject.SetActive(true);
                FlagNewVideoAvailable.gameObject.SetActive(false);
                FlagReadyAndNewVideoAvailable.gameObject.SetActive(false);
                break;
            case Syvelix.BravaVo.WagonBadgeInfo.FlagState.ReadyAndNew:
                _badge.SetActive(true);
                _badgeLabel.gameObject.SetActive(true);
                
                FlagReadyAndNewVideoAvailable.gameObject.SetActive(true);
                FlagNewVideoAvailable.gameObject.SetActive(false);
                FlagReadyVideoAvailable.gameObject.SetActive(false);
                break;
            case Syvelix.BravaVo.WagonBadgeInfo.FlagState.None:
                _badge.gameObject.SetActive(false);
                _badgeLabel.gameObject.SetActive(false);
                
                FlagNewVideoAvailable.gameObject.SetActive(false);
                FlagReadyVideoAvailable.gameObject.SetActive(false);
                FlagReadyAndNewVideoAvailable.gameObject.SetActive(false);
                break;
        }
    }
}
