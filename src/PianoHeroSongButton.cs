/*
 * A song button that, on click, plays its sound and raises SongPressed with its song; with no
 * subscriber, it plays nothing and raises nothing.
 */
using UnityEngine;
using System;

public class PianoHeroSongButton : MonoBehaviour {

    public PianoHeroSong _song;
    public PianoHeroSong Song
    {
        get { return _song; }
    }

    public string _buttonSound;

    public Action< PianoHeroSong > SongPressed;

    private void OnClick()
    {
        Debug.Log( "ckicked piano" );

        if( SongPressed != null )
        {
            AudioManager.Instance.PlayWithDynamicAudioSource( _buttonSound );

            SongPressed( _song );
        }
    }

	private void Start () {	
	}
	
	private void Update () {	
	}
}
