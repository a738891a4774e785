/*
 * Fits a key sprite to a seventh of the panel width less 2 percent, so a 700-wide panel gives 98.
 * Two frames later it stops the sprite from resizing its box collider and sets the collider's
 * centre z to -10, keeping x and y.
 */
using UnityEngine;
using System.Collections;

public class PianoButtonResizer : MonoBehaviour {

    public UIPanel _panel;

    private void Start()
    {
        UISprite sprite = GetComponent<UISprite>();

        sprite.width = (int) ( _panel.width / 7  * 0.98f );

        StartCoroutine( SetColliderOffset() );
    }

    private IEnumerator SetColliderOffset()
    {
        yield return null;
        yield return null;

        gameObject.GetComponent<UISprite>().autoResizeBoxCollider = false;
        BoxCollider col = gameObject.GetComponent< BoxCollider>();

        col.center = new Vector3( col.center.x,
                                       col.center.y,
                                       - 10f );
    }

    private void Update()
    {
    }
}
