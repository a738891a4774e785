/*
 * A ScriptableObject holding a layer GameObject and an integer depth, each exposed through a
 * read-only property.
 */
using UnityEngine;

public class WorldLayer : ScriptableObject {

	public GameObject _layerObject;
	
	public GameObject LayerObject {
		get {return _layerObject;}
	}
	
	public int _depth;
	
	public int Depth {
		get{return _depth;}
	}
	
	void Start () {
	
	}
	
	void Update () {
	
	}
}
