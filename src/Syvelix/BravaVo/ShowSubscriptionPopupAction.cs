/*
 * Base class for subscription popups. Each subclass constructor sets the template, reads its texts
 * and then calls SetButtons. SetButtons builds a display Button for every button whose sku key is
 * present, plus a non-native SubscriptionAction aimed at that button's product. IsValid checks the
 * title, the buttons and those actions together. Execute logs an analytics event and then hands
 * the popup to SubscriptionManager to show.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
    public abstract class ShowSubscriptionPopupAction : ScenarioAction
    {
		/// <summary>
		/// Execute sends _template.ToString() in the analytics event, so renaming a member changes
		/// the logged name.
		/// </summary>
		public enum SubscriptionPopupTemplate {White=0, Purple=1, Orange=2, OrangeGooglePlay=3, OrangeFortumo=4};
		public const string TemplateKey = "template";
		protected string OptionTextKey = "popup_option_text";
		protected const string ShowPopupCloseKey = "popup_show_close";
		protected const string ShowPopupCloseOnClickOutside = "popup_close_on_click_outside";

		// (Palette) General popup content
		protected const string PopupTitleKey = "popup_title";
		protected const string PopupSubtitleKey = "popup_subtitle";
		protected const string PopupImageKey = "popup_dvds";

		// (Palette) Button 1 content
		protected const string Button1TextAKey = "popup_button_1_text_a";
		protected const string Button1TextBKey = "popup_button_1_text_b";
		protected const string Button1CrossedPriceKey = "popup_crossed_price_1";
		protected const string Button1SkuKey = "popup_button_1_sku";
		protected const string Button1NonRenewingDaysKey = "popup_button_1_nonrenewing_days";

		// (Palette) Button 2 content
		protected const string Button2TextAKey = "popup_button_2_text_a";
		protected const string Button2TextBKey = "popup_button_2_text_b";
		protected const string Button2CrossedPriceKey = "popup_crossed_price_2";
		protected const string Button2SkuKey = "popup_button_2_sku";
		protected const string Button2NonRenewingDaysKey = "popup_button_2_nonrenewing_days";

		// (Palette) Button 3 content
		protected const string Button3TextAKey = "popup_button_3_text_a";
		protected const string Button3TextBKey = "popup_button_3_text_b";
		protected const string Button3CrossedPriceKey = "popup_crossed_price_3";
		protected const string Button3SkuKey = "popup_button_3_sku";
		protected const string Button3NonRenewingDaysKey = "popup_button_3_nonrenewing_days";

		/// <summary>
		/// BuildAction compares these strings with context["template"] using an exact,
		/// case-sensitive match, and any other value becomes White.
		/// </summary>
		public const string TemplatePurple = "purple";
		public const string TemplateWhite = "white";
		public const string TemplateOrange = "orange";
		public const string TemplateOrangeGooglePlay = "orangegoogleplay";
		public const string TemplateOrangeFortumo = "orangefortumo";
		
		protected SubscriptionPopupTemplate _template;
		
		// General popup content
		protected string _title;
		protected string _subtitle;
		protected string _restoreButtonText;
		
		// Buttons' content
		protected Button _button1;
		protected Button _button2;
		protected Button _button3;

		// Subscription Actions
		protected SubscriptionAction _subscriptionAction01;
		protected SubscriptionAction _subscriptionAction02;
		protected SubscriptionAction _subscriptionAction03;
		
		/// <summary>
		/// Holds a button's display strings and sku. Its IsValid checks only the sku, through
		/// PriceUtils.
		/// </summary>
		public class Button
		{
			private string _text;
			private string _price;
			private string _slashedPrice;
			private string _sku;
			
			public Button(string text, string price, string slicedPrice, string sku)
			{
				_text = text;
				_price = price;
				_slashedPrice = slicedPrice;
				_sku = sku;
				Debug.Log("_text "+_text + "_price: "+_price+"_slashedPrice: "+_slashedPrice + "_sku: "+_sku);
			}
			
			public string Text { get { return _text; } }
			public string Price { get { return _price; } }
			public string SlashedPrice { get { return _slashedPrice; } }
			public string Sku { get { return _sku; } }

			public bool IsValid()
			{
				bool isInvalid = false;
				if(!PriceUtils.IsValidSku(_sku))
				{
					Debug.LogWarning("Subscription popup error: invalid button sku");
					isInvalid = true;
				}
				
				return !isInvalid;
			}
		}
		
		/// <summary>
		/// Sets only the action type. The template, texts and buttons are left to the subclass
		/// constructor, which must call SetButtons itself.
		/// </summary>
		public ShowSubscriptionPopupAction(Dictionary<string, string> context)
        {
			_type = ActionType.ShowSubscriptionPopup;
		}

		public SubscriptionPopupTemplate Template { get {return _template; } }
		public string Title { get {return _title; } }
		public string Subtitle { get { return _subtitle; } }
		public string RestoreButtonText { get { return _restoreButtonText; } }
		public Button Button1 { get { return _button1; } }
		public Button Button2 { get { return _button2; } }
		public Button Button3 { get { return _button3; } }
		public SubscriptionAction SubscriptionAction01 { get { return _subscriptionAction01; } }
		public SubscriptionAction SubscriptionAction02 { get { return _subscriptionAction02; } }
		public SubscriptionAction SubscriptionAction03 { get { return _subscriptionAction03; } }

		/// <summary>
		/// A slot is filled when its sku key exists, even if the value is empty. With an empty sku
		/// the shared context is used as is, and reading "product_sku" throws KeyNotFoundException
		/// if that key is absent. With a non-empty sku, a copy whose "product_sku" is the button
		/// sku is used. For example, popup_button_2_sku "x" gives an action whose carrier and
		/// Google skus are both "x", and the caller's dictionary is left unchanged.
		/// </summary>
		protected void SetButtons(Dictionary<string, string> context)
		{
			if(context.ContainsKey(Button1SkuKey))
			{
				string text = DictionaryUtils.GetString(context, Button1TextAKey);
				string price = DictionaryUtils.GetString(context, Button1TextBKey);
				string slashedPrice = DictionaryUtils.GetString(context, Button1CrossedPriceKey);
				string sku = DictionaryUtils.GetString(context, Button1SkuKey);
				_button1 = new Button(text, price, slashedPrice, sku);

				Dictionary<string, string> cloneContext1 = new Dictionary<string, string>();
				if(sku.Equals(string.Empty))
				{
					cloneContext1 = context;
				}
				else
				{
					cloneContext1 = cloneContextWithSku(context, Button1SkuKey);
				}
				// nativeCall is false, so running this action logs no native banner event. The
				// action is kept only if its controller exists; otherwise the slot stays null
				// while the Button remains.
				SubscriptionAction subActionButton1 = new SubscriptionAction(cloneContext1, cloneContext1["product_sku"], false);
				if(subActionButton1 != null && subActionButton1.IsValid())
				{
					_subscriptionAction01 = subActionButton1;
				}
			}
			if(context.ContainsKey(Button2SkuKey))
			{
				string text = DictionaryUtils.GetString(context, Button2TextAKey);
				string price = DictionaryUtils.GetString(context, Button2TextBKey);
				string slashedPrice = DictionaryUtils.GetString(context, Button2CrossedPriceKey);
				string sku = DictionaryUtils.GetString(context, Button2SkuKey);
				_button2 = new Button(text, price, slashedPrice, sku);

				Dictionary<string, string> cloneContext2 = new Dictionary<string, string>();
				if(sku.Equals(string.Empty))
				{
					cloneContext2 = context;
				}
				else
				{
					cloneContext2 = cloneContextWithSku(context, Button2SkuKey);
				}
				SubscriptionAction subActionButton2 = new SubscriptionAction(cloneContext2, cloneContext2["product_sku"], false);
				if(subActionButton2 != null && subActionButton2.IsValid())
				{
					_subscriptionAction02 = subActionButton2;
				}
			}
			if(context.ContainsKey(Button3SkuKey))
			{
				string text = DictionaryUtils.GetString(context, Button3TextAKey);
				string price = DictionaryUtils.GetString(context, Button3TextBKey);
				string slashedPrice = DictionaryUtils.GetString(context, Button3CrossedPriceKey);
				string sku = DictionaryUtils.GetString(context, Button3SkuKey);
				_button3 = new Button(text, price, slashedPrice, sku);


				Dictionary<string, string> cloneContext3 = new Dictionary<string, string>();
				if(sku.Equals(string.Empty))
				{
					cloneContext3 = context;
				}
				else
				{
					cloneContext3 = cloneContextWithSku(context, Button3SkuKey);
				}
				SubscriptionAction subActionButton3 = new SubscriptionAction(cloneContext3, cloneContext3["product_sku"], false);
				if(subActionButton3 != null && subActionButton3.IsValid())
				{
					_subscriptionAction03 = subActionButton3;
				}
			}
        }

        /// <summary>
        /// The popup is invalid if the title is empty, if any present button has a bad sku, if
        /// there are no buttons, or if any non-null subscription action is invalid. The ||
        /// short-circuits, so once one check fails, later buttons' IsValid is not called and their
        /// warnings are not logged.
        /// </summary>
        public override bool IsValid()
        {
			bool isInvalid = false;
			if(string.IsNullOrEmpty(_title))
			{
				Debug.LogWarning("Subscription popup error: title");
				isInvalid = true;
			}
			
			isInvalid = isInvalid || (_button1 != null ? !_button1.IsValid() : false);
			isInvalid = isInvalid || (_button2 != null ? !_button2.IsValid() : false);
			isInvalid = isInvalid || (_button3 != null ? !_button3.IsValid() : false);
			
			if (_button1 == null && _button2 == null && _button3 == null)
			{
				isInvalid = true;
			}
			SubscriptionAction[] actions = new SubscriptionAction[]{_subscriptionAction01, _subscriptionAction02, _subscriptionAction03};
			foreach(SubscriptionAction act in actions)
			{
				if(act != null && !act.IsValid()) 
				{
					isInvalid = true;
					break;
				}
			}
			
			return !isInvalid;
        }

        public override void Execute()
        {
			// An invalid popup is not shown, and only the warnings from IsValid are logged.
			if(IsValid())
			{
				// NativePopupFlow is cleared before logging so the event counts as popup flow
				// rather than native flow.
				AnalyticsManager.Instance.NativePopupFlow = false;
				AnalyticsManager.Instance.LogEvent("show_subscription_banner", MixpanelTool.BuildShowSubscriptionBannerEvent(_template.ToString(), false), AnalyticsManager.TYPE_MIXPANEL, AnalyticsManager.PRODUCT_BRAVAVO, false);
				SubscriptionManager.Instance.ShowSubscriptionPopup(this);
			}
        }


		/// <summary>
		/// Makes a shallow key-by-key copy, then sets "product_sku" with the indexer, which adds
		/// the key or overwrites it.
		/// </summary>
		private Dictionary<string,string> cloneContextWithSku(Dictionary<string, string> context, string key)
		{
			Dictionary<string,string> cloneContext = new Dictionary<string, string>();
			foreach(KeyValuePair<string,string> pair in context)
			{
				cloneContext.Add(pair.Key, pair.Value);
			}

			cloneContext["product_sku"] = context[key];
			
			return cloneContext;
		}
	}
}
