using UnityEngine;
using System;
using Syvelix.BravaVo;

public class SubscriptionPopupOrange : SubscriptionPopup {
	
	public OrangeTemplateComponents _layoutComponents;
	
	#region implemented abstract members of SubscriptionPopup
	
	protected override void SetupTexts () {
		
		ShowSubscriptionPopupAction action = _showSubscriptionPopupAction;
		
		if (_layoutComponents.Title != null) {
			_layoutComponents.Title.text = action.Title;
		}
		
		if (_layoutComponents.Subtitle != null) {
			_layoutComponents.Subtitle.text = action.Subtitle;
		}

		// Setting textual fields from the popup
		if (_layoutComponents.RestoreText != null) {
			_layoutComponents.RestoreText.text = action.RestoreButtonText;
		}
	}

	protected override void SetupImages () {
		
		ShowSubscriptionPopupAction action = _showSubscriptionPopupAction;
		
		// Handle logo image to be set according to the configurations
		_layoutComponents.SetupContentImage();
	}

	#endregion
}

[Serializable]
public class OrangeTemplateComponents {
	
	public GameObject _imageAnchor;
	public UILabel _title;
	public UILabel _subtitle;
	public UILabel _restoreText;
	
	public UILabel Title {
		get { return _title; }
	}
	
	public UILabel Subtitle {
		get { return _subtitle; }
	}
	
	public UILabel RestoreText {
		get { return _restoreText; }
	}
	
	public void SetupContentImage () {
		UISprite texture = ContentTextureManager.GetOrangeSubscriptionPopupContentTexture ();
		
		// Set it as a child of the anchor
		if(texture != null) {
			texture.transform.SetParent(_imageAnchor.transform); 
			// Force it to be rendered on top of the popup
			texture.depth = 3;
		}
	}
}
