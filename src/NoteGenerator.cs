/*
 * Spawns falling notes for one piano lane as children of its own object, tagged with the lane's
 * pitch, which Start reads from the PianoHeroKey on the parent PianoButtonStructure's button.
 */
using UnityEngine;

public class NoteGenerator : MonoBehaviour {

    private PianoHeroNote.SongPitch _pitch;

    public GameObject _notePrefab;
    public Color _noteColor;

    public FallingNote GenerateNote( PianoHeroMusicController controller )
    {
        GameObject l_newNoteGameObject = NGUITools.AddChild( gameObject, _notePrefab );
        FallingNote l_newNote = l_newNoteGameObject.GetComponent<FallingNote>();

        // Clicking a falling note counts as playing its pitch, the same as pressing the key.
        l_newNote.NotePlayed += controller.NotePlayed;
        l_newNote.Pitch = _pitch;
        l_newNote.GetComponent<UISprite>().color = _noteColor; 
        l_newNote.SongVelocity = controller.SongVelocity;
        // The fall distance is the vertical gap between the first lane's generator and receiver,
        // and it is used for every lane.
        l_newNote.DistanceToFall = controller.PianoButtons[ 0 ].NoteGenerator.transform.localPosition.y - controller.PianoButtons[ 0 ].NoteReceiver.transform.localPosition.y;

        // Sets the note's live speed so it begins falling at once; without this call it would stay
        // at the generator.
        l_newNote.GameResumed();

        l_newNote.gameObject.transform.localScale = _notePrefab.transform.localScale;
        l_newNote.transform.localPosition = Vector3.zero;

        return l_newNote;
    }

    private void Start () {

        PianoButtonStructure l_structure = transform.parent.GetComponent<PianoButtonStructure>();

        _pitch = l_structure.PianoButton.GetComponent<PianoHeroKey>().Pitch;
	}
	
	private void Update () {	
	}
}
