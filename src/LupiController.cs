/*
 * Drives Lupi's idle behaviour. Once the world has started, every 5 to 7 seconds it plays a random
 * look, blink or sound. A click, when PortabilityConstraints allows, triggers the whistle
 * animation and sound and logs an analytics event.
 */
using System;
using Syvelix.BravaVo;
using UnityEngine;

public class LupiController : MonoBehaviour
{
	private const string WhistleAnimationName = "Whistle";
	private const string LookingAnimationName = "Look";
	private const string BlinkAnimationName = "Blink";
	
	private const int MinActionTime = 5000;
	private const int MaxActionTime = 7000;
		
	/// <summary>
	/// Starts at DateTime.MinValue, so the first action fires on the first Update after the world
	/// starts.
	/// </summary>
	private DateTime _nextActionExecutionTime;
	private Animator _spriteAnimator;

	void Start()
	{
		_spriteAnimator = GetComponent<Animator>();
	}
	
	void Update()
	{
		if (System.DateTime.Now > _nextActionExecutionTime && WorldManager.WorldStarted())
		{
			PlayRandomAction();
			// Integer Random.Range excludes its maximum, so the delay is 5000 to 6999 ms of
			// wall-clock time.
			_nextActionExecutionTime = DateTime.Now.AddMilliseconds(UnityEngine.Random.Range(MinActionTime, MaxActionTime));
		}
	}
		
	private void Animate()
	{
		_spriteAnimator.SetTrigger(WhistleAnimationName);
		if (AudioManager.Instance != null)
        {
           AudioManager.Instance.Play("LupiWhistle");
        }
		
		AnalyticsManager.Instance.LogEvent("Train whistle clicked",AnalyticsManager.TYPE_FLURRY,AnalyticsManager.PRODUCT_MIDALIA);
	}

	void OnClick()
	{
		if (PortabilityConstraints.CanIExecuteWhistle())
		{
			Animate();
		}
	}
	
	private void PlayRandomAction()
	{
		// This gives 1 to 4: a look with sound one time in four, a blink two in four, and a sound
		// alone one in four.
		var rand = UnityEngine.Random.Range(1, 5);
		switch (rand)
		{
			case 1:
				_spriteAnimator.SetTrigger(LookingAnimationName);
	            if (AudioManager.Instance != null)
	            {
	               AudioManager.Instance.Play("LupiHumm");
	            }
				break;
			case 2:
			case 3:
				_spriteAnimator.SetTrigger(BlinkAnimationName);
				break;
			case 4:
				if (AudioManager.Instance != null)
	            {
	               AudioManager.Instance.Play("LupiAham");
	            }
				break;
		}
	}
}
