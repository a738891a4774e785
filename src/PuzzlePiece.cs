/*
 * Makes a puzzle piece draggable. A press from idle grabs the piece, raises its sprite depth and
 * records where the grab started, and drag deltas then move it. On release it either snaps to its
 * correct position and fires NotifyMatch, or slides back to the grab start after a shake when
 * dropped on the board. The correct position is taken once in Awake from the scaled starting
 * position.
 */
using UnityEngine;
using System;
using System.Collections;
using Syvelix.BravaVo;

public class PuzzlePiece : MonoBehaviour {

	private enum State{
		None,
		Grabbed,
		Animating,
		Matched,
		Mismatched
	};


	public BoxCollider _collider;
	public BoxCollider _boardCollider;
	public Vector3 _correctPosition;

	private Vector3 _origin;

    public UISprite _sprite;

    public UISprite Sprite
    {
        get { return _sprite; }
    }
	public System.Action NotifyMatch;

	private State _state;

	// Use this for initialization
	void Awake () {
		// Captured in Awake, before PuzzleController.Start moves the piece to a spawn slot.
		_correctPosition = transform.position * ScreenUtils.MINIGAME_SCALE;
	}
	
	void Start(){
		StartCoroutine(StartPopAnimation());
	}

	void OnDestroy(){
		StopAllCoroutines();
	}

	/// <summary>
	/// True when the target point, taken at the piece's own depth, lies inside the piece's
	/// collider, so a drop only has to be close enough for the collider to cover the target.
	/// </summary>
	public bool PieceMatched(){
		Bounds boxBounds = _collider.bounds;
		return boxBounds.Contains(new Vector3(_correctPosition.x, _correctPosition.y, transform.position.z));
	}

	public bool PieceInsideBoard(){
		Bounds boxBounds = _boardCollider.bounds;
		return boxBounds.Contains(new Vector3(transform.position.x, transform.position.y, transform.position.z));
	}

	public IEnumerator StartPopAnimation(){
		// Waits for any clip already playing so one clip never cuts another off; the other
		// animation coroutines do the same.
		while(animation.isPlaying){
			yield return null;
		}
		animation.Play("PopPiece");
		while(animation.isPlaying){
			yield return null;
		}
	}

	public IEnumerator StartGrabbAnimation(){
		while(animation.isPlaying){
			yield return null;
		}
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Grab");
        }
		animation.Play("PickPiece");
		while(animation.isPlaying){
			yield return null;
		}
	}

	public IEnumerator StartMatchedAnimation(){

		while(animation.isPlaying){
			yield return null;
		}

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("Match");
        }

		float animationTime = 0.2f;
		float elapsedTime = 0f;

		Vector3 origin = transform.position;
		Vector3 destiny = _correctPosition;

		while(elapsedTime < animationTime){
			elapsedTime += Time.deltaTime;
			// Elapsed time can pass 0.2 on the last frame, but Vector3.Lerp clamps the fraction,
			// and the line after the loop snaps exactly to the target.
			transform.position = Vector3.Lerp(origin, destiny, elapsedTime/animationTime);
			yield return null;
		}

		transform.position = destiny;
		// Depth goes back to 0 once the piece settles; OnPress raised it to 1 so the held piece
		// draws on top.
		_sprite.depth = 0;

		Extensions.Fire(NotifyMatch);
	}

	public IEnumerator StartMismatchedAnimation(){

		// The shake and its sound play only for drops inside the board; anywhere else the piece
		// just slides home.
		if(PieceInsideBoard()){
			while(animation.isPlaying){
				yield return null;
			}

            if (AudioManager.Instance != null)
            {
                AudioManager.Instance.Play("Mismatch");
            }

			animation.Play("MismatchPiece");

			while(animation.isPlaying){
				yield return null;
			}
		}

        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.Play("ReturnToOrigin");
        }

		float animationTime = 0.2f;
		float elapsedTime = 0f;
		
		Vector3 origin = transform.position;
		Vector3 destiny = _origin;

		while(elapsedTime < animationTime){
			elapsedTime += Time.deltaTime;
			transform.position = Vector3.Lerp(origin, destiny, elapsedTime/animationTime);
			yield return null;
		}
		
		transform.position = destiny;

		// Only a mismatch returns the piece to None, so a matched piece stays Matched and ignores
		// later presses.
		_state = State.None;
		_sprite.depth = 0;
	}

	void OnDrag(Vector2 delta){
		if(_state == State.Grabbed){
            // The pixel delta is scaled by MINIGAME_SCALE and divided by the ratio of screen size
            // to base size, so movement is measured against the base resolution.
            transform.position = new Vector3(transform.position.x + (delta.x * ScreenUtils.MINIGAME_SCALE) / (Screen.width / ScreenUtils.Instance.BaseWidth),
                transform.position.y + (delta.y * ScreenUtils.MINIGAME_SCALE) / (Screen.height / ScreenUtils.Instance.BaseHeight), transform.position.z);
		}
	}

	void OnPress(bool isDown){
		if(isDown){
			if(_state == State.None){
				_state = State.Grabbed;
				_origin = transform.position;
				_sprite.depth = 1;

				StartCoroutine(StartGrabbAnimation());
			}
		}
		else{
			// Releases are ignored unless this press grabbed the piece, so presses during an
			// animation do nothing.
			if(_state == State.Grabbed){
				if(PieceMatched()){
					_state = State.Matched;

					StartCoroutine(StartMatchedAnimation());
				}
				else{
					_state = State.Mismatched;

					StartCoroutine(StartMismatchedAnimation());
				}
			}
		}
	}


}
