/*
 * Fills a purple subscribe button, choosing between a single price label and a new/old price pair.
 */
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionButtonPurple : SubscriptionButton
{
    public UILabel _title;
    public UILabel _price;
    public UILabel _newPrice;
    public UILabel _oldPrice;
    public UILabel _slice;

    public override void SetButton(string text, string newPrice, string oldPrice)
    {
        // With no old price only _price shows and the new/old labels and slice are hidden;
        // otherwise _price is hidden and _slice is left as the prefab sets it.
        if (string.IsNullOrEmpty(oldPrice))
        {
            _title.text = text;
            _price.text = newPrice;
            _newPrice.gameObject.SetActiveRecursively(false);
            _oldPrice.gameObject.SetActiveRecursively(false);
            _slice.gameObject.SetActiveRecursively(false);
        }
        else
        {
            _title.text = text;
            _newPrice.text = newPrice;
            _oldPrice.text = oldPrice;
            _price.gameObject.SetActiveRecursively(false);
        }
    }
}
