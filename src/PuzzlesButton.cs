/*
 * Hub button for one puzzle: a non-free puzzle is locked when the user is not subscribed, which
 * shows a lock sprite and sends clicks to the scenario manager instead of firing GoToMinigame.
 */
using UnityEngine;
using System;

public class PuzzlesButton : MonoBehaviour {

    public bool _free;
    public UISprite _lockSprite;

    private bool _locked;

    public bool Free
    {
        get { return _free; }
    }

    public System.Action GoToMinigame;

    void Awake()
    {
        // Evaluated once in Awake, so a later subscription change does not update it.
        _locked = _free? false : !SubscriptionManager.Instance.Subscribed;
    }

    void OnEnable()
    {
        _lockSprite.gameObject.SetActive(_locked);
    }

	void OnClick () {
        if (_locked)
            ScenarioManager.Instance.HandleOnClickLockedPuzzle();
        else
        {

            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.Play("Select");
            }

            Extensions.Fire(GoToMinigame);
        }
	}
}
