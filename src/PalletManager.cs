using UnityEngine;

public class PalletManager : MonoBehaviour
{
	private Color _currentColor = Color.white;
	public Color CurrentColor
	{
		get { return _currentColor; }
		set { _currentColor = value; }
	}

	public void ColorChanged(Color newColor)
	{
		_currentColor = newColor;
	}
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
