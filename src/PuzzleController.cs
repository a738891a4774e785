/*
 * Runs one puzzle board. On Start it shuffles the pieces across the spawn slots, hooks each
 * piece's match callback, nudges pieces that stick out past the camera's horizontal edges and
 * hides the image panel. Each match notification increments a counter, and when the counter
 * reaches the piece count a coroutine runs the ending. The ending fires NotifyFadeBoard, shows the
 * image, fades the pieces panel, hides the board, waits, fades the image and fires NotifyEnd.
 */
using UnityEngine;
using System;
using System.Collections;

public class PuzzleController : MonoBehaviour {

	public PuzzlePiece[] _pieces;
	public Transform[] _spawnPositions;
	public GameObject _board;

    public UIPanel _imagePanel;

    public UIPanel _panel;

    private int _piecesMatched;

    public System.Action NotifyFadeBoard;
    public System.Action NotifyEnd;

	// Use this for initialization
	void Start () {
		int[] order = new int[_pieces.Length];
		for(int i = 0; i < order.Length; i++){
			order[i] = i;
		}

		// Shuffles by swapping, so after step i, order[i] is a random slot not yet used and every
		// piece gets a distinct spawn position; _spawnPositions needs at least _pieces.Length
		// entries.
		for(int i = 0; i < _pieces.Length; i++){
			int j = UnityEngine.Random.Range(i, _pieces.Length);
			int temp = order[i];
			order[i] = order[j];
			order[j] = temp;
			_pieces[i].transform.localPosition = _spawnPositions[order[i]].localPosition;
			_pieces[i].NotifyMatch = PieceMatched;
		}

		AdjustPositionToAspectRatio();
        _imagePanel.gameObject.SetActive(false);
	}

    void AdjustPositionToAspectRatio()
    {
        // Camera aspect is treated as half the visible width around the camera's x. Example: with
        // camera x 0 and aspect 1.5, a sprite of width 0.4 centred at -1.4 has its left edge at
        // -1.6. It moves right by 0.1 plus a 0.04 margin, to a centre of -1.26.
        float maxX = Camera.main.transform.position.x + Camera.main.aspect;
        float minX = Camera.main.transform.position.x - Camera.main.aspect;

        for(int i = 0; i < _pieces.Length; i++)
        {
            UISprite sprite = _pieces[i].Sprite;      
            float width = sprite.relativeSize.x * sprite.transform.lossyScale.x;
            float initialPos = sprite.transform.position.x - width / 2;
            float finalPos = sprite.transform.position.x + width / 2;
            float offsetDirection = width / 10;
            Vector3 piecePos = sprite.transform.position;
            if (initialPos < minX)
            {
                piecePos.x += minX - initialPos + offsetDirection;
                _pieces[i].transform.position = piecePos;
            }
            else if (finalPos > maxX)
            {
                piecePos.x += maxX - finalPos - offsetDirection;
                _pieces[i].transform.position = piecePos;
            }
        }
    }

	void PieceMatched(){
		_piecesMatched++;
		if(_piecesMatched >= _pieces.Length){
			StartCoroutine(FadeBoard());
		}
	}

    public IEnumerator FadeOutPieces()
    {
        yield return StartCoroutine(_panel.AlphaFade(1f, 0f, 1f));
    }

	IEnumerator FadeBoard(){

		Extensions.Fire(NotifyFadeBoard);

        if(AudioManager.Instance != null)
        { 
            AudioManager.Instance.Play("Victory");
        }

        _imagePanel.gameObject.SetActive(true);

        // The board is hidden only after the one-second pieces fade finishes, and the image then
        // stays up for six seconds.
        yield return StartCoroutine(FadeOutPieces());
		_board.SetActive(false);
		
		yield return new WaitForSeconds(6);

        yield return StartCoroutine(FadeOutImage());
   
		Extensions.Fire(NotifyEnd);
	}

    IEnumerator FadeOutImage()
    {
        yield return StartCoroutine(_imagePanel.AlphaFade(1f, 0f, 1f));
        _imagePanel.gameObject.SetActive(false);
    }
}
