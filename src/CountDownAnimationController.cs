/*
 * Runs a three-two-one countdown from NGUI scale and alpha tweens, then starts the song on the
 * assigned PianoHeroMusicController. StartCountDown blocks input, flags the carousel and plays the
 * scale tween of the 3. Each ...Edned method then starts the next step. When a number's scale
 * ends, the number fades out and the key balls hide; when its alpha ends, the next number comes in
 * with its sound and the balls show again. Number1AlphaEdned unblocks input and calls StartSong,
 * so PianoHeroController must be set by then, and Reset stops and rewinds every tween at any
 * point.
 */
using UnityEngine;

public class CountDownAnimationController : MonoBehaviour {

    public CarouselController _carouselController;
    
    public GameObject _inputBlocker;

    public TweenScale _number3Scale;
    public TweenAlpha _number3Alpha;
    public TweenScale _number2Scale;
    public TweenAlpha _number2Alpha;
    public TweenScale _number1Scale;
    public TweenAlpha _number1Alpha;
    public TweenAlpha[] _keyBallsAlphas;

    private PianoHeroMusicController _pianoHeroController;
    /// <summary>
    /// Set by PianoHeroMusicController in its Start and read only when the countdown finishes.
    /// </summary>
    public PianoHeroMusicController PianoHeroController
    {
        get
        {
            return _pianoHeroController;
        }
        set
        {
            _pianoHeroController = value;
        }
    }

    public void OnEnable()
    {
        // The input blocker starts hidden each time the object is enabled; only StartCountDown
        // turns it on.
        _inputBlocker.SetActiveRecursively( false );
    }

	public void StartCountDown ()
    {
        _carouselController.CountDownOnGoing = true;
        _inputBlocker.SetActiveRecursively( true );

        ShowKeyBalls();

        // Both tweens of the 3 are rewound first, so a repeated countdown starts from the initial
        // scale and alpha rather than where the last run stopped.
        _number3Alpha.ResetToBeginning();
        _number3Scale.ResetToBeginning();

        _number3Scale.Play( true );

        AudioManager.Instance.PlayWithDynamicAudioSource( "Number03" );
	}

    public void Reset()
    {
        _carouselController.CountDownOnGoing = false;
        _inputBlocker.SetActive( false );

        // Each tween is disabled as well as rewound, so it stops where it is instead of running on
        // from its start.
        _number1Alpha.enabled = false;
        _number1Alpha.ResetToBeginning();

        _number2Alpha.enabled = false;
        _number2Alpha.ResetToBeginning();

        _number3Alpha.enabled = false;
        _number3Alpha.ResetToBeginning();

        _number1Scale.enabled = false;
        _number1Scale.ResetToBeginning();

        _number2Scale.enabled = false;
        _number2Scale.ResetToBeginning();

        _number3Scale.enabled = false;
        _number3Scale.ResetToBeginning();

        HideKeyBalls();
    }

    private void ShowKeyBalls()
    {
        foreach( TweenAlpha l_alpha in _keyBallsAlphas )
        {
            // Rewinding before Play(true) makes every ball fade in from the start, even if a
            // fade-out is still running.
            l_alpha.ResetToBeginning();
            l_alpha.Play( true );
        }
    }

    private void HideKeyBalls()
    {
        foreach (TweenAlpha l_alpha in _keyBallsAlphas)
        {
            // Play(false) runs the fade in reverse from wherever it currently is, with no rewind.
            l_alpha.Play(false);
        }
    }

    public void Number3ScaleEdned()
    {
        _number3Alpha.Play( true );

        HideKeyBalls();
    }

    public void Number3AlphaEdned()
    {
        _number2Scale.ResetToBeginning();
        _number2Alpha.ResetToBeginning();

        _number2Scale.Play( true );

        AudioManager.Instance.PlayWithDynamicAudioSource( "Number02" );
        ShowKeyBalls();
    }

    public void Number2ScaleEdned()
    {
        _number2Alpha.Play( true );


        HideKeyBalls();
    }

    public void Number2AlphaEdned()
    {
        _number1Scale.ResetToBeginning();
        _number1Alpha.ResetToBeginning();

        _number1Scale.Play( true );

        AudioManager.Instance.PlayWithDynamicAudioSource( "Number01" );
        ShowKeyBalls();
    }

    public void Number1ScaleEdned()
    {
        _number1Alpha.Play( true );


        HideKeyBalls();
    }

    public void Number1AlphaEdned()
    {
        // The flag and blocker are cleared before StartSong, so input works as soon as the song is
        // playing.
        _carouselController.CountDownOnGoing = false;
        _inputBlocker.SetActiveRecursively( false );

        _pianoHeroController.StartSong();
    }
}
