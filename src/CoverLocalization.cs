using UnityEngine;

public class CoverLocalization : MonoBehaviour
{
	#region Inspector Fields
	private const string CoverTitleID = "ColoringBookTitleKey";
	public UILabel _coverTitle = null;
	#endregion

	// Use this for initialization
	void Start ()
	{
		_coverTitle.text = LocationProvider.Instance.GetString(CoverTitleID);
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
}
