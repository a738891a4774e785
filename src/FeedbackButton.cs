/*
 * On click, plays the select sound if an audio manager exists, opens a help page chosen by the
 * current content location code, and logs an analytics event.
 */
using System;
using UnityEngine;
using Syvelix.BravaVo;

public class FeedbackButton : GraphicalButton 
{

	void OnClick()
	{
       	if (AudioManager.Instance != null)
       	{
        	AudioManager.Instance.Play("Select");
        }
		
		if(LocationProvider.Instance.CurrentContentLocation.LocationCode.Equals("BR"))
		   Application.OpenURL("http://support.example/hc/pt-br");
		else
	           Application.OpenURL("http://support.example/hc/");

		AnalyticsManager.Instance.LogEvent("Help menu opened in tab",AnalyticsManager.TYPE_FLURRY,AnalyticsManager.PRODUCT_MIDALIA);
	}
}
