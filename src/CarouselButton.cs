/*
 * Turns the carousel to this button's slot when the button is clicked. A click is ignored while a
 * turn is running or while the carousel reports a countdown. Otherwise the carousel is told to
 * switch to this button's mode. A coroutine then rotates the carousel 60 degrees away from
 * whichever neighbour's angle it sits at, and finally snaps to this button's angle.
 */
using UnityEngine;
using System.Collections;

public class CarouselButton : MonoBehaviour
{
	public Camera _camera;
	public CarouselController _carouselController;

	public int _leftButtonDegree;
	public int _buttonDegree;
	public int _rightButtonDegree;

	public MagicPianoGameController.MagicPianoMode _mode;

	private Vector3 _clickPosition;
	/// <summary>
	/// Cleared for the whole turn so that repeated clicks cannot start overlapping coroutines.
	/// </summary>
	private bool _canClick = true;

	private void OnClick()
	{
		if (_canClick && !_carouselController.CountDownOnGoing)
		{
			StartCoroutine(CarouselButtonClickedAnimation());
		}
	}

	private IEnumerator CarouselButtonClickedAnimation()
	{
		_canClick = false;

		_carouselController.ChangeMode(_mode);
		float currentTime = 0;
		float initZRotation = _carouselController.transform.eulerAngles.z;
		Vector3 rotation = new Vector3(_carouselController.transform.eulerAngles.x, _carouselController.transform.eulerAngles.y, _carouselController.transform.eulerAngles.z);
		
		float zRound = Mathf.RoundToInt(_carouselController.transform.eulerAngles.z);
		if (zRound == 360) {
			zRound = 0;
		}
		
		// A neighbour matches when the rounded angle is within 5 degrees of it; for angle 0 the
		// window wraps, so 357 and 3 both count.
		if (_leftButtonDegree == zRound || (_leftButtonDegree == 0 && ((zRound > 355 && zRound <= 360) || (zRound > 0 && zRound < 5))) || (_leftButtonDegree != 0 && (zRound < _leftButtonDegree + 5 && zRound > _leftButtonDegree - 5))) {
			while (initZRotation - rotation.z < 60)
			{
				_carouselController.transform.eulerAngles = rotation;
				currentTime += Time.deltaTime;
				rotation.z -= 5 * _carouselController._carouselAnimationSpeedCurve.Evaluate(currentTime);
				
				yield return null;
			}
		} else if (_rightButtonDegree == zRound || (_rightButtonDegree == 0 && ((zRound > 355 && zRound <= 360) || (zRound > 0 && zRound < 5))) || (_rightButtonDegree != 0 && (zRound < _rightButtonDegree + 5 && zRound > _rightButtonDegree - 5))) {
			while (rotation.z - initZRotation < 60)
			{
				_carouselController.transform.eulerAngles = rotation;
				currentTime += Time.deltaTime;
				rotation.z += 5 * _carouselController._carouselAnimationSpeedCurve.Evaluate(currentTime);

				yield return null;
			}
		}

		// This also runs when no neighbour matched, which jumps the carousel straight to this
		// slot.
		rotation.z = _buttonDegree;
		_carouselController.transform.eulerAngles = rotation;

		_canClick = true;
	}
}
