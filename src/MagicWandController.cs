/*
 * Recolors the current page with a random palette on click, with a sound and three particle
 * bursts; BookController's DrawingColorManagerChanged keeps the target page current through
 * ColorPickerChanged.
 */
using UnityEngine;
using System.Collections;

public class MagicWandController : MonoBehaviour
{
	#region Inspector attributes
	private DrawingColorManager _currentColorPickerOfUITexture = null;
	public ParticleSystem _particles = null;
	public string _wandSound = "";
	#endregion

	#region Properties
	public DrawingColorManager CurrentColorPickerOfUITexture
	{
		get { return _currentColorPickerOfUITexture; }
		set { _currentColorPickerOfUITexture = value; }
	}
	#endregion	
	// Use this for initialization
	void Start ()
	{
	}

	public void OnClick()
	{
		Debug.Log(_currentColorPickerOfUITexture);
		// Until a page has been reported the wand does nothing.
		if ( _currentColorPickerOfUITexture != null )
		{
			_currentColorPickerOfUITexture.SetRandomColors();
			StartCoroutine(EmitParticles());

			AudioManager.Instance.PlayWithDynamicAudioSource(_wandSound);
		}
	}

	private IEnumerator EmitParticles()
	{
		// Three bursts of 8 particles, 0.3 s apart, give 24 particles over 0.6 s.
		_particles.Emit(8);

		yield return new WaitForSeconds(0.3f);
		
		_particles.Emit(8);

		yield return new WaitForSeconds(0.3f);
		
		_particles.Emit(8);
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

	public void ColorPickerChanged(DrawingColorManager picker)
	{
		_currentColorPickerOfUITexture = picker;
	}
}
