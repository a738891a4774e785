/*
 * Holds the per-round setup of the shadows minigame: which toys are in play, where the toys and
 * their shadows sit, and how many shadows show at once. InitializePlayableToys must run before
 * InitializePlayableShadows, because the shadows are taken from the chosen toys. Shadows are
 * revealed in toy order. The first few are placed at the start, and each PopNextShadow brings the
 * next one into the slot that the given shadow held. IncreaseLevel raises the counts for the next
 * round, and AllToysSaved reports when the saved counter reaches the toy count.
 */
using UnityEngine;
using System;
using Syvelix.BravaVo;

public class ShadowsGameLevelController : MonoBehaviour
{
	public Transform[] _toyPositions;
	public ShadowPositionsStructure[] _shadowPositions;

	/// <summary>
	/// Sized 10, the highest toy count that IncreaseLevel reaches.
	/// </summary>
	private Toy[] _playableToys = new Toy[10];
	private Shadow[] _playableShadows = new Shadow[10];

	private int _numberOfPlayableToys = 3;
	private int _numberOfPlayableShadows = 1;

	private int _toysSaved;
	public int _outOfBoxDepth = 6;
	public int _inBoxDepth = 3;

	private int _shadowsPopped;

	public Toy[] PlayableToys
	{
		get { return _playableToys; }
	}

	public Shadow[] PlayableShadows
	{
		get { return _playableShadows; }
	}

	public int NumberOfPlayableToys
	{
		get { return _numberOfPlayableToys; }
	}
	
	public int NumberOfPlayableShadows
	{
		get { return _numberOfPlayableShadows; }
	}

	public void InitializePlayableToys(Toy[] toyList)
	{
		_toysSaved = 0;
		
		_toyPositions = ArrayUtils.Shuffle(_toyPositions);
		toyList = ArrayUtils.Shuffle(toyList);
		
		for (int i = 0; i < _numberOfPlayableToys; i++)
		{
			_playableToys[i] = toyList[i];
			// Positions are shuffled as well, so slot i pairs a random toy with a random spot.
			_playableToys[i].PlayablePosition = new Vector3(_toyPositions[i].localPosition.x, _toyPositions[i].localPosition.y, _toyPositions[i].localPosition.z);
			_playableToys[i].Depth = _outOfBoxDepth;
		}
	}

	public void InitializePlayableShadows()
	{
		_shadowsPopped = 0;

		for (int i = 0; i < _numberOfPlayableToys; i++)
		{
			_playableShadows[i] = _playableToys[i].Shadow;
		}

		for (int i = 0; i < _numberOfPlayableShadows; i++)
		{
			// The layout comes from the shadow count: entry count-1 of _shadowPositions holds the
			// spots for that many shadows.
			_playableShadows[i].PlayablePosition = _shadowPositions[_numberOfPlayableShadows - 1].ShadowPositions[i].localPosition;
			_playableShadows[i].Index = i;
			_shadowsPopped++;
		}
	}

	public void IncreaseLevel()
	{
		// Toy counts step 3, 5, 7, 8, 9, 10 while shadow counts step 1, 2, 2, 3, 3, 3; at 10 toys
		// nothing changes.
		if (_numberOfPlayableToys == 3)
		{
			_numberOfPlayableToys = 5;
			_numberOfPlayableShadows = 2;
		}
		else if (_numberOfPlayableToys == 5)
		{
			_numberOfPlayableToys = 7;
			_numberOfPlayableShadows = 2;
		}
		else if (_numberOfPlayableToys == 7)
		{
			_numberOfPlayableToys = 8;
			_numberOfPlayableShadows = 3;
		}
		else if (_numberOfPlayableToys == 8)
		{
			_numberOfPlayableToys = 9;
			_numberOfPlayableShadows = 3;
		}
		else if (_numberOfPlayableToys == 9)
		{
			_numberOfPlayableToys = 10;
			_numberOfPlayableShadows = 3;
		}

	}

	public bool AllToysSaved()
	{
		return _toysSaved >= _numberOfPlayableToys;
	}

	public void IncrementToysSaved()
	{
		_toysSaved++;
	}

	public bool HasNextShadow()
	{
		return _shadowsPopped < _numberOfPlayableToys;
	}

	public void PopNextShadow(Shadow shadow)
	{
		_playableShadows[_shadowsPopped].PlayablePosition = _shadowPositions[_numberOfPlayableShadows - 1].ShadowPositions[shadow.Index].localPosition;
		_playableShadows[_shadowsPopped].Index = shadow.Index;
		_playableShadows[_shadowsPopped].StartAnimation(ShadowAnimator.AnimatorState.EnteringInGame);
		_shadowsPopped++;
	}

	public bool ShadowMismatched(Toy toy)
	{
		bool shadowMismatched = false;

		// Checks every ready shadow, not only the toy's own, and stops testing after the first
		// hit. The z value is set to the shadow's own depth, so only x and y decide containment.
		for (int i = 0; i < _playableShadows.Length; i ++)
		{
			if (shadowMismatched == false && _playableShadows[i] != null)
			{
				if (_playableShadows[i].State == Shadow.ShadowState.Ready)
				{
					Bounds shadowBounds = _playableShadows[i].GetComponent<BoxCollider>().bounds;
					shadowMismatched = shadowBounds.Contains(new Vector3(toy.gameObject.transform.position.x, toy.gameObject.transform.position.y,
											_playableShadows[i].transform.position.z));
				}
			}
		}
		return shadowMismatched;
	}
}
