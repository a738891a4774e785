/*
 * The user's subscription, kept in PlayerPrefs. Only SetSubscribed(true, ...) from the billing
 * callbacks makes it paid (through Google Play when googlePlay is set, else through the carrier);
 * SetSubscribed(false) and SetUnsubscribed end it. Free days (a trial) and subscription free days
 * (given by a promo code) run from the day they were added to the end of their last day, and while
 * either runs the content is open as for a subscriber. Expired: something the user had has ended.
 */
global using SubscriptionType = SubscriptionManager.SubscriptionType;
using System;
using Syvelix.BravaVo;
using UnityEngine;

public class SubscriptionManager : MonoBehaviour
{
	public enum SubscriptionType { NONE, GooglePlay, Carrier, FreeDays, SubscriptionFreeDays }

	private const string PaidKey = "SubscriptionManager.Paid";
	private const string FreeDaysEndKey = "SubscriptionManager.FreeDaysEnd";
	private const string SubscriptionFreeDaysEndKey = "SubscriptionManager.SubscriptionFreeDaysEnd";
	private const string EverSubscribedKey = "SubscriptionManager.EverSubscribed";

	private static SubscriptionManager _instance;
	private bool _ready;

	public static SubscriptionManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = (SubscriptionManager)FindObjectOfType(typeof(SubscriptionManager));
				if (_instance == null)
				{
					_instance = new GameObject("SubscriptionManager").AddComponent<SubscriptionManager>();
				}
			}
			return _instance;
		}
	}

	void Awake()
	{
		_instance = this;
		DontDestroyOnLoad(this);
		_ready = true;
	}

	public bool SubscriptionManagerReady
	{
		get { return _ready; }
	}

	public SubscriptionType CurrentSubscriptionType
	{
		get
		{
			SubscriptionType paid = (SubscriptionType)PlayerPrefs.GetInt(PaidKey, 0);
			if (paid != SubscriptionType.NONE)
			{
				return paid;
			}
			if (IsWithinSubscriptionFreeDays())
			{
				return SubscriptionType.SubscriptionFreeDays;
			}
			return IsWithinFreeDays() ? SubscriptionType.FreeDays : SubscriptionType.NONE;
		}
	}

	public bool Subscribed
	{
		get { return CurrentSubscriptionType != SubscriptionType.NONE; }
	}

	public bool SubscriptionExpired
	{
		get { return !Subscribed && PlayerPrefs.GetInt(EverSubscribedKey, 0) == 1; }
	}

	public void SetSubscribed(bool subscribed, bool googlePlay = false)
	{
		PlayerPrefs.SetInt(PaidKey, (int)(!subscribed ? SubscriptionType.NONE : googlePlay ? SubscriptionType.GooglePlay : SubscriptionType.Carrier));
		if (subscribed)
		{
			PlayerPrefs.SetInt(EverSubscribedKey, 1);
		}
		PlayerPrefs.Save();
	}

	public void SetUnsubscribed()
	{
		SetSubscribed(false);
	}

	public void AddFreeDays(int days)
	{
		AddDays(FreeDaysEndKey, days);
	}

	public void AddSubscriptionFreeDays(int days)
	{
		AddDays(SubscriptionFreeDaysEndKey, days);
	}

	public static bool IsWithinFreeDays()
	{
		return DateTime.Now.Ticks < End(FreeDaysEndKey);
	}

	public static bool IsWithinSubscriptionFreeDays()
	{
		return DateTime.Now.Ticks < End(SubscriptionFreeDaysEndKey);
	}

	// A paying subscriber is not offered a subscription again.
	public void ShowSubscriptionPopup(ShowSubscriptionPopupAction action)
	{
		if (PlayerPrefs.GetInt(PaidKey, 0) == 0)
		{
			WindowsManager.Instance.ShowSubscriptionPopup(action);
		}
	}

	// Days counted from today; an end already later is kept.
	private static void AddDays(string key, int days)
	{
		long end = DateTime.Today.AddDays(days).Ticks;
		if (end > End(key))
		{
			PlayerPrefs.SetString(key, end.ToString());
		}
		PlayerPrefs.SetInt(EverSubscribedKey, 1);
		PlayerPrefs.Save();
	}

	private static long End(string key)
	{
		long ticks;
		long.TryParse(PlayerPrefs.GetString(key, string.Empty), out ticks);
		return ticks;
	}
}
