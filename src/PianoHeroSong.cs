/*
 * A song asset that turns a list of timed notes into spawn events as the caller feeds it elapsed
 * time.
 */
using UnityEngine;
using System;

public class PianoHeroSong : ScriptableObject {

    public string SongName; 
    public PianoHeroNote[] _notes;

    private bool _songEnded;
    public bool SongEnded
    {
        get { return _songEnded; }
    }

    public Action< PianoHeroNote.SongPitch > SpawnNextNote;

    private float _songTime;
    private float _nextSongTime;

    private int _songNoteIndice;

    public void ResetSong()
    {
        _songEnded = false;

        _songNoteIndice = 0;

        _songTime = 0;

        // Needs at least one note; an empty list throws here.
        _nextSongTime = _notes[ _songNoteIndice ].NoteTime;
    }
    
    public void UpdateSong( float timePassed )
    {
        _songTime += timePassed;

        if( _songNoteIndice < _notes.Length )
        {
            // At most one note spawns per call, and only once the clock is strictly past the
            // note's time: note times 1.0, 0.5 and 0.5 spawn after 1.0, 1.5 and 2.0 s.
            if( _songTime > _nextSongTime )
            {
                if( SpawnNextNote != null )
                {
                    SpawnNextNote( _notes[ _songNoteIndice ].Pitch );
                }

                ++_songNoteIndice;

                if( _songNoteIndice < _notes.Length )
                {
                    _nextSongTime += _notes[ _songNoteIndice ].NoteTime;
                }
            }
        }
        else
        {
            // SongEnded is set on the first call after the last note has spawned.
            _songEnded = true;
        }
    }
}
