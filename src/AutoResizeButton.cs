/*
 * Fits a button's centre sprite and box collider around its label text plus a margin. On click it
 * disables the collider, then fires Callback and then Close.
 */
using UnityEngine;

public class AutoResizeButton : MonoBehaviour
{
	#region NGUI Components
	[SerializeField]
	public BoxCollider _collider;
	
	[SerializeField]
	public UILabel _text;
	
	[SerializeField]
	public UISprite _center;
	#endregion
	
	#region Public Fields
	public float _marginSize;
	#endregion
	
	#region Private Fields
	private float _width;
	#endregion
	
	#region Properties
	public float Width {
		get { return this._width; }
	}
	
	#endregion
	
	#region Public Interface	
	public System.Action Callback;
	
	public System.Action Close;
	
	public void SetButtonText(string text){
		this._text.text = text;
		this.Resize();
	}
	
	public void Hide(){
		// SetActiveRecursively also deactivates the children; IsHidden reads the object's active
		// flag.
		this.gameObject.SetActiveRecursively(false);
	}
	
	public bool IsHidden(){
		return !this.gameObject.active;
	}
	#endregion
	
	#region Implementation Details
	private void Resize(){
		// Label pixel width times relative size times local scale, plus the margin once; for
		// example width 100, relativeSize.x 1, scale 0.5 and margin 40 give 90.
		float newWidth = this._text.width * this._text.relativeSize.x * this._text.transform.localScale.x + this._marginSize;
		// The width is truncated to an int.
		this._center.width = (int)newWidth;
		float squareScaleX = this._center.width * this._center.relativeSize.x  * this._center.transform.localScale.x;
		float squareScaleY = this._center.height * this._center.relativeSize.y * this._center.transform.localScale.y;
		Vector3 auxVector = this._center.transform.localScale;
		// Width reports the scaled sprite width, not the raw pixel width.
		this._width = squareScaleX;
		// The collider uses the raw sprite width for X and the scaled height for Y, with a thin
		// depth in Z.
		this._collider.size = new Vector3((float)this._center.width, squareScaleY, 0.01f);
	}
	#endregion
	
	private void OnClick(){
		// Nothing in this class enables the collider again, so the button takes a single click.
		this._collider.enabled = false;
		Callback.Fire();
		Close.Fire();
	}
}
