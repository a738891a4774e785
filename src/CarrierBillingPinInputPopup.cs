/*
 * Abstract base for PIN-entry popups: subclasses provide submission, invalid-PIN feedback and
 * error display.
 */
using UnityEngine;

public abstract class CarrierBillingPinInputPopup : AbstractPopup 
{	
	protected abstract void Submit ();
	
	protected abstract void InvalidPinCode ();
	
	public abstract void OnError (string errorMessage);
}
