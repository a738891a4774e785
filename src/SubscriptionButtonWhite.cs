/*
 * Fills a white subscribe button with the price followed by the button text, plus a struck-out old
 * price when one is given.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionButtonWhite : SubscriptionButton {
	public UILabel _price;
	public UILabel _newPrice;
	public UILabel _oldPrice;
	public UILabel _slice;

	public override void SetButton (string text, string newPrice, string oldPrice)
	{
		if(string.IsNullOrEmpty(oldPrice))
		{
			_price.text = newPrice + " " + text;
			_newPrice.gameObject.SetActiveRecursively(false);
			_oldPrice.gameObject.SetActiveRecursively(false);
			_slice.gameObject.SetActiveRecursively(false);
		}
		else
		{
			_price.gameObject.SetActiveRecursively(false);
			_newPrice.text  = newPrice + " " + text;
			_oldPrice.text = oldPrice;
			// For oldPrice "9.99" this is "___", one underscore fewer than its four characters.
			_slice.text = BuildSlice(oldPrice.Length);
		}
	}
}
