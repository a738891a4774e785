/*
 * A rating row. Its toggle buttons report a value, and the row keeps one button selected and
 * remembers the value as Avaliation, with 0 meaning none. It can also glow its buttons one after
 * another.
 */
using System;
using System.Text;
using UnityEngine;

public class ListItemAvaliation : MonoBehaviour
{
	public UILabel          _title;
    public string           _titleKey;
	
    public FeedbackScreenToggleButton[]  _buttons;

    private int _avaliation;
    private int _nextButtonIdx;

    public System.Action GlowButtonsEnded;

    public int Avaliation { get { return _avaliation; } }

    private void Awake()
    {
        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString(_titleKey);
        }

        for (int i = 0; i < _buttons.Length; i++)
        {
            _buttons[i].TouchNotification          = TouchNotificationHandler;
            _buttons[i].GlowAnimationMiddleWarning = GlowAnimationMiddleWarningHandler;
        }
    }

    private void TouchNotificationHandler(int avaliation)
    {
        if (_avaliation != avaliation)
        {
            // The previous choice is switched off by index, so each button's identifier must equal
            // its position plus one; identifier 3 sits at index 2.
            if (_avaliation != 0)
            {
                _buttons[_avaliation - 1].CurrentState = false;
            }

            _avaliation = avaliation;
        }
    }
    
    private void GlowAnimationMiddleWarningHandler()
    {
        // Each button's glow peak starts the next button. After the last one, the index returns to
        // 0 and GlowButtonsEnded fires.
        _nextButtonIdx++;

        if (_nextButtonIdx < _buttons.Length)
        {
            _buttons[_nextButtonIdx].Glow();
        }
        else
        {
            _nextButtonIdx = 0;

            if (GlowButtonsEnded != null)
                GlowButtonsEnded();
        }
    }
    
    public bool HasAvaliation()
    {
        return _avaliation > 0;
    }
    
    /// <summary>
    /// Starts the chain at the first button; the call is ignored while a chain is already running.
    /// </summary>
    public void GlowButtons()
    {
        if (_nextButtonIdx == 0)
            _buttons[0].Glow();
    }
}
