/*
 * A piano key that raises KeyPressed with its pitch on press down only; releases are ignored.
 */
using UnityEngine;
using System;

public class PianoHeroKey : MonoBehaviour {

    public PianoHeroNote.SongPitch _pitch;
    public PianoHeroNote.SongPitch Pitch
    {
        get { return _pitch; }
    }

    public Action<PianoHeroNote.SongPitch> KeyPressed;

    public void OnPress( bool isDown )
    {
        if( KeyPressed != null && isDown )
        {
            KeyPressed( _pitch );
        }
    }

	private void Start () {	
	}
	
	private void Update () {
	}
}
