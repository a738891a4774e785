/*
 * Logs a debug message when this graphical button is clicked.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class RepeatButton : GraphicalButton {
 
	void OnClick()
 	{
 		Debug.Log("You clicked RepeatButton");
 	}
}
