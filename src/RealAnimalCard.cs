/*
 * Animates the single large animal card through a state machine stepped in Update. ChangeState is
 * accepted only from None or Playing, and it resets the phase timer. Showing slides the card from
 * OriginPosition to the world origin along a curve and reports progress through ShowingUpdate. At
 * the end it starts the animal's sound with StartHide as the finish callback. A press, or that
 * sound finishing, moves to Hiding, which slides the card back, stops the sound and returns to
 * None.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class RealAnimalCard : MonoBehaviour
{
    public enum AnimatorState
    {
        Showing,
        Playing,
        Hiding,
        None
    };

    public UITexture _imageTexture;

    public Action<float> ShowingUpdate;
    public Action<float> HidingUpdate;
    
    /// <summary>
    /// Seconds elapsed in the current Showing or Hiding phase. A value of 0 marks that phase's
    /// first frame.
    /// </summary>
    private float _currentTime = 0;

    public float _showingTime;
    public AnimationCurve _showingCurve;

    public float _hidingTime;
    public AnimationCurve _hidingCurve;

    private string _name;
    private int _currentIdx;
    /// <summary>
    /// Id of the sound started by Show. StartHide hides only for a matching id, or for any id while
    /// this is still null.
    /// </summary>
    private string _idPlaying;

    private AnimatorState _state = AnimatorState.None;
    private Vector3 _originPosition = new Vector3(0, 0, 0);
    private Vector3 _initialPosition = new Vector3(0, 0, 0);


    public Vector3 OriginPosition
    {
        get { return _originPosition; }
        set { _originPosition = value; }
    }

    private void Awake()
    {
        _state = AnimatorState.None;
    }

    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            StartHide(_idPlaying);
        }
    }

    private void Update()
    {
        switch (_state)
        {
            case AnimatorState.Showing:
                Show();
                break;
            case AnimatorState.Hiding:
                Hide();
                break;
            case AnimatorState.Playing:
                Play();
                break;
        }
    }

    public void SetNameSpriteSound(AnimalCard animalCard)
    {
        _name = animalCard.AnimalName;
        _currentIdx = animalCard.CurrentIdx;
		// For name "Cat" and index 3 the key is "animal_card_photo_cat_03". The fixed "_0" works
		// because the index comes from AnimalCard's 1 to 5 range.
		Texture2D texture = (Texture2D)BundlesManager.Instance.AnimalsResource.Bundle.Load("animal_card_photo_" + _name.ToLower() + "_0" + _currentIdx, typeof(Texture2D));
		_imageTexture.mainTexture = texture;
	}

    public bool ChangeState(AnimatorState state)
    {
        // Showing and Hiding cannot be interrupted. Playing can be replaced, so a new card may
        // start showing while a sound plays.
        if (_state == AnimatorState.None || _state == AnimatorState.Playing)
        {
            _state = state;
            _currentTime = 0;
            return true;
        }
        return false;
    }

    private void Show()
    {
        if (_currentTime >= _showingTime)
        {
			if (AudioManager.Instance != null)
			{
	            _idPlaying = _name + "_" + _currentIdx;
	            // Without an AudioManager no sound or callback starts, so only a press will hide
	            // the card.
	            AudioManager.Instance.Play(_idPlaying, StartHide);
			}
            _state = AnimatorState.Playing;
        }
        else
        {
            // The first frame after ChangeState captures the start point. Origin is used here, and
            // Hide uses the current position instead.
            if (_currentTime == 0)
            {
                _initialPosition = _originPosition;
            }
            _currentTime += Time.deltaTime;
            float percent = _showingCurve.Evaluate(_currentTime / _showingTime);
            ShowingUpdate(percent);
            gameObject.transform.position = Vector3.Lerp(_initialPosition, new Vector3(0, 0, 0), percent);
            // The lerp is in world space, so local z is forced back to 0 afterwards to keep the
            // card in its parent's plane.
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
        }
    }

    private void Hide()
    {
        if (_currentTime >= _hidingTime)
        {
			if (AudioManager.Instance != null)
			{
				AudioManager.Instance.Stop(_idPlaying);
			}
            _state = AnimatorState.None;
        }
        else
        {
            if (_currentTime == 0)
            {
                _initialPosition = gameObject.transform.position;
            }
            _currentTime += Time.deltaTime;
            float percent = _hidingCurve.Evaluate(_currentTime / _hidingTime);
            // Percent comes from the hiding curve and can fall outside 0 to 1 if the curve does.
            // Vector3.Lerp clamps, so the position stays between the two points.
            HidingUpdate(percent);
            gameObject.transform.position = Vector3.Lerp(_initialPosition, _originPosition, percent);
            gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, 0f);
        }
    }

    private void Play()
    {
    }

    private void StartHide(string id)
    {
        // Requires Playing, so presses during Showing or Hiding are ignored.
        if (_state == AnimatorState.Playing &&
            ((_idPlaying == null) || (_idPlaying != null && _idPlaying.Equals(id))))
        {
            ChangeState(AnimatorState.Hiding);
        }
    }
}
