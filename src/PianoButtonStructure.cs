/*
 * Groups one lane's key object, note receiver and note generator. PianoHeroMusicController indexes
 * an array of these by pitch, so the array order must follow the pitch enum.
 */
using UnityEngine;

public class PianoButtonStructure : MonoBehaviour {

    public GameObject _pianoButton;
    public GameObject PianoButton
    {
        get { return _pianoButton; }
    }

    public NoteReceiver _noteReceiver;
    public NoteReceiver NoteReceiver
    {
        get { return _noteReceiver; }
    }

    public NoteGenerator _noteGenerator;
    public NoteGenerator NoteGenerator
    {
        get { return _noteGenerator; }
    }
}
