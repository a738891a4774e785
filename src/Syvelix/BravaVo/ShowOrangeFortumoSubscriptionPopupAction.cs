/*
 * Fortumo-flavoured orange popup: reads only the title and the restore-button text, then the
 * buttons. Subtitle is never assigned and stays null.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Syvelix.BravaVo
{
	public class ShowOrangeFortumoSubscriptionPopupAction : ShowSubscriptionPopupAction
	{
		public ShowOrangeFortumoSubscriptionPopupAction(Dictionary<string, string> context) : base(context)
		{
			_template = SubscriptionPopupTemplate.OrangeFortumo;
			SetTexts(context);
			SetButtons(context);
		}
		
		private void SetTexts(Dictionary<string, string> context)
		{
			_title = DictionaryUtils.GetString(context, PopupTitleKey);
			_restoreButtonText = DictionaryUtils.GetString(context, OptionTextKey);
		}
	}
}
