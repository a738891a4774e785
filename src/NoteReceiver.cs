/*
 * Sits at the bottom of a lane and catches falling notes by trigger. An object tagged PianoKey
 * that enters is deactivated, the lane's coloured glow is shown and NoteReachedBottom is raised.
 * The glow stays on until DeactivateNoteToBePlayed is called.
 */
using UnityEngine;
using System;

public class NoteReceiver : MonoBehaviour {

    public GameObject _noteGlow;
    public GameObject NoteGlow
    {
        get { return _noteGlow;}
    }

    public Color _color;
    public Action NoteReachedBottom;

	private void Start () {

        _noteGlow.GetComponent<UISprite>().color = _color;

        DeactivateNoteToBePlayed();
	}
	
	private void Update () {
	}

    private void ActivateNoteToBePlayed()
    {
        _noteGlow.gameObject.SetActiveRecursively( true );
    }

    public void DeactivateNoteToBePlayed()
    {
        _noteGlow.gameObject.SetActiveRecursively( false );
    }

    private void OnTriggerEnter( Collider other )
    {
        if( other.tag == "PianoKey" )
        {
            other.gameObject.SetActiveRecursively( false );

            ActivateNoteToBePlayed();

            if( NoteReachedBottom != null )
            {
                NoteReachedBottom();
            }
        }
    }
}
