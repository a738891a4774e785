/*
 * Holds one level's dots, its image controller and a completed flag that other code reads and
 * sets; it has no behaviour of its own.
 */
using UnityEngine;

public class ConnectDotsLevel : MonoBehaviour
{
	public ConnectDotsDot[] _dots;
	public ConnectDotsImageController _connectDotsImageController;
	public bool _completed = false;

	public ConnectDotsDot[] Dots {
		get {
			return _dots;
		}
	}
	
	public ConnectDotsImageController ConnectDotsImageController {
		get {
			return _connectDotsImageController;
		}
	}

	public bool Completed {
		get {
			return _completed;
		}
		set {
			_completed = value;
		}
	}
}
