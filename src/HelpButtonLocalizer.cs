/*
 * At start, destroys the assigned PT button object, if any, and clears its reference.
 */
using UnityEngine;

public class HelpButtonLocalizer : MonoBehaviour
{
    public GameObject _midaLiaESButton;
	public GameObject _midaLiaPTButton;
    
	private void Start()
	{
		if(_midaLiaPTButton != null)
		{
			Destroy(_midaLiaPTButton);
			_midaLiaPTButton = null;	
		} 
    }
}
