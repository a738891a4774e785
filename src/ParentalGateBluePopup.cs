/*
 * Parental gate that spells out a random three-part number in words and asks for it on ParentalKey
 * buttons. SetupPopup builds the target and hooks every key to HandleInput. HandleInput collects
 * the presses, and "X" clears them. A correct entry closes the popup and runs Next. A wrong one
 * clears the entry, resets the keys and plays the Shake animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using static Syvelix.BravaVo.SubscriptionAction;

public class ParentalGateBluePopup : ParentalGatePopup 
{
	public Clickable _submitButton;

    public Clickable _closeButton;
	
	public UIPanel _panel;
    public UIInput _numberInput;
    public UILabel _title;
    public UILabel _message;
    public UILabel _errorMessage;
    public UILabel _submitButtonLabel;
    public UILabel _bottomText;

    public GameObject _waitingSprite;
    public UILabel _countdown;
    public UILabel _randomNumber;
    public UILabel _number;

    /// <summary>
    /// Keys set in the inspector; SetupPopup gives each of them HandleInput.
    /// </summary>
    public List<ParentalKey> keys;

    private CarrierBillingPhoneInputPopup popup;

    private System.Action _next;

    /// <summary>
    /// Number of parts in the target and number of presses collected before the check.
    /// </summary>
    private int numberMaxLength = 3;

    private string numberInWords = string.Empty;
	
	private string enteredNumber = string.Empty;
	
	/// <summary>
	/// Static, so it is shared by all instances; SetupPopup clears it first.
	/// </summary>
	public static string textNumber = string.Empty;
    
    public System.Action Next {
      get { return _next; }
      set { _next = value; }
    }
	
	public void SetupPopup(System.Action<string, string> submitCallback, System.Action closeCallback)
	{
        numberInWords = string.Empty;
        textNumber = string.Empty;
		enteredNumber = string.Empty;
		
        _closeButton.AddMethodToCallOnClick(close);

        foreach(ParentalKey key in keys) {
          key.InputAction = HandleInput;
        } 
		
		int number = 0;

		// Each pass adds a number and its word; for example, 4, 0 and 7 give textNumber "407".
		for (int i = 1; i <= numberMaxLength; i++)
		{
			number = GetRandomNumber();
			textNumber += number;
			numberInWords += GetWord(number)+" ";
		}
		Debug.Log("Number: "+textNumber);
        _randomNumber.text = numberInWords;
	}

    public void close(){
      Close();
    }

    private void HandleInput(string keyPressed) {
      if(keyPressed.Equals("X")){
        enteredNumber = string.Empty;
        foreach(ParentalKey key in keys) {
          key.Reset();
        } 
      } else {
        enteredNumber += keyPressed;

        // The check happens only at exactly numberMaxLength presses; for example, "4", "0" and "7"
        // are compared with "407".
        if (enteredNumber.Length == numberMaxLength)
        {
          if(enteredNumber.Equals(textNumber))
          {
            Debug.Log("Correct next window");
            Close();
            // Close runs first; Next must be assigned before a correct entry, because it is
            // invoked without a null check.
            Next();
          }
          else
          {
            Debug.Log("Incorrect reset pin");
            enteredNumber = string.Empty;

            foreach(ParentalKey key in keys) {
              key.Reset();
            } 

            // Requires an Animator with a "Shake" state on this object.
            GetComponent<Animator>().Play("Shake");
          }
        }
     }
    }
	
	public override System.Collections.IEnumerator Init () 
	{
		yield return null;
	}	
	
	public override System.Collections.IEnumerator Exit () 
	{
		yield return null;
	}
	
	/// <summary>
	/// Only logs the result; it neither closes the popup nor advances.
	/// </summary>
	protected override void Submit()
	{
		Debug.Log("submit");
        Debug.Log(IsValidNumber(textNumber, _numberInput.text));
	}
	
	/// <summary>
	/// Errors are ignored by this popup.
	/// </summary>
	public override void OnError(string errorMessage)
	{
    }
}
