/*
 * Runs a dimming overlay with a spinner while new character data is fetched. Load starts a fade-in
 * driven by Update. When the fade-in ends, the state becomes Updating and LoadData fetches the
 * character JSON. With new content, the characters are reloaded and the train is reset before the
 * fade-out; without it, the fade-out starts at once. When the fade-out finishes, the popup closes
 * itself.
 */
using System.Collections;
using UnityEngine;
using Syvelix.BravaVo;

public class LoadNewDataScreen : AbstractPopup
{
    private float _currentTime = 0;
    private ScreenState _state = ScreenState.None;
    public float _fadeInTime;
    public AnimationCurve _fadeInCurve;
    public float _fadeOutTime;
    public AnimationCurve _fadeOutCurve;
    public UIPanel _fadePanel;
    public UIPanel _spinnerPanel;

    public enum ScreenState
    {
        FadeIn,
        FadeOut,
        Updating,
        None
    };

    void Awake()
    {           
        // Both panels start transparent so nothing shows before Load.
        _fadePanel.alpha = 0;
        _spinnerPanel.alpha = 0;
    }

    void Update()
    {
        switch(_state)
        {
            case ScreenState.FadeIn:
                FadeIn();
                break;
            case ScreenState.FadeOut:            
                FadeOut();
                break;
            case ScreenState.Updating:
                break;
        }
    }                    

    public override IEnumerator Init()
    {
        yield return null;
    }

    public override IEnumerator Exit()
    {       
        yield return null;
    }            

    private void WorldDataUpdatedHandler(bool finished)
    {        
        ChangeState(ScreenState.FadeOut);
    }
            
    public void Load()
    {
        ChangeState(ScreenState.FadeIn);
    }

    /// <summary>
    /// Requests are accepted only from None or Updating, so a Load during a fade is ignored and
    /// returns false. A fade-out can start only once the data step has reached Updating.
    /// </summary>
    public bool ChangeState(ScreenState state)
    {
        if(_state == ScreenState.None || _state == ScreenState.Updating)
        {
            _state = state;
            _currentTime = 0;            
            
            return true;
        }

        return false;
    }

    private void FadeIn()
    {
        // A zero _fadeInTime ends the fade here on the first frame, before any division by it.
        if(_currentTime >= _fadeInTime)
        {            
            _state = ScreenState.Updating;

            LoadData();

            return;
        }

        // Time advances before the curve is sampled. The state changes only on the frame after
        // _currentTime reaches _fadeInTime.
        _currentTime += Time.deltaTime;

        float percent = _fadeInCurve.Evaluate(_currentTime / _fadeInTime);

        // The backdrop stops at 0.65 alpha, so the screen beneath stays partly visible while the
        // spinner becomes fully opaque.
        _fadePanel.alpha = Mathf.Lerp(0, 0.65f, percent);
        _spinnerPanel.alpha = Mathf.Lerp(0, 1, percent);        
    }

    private void FadeOut()
    {
        if(_currentTime >= _fadeOutTime)
        {       
            _state = ScreenState.None;
            Close();
            
            return;
        }

        _currentTime += Time.deltaTime;

        float percent = _fadeOutCurve.Evaluate(_currentTime / _fadeOutTime);

        _fadePanel.alpha = Mathf.Lerp(0.65f, 0, percent);
        _spinnerPanel.alpha = Mathf.Lerp(1, 0, percent);        
    }

    private void LoadData()
    {
        StartCoroutine(LoadDataManager.Instance.LoadCharacterJson(null, (bool hasNewContent) => {
            // The last-update time is recorded whether or not new content arrived.
            LoadDataManager.Instance.InitLastUpdateCheckInTicks();

            if (hasNewContent) {
                StartCoroutine(LoadCharacters()); 
                return;
            }

            ChangeState(ScreenState.FadeOut);
        }));
    }

    private IEnumerator LoadCharacters()
    {     
        // Characters must finish loading before the last clicked wagon is reset and the train is
        // rebuilt.
        yield return(StartCoroutine(LoadDataManager.Instance.LoadCharacters()));
        WagonController.ResetLastClickedWagon();
        StartCoroutine(ResetTrain());
    }

    private IEnumerator ResetTrain()
    {
        yield return(StartCoroutine(LocomotiveController.ResetLocomotive()));
        DownloadManager.Instance.LoadCharactersThumbs();

        RandomTvButton.Instance.Disable();
        RandomTvButton.Instance.Enable();    

        // The fade-out starts only after the locomotive reset and the random TV button toggle, so
        // the overlay stays up for the whole reload.
        ChangeState(ScreenState.FadeOut);    
    }
}
