/*
 * A two-sprite toggle: CurrentState shows either the on or the off sprite. A press released
 * without dragging far flips the state and then calls _touchNotification.
 */
using System;
using UnityEngine;

[Serializable()]
public class ToggleButton : MonoBehaviour
{
    public UISprite _enabled;
	public UISprite _disabled;

    private bool _currentState;

    public UIPanel _uiPanel;

    public Action _touchNotification;
    
    private float _deltaX = 0;
    private float _deltaY = 0;
    
    public bool CurrentState
    {
        get { return _currentState; }
        set
        {
            _currentState               = value;
            _enabled.gameObject.active  = _currentState;
            _disabled.gameObject.active = !_currentState;

            if (_uiPanel != null)
            {	
                _uiPanel.Refresh();
            }
        }
    }

    private void Start()
    {
        _enabled.gameObject.active = _currentState;
        _disabled.gameObject.active = !_currentState;
    }

    /// <summary>
    /// Drag is summed over the whole press, so a release after moving 140 or more horizontally or
    /// 35 or more vertically, as when scrolling a list, does not toggle.
    /// </summary>
    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            _deltaX = 0;
            _deltaY = 0;
        }
        else if (Mathf.Abs(_deltaX) < 140 && Mathf.Abs(_deltaY) < 35)
        {
            CurrentState = !_currentState;

            if (_touchNotification != null)
            {
                _touchNotification();
            }
        }
    }

    private void OnDrag(Vector2 delta)
    {
        _deltaX += delta.x;
        _deltaY += delta.y;
    }
}
