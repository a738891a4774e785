/*
 * Keypad button for the parental gate. On press it swaps the normal sprite for the pressed one,
 * changes the label colour and reports _input through InputAction. Releasing does not restore the
 * look; Reset and OnEnable do that, and the gate calls Reset.
 */
using UnityEngine;
using System;

public class ParentalKey : MonoBehaviour 
{
  public UIPanel _panel;
  public UILabel _buttonLabel;
  public Color _normalLabelColor;
  public Color _pressedLabelColor;
	
  public UISprite _normal;
  public UISprite _pressed;
  public string _input;

  public UILabel _number;

  private bool _isPressed;
  private float _time;
  private float _startTime = 0.5f;
  private float _speed = 0.25f;
  private float _speedCounter;
  private string completeNumber = string.Empty;
  private int number;
    
  private System.Action<string> _inputAction;
  public System.Action<string> InputAction {
    get { return _inputAction; }
    set { _inputAction = value; }
  }

  void OnEnable() {
    _normal.gameObject.SetActiveRecursively(true);
    _pressed.gameObject.SetActiveRecursively(false);
    _buttonLabel.color = _normalLabelColor;
  }

  void OnPress(bool isPressed)
  {
    // Only the press-down acts; a release just records the flag.
    _isPressed = isPressed;
    if(_isPressed) {
      _time = 0;
      _speedCounter = _speed;

      _normal.gameObject.SetActiveRecursively(false);
      _pressed.gameObject.SetActiveRecursively(true);
      _buttonLabel.color = _pressedLabelColor;

      Type();
      // InputAction must already be assigned, as the gate's SetupPopup does.
      InputAction(_input);
    }
  }

  /// <summary>
  /// Same restoration as OnEnable, called by the gate after a clear or a wrong entry.
  /// </summary>
  public void Reset() {
    _normal.gameObject.SetActiveRecursively(true);
    _pressed.gameObject.SetActiveRecursively(false);
    _buttonLabel.color = _normalLabelColor;
  }

  private void Type () {
  }

	void Update () 
	{
	}
}
