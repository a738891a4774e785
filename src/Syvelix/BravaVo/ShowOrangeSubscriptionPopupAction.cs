/*
 * Plain orange popup: reads title, subtitle and restore-button text, then builds the buttons
 * through SetButtons in the base class.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowOrangeSubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		public ShowOrangeSubscriptionPopupAction(Dictionary<string, string> context) : base(context)
		{
			_template = SubscriptionPopupTemplate.Orange;
			SetTexts(context);
			SetButtons(context);
		}
		
		private void SetTexts(Dictionary<string, string> context)
		{
			_title = DictionaryUtils.GetString(context, PopupTitleKey);
			_subtitle = DictionaryUtils.GetString(context, PopupSubtitleKey);
			_restoreButtonText = DictionaryUtils.GetString(context, OptionTextKey);
		}
	}
}
