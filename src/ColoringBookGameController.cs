/*
 * Wires the coloring book scene together: page buttons call the BookController, the book's
 * boundary events enable and disable those buttons, palette buttons and the mixer set the
 * PalletManager's current color, and the page shown after each flip is passed to the wand and the
 * photo capture. Each time the object is enabled the book is reset and reshuffled. The exit button
 * plays a sound, closes two analytics timed events and loads the playground scene.
 */
using UnityEngine;

public class ColoringBookGameController : MonoBehaviour
{
	#region Inspector variables
	public BackButton _exitMinigameButton = null;
	public ColoringBookPageButton _forwardButton = null;
	public ColoringBookPageButton _backButton = null;

	public UIPanel _pagesPanel = null;

	public GameObject _PalletRoot = null;
	public MagicWandController _wandController = null;
	public GameObject _drawingRoot = null;
	public BookController _bookController = null;
	public ImageCaptureController _imageCaptureController = null;

	public PalletManager _palletManager = null;

	#endregion

	#region Metodos

	private void SetupControlButtons()
	{
		this._forwardButton.TouchNotification += FlipBookForwardPressed;	
		this._backButton.TouchNotification += FlipBookBackwardsPressed;

		this._exitMinigameButton.TouchNotification += ExitMinigame;	

		// Back is disabled at the first drawing and forward at the last, and each is re-enabled
		// when the book moves away from that end.
		_bookController.ReachedBeginingOfBook += this._backButton.DisableButton;
		_bookController.LeftBeginingOfBook += this._backButton.EnableButton;
		_bookController.ReachedEndOfBook += this._forwardButton.DisableButton;
		_bookController.LeftEndOfBook += this._forwardButton.EnableButton;
	}

	private void ExitMinigame()
	{
		if ( AudioManager.Instance != null )
		{
			AudioManager.Instance.Play("Back");
		}

		AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: ColoringBook", AnalyticsManager.PRODUCT_BRAVAVO);
		AnalyticsManager.Instance.LogFlurryEndTimedEvent("ColoringBook opened", AnalyticsManager.PRODUCT_MIDALIA);

		SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
	}

	private void ResetMinigame()
	{
		_palletManager.CurrentColor = Color.white;
	}

	#endregion

	#region Monobehaviour
	// Use this for initialization
	void Start ()
	{
		SetupControlButtons();

		ColorMixerController colorMixer = _PalletRoot.GetComponentInChildren<ColorMixerController>();
		colorMixer.ColorChanged += _palletManager.ColorChanged;

		// Passing true makes the search include inactive buttons under the pallet root.
		ColorButtonController[] buttons = _PalletRoot.GetComponentsInChildren<ColorButtonController>(true);
		foreach (ColorButtonController buttonController in buttons)
		{
			buttonController.ColorChanged += _palletManager.ColorChanged;
			// Each button reports to both the pallet and the mixer, so a pick becomes the brush
			// color and also enters the mixer's slots.
			buttonController.ColorChanged += colorMixer.NewColorClicked;
		}

		// At least one ColorButtonController must exist under the pallet root: the first one found
		// supplies the starting color and is shown as selected.
		_palletManager.ColorChanged( buttons[0].ButtonColor );
		buttons[0].GetComponent<UIToggle>().isChecked = true;

		DrawingColorManager[] drawingColorManagers = _drawingRoot.GetComponentsInChildren<DrawingColorManager>(true);
		foreach(var mgr in drawingColorManagers)
		{
			mgr.SetPalletManager(_palletManager);
			mgr.ImagePanel = this._pagesPanel;
		}
		// These keep the wand and the capture controller pointed at the page each flip brings into
		// view.
		_bookController.DrawingColorManagerChanged += _wandController.ColorPickerChanged;
		_bookController.DrawingColorManagerChanged += _imageCaptureController.DrawingColorManagerChanged;
	}

	private void FlipBookForwardPressed()
	{
		_bookController.FlipPageForward();
	}

	private void FlipBookBackwardsPressed()
	{
		_bookController.FlipPageBackwards();
	}

	
	void OnEnable()
	{
		// Runs every time the object is enabled, so the page order is reshuffled and painted
		// colors are cleared on each entry.
		_bookController.ResetBook();
	}

	// Update is called once per frame
	void Update ()
	{
	}
	#endregion
}
