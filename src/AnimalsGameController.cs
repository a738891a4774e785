/*
 * Runs the animal card minigame scene. On first activation it localizes the title, hides the fade
 * panel, resets the scroll list, hooks the back button and every small card to handlers, and
 * creates one shared large card from the prefab. Tapping a small card asks the large card to show
 * that animal. The large card's per-frame progress callbacks drive the fade panel's alpha and
 * active state. The back button and the Android escape key both log end events and return to the
 * playground scene.
 */
using UnityEngine;
using Syvelix.BravaVo;

public class AnimalsGameController : MonoBehaviour, ISceneLifeCycleListener
{
    public BackButton _backButton;
    public RealAnimalCard _prefabRealCard;
    public GameObject _listParent;
    public GameObject _fade;
    public AnimalCard[] _cardList;

    public UILabel _title;

    private RealAnimalCard _realAnimalCard;

	/// <summary>
	/// Latches the Android escape press so the return to the playground starts only once per
	/// activation.
	/// </summary>
	private bool _androidBackPressed = false;

    #region ISceneLifeCycle
    /// <summary>
    /// Static, so it outlives this instance. InitializeGame sets it and Destroyed clears it, so
    /// reactivating a reused scene skips setup and does not add a second back-button handler.
    /// </summary>
    private static bool _awaked = false;

    private void Awake()
    {
        SceneManager.RegisterLifeCycleListener(gameObject, this);
    }

    private void Start()
    {
    }

	void Update() 
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			// GetKey stays true every frame while the key is held, so the flag is what stops
			// repeated scene loads. Activated clears it again.
			if(Input.GetKey(KeyCode.Escape) && !_androidBackPressed)
	        {
				_androidBackPressed = true;
				GoToPlaygroundHandler();
	        }
		}
	}

    public void Activated(bool reuse, string lastSceneName) 
    {
        if (!_awaked)
        {
            InitializeGame();
        }
		_androidBackPressed = false;
    }

    public void Desactived() 
    {
    }

    public void Destroyed()
    {
        _awaked = false;
    }
    #endregion
	
    private void GoToPlaygroundHandler()
    {
		if (AudioManager.Instance != null)
		{
        	AudioManager.Instance.Play("Back");
		}
        AnalyticsManager.Instance.LogFlurryEndTimedEvent("Abriu Brincadeira: AnimalsGame", AnalyticsManager.PRODUCT_BRAVAVO);
        AnalyticsManager.Instance.LogFlurryEndTimedEvent("AnimalsGame opened", AnalyticsManager.PRODUCT_MIDALIA);
        SceneManager.Instance.LoadScene(SceneData.SceneCategory.Playground, true);
    }

    /// <summary>
    /// Called each frame while the large card shows. The fade is enabled first, while alpha is
    /// still 0, and then alpha rises toward 0.4.
    /// </summary>
    private void ShowingRealCardUpdateHandler(float percent)
    {
        ActiveFade(true);
        _fade.GetComponent<UIPanel>().alpha = Mathf.Lerp(0f, 0.4f, percent);
    }

    private void HidingRealCardUpdateHandler(float percent)
    {
        // Alpha falls from 0.4 toward 0, and ActiveFade deactivates the panel only on the frame
        // alpha reaches exactly 0, which is when the hiding curve evaluates to 1.
        _fade.GetComponent<UIPanel>().alpha = Mathf.Lerp(0.4f, 0f, percent);
        ActiveFade(false);
    }

    private void SetupListParent()
    {
        _listParent.GetComponent<UIScrollView>().ResetPosition();
    }

    private void SetupButtons()
    {
        _backButton.TouchNotification += GoToPlaygroundHandler;

    }

    private void SetupDrawCard()
    {
        foreach (AnimalCard animalCard in _cardList)
        {
            animalCard.ShowRealCard = ShowRealCardHandler;
        }
    }

    private void SetupRealCard()
    {
        GameObject realAnimalCard = Instantiate(_prefabRealCard.gameObject) as GameObject;
        realAnimalCard.transform.parent = transform;
        realAnimalCard.transform.localScale = new Vector3(1, 1, 1);

        _realAnimalCard = realAnimalCard.GetComponent<RealAnimalCard>();
        _realAnimalCard.ShowingUpdate = ShowingRealCardUpdateHandler;
        _realAnimalCard.HidingUpdate = HidingRealCardUpdateHandler;
        // Scales x and z by the minigame scale and places the card below centre by the scaled base
        // height. That spot becomes OriginPosition, which the card slides from when showing and
        // back to when hiding.
        realAnimalCard.transform.position =
            new Vector3(realAnimalCard.transform.position.x * ScreenUtils.MINIGAME_SCALE,
                        -ScreenUtils.Instance.BaseHeight * ScreenUtils.MINIGAME_SCALE,
                        realAnimalCard.transform.position.z * ScreenUtils.MINIGAME_SCALE);
        _realAnimalCard.OriginPosition = realAnimalCard.transform.position;
    }

    public void InitializeGame()
    {
        // Set before setup so any later activation skips this method.
        _awaked = true;

        if (LocationProvider.Instance != null)
        {
            _title.text = LocationProvider.Instance.GetString("AnimalsTitleMidaLiaKey");
        }
        _fade.active = false;

        SetupListParent();
        SetupButtons();
        SetupDrawCard();
        SetupRealCard();
    }

    private void ShowRealCardHandler(AnimalCard animalCard)
    {
        // ChangeState refuses while the large card is already showing or hiding, so taps during an
        // animation do nothing.
        if (_realAnimalCard.ChangeState(RealAnimalCard.AnimatorState.Showing))
        {
			if (AudioManager.Instance != null)
			{
	            AudioManager.Instance.Play("Select");
			}
            _realAnimalCard.SetNameSpriteSound(animalCard);
            // Incremented after the photo is loaded, so the next tap on this card shows the
            // following photo out of five.
            animalCard.IncrementCurrentIdx();
        }
    }

    private void ActiveFade(bool active)
    {
        // The active flag changes only when alpha is exactly 0, so a visible fade is never
        // switched on or off mid-transition.
        if (_fade.GetComponent<UIPanel>().alpha == 0f)
        {
            _fade.active = active;
        }
    }
}
