/*
 * Drives one key of an on-screen keypad that edits NGUI labels directly, either a DDD and phone
 * pair or a PIN. A press swaps the normal sprite for the pressed one and calls Type once. An empty
 * _input makes the key act as backspace; any other value is appended. While a backspace key is
 * held, Update keeps deleting at a fixed rate. Both paths show the hint again and refresh the
 * panel once the field becomes empty.
 */
using System;
using UnityEngine;

public class Key : MonoBehaviour
{
    public enum KeyboardMode
        { 
            Phone,
            PinCode
        }

    public KeyboardMode _keyboardMode;
    public UIPanel _panel;
	public UILabel _buttonLabel;
    public Color _normalLabelColor;
    public Color _pressedLabelColor;
    public UISprite _normal;
    public UISprite _pressed;
    /// <summary>
    /// The text appended on a tap; String.Empty marks this key as backspace.
    /// </summary>
    public String _input;
	public UILabel _hint;
	public UILabel _ddd;
	public UILabel _phone;
	public UILabel _pinCode;
    private bool _isPressed;
    private float _time;
    private float _speedCounter;
    /// <summary>
    /// Seconds a backspace key must be held before repeated deletion starts.
    /// </summary>
    private float _startTime = 0.5f;
    /// <summary>
    /// Seconds between repeated deletions once the hold delay has passed.
    /// </summary>
    private float _speed = 0.25f;

    private void OnEnable()
    {
        _normal.gameObject.SetActiveRecursively(true);
        _pressed.gameObject.SetActiveRecursively(false);
		_buttonLabel.color = _normalLabelColor;
    }

    private void OnPress(bool isPressed)
    {     
        _isPressed = isPressed;

        if(_isPressed)
        {
            _time = 0;
            // The counter starts at the interval so the first repeat fires as soon as the hold
            // delay is reached. Deletions happen at the press, then at about 0.5 s, 0.75 s, 1.0 s
            // and so on.
            _speedCounter = _speed;
            _normal.gameObject.SetActiveRecursively(false);
            _pressed.gameObject.SetActiveRecursively(true);
			_buttonLabel.color = _pressedLabelColor;
            Type();
        }
        else
        {
            _normal.gameObject.SetActiveRecursively(true);
            _pressed.gameObject.SetActiveRecursively(false);
			_buttonLabel.color = _normalLabelColor;
        }
    }

    private void Type()
    {
		if (_keyboardMode == KeyboardMode.Phone)
		{
			String ddd = _ddd.text;
			String phone = _phone.text;

			bool isDDD = true;
			int phoneLength = 9;
			
			isDDD = false;
			phoneLength = 10;

            // Typing a character into an empty phone field hides the hint before the text changes.
            if (_input != String.Empty) {
                if ((isDDD && ddd.Length == 0) ||
                    (!isDDD && phone.Length == 0)) {
                    _hint.gameObject.SetActiveRecursively(false);
                }
            }

			if (isDDD && ddd.Length < 2) 
			{
				if (_input == String.Empty && ddd.Length > 0) 
				{
					_ddd.text = _ddd.text.Substring(0, ddd.Length - 1);
				}
                else if (_input != String.Empty) 
				{
					_ddd.text += _input;
				}
			}
			else if (phone.Length < phoneLength) 
			{
				// Backspace on an empty phone field falls back to trimming the DDD, so deleting
				// carries on across both labels.
				if (_input == String.Empty && phone.Length == 0 && ddd.Length > 0) 
				{
                    _ddd.text = _ddd.text.Substring(0, ddd.Length - 1);
				}
				else if (_input == String.Empty && phone.Length > 0) 
				{
					_phone.text = _phone.text.Substring(0, phone.Length - 1);
				}
				else if (_input != String.Empty) 
				{
					_phone.text += _input;
				}
			}
			else if (phone.Length == phoneLength && _input == String.Empty)
			{
				_phone.text = _phone.text.Substring(0, phone.Length - 1);
			}
			
			ddd = _ddd.text;
			phone = _phone.text;
			
			// The length is checked again after the edit. The hint returns and the panel is
			// refreshed only when the field has just become empty.
			if ((isDDD && ddd.Length == 0) ||
			    (!isDDD && phone.Length == 0)) 
			{
				_hint.gameObject.SetActiveRecursively(true);
				_panel.Refresh ();
			}

		}
		else
		{
            string pinCode = _pinCode.text;
            if (_input != String.Empty && pinCode.Length == 0)
            {
                _hint.gameObject.SetActiveRecursively(false);
            }

			if (_input == String.Empty && pinCode.Length > 0)
			{
				_pinCode.text = _pinCode.text.Substring(0, pinCode.Length - 1);
			}
			else if (_input != String.Empty && pinCode.Length < 4)
			{
				_pinCode.text += _input;
			}

			pinCode = _pinCode.text;

			if (pinCode.Length == 0) 
			{
				_hint.gameObject.SetActiveRecursively(true);
				_panel.Refresh ();
			}
		}
    }

    private void Update()
    {
        // Repeat deletion applies only to the backspace key. Its timers advance only while there
        // is text to delete, so holding the key on an empty field never starts the delay.
        if(_isPressed && _input == String.Empty)
        {
			if (_keyboardMode == KeyboardMode.Phone)
			{
				String ddd = _ddd.text;
				String phone = _phone.text;
				
				if (ddd.Length > 0 || phone.Length > 0)
				{
					if (_time >= _startTime && _speedCounter >= _speed) 
					{
						_speedCounter = 0;
						
						// Phone characters are removed first; the DDD is trimmed only once the
						// phone is empty.
						if (phone.Length > 0)
						{
							_phone.text = _phone.text.Substring(0, _phone.text.Length - 1);
						}
						else
						{
							_ddd.text = _ddd.text.Substring(0, _ddd.text.Length - 1);
						}
						
						ddd = _ddd.text;
						
						if (ddd.Length == 0 && _phone.text.Length == 0) 
						{
							_hint.gameObject.SetActiveRecursively(true);
							_panel.Refresh ();
						}
					}
					
					_time += Time.deltaTime;
					_speedCounter += Time.deltaTime;
				}
			}
			else
			{
				String pinCode = _pinCode.text;
				
				if (pinCode.Length > 0)
				{
					if (_time >= _startTime && _speedCounter >= _speed) 
					{
						_speedCounter = 0;
						_pinCode.text = _pinCode.text.Substring(0, _pinCode.text.Length - 1);
						pinCode = _pinCode.text;
						
						if (pinCode.Length == 0) 
						{
							_hint.gameObject.SetActiveRecursively(true);
							_panel.Refresh ();
						}
					}
					
					_time += Time.deltaTime;
					_speedCounter += Time.deltaTime;
				}
			}
        }
    }
}
