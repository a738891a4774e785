/*
 * Loops one background comet: it waits five seconds, then crosses the screen in a straight line
 * over twenty seconds while blinking, then resets and repeats. Update chooses the phase from two
 * elapsed-time counters. GenerateRoute fixes the endpoints once per cycle, and StartAgain clears
 * the counters and flags.
 */
using UnityEngine;
using System;

public class ConnectDotsBackgroundCometsController : MonoBehaviour
{
	public ConnectDotsComet _comet;
	
	private float _startTime = 5;
	private float _duration = 20;
	private float _currentStartTime;
	private float _currentDurationTime;
	private System.Random _random = new System.Random();
	
	private float _x1;
	private float _x2;
	private float _x3;
	private float _y1;
	private float _y2;
	private float _y3;
	private bool _routeGenerated;
	private bool _alphaUp = true;
	private float _currentAlpha = 1;
	
	private void Update()
	{
		if(_currentStartTime < _startTime)
		{
			_currentStartTime += Time.deltaTime;
		}
		else if(_currentDurationTime < _duration)
		{
			if(!_routeGenerated)
			{
				GenerateRoute();
			}
			TransformAndChangeAlpha();
			_currentDurationTime += Time.deltaTime;
		}
		else
		{
			StartAgain();
		}		
	}
	
	private void GenerateRoute()
	{
		// Next(-40,41) yields -40..40, so the start x is -4.0 to 4.0; a start at 2.5 forces an end
		// x in -4.0..-0.1.
		_x1 = _random.Next(-40, 41)/10f;
		_y1 = 1.5f;
		
		if(_x1 >= 0)
			_x2 = _random.Next(-40, 0)/10f;
		else
			_x2 = _random.Next(0, 41)/10f;
		
		_y2 = -1.5f;
		_routeGenerated = true;
		_comet.transform.rotation = Quaternion.FromToRotation(new Vector3(1,0,0), new Vector3(_x1 - _x2, _y1 - _y2, 0));
	}
	
	private void TransformAndChangeAlpha()
	{
		// Both branches give x1 + (x2 - x1) * elapsed / duration, so the comet reaches x2 as the
		// duration ends.
		if(_x2 > _x1)
			_x3 = _x1 + (((_x2 - _x1)/_duration)*_currentDurationTime);
		else
			_x3 = _x1 - (((_x1 - _x2)/_duration)*_currentDurationTime);
		
		_y3 = _y1 - (((_y1 - _y2)/_duration)*_currentDurationTime);
		
		_comet.transform.position = new Vector3(_x3, _y3, 2.3f);
		
		if(_alphaUp == true && _currentAlpha >= 1)
			_alphaUp = false;
		else if(_alphaUp == false && _currentAlpha <= 0)
			_alphaUp = true;
		
		// Alpha moves 0.025 per frame and reverses on reaching 1 or 0, so one fade takes about 40
		// frames.
		if(_alphaUp == true)
		{
			_currentAlpha += 0.025f;
		}
		else
		{
			_currentAlpha -= 0.025f;
		}
		
		_comet.CommetSprite.color = new Color(_comet.CommetSprite.color.r, _comet.CommetSprite.color.g, _comet.CommetSprite.color.b, _currentAlpha);
	}
	
	private void StartAgain()
	{
		_comet.transform.position = new Vector3(0, 1.5f, 2.3f);
		_comet.transform.Rotate(new Vector3(0,0,0));
		_currentStartTime = 0;
		_currentDurationTime = 0;
		_alphaUp = true;
		_currentAlpha = 1;
		_comet.CommetSprite.color = new Color(_comet.CommetSprite.color.r, _comet.CommetSprite.color.g, _comet.CommetSprite.color.b, 1f);
		_routeGenerated = false;
	}
}
