/*
 * Tracks whether the local clock is in night hours and tells registered listeners when that
 * changes. The state and the listener list are static, so listeners register without a reference
 * to the component. Registering calls the matching handler at once, and Update polls the clock
 * every frame, notifying every listener on a flip.
 */
using UnityEngine;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class DayCycleManager : MonoBehaviour
{
	private const int NightBeginsAt = 19;
	private const int DayBeginsAt = 6;

	private static bool _cachedIsNight = false;
	
	private static bool _lauchedIsNight = false;
	
	public static bool CachedIsNight
	{
		get { return _cachedIsNight; }
	}
	
	private static List<IDayCycleListener> _dayCycleListeners = new List<IDayCycleListener>();

	void Awake()
	{
		_cachedIsNight = IsNight();
		_lauchedIsNight = _cachedIsNight;
		DontDestroyOnLoad(this);
	}

	void OnEnable()
	{
		// Restoring the launch value means a day/night change since launch shows up as a flip on
		// the next Update, so listeners are told again.
		_cachedIsNight = _lauchedIsNight;
	}
	
	private void OnDestroy()
	{
		_dayCycleListeners.Clear();
	}
	
	private void Update()
	{
		CheckDayNightState();
	}
	
	private void CheckDayNightState()
	{
		if (_cachedIsNight != IsNight())
		{
			_cachedIsNight = IsNight();
			foreach (IDayCycleListener listener in _dayCycleListeners)
			{
				HandleTime(listener, _cachedIsNight);
			}
		}
	}
	
	private bool IsNight()
	{
		bool isNight = false;
		
		// Night runs from 19:00 to 05:59: hour 18 gives day, hours 19 and 5 give night, and hour 6
		// gives day.
		if (System.DateTime.Now.Hour >= NightBeginsAt || System.DateTime.Now.Hour < DayBeginsAt)
		{
			isNight = true;
		}
		
		return isNight;
	}
	
	public static void RegisterWorldTimeListener(IDayCycleListener listener)
	{
		_dayCycleListeners.Add(listener);
		HandleTime(listener, _cachedIsNight);
	}
	
	public static void UnregisterWorldTimeListener(IDayCycleListener listener)
	{
		_dayCycleListeners.Remove(listener);
	}
 
	private static void HandleTime(IDayCycleListener timeListener, bool isNight)
	{
		if (isNight)
		{
			timeListener.HandleNight();
		} else
		{
			timeListener.HandleDay();
		}
	}
}
