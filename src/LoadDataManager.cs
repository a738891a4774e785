/*
 * Drives content loading as Unity coroutines: resolve the content location with retries,
 * initialise the three providers, fetch the character list, then each character's videos and
 * thumbnail in turn. Later steps read state that earlier ones set. A timestamp stored in Awake
 * decides whether CheckForUpdate offers the reload screen.
 */
using Syvelix.BravaVo;
using System;
using System.Collections;
using UnityEngine;

public class LoadDataManager : MonoBehaviour
{
	private static LoadDataManager _instance = null;

	public static LoadDataManager Instance
	{ 
		get 
		{
			if (_instance == null)
			{
				_instance = (LoadDataManager)GameObject.FindObjectOfType(typeof(LoadDataManager));
				
				if (_instance == null)
				{
					Debug.LogWarning("LoadDataManager: Something is realy wrong here!");
				}
			}

			return _instance; 
		}
	}

	private LocationProvider _locationProvider;

	private long _lastUpdateCheckInTicks = 0;
	private long LastUpdateCheckInTicks
	{
		get
		{
			if (_lastUpdateCheckInTicks == 0)
			{
				// Zero means not yet read, so the stored string is parsed on the first access
				// after InitLastUpdateCheckInTicks resets the cache.
				_lastUpdateCheckInTicks = Convert.ToInt64(PlayerPrefs.GetString("LastUpdateCheckInTicks"));
			}

			return _lastUpdateCheckInTicks;
		}
	}

	/// <summary>
	/// A tick is 100 ns, so 18,000,000,000 ticks is 1,800 seconds.
	/// </summary>
	private long UPDATE_DELTA_TIME = 18000000000; //30 minutes in ticks 
	
	void Awake()
	{
		_locationProvider = LocationProvider.Instance;
		InitLastUpdateCheckInTicks();
	}

	void Init()
	{
		WagonCharacterDataProvider.Instance.Init();
		WagonVideoDataProvider.Instance.Init();
		WagonTextureDataProvider.Instance.Init();
	}

	public void CheckForUpdate()
	{
		if (DateTime.Now.Ticks - LastUpdateCheckInTicks > UPDATE_DELTA_TIME)
		{
			WindowsManager.Instance.ShowLoadNewDataScreen();
		}
	}

	public IEnumerator LoadGeoIpModule(Action noInternet, Action serverError)
	{

		int attemps = 0;
		bool error = false;
		do
		{
			error = false;
			// The wait before each attempt is 2 s times the attempt count capped at 5: 0, 2, 4, 6,
			// 8, 10, then 10 s for every further retry.
			yield return new WaitForSeconds(2f * (attemps > 5 ? 5 : attemps));
			yield return StartCoroutine(_locationProvider.ResolveContentLocation(new Action(() => {
				error = true;

				if (noInternet != null)
				{
					noInternet();
				}
			}), new Action(() => {
				error = true;

				if (serverError != null)
				{
					serverError();
				}
			})));

			attemps++;
		} while (error);
		
		// This is reached only after an attempt in which neither callback fired, so the providers'
		// Init reads a resolved location.
		_instance.Init();
	}

	public IEnumerator LoadCharacterJson(Action noInternet, Action<bool> finished)
	{
		int attemps = 0;
		do
		{
			// The no-internet callback fires before every retry but not before the first try, and
			// the loop ends only once a character response has been stored.
			if (attemps > 0 && noInternet != null)
			{
				noInternet();
			}

			yield return new WaitForSeconds(2f * (attemps > 5 ? 5 : attemps));
			yield return StartCoroutine(WagonCharacterDataProvider.Instance.Load());
			attemps++;
		} while (WagonCharacterDataProvider.Instance.CharacterResponse == null);

		if (finished != null)
		{
			finished(WagonCharacterDataProvider.Instance.HasNewContent());
		}
	}

	public IEnumerator LoadCharacters()
	{
		// The list is copied before it is cleared. Characters then load one at a time, with
		// forceUpdate true for ids that the last character load marked as new.
		VideoManager.Instance.MakeVideoListCopy();
		VideoManager.Instance.ClearVideoList();

		foreach (CharacterData character in WagonCharacterDataProvider.Instance.CharacterResponse.data.characters)
		{
			yield return StartCoroutine(WagonVideoDataProvider.Instance.Load(character, WagonCharacterDataProvider.Instance.IsNew(character.id)));
		}

		VideoManager.Instance.EraseVideosFromRemovedCharacters();
		VideoManager.Instance.EraseVideosRemovedFromCharacters();
	}

	public IEnumerator LoadCharactersThumbs()
	{
		foreach (CharacterData character in WagonCharacterDataProvider.Instance.CharacterResponse.data.characters)
		{
			yield return StartCoroutine(WagonTextureDataProvider.Instance.Load(character));
		}
	}

	public void InitLastUpdateCheckInTicks()
	{
		_lastUpdateCheckInTicks = 0;
		PlayerPrefs.SetString("LastUpdateCheckInTicks", DateTime.Now.Ticks + string.Empty);
		PlayerPrefs.Save();
	}
}
