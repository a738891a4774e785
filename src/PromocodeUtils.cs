/*
 * Promo codes are three groups of three letters or digits, ABC-DEF-GHI (the dashes optional).
 * RedeemCode asks the promo service, which answers with the days the code gives
 * (PromocodePropertiesv2); they are added through SubscriptionManager, the loading popup is hidden
 * and the outcome shown. A refusal, an error or an answer that gives no days grants nothing.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using Syvelix.BravaVo;

public static class PromocodeUtils
{
	private const string RedeemUrl = "http://promo.example/api/1.0/promocodes/redeem?code=";

	private static readonly Regex CodeForm = new Regex("^[A-Za-z0-9]{3}-?[A-Za-z0-9]{3}-?[A-Za-z0-9]{3}$");

	public static bool IsValid(string code)
	{
		return code != null && CodeForm.IsMatch(code);
	}

	public static void RedeemCode(string code)
	{
		WindowsManager.Instance.StartCoroutine(Redeem(code.Replace("-", string.Empty).ToUpperInvariant()));
	}

	private static IEnumerator Redeem(string code)
	{
		HTTPDownloader downloader = new HTTPDownloader(RedeemUrl + Uri.EscapeDataString(code));
		yield return WindowsManager.Instance.StartCoroutine(downloader.Download(null, 1.0f));

		PromocodePropertiesv2 properties = downloader.DownloadState == HTTPDownloader.State.Done && downloader.Bytes != null
			? PromocodePropertiesv2.FromJson(IOUtils.DecompressJsonIfNeeded(downloader.Bytes))
			: new PromocodePropertiesv2();

		WindowsManager.Instance.HideLoadingPopup();

		if (properties.IsValid())
		{
			if (properties.trial_days > 0)
			{
				SubscriptionManager.Instance.AddFreeDays(properties.trial_days);
			}
			if (properties.subscription_days > 0)
			{
				SubscriptionManager.Instance.AddSubscriptionFreeDays(properties.subscription_days);
			}
			WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeSuccessTitle", "PromocodeSuccessMsg", "OK", null);
		}
		else if (!PlatformUtils.IsConnected())
		{
			WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeErrorTitle", "InternetNotFoundKey", "OK", null);
		}
		else
		{
			WindowsManager.Instance.ShowAlertPopupOneButton("PromocodeInvalidCodeTitle", "PromocodeInvalidCodeMsg", "OK", null);
		}
	}
}
