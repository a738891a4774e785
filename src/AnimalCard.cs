/*
 * Holds an animal name and a photo index from 1 to 5, randomly chosen on wake, and passes each
 * click to the ShowRealCard callback the controller assigns.
 */
using UnityEngine;
using System;

public class AnimalCard : MonoBehaviour
{
    public string _animalName;
    private int _currentIdx;

    public Action<AnimalCard> ShowRealCard;

    public string AnimalName
    {
        get { return _animalName; }
    }

    public int CurrentIdx
    {
        get { return _currentIdx; }
    }

    private void Awake()
    {
        // Integer Random.Range excludes its upper bound, so this yields 1 through 5.
        _currentIdx = UnityEngine.Random.Range(1, 6);
    }

    private void OnClick()
    {
        ShowRealCard(this);
    }

    public void IncrementCurrentIdx()
    {
        _currentIdx += 1;
        // Wraps 5 back to 1, keeping the index in the same 1 to 5 range Awake uses.
        if (_currentIdx > 5)
        {
            _currentIdx = 1;
        }
    }
}
