/*
 * Lights a piano key while any touch lies inside its collider and turns it off otherwise, checking
 * every touch each frame. A press swaps in the on sprite and plays the key's sound once. With no
 * touches, the key releases only while the carousel is not being rotated.
 */
using UnityEngine;

public class MagicPianoButton : MonoBehaviour
{
	public Camera _camera;
	public CarouselController _carouselController;
	public string _spriteOn;
	public string _spriteOff;
	public string _soundName;

	private bool _clicked;

	private Vector3 _mousePosition;
	
	private void Update ()
	{
		if (Input.touchCount > 0)
		{
			bool notClicked = true;
			foreach (Touch t in Input.touches)
			{
				_mousePosition = _camera.ScreenToWorldPoint(t.position);
				// The point takes the collider's own depth, so Bounds.Contains effectively tests
				// only x and y.
				_mousePosition.z = collider.bounds.center.z;
				
				if (collider.bounds.Contains(_mousePosition))
				{
					if(!_clicked)
					{
						Click();
					}
					notClicked = false;
				}
			}
			
			if(notClicked && _clicked)
			{
				Release();
			}
		}
		else if((_clicked && _carouselController._currentState == CarouselController.DragState.None) || (_clicked && _carouselController._currentState == CarouselController.DragState.Dragging))
		{
			Release();
		}
	}

	private void Click()
	{
		_clicked = true;
		GetComponent<UISprite>().spriteName = _spriteOn;
		if (AudioManager.Instance != null)
		{
			AudioManager.Instance.PlayWithDynamicAudioSource(_soundName);
		}
	}

	private void Release()
	{
		_clicked = false;
		GetComponent<UISprite>().spriteName = _spriteOff;
	}
}
