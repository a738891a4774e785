/*
 * Drives a paged coloring book: it builds one page object for a cover plus one per drawing,
 * shuffles the drawings behind the cover, and turns between them with a three-state machine of
 * Idle, FlippingForward and FlippingBackward. Flip requests pass through ChangeBookState, which
 * refuses a new flip until PageFlipEnded brings the book back to Idle. Starting a flip moves the
 * index, loads textures for the page coming into view, parents the turning page under the rotation
 * center, plays a tween and reports the new page's DrawingColorManager. Returning to Idle hands
 * the turning page back to the pool and unloads the page left hidden. ResetBook must run before
 * any flip, since it creates the page list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Syvelix.BravaVo;

public class BookController : MonoBehaviour
{
	#region Inspector Variables
	public GameObject _notebookCenter = null;
	public GameObject _pageRotationCenter = null;
	public GameObject _bookCover = null;
	public GameObject _pagePrefab = null;
	public DrawItem[] _drawings = null;
	public GameObject _pagePoolRoot = null;
	public TweenScale _pageFlipperForward = null;
	public TweenScale _pageFlipperBackward = null;
	#endregion

	#region Member Variables
	private BookState _currentBookState = BookState.Idle;

	private GameObject _pageBeingFlipped = null;
	private DrawPageLoader _backPage = null;
	private DrawPageLoader _frontPage = null;
	public string _pageFlipSoundName = "";
	/// <summary>
	/// Built once by MakeRandomDrawList: index 0 holds the cover and indices 1 to _drawings.Length
	/// hold the drawings, so Count is _drawings.Length + 1.
	/// </summary>
	private List<DrawPageLoader> _drawingOrder = null;

	/// <summary>
	/// Index into _drawingOrder of the page now shown; it is 0 only while the cover is up after
	/// ResetBook, and flips keep it between 1 and _drawings.Length.
	/// </summary>
	private int _currentColoringIndice = 0;

	public System.Action<DrawingColorManager> DrawingColorManagerChanged;
	public System.Action ReachedBeginingOfBook;
	public System.Action LeftBeginingOfBook;
	public System.Action ReachedEndOfBook;
	public System.Action LeftEndOfBook;
	#endregion
	
	#region Monobehaviour
	// Use this for initialization
	void Awake ()
	{	
	}

	void Start ()
	{
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	#endregion

	/// <summary>
	/// Signals the start of the book at once, then after one second turns the cover so the first
	/// drawing at index 1 is shown.
	/// </summary>
	private IEnumerator FlipFirstPage()
	{
		if (ReachedBeginingOfBook != null)
			ReachedBeginingOfBook();

		yield return new WaitForSeconds(1.0f);

		FlipPageForward();
	}

	#region Book Transitions
	private void ChangeBookState(BookState stateToChange)
	{
		// A transition runs only if leaving the current state is allowed; EnterBookState can still
		// refuse it and leave the state unchanged.
		if ( ExitBookState( _currentBookState, stateToChange ) )
		{
			EnterBookState( stateToChange );
		}
	}

	private bool ExitBookState(BookState stateToExit, BookState stateToEnter)
	{
		bool sucessfulExit = true;
		switch (stateToExit)
		{
			case BookState.FlippingForward:
			case BookState.FlippingBackward:
				{
					// While a page is turning only Idle may follow, so flip presses during a tween
					// are ignored; leaving Idle is always allowed.
					if ( stateToEnter != BookState.Idle )
						sucessfulExit = false;
				}
				break;
			case BookState.Idle:
				break;
		}
		return sucessfulExit;
	}

	private void EnterBookState(BookState stateToEnter)
	{
		bool sucessfulEnter = true;
		switch (stateToEnter)
		{
			case BookState.FlippingForward:
				{
					// Forward stops at the last page: with 3 drawings the list holds indices 0 to
					// 3, so a request at index 3 fails and the state stays Idle.
					if ( _currentColoringIndice == _drawings.Length )
					{
						sucessfulEnter = false;
					}
					else
					{
						SetupAndFlipPageForward();
					}
				}
				break;
			case BookState.FlippingBackward:
				{
					// Backward never goes below the first drawing, so the cover at index 0 is
					// shown again only by ResetBook.
					if ( _currentColoringIndice <= 1 )
					{
						sucessfulEnter = false;
					}
					else
					{
						SetupAndFlipPageBackwards();
					}
				}
				break;
			case BookState.Idle:
				SetupBookIdle();
				break;
		}
		if ( sucessfulEnter )
		{
			_currentBookState = stateToEnter;
		}
	}
	#endregion

	#region Page Handling

	private DrawPageLoader LoadCurrentPage()
	{
		DrawPageLoader page = _drawingOrder[_currentColoringIndice];
		page.gameObject.SetActiveRecursively( true );
		page.LoadTextures();

		return page;
	}

	/// <summary>
	/// Runs one frame later, after the page has been parented and scaled, and sets its world
	/// position to the notebook center.
	/// </summary>
	private IEnumerator PositionPageOnCenter(GameObject pageToSet)
	{
		yield return null;
		pageToSet.transform.position = this._notebookCenter.transform.position;
	}

	private void ChangeBookIndice(bool flipForward)
	{
		_currentColoringIndice += flipForward ? 1 : -1;

		// Boundary events fire only when all four have listeners; the backward check at index 1
		// means ReachedBeginingOfBook marks the first drawing, not the cover.
		if ( ReachedBeginingOfBook != null && LeftBeginingOfBook != null && ReachedEndOfBook != null && LeftEndOfBook != null )
		{
			if ( flipForward )
			{
				if ( _currentColoringIndice == _drawingOrder.Count - 1 )
				{
					ReachedEndOfBook();
				}
				if ( _currentColoringIndice > 1 )
				{
					LeftBeginingOfBook();
				}
			}
			else
			{
				if ( _currentColoringIndice < _drawingOrder.Count - 1 )
				{
					LeftEndOfBook();
				}
				if ( _currentColoringIndice == 1 )
				{
					ReachedBeginingOfBook();
				}
			}
		}
	}
	#endregion
	#region Pre Post Flip

	/// <summary>
	/// The page now in front becomes the turning page, and the next page is loaded and placed at
	/// the center behind it, so it is revealed as the tween turns the old one away.
	/// </summary>
	private void SetupAndFlipPageForward()
	{
		ChangeBookIndice(true);
	
		_pageBeingFlipped = this._frontPage.gameObject;
		PrepareFlipPage();

		_backPage = LoadCurrentPage();
		_backPage.transform.position = _notebookCenter.transform.position;

		PerformPageFlip( _backPage, _pageFlipperForward);
	}

	private void SetupAndFlipPageBackwards()
	{
		// The backward flip swaps roles: the current front page stays at the center as the back
		// page, and the freshly loaded previous page becomes the turning page, played with the
		// backward tween.
		ChangeBookIndice(false);
		
		_backPage = _frontPage;
		_backPage.transform.position = _notebookCenter.transform.position;

		_frontPage = LoadCurrentPage();

		_pageBeingFlipped = this._frontPage.gameObject;
		PerformPageFlip( _frontPage , _pageFlipperBackward );
	}

	/// <summary>
	/// Listeners get the DrawingColorManager of the page that will be visible when the flip ends,
	/// before the tween starts.
	/// </summary>
	private void PerformPageFlip(DrawPageLoader newActiveColorManager, TweenScale flipTween)
	{
		if (DrawingColorManagerChanged != null)
			DrawingColorManagerChanged(newActiveColorManager.GetComponentInChildren<DrawingColorManager>());

		PrepareFlipPage();

		flipTween.ResetToBeginning();
		flipTween.Play(forward:true);
		AudioManager.Instance.PlayWithDynamicAudioSource(_pageFlipSoundName);
	}

	private void PrepareFlipPage()
	{
		// Reparenting under the rotation center and resetting local position, rotation and scale
		// lets the tween pivot the page about that point; MarkParentAsChanged tells the NGUI
		// widgets below it to find their panel again.
		_pageBeingFlipped.transform.SetParent(this._pageRotationCenter.transform);
		NGUITools.MarkParentAsChanged(_pageRotationCenter);
		_pageBeingFlipped.transform.localPosition = Vector3.zero;
		_pageBeingFlipped.transform.rotation = Quaternion.identity;
		_pageBeingFlipped.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Runs before EnterBookState stores Idle, so _currentBookState still names the flip that just
	/// ended and decides which page is released.
	/// </summary>
	private void SetupBookIdle()
	{
		_pageBeingFlipped.transform.SetParent(this._pagePoolRoot.transform);
		_pageBeingFlipped.transform.position = _notebookCenter.transform.position;

		if ( _currentBookState == BookState.FlippingForward )
		{
			_frontPage.UnloadTextures();
			_frontPage.gameObject.SetActiveRecursively( false );
			_frontPage = _backPage;

			// The next drawing is only assigned here, not loaded; its textures are loaded when a
			// forward flip reaches it.
			if ( _currentColoringIndice + 1 < _drawings.Length )
			{
				_backPage = _drawingOrder[_currentColoringIndice + 1 ];
			}
		}
		else
		{
			_backPage.UnloadTextures();
			_backPage.gameObject.SetActiveRecursively(false);
		}
	}
	#endregion
	#region MinigameAPI

	public void PageFlipEnded()
	{
		ChangeBookState(BookState.Idle);
	}
	public void FlipPageForward()
	{
		ChangeBookState(BookState.FlippingForward);
	}
	public void FlipPageBackwards()
	{
		ChangeBookState(BookState.FlippingBackward);
	}
	
	/// <summary>
	/// Reshuffles on every call but builds pages only once, clears painted colors, unloads the two
	/// shown pages, rewinds both tweens and shows the cover at index 0 before the delayed first
	/// flip.
	/// </summary>
	public void ResetBook()
	{
		MakeRandomDrawList();

		ClearPageColors();
		
		if ( _frontPage != null )
			_frontPage.UnloadTextures();

		if ( _backPage != null )
			_backPage.UnloadTextures();

		_pageFlipperBackward.ResetToBeginning();
		_pageFlipperForward.ResetToBeginning();

		_frontPage = _drawingOrder[0];

		_currentColoringIndice = 0;
		_frontPage.gameObject.SetActiveRecursively(true);
		_frontPage.LoadTextures();

		StartCoroutine(FlipFirstPage());
	}
	#endregion

	#region Persistance and Sorting

	/// <summary>
	/// New pages start inactive in the pool; LoadCurrentPage activates them and loads their
	/// textures when they are needed.
	/// </summary>
	private DrawPageLoader InstantiatePage(GameObject pageToInstantiate, DrawItem item)
	{
		GameObject go = (GameObject)Instantiate(pageToInstantiate);
		go.transform.parent = _pagePoolRoot.transform;
		go.transform.localScale = Vector3.one;

		StartCoroutine(PositionPageOnCenter(go) );
		DrawPageLoader page = go.GetComponent<DrawPageLoader>();
		page.MyItem = item;

		go.gameObject.SetActiveRecursively (false);
		return page;
	}

	private void MakeRandomDrawList()
	{
		if ( _drawingOrder == null )
		{
			_drawingOrder = new List<DrawPageLoader>();
			// The cover gets a DrawItem created at runtime, with image names set here instead of
			// taken from _drawings.
			DrawItem item = ScriptableObject.CreateInstance<DrawItem>();
			item.ColorImage = "NoImage";
			item.OutlineImage = "NoImage";
			_drawingOrder.Add(InstantiatePage(_bookCover, item));
			foreach ( DrawItem drawing in _drawings )
			{
				_drawingOrder.Add( InstantiatePage(_pagePrefab, drawing) );
			}
			NGUITools.MarkParentAsChanged(_pagePoolRoot);
		}

		ShuffleArray( _drawingOrder );
	}

	private void ShuffleArray(List<DrawPageLoader> list)
	{
		// Starting at 1 keeps the cover at index 0. Integer Random.Range excludes its upper bound,
		// so j runs from i to Count - 1 and any remaining element can land at position i.
		for (int i = 1; i < list.Count; i++)
		{
			DrawPageLoader temp = list [i];
			int j = Random.Range (i, list.Count);
			list[i] = list[j];
			list[j] = temp ;
		}
	}

	private void ClearPageColors()
	{
		foreach ( DrawPageLoader drawing in _drawingOrder)
		{
			if ( drawing.ColorTexture != null )
				drawing.ColorTexture.ClearRampTexture();
		}
	}
	#endregion

	private enum BookState
	{
		FlippingForward = 0,
		FlippingBackward = 1,
		Idle = 2,
	}
}
