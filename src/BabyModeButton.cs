/*
 * Logs a debug message when this graphical button is clicked.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class BabyModeButton : GraphicalButton {

	void OnClick()
	{
		Debug.Log("You clicked BabyModeButton");
	}
}
