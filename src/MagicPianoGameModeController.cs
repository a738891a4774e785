/*
 * When _resize is set, Awake derives a key width from the camera's view and the root's x scale.
 */
using UnityEngine;

public class MagicPianoGameModeController : MonoBehaviour {

    public Camera _camera;
    public GameObject [] _buttons;
    public GameObject _root;
    public bool _resize;

    private void Awake()
    {
        if ( _resize )
        {
            Vector3 worldLeft = _camera.ScreenToWorldPoint( new Vector3(Screen.width, 0, 0) );

            float rootScale = _root.transform.localScale.x;

            // Takes the world x of the screen's bottom-right corner, doubles it and divides by the
            // root's x scale to give a width in the root's units.
            float edgeWidth = 2 * worldLeft.x / rootScale;

            float numberOfButtonsWithMargins = _buttons.Length;

            float margin = 3;

            // Example: edge width 16, seven buttons and margin 3 give (16 - 6 × 1.5) / 7 = 1,
            // which is doubled to 2 below.
            float buttonWidth = (edgeWidth - ( ( numberOfButtonsWithMargins - 1 ) * ( margin / 2 ) ) ) / numberOfButtonsWithMargins;

            buttonWidth *= 2;

            float key = 0;
        }
    }
}
