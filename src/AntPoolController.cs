/*
 * Keeps a fixed set of ants as a pool. Init wires each ant's escape callback and computes eight
 * spawn points. StartSpawning marks the first N ants as available and starts a loop that, at
 * random intervals, moves one ant from available to active and spawns it at a random point. An
 * escaped ant goes back to the end of the available list and is deactivated, and FadeOutAllAnts
 * stops the loop and fades out the active ones.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AntPoolController : MonoBehaviour {

    public AntController[] _ants;
	public float _spawnTimeFrom = 3.0f;
	public float _spawnTimeTo = 7.0f;
    
    private List<AntController> _availableAnts = new List<AntController>();
    private List<AntController> _activeAnts = new List<AntController>();
    private Vector2[] _spawnPoints = new Vector2[8];

	public void Init()
	{
		// Width and Height are set in the ant's Awake, so ant 0 must already be awake when Init
		// runs.
		float spriteWidth = _ants[0].Width; 
		float spriteHeight = _ants[0].Height;
		
		float cameraLimitTop = Camera.main.transform.position.y + 1;
		float cameraLimitBottom = Camera.main.transform.position.y - 1;
		
		float cameraLimitRight = Camera.main.transform.position.x + Camera.main.aspect;
		float cameraLimitLeft = Camera.main.transform.position.x - Camera.main.aspect;
		
		// Each spawn point sits 1.5 half-sizes inside an edge. Four are near the top and bottom at
		// a quarter of the side limit, and four are near the sides at a quarter of the top or
		// bottom limit. With the camera at the origin, aspect 1.5 and sprite height 0.2, point 0
		// is (0.375, 0.85).
		_spawnPoints[0].y = cameraLimitTop - 1.5f * (spriteHeight  / 2);
		_spawnPoints[0].x = cameraLimitRight / 4;
		
		_spawnPoints[1].y = cameraLimitTop - 1.5f * (spriteHeight / 2);
		_spawnPoints[1].x = cameraLimitLeft / 4;

		_spawnPoints[2].y = cameraLimitBottom + 1.5f * (spriteHeight / 2);
		_spawnPoints[2].x = cameraLimitRight / 4;
		
		_spawnPoints[3].y = cameraLimitBottom + 1.5f * (spriteHeight / 2);
		_spawnPoints[3].x = cameraLimitLeft / 4;

		_spawnPoints[4].y = cameraLimitTop / 4;
		_spawnPoints[4].x = cameraLimitRight - 1.5f * (spriteWidth  / 2);
		
		_spawnPoints[5].y = cameraLimitBottom / 4;
		_spawnPoints[5].x = cameraLimitRight - 1.5f * (spriteWidth / 2);
		
		_spawnPoints[6].y = cameraLimitTop / 4;
		_spawnPoints[6].x = cameraLimitLeft + 1.5f * (spriteWidth / 2);
		
		_spawnPoints[7].y = cameraLimitBottom / 4;
		_spawnPoints[7].x = cameraLimitLeft + 1.5f * (spriteWidth / 2);

		foreach (AntController ant in _ants)
		{
			ant.OnEscape = this.Escaped;
			ant.gameObject.SetActive(false);
		}
	}

	private IEnumerator Spawn()
	{
		while (true)
		{
			// Waits a random time in [from, to] seconds before each attempt; when no ant is
			// available, that attempt does nothing.
			float randTime = UnityEngine.Random.Range(_spawnTimeFrom, _spawnTimeTo);
			yield return new WaitForSeconds(randTime);

			if (_availableAnts.Count > 0)
			{
				// Takes the head of the list, so ants are reused in the order they escaped.
				AntController ant = _availableAnts[0];
				_availableAnts.Remove(ant);
				_activeAnts.Add(ant);

				int index = UnityEngine.Random.Range(0, _spawnPoints.Length);

				ant.gameObject.SetActive(true);
				StartCoroutine(ant.Spawn(_spawnPoints[index]));
			}
		}
	}

	private void Escaped(AntController ant)
	{
		_activeAnts.Remove(ant);
		_availableAnts.Add(ant);
        ant.gameObject.SetActive(false);
	}


	
	
	public void FadeOutAllAnts()
	{
		StopAllCoroutines();

		foreach(AntController ant in _activeAnts)
		{
			ant.Stop();
			StartCoroutine(ant.FadeOut());
		}
		
		// With both lists cleared, nothing spawns until StartSpawning refills them.
		_availableAnts.Clear();
		_activeAnts.Clear();
	}
	
	public void StartSpawning(int numberOfAnts)
	{
		StopAllCoroutines();
		_availableAnts.Clear();
		_activeAnts.Clear();
		
		// numberOfAnts must not exceed _ants.Length; the first N ants are the ones used.
		for(int i = 0; i < numberOfAnts; i++)
		{
			_availableAnts.Add(_ants[i]);
		}
		
		StartCoroutine(Spawn());
	}
	
	private void OnDisable()
	{
		StopAllCoroutines();
	}
}
