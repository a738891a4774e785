/*
 * Runs a data-use consent step as a coroutine: a caller starts ShowDataUsePopup, waits for it to
 * end, then reads DataUseAgreed. The popup is skipped and counted as agreement when a stored
 * agreement flag is set or the device is on Wi-Fi. Otherwise the popup's two callbacks set the
 * shared flags that end the per-frame wait.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class DataUseHelper
{
	public enum DataUseLocation
	{
		Intro,
		DownloadVideo,
		None
	}

	bool _dataUsePopupClosed = false;
	bool _dataUseAgreed = false;
	public bool DataUseAgreed
	{
		get {
			return _dataUseAgreed;
		}
	}

	void DataUseAgreedHandler()
	{
		_dataUsePopupClosed = true;
		_dataUseAgreed = true;
		Debug.Log("_dataUseAgreed: " + _dataUseAgreed);
	}

	public void DataUseDisagreedHandler()
	{
		_dataUsePopupClosed = true;
		_dataUseAgreed = false;
	}

	public IEnumerator ShowDataUsePopup(DataUseLocation location)
	{
		_dataUsePopupClosed = false;
		_dataUseAgreed = false;

		if( NeedToHide(location) ) 
		{
			_dataUsePopupClosed = true;
			_dataUseAgreed = true;
			Debug.Log("_dataUseAgreed: " + _dataUseAgreed);
			yield break;
		}

		WindowsManager.Instance.ShowDataUseTextPopup(new System.Action(DataUseAgreedHandler), new System.Action(DataUseDisagreedHandler), location);

		while (!_dataUsePopupClosed)
		{
			yield return null;
		}
	}

	private bool NeedToHide(DataUseLocation location)
	{
		// Intro has its own stored flag, while DownloadVideo and None share the other key.
		string key = location == DataUseLocation.Intro ? "DataUseTextAgreedIntro" : "DataUseTextAgreed";

		if ((PlayerPrefs.GetInt(key, 0) != 0 || PlatformUtils.IsConnectedViaWifi()))
		{
			return true;
		}

		return false;
	}
}
