/*
 * Fills the purple popup's labels from a ShowPurpleSubscriptionPopupAction and places a fresh
 * purple content sprite, while the base popup handles buttons and animation. The layout references
 * live in the serializable PurpleTemplateComponents.
 */
using System;
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionPopupPurple : SubscriptionPopup
{
    public PurpleTemplateComponents _layoutComponents;

    #region implemented abstract members of SubscriptionPopup
    protected override void SetupTexts()
    {
        // The base action is cast to the purple type, which carries the three message texts.
        var action = _showSubscriptionPopupAction as ShowPurpleSubscriptionPopupAction;

        // Setting textual fields from the popup
        _layoutComponents.Title.text = action.Title;
        _layoutComponents.Subtitle.text = action.Subtitle;
        _layoutComponents.Text01.text = action.Message1;
        _layoutComponents.Text02.text = action.Message2;
        _layoutComponents.Text03.text = action.Message3;
        _layoutComponents.RestoreText.text = action.RestoreButtonText;
    }

    protected override void SetupImages()
    {
        ShowSubscriptionPopupAction action = _showSubscriptionPopupAction;

        // Handle logo image to be set according to the configurations
        _layoutComponents.SetupContentImage();
    }
    #endregion
}

[Serializable]
public class PurpleTemplateComponents
{
    public GameObject _group;
    public GameObject _imageAnchor;
    public UILabel _title;
    public UILabel _subtitle;
    public UILabel _text01;
    public UILabel _text02;
    public UILabel _text03;
    public UILabel _restoreText;

    public UILabel Title { get { return _title; } }
    public UILabel Subtitle { get { return _subtitle; } }
    public UILabel Text01 { get { return _text01; } }
    public UILabel Text02 { get { return _text02; } }
    public UILabel Text03 { get { return _text03; } }
    public UILabel RestoreText { get { return _restoreText; } }

    /// <summary>
    /// Hides the whole group and everything under it.
    /// </summary>
    public void DisableAllComponents() {
        _group.SetActiveRecursively(false);
    }

    /// <summary>
    /// Each call takes a new sprite copy, parents it under _imageAnchor and sets depth 3 to draw it
    /// above the popup; if the manager has not woken, nothing is placed.
    /// </summary>
    public void SetupContentImage() {
        UISprite texture = ContentTextureManager.GetPurpleSubscriptionPopupContentTexture();

        // Set it as a child of the anchor
        if (texture != null)
        {
            texture.transform.SetParent(_imageAnchor.transform);
            // Force it to be rendered on top of the popup
            texture.depth = 3;
        }
    }
}
