/*
 * Runs the piano game. A song button starts a countdown, the end of the countdown switches to
 * Playing, and each frame while not paused the current song advances and spawns falling notes into
 * the lanes. A note reaching its receiver pauses the song clock and every registered note.
 * Pressing the pitch of the oldest falling note removes it and resumes everything. Falling notes
 * are kept oldest first, and while each note lives its GamePaused and GameResumed are subscribed
 * to PauseSong and UnpauseSong, so every removal must unsubscribe before destroying.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class PianoHeroMusicController : MonoBehaviour {

    private enum MusicState
    {
        CountDown,
        Playing,
        Idle
    };

    public string _songEndedSound;
    public float _songVelocity = 5.0f;

    public UIToggle _idleButton;

    public PianoHeroSongButton[] _songButtons;
    public PianoButtonStructure[] _pianoButtons;

    public PianoButtonStructure[] PianoButtons
    {
        get { return _pianoButtons; }
    }

    public float SongVelocity
    {
        get { return _songVelocity; }
    }

    public CountDownAnimationController _countDownAnimationController;

    private PianoHeroSong _currentSongPlaying;

    private bool _songPaused;
    public bool SongPaused
    {
        get { return _songPaused; }
    }

    MusicState _currentState = MusicState.Idle;
    
    private List< FallingNote > _fallingNotes;

    public Action PauseSong;
    public Action UnpauseSong;

    private void Start () {

        // Hands itself to the countdown so that Number1AlphaEdned can call StartSong.
        _countDownAnimationController.PianoHeroController = this;

        _fallingNotes = new List<FallingNote>();

        foreach (PianoButtonStructure l_pianoButtonStructure in _pianoButtons)
        {
            l_pianoButtonStructure.NoteReceiver.NoteReachedBottom += NoteReachedReceiver;
            // Resuming also hides the glow of every lane.
            UnpauseSong += l_pianoButtonStructure.NoteReceiver.DeactivateNoteToBePlayed;
            l_pianoButtonStructure.PianoButton.GetComponent<PianoHeroKey>().KeyPressed += NotePlayed;
        }

        foreach (PianoHeroSongButton l_songButton in _songButtons)
        {
            l_songButton.SongPressed += NewSongPressed;
            // SpawnNextNote is assigned rather than added, so it replaces any earlier handler and
            // each song spawns through this controller.
            l_songButton.Song.SpawnNextNote = SpawnNote;

            l_songButton.GetComponent< UIToggle >().optionCanBeNone = true;
        }
	}

    public void StartSong()
    {
        _currentState = MusicState.Playing;
    }

    private void ResetPianoHero()
    {
        // OnEnable runs before Start in Unity, so the list can still be null on the first reset.
        if( _fallingNotes != null )
        {
            foreach (FallingNote l_note in _fallingNotes)
            {
                PauseSong -= l_note.GamePaused;
                UnpauseSong -= l_note.GameResumed;
                Destroy( l_note.gameObject );
            }

            _fallingNotes.Clear();
        }
        
        _songPaused = false;
        _currentState = MusicState.Idle;

        _countDownAnimationController.Reset();

        DeactivateNoteGlows();
    }

    private void DeactivateNoteGlows()
    {
        foreach (PianoButtonStructure l_pianoButtonStructure in _pianoButtons)
        {
            l_pianoButtonStructure.NoteReceiver.NoteGlow.SetActiveRecursively( false );
        }
    }

    public void OnEnable()
    {
        foreach( PianoHeroSongButton l_songButton in _songButtons )
        {
            l_songButton.GetComponent< UIToggle >().value = false;
        }

        SetPianoIdle();
    }

    public void NewSongPressed( PianoHeroSong song )
    {
        // Presses during the countdown are ignored. Pressing the song that is playing stops it,
        // and any other press clears the board and starts a new countdown. In both cases the song
        // is rewound.
        if( _currentState != MusicState.CountDown )
        {
            if( _currentState == MusicState.Playing && _currentSongPlaying == song )
            {
                SetPianoIdle();
            }
            else
            {
                ResetPianoHero();

                _currentState = MusicState.CountDown;

                _countDownAnimationController.StartCountDown();

                _currentSongPlaying = song;
            }

            song.ResetSong();
        }
    }

    public void SongFinished()
    {
        AudioManager.Instance.PlayWithDynamicAudioSource( _songEndedSound );

        SetPianoIdle();
    }

    private void SetPianoIdle()
    {
        Debug.Log( "piano set to idle" );

        _currentState = MusicState.Idle;

        ResetPianoHero();
    }

    public void NotePlayed( PianoHeroNote.SongPitch notePlayed )
    {
        // Only the oldest note counts: with E then C falling, pressing C does nothing, while
        // pressing E removes E and resumes.
        if( _fallingNotes.Count > 0 &&
            _fallingNotes[ 0 ].Pitch == notePlayed )
        {
            UnregisterFallingNote();

            _songPaused = false;

            if( UnpauseSong != null )
            {
                UnpauseSong();
            }
        }
    }

    public void NoteReachedReceiver( )
    {
        _songPaused = true;

        if( PauseSong != null )
        {
            PauseSong();
        }
    }

    public void SpawnNote( PianoHeroNote.SongPitch pitch )
    {             
        // The pitch value is the lane index, from C = 0 to B = 6.
        RegisterFallingNote( _pianoButtons[ (int) pitch ].NoteGenerator.GenerateNote( this ) );
    }

    public void RegisterFallingNote( FallingNote note )
    {
        PauseSong += note.GamePaused;
        UnpauseSong += note.GameResumed;

        _fallingNotes.Add( note );
    }

    public void UnregisterFallingNote()
    {
        PauseSong -= _fallingNotes[0].GamePaused;
        UnpauseSong -= _fallingNotes[0].GameResumed;

        if( _fallingNotes[0].gameObject != null )
        {
            Destroy( _fallingNotes[0].gameObject );
        }

        _fallingNotes.RemoveAt( 0 );

        // The song finishes once no notes are left and the song has flagged its end.
        if( _fallingNotes.Count == 0 && _currentSongPlaying.SongEnded )
        {
            SongFinished();
        }
    }

    private void UpdateFSM()
    {
        switch( _currentState )
        {
            case MusicState.Idle:
                break;

            case MusicState.Playing:
                {
                    // While paused, the song clock does not advance, so no new notes spawn.
                    if( !_songPaused )
                    {
                        _currentSongPlaying.UpdateSong( Time.deltaTime );
                    }
                }
                break;

            case MusicState.CountDown:
                break;
        }
    }

    private void Update () {

        UpdateFSM();
	}
}
