using UnityEngine;

public class SubscriptionButtonOrange : SubscriptionButton {
	
	public UILabel _title;
	public UILabel _text;
	
	public override void SetButton (string text, string newPrice, string oldPrice) {
		
		_title.text = text;
		
		//The orange text can be null, but if it is not null and the price is valid, set it
		if(_text != null && !string.IsNullOrEmpty(newPrice)) {
			_text.text = newPrice;
		}
	}
}
