/*
 * Switches a lesson badge between hidden, "new" and "ready". Each method sets all three objects,
 * so the result does not depend on the previous call; label text comes from localized keys through
 * LocationProvider.
 */
using UnityEngine;

public class BadgeController : MonoBehaviour
{
    public GameObject _badgeNew;
    public GameObject _badgeReady;
    public UILabel _badgeLabel;

    public void HideBadges()
    {
        this._badgeNew.SetActiveRecursively(false);
        this._badgeReady.SetActiveRecursively(false);
        this._badgeLabel.gameObject.SetActiveRecursively(false);
    }

    public void SetNewVideoLabel()
    {
        this._badgeNew.SetActiveRecursively(true);
        this._badgeReady.SetActiveRecursively(false);
        this._badgeLabel.gameObject.SetActiveRecursively(true);
        this._badgeLabel.text = LocationProvider.Instance.GetString("BadgeNewVideoKey");
    }

    public void SetVideoReadyLabel()
    {
        this._badgeNew.SetActiveRecursively(false);
        this._badgeReady.SetActiveRecursively(true);
        this._badgeLabel.gameObject.SetActiveRecursively(true);
        this._badgeLabel.text = LocationProvider.Instance.GetString("BadgeVideoReadyKey");
    }
}
