/*
 * Exposes a window's holder object and lets callers switch off its collider.
 */
using UnityEngine;

public class WindowWrapper : MonoBehaviour {
	public Collider _collider;
	public GameObject _windowHolder;

	public GameObject WindowHolder{
		get{
			return _windowHolder;
		}
	}

	public void DisableColider(){
		_collider.enabled = false;
	}

}
