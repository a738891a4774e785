/*
 * One note of a song. Its pitch also picks the lane, and PianoHeroSong reads its time as the delay
 * after the previous note, or from song start for the first note.
 */
using UnityEngine;
using System;

[Serializable]
public class PianoHeroNote {
	
    public enum SongPitch
    {
        C,
        D,
        E,
        F,
        G,
        A,
        B
    };

    public SongPitch _pitch;
    public SongPitch Pitch
    {
        get { return _pitch; }
    }

    public float _noteTime;
    public float NoteTime
    {
        get { return _noteTime; }
    }
}
