using UnityEngine;

public class ParticleEmissionsManager : MonoBehaviour {

	public ParticleSystem[] _particlesToEmit;

	
	public float _initialDelay = 5.0f;
	public float _timeInBetweenEmissions = 3.0f;
	
	public bool _resetEachRound;
	
	private int _currentEmittingIndice = 0;
	private float _currentDelay = 0;
	private float _currentTimeInBetweenEmissions = 0;
	
	public string _soundToPlayOnEmission;
	
	
	private bool _emiting;

	// Use this for initialization
	void OnEnable () {
	
		Reset();
	}
	
	void Reset()
	{
		// Reseto o estado do controller
		_emiting = false;
		
		// Seto o delay
		_currentDelay = _initialDelay;
		_currentTimeInBetweenEmissions = _timeInBetweenEmissions;
	}
	
	void Start () {
	}

	void Update () {

		if(Input.anyKeyDown)
		{
			Reset();	
		}
		
		
		
		if(_currentEmittingIndice < _particlesToEmit.Length)
		{
			// Controle de estados do controller de emissoes
			if(!_emiting)
			{
				// Diminuo o tempo da contagem regressiva inicial		
				_currentDelay -= Time.deltaTime;
				
				// Se ja esgotou o tempo
				if(_currentDelay <= 0)
				{
					_emiting = true;	
				}
			}
			else
			{
				_currentTimeInBetweenEmissions -= Time.deltaTime;
				
				
				if(_currentTimeInBetweenEmissions <= 0 )
				{
					_currentTimeInBetweenEmissions = _timeInBetweenEmissions;
					
					_particlesToEmit[_currentEmittingIndice].Emit(10);
					
					_currentEmittingIndice ++;
					
					_currentEmittingIndice %= _particlesToEmit.Length;
					if(_currentEmittingIndice == 0 && _resetEachRound)
					{
						Reset();
					}

					AudioManager.Instance.PlayWithDynamicAudioSource(_soundToPlayOnEmission);
				}
			}
		}
	}
}
