/*
 * Shows a promo code input that reformats itself into dashed upper-case groups on submit and
 * reports whether a valid code was typed. Awake localizes the labels, limits input to eleven
 * characters and registers InputChanged, but only when LocationProvider.Instance exists.
 */
using UnityEngine;

public class ListItemPromocode : MonoBehaviour {
    public UILabel _title;
    public UIInput _codeInput;
    private int _actualCodeLength;
    private bool _addFirstSeparator;
    private bool _addSecondSeparator;
    private bool _formatedWhenDeselected;
    private int _codeIdxAdjust;

    void Awake () {
        if (LocationProvider.Instance != null) {
            _title.text = LocationProvider.Instance.GetString("PromocodeCodeTitle");
            _codeInput.label.text = LocationProvider.Instance.GetString("PromocodeCode");                
            _codeInput.characterLimit = 11;
            EventDelegate.Set(_codeInput.onSubmit, InputChanged);
        }
    }

	/// <summary>
	/// Trace: "abcdefghi" becomes "abc-defghi", then "abc-def-ghi", then "ABC-DEF-GHI", which fits
	/// the eleven-character limit with both dashes. Stripping the dashes first keeps repeated
	/// submits from adding more.
	/// </summary>
	public void InputChanged ()
	{
		// Clean input from any dash
		_codeInput.value = _codeInput.value.Replace ("-", string.Empty);
		
		// Position dashes correctly
		if (_codeInput.value.Length > 3) {
			_codeInput.value = _codeInput.value.Insert (3, "-");
		}
		if (_codeInput.value.Length > 7) {
			_codeInput.value = _codeInput.value.Insert (7, "-");
		}
		
		// Transform all to upper
		_codeInput.value = _codeInput.value.ToUpper ();
	}

    void Update () {

    }

    public bool IsValidCode () {
        return PromocodeUtils.IsValid (_codeInput.value);
    }

    public bool HasCode () {
        // The field counts as empty while its label still shows the localized placeholder text set
        // in Awake.
        if (!_codeInput.label.text.Equals (LocationProvider.Instance.GetString ("PromocodeCode"))) {            
            return true;
        } 
        return false;
    }

    public void SetFocus () {
        _codeInput.selected = true;
    }

    public string GetCodeText () {
        if (HasCode ()) {
            return _codeInput.value.ToUpper ();
        }
        return string.Empty;
    }
}
