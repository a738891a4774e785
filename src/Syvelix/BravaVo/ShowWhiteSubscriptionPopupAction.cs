/*
 * White popup, also used by BuildAction as the fallback template. It reads title, subtitle, three
 * message lines and restore-button text, then builds the buttons through SetButtons in the base
 * class.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowWhiteSubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		/// <summary>
		/// These keys are the same strings the purple template reads, so one context can fill
		/// either popup.
		/// </summary>
		protected const string PopupMessage1Key = "popup_msg_1";
		protected const string PopupMessage2Key = "popup_msg_2";
		protected const string PopupMessage3Key = "popup_msg_3";
		
		protected string _message1;
		protected string _message2;
		protected string _message3;

		public ShowWhiteSubscriptionPopupAction(Dictionary<string, string> context) : base(context)
		{
			_template = SubscriptionPopupTemplate.White;
			SetTexts(context);
			SetButtons(context);
		}
		
		public string Message1 { get { return _message1; } }
		public string Message2 { get { return _message2; } }
		public string Message3 { get { return _message3; } }
		
		/// <summary>
		/// Title must end up non-empty, or IsValid in the base class rejects the popup.
		/// </summary>
		private void SetTexts(Dictionary<string, string> context)
		{
			_title = DictionaryUtils.GetString(context, PopupTitleKey);
			_subtitle = DictionaryUtils.GetString(context, PopupSubtitleKey);
			_message1 = DictionaryUtils.GetString(context, PopupMessage1Key);
			_message2 = DictionaryUtils.GetString(context, PopupMessage2Key);
			_message3 = DictionaryUtils.GetString(context, PopupMessage3Key);
			_restoreButtonText = DictionaryUtils.GetString(context, OptionTextKey);
		}
	}
}
