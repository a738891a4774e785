using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Syvelix.BravaVo
{
    public class BundleDownloader
    {
        private enum DownloadState
        {
            None,
            Started,
            Finished,
            Error
        }

        private enum DownloadErrorType
        {
            None,
            CorruptedFile,
            InternetNotFound
        }

        /// <summary>
        /// Relative to persistentDataPath; the constructor creates it so temporary bundle files can
        /// be written.
        /// </summary>
        private const string BundlesTempFolder = "Temp/Bundles";


        private AssetBundleProperties _properties;

        private DownloadState _state;

        private DownloadErrorType _errorType;

        private DataUseHelper _dataUseManager = new DataUseHelper();
        private string _version;
        private string _url;

        /// <summary>
        /// -1 means no version has been recorded under the key.
        /// </summary>
        private int _lastVersion = -1;
        private string _lastVersionKey;

        private MonoBehaviour _coroutineStarter;
        private bool _retryIfFailed;
        private bool _showDataUseDialog;

        private bool _isMainBundle;
        private AssetBundle _bundle;

        /// <summary>
        /// Error callbacks fire after each failed attempt, at the start of the next loop pass;
        /// NotifyProgress receives a fraction and two integers from DownloadManager or from the
        /// load loop.
        /// </summary>
        public Action NotifyInternetError;
        public Action NotifyCorruptedFileError;
        public Action<float, int, int> NotifyProgress;
        public Action NotifyJsonDownloaded;
        public Action NotifySuccess;

        public BundleDownloader(MonoBehaviour coroutineStarter, string url, string version, bool isMainBundle, bool retryIfFailed, bool showDataUseDialog)
        {
            _coroutineStarter = coroutineStarter;
            _retryIfFailed = retryIfFailed;
            _showDataUseDialog = showDataUseDialog;
            _isMainBundle = isMainBundle;
            _url = url;
            _version = version;
            // A URL ending in main.unity3d with version "2" gives the key main_2, so each version
            // string keeps its own stored number.
            _lastVersionKey = Path.GetFileNameWithoutExtension(url) + "_" + _version;
            _lastVersion = GetLastVersion();
            _state = DownloadState.None;

            string bundlesPath = Application.persistentDataPath + "/" + BundlesTempFolder;
            if(!Directory.Exists(bundlesPath))
            {
                Directory.CreateDirectory(bundlesPath);
            }
        }

        public AssetBundle Bundle
        {
            get
            {
                return _bundle;
            }
        }


        public bool downloadStarted
        {
            get
            {
                return _state == DownloadState.Started;
            }
        }

        public bool DownloadFinished
        {
            get
            {
                return _state == DownloadState.Finished;
            }
        }

        public bool DownloadError
        {
            get
            {
                return _state == DownloadState.Error;
            }
        }

        public int LastVersion
        {
            get
            {
                return _lastVersion;
            }
        }

        private int GetLastVersion()
        {
            return PlayerPrefs.GetInt(_lastVersionKey, -1);
        }

        private void SetLastVersion(int version)
        {
            PlayerPrefs.SetInt(_lastVersionKey, version);
            PlayerPrefs.Save();
        }

        private void SetInternetError()
        {
            _state = DownloadState.Error;
            _errorType = DownloadErrorType.InternetNotFound;
        }

        private void SetCorruptedFileError()
        {
            _state = DownloadState.Error;
            _errorType = DownloadErrorType.CorruptedFile;
        }

        private void SetDownloadStarted()
        {
            _state = DownloadState.Started;
            _errorType = DownloadErrorType.None;
        }

        /// <summary>
        /// Only a stored version above zero counts, so a recorded 0 or the -1 default means no
        /// cache.
        /// </summary>
        public bool HasCache()
        {
            return _lastVersion > 0;
        }

        /// <summary>
        /// False until properties have been downloaded; afterwards true only if the fetched version
        /// exceeds the stored one.
        /// </summary>
        public bool HasNewVersion()
        {
            return _properties != null && _properties.version > _lastVersion;
        }

        /// <summary>
        /// The properties URL is the bundle URL with .unity3d replaced by .json. A fetched version
        /// below the stored one is raised to it, so a stored 5 and a fetched 3 load version 5 and
        /// the cache lookup keeps using the newer copy.
        /// </summary>
        private IEnumerator DownloadProperties()
        {
            _properties = new AssetBundleProperties();
            yield return _coroutineStarter.StartCoroutine(DownloadManager.Instance.DownloadBundleProperties(_url.Replace(".unity3d", ".json"), _properties));

            if(_properties.version < _lastVersion)
            {
                _properties.version = _lastVersion;
            }

            NotifyJsonDownloaded.Fire();
        }

        /// <summary>
        ///Done when the AssetBundle has be loaded
        /// </summary>
        public bool IsReady() 
        {
            return _bundle != null;
        }

        public IEnumerator Download()
        {
            if(_bundle != null)
            {
                yield break;
            }
            
            yield return _coroutineStarter.StartCoroutine(TryDownloadBundle());
        }

        private void NotifyError()
        {
            if(_errorType == DownloadErrorType.CorruptedFile)
            {
                NotifyCorruptedFileError.Fire();
            }
            else
            {
                NotifyInternetError.Fire();
            }
        }

        /// <summary>
        /// Waits 2 seconds times the attempt count, capped at 10: 0, 2, 4, 6, 8, 10, then 10 per
        /// attempt. Each pass after the first reports the previous failure, and without retrying
        /// the loop stops after that report; with retrying it repeats until a pass ends without the
        /// Error state.
        /// </summary>
        private IEnumerator TryDownloadBundle()
        {
            int attemps = 0;
            do
            {
                if(attemps > 0)
                {
                    NotifyError();
                    if(!_retryIfFailed)
                    {
                        yield break;
                    }
                }

                yield return new WaitForSeconds(2*(attemps > 5 ? 5 : attemps));
                yield return _coroutineStarter.StartCoroutine(DownloadAndCacheBundle());
                attemps++;

            }while(DownloadError);
        }

        private IEnumerator WaitForCachingSystem()
		{
			while(!Caching.ready)
			{
				yield return null;
			}
		}

        /// <summary>
        /// Marking the download started first clears any earlier error, so the retry loop's check
        /// reflects only this attempt; properties come before the cache step because the version
        /// and CRCs are needed there.
        /// </summary>
        private IEnumerator DownloadAndCacheBundle()
        {
			SetDownloadStarted();
			yield return _coroutineStarter.StartCoroutine(DownloadProperties());
			yield return _coroutineStarter.StartCoroutine(WaitForCachingSystem());
			yield return _coroutineStarter.StartCoroutine(DownloadingAndCachingBundle());
        }

        private IEnumerator DownloadingAndCachingBundle()
        {
            string fileName = FileHelper.GetFileNameFromURL(_url);
            string filePath = Application.persistentDataPath + "/" + BundlesTempFolder +"/temp_" + fileName;
			bool logIfdownloaded = false;
			bool bundleCached = true;

			// A cached version skips the file download; bundleCached then stays true and no load
			// progress is reported.
			if(!Caching.IsVersionCached("file://" + filePath, _properties.version))
			{
                Debug.Log("Version Not Cached: " + filePath);

                Debug.Log("_showDataUseDialog: " + _showDataUseDialog);
                Debug.Log("Mexico doesnt show _showDataUseDialog anymore");

                _showDataUseDialog = false;
                if (_showDataUseDialog)
                {
                    yield return _coroutineStarter.StartCoroutine(_dataUseManager.ShowDataUsePopup(DataUseHelper.DataUseLocation.Intro));
                    if (!_dataUseManager.DataUseAgreed)
                    {
                        if (Application.platform == RuntimePlatform.Android)
                            Application.Quit();
                        yield break;
                    } 
                }

                if (_isMainBundle)
                {
                    logIfdownloaded = true;
                    var parameters = new Dictionary<string, string>();
                    parameters.Add("Compression", PortabilityConstraints.GetTextureCompressionSuffix());
                    parameters.Add("Resolution", PortabilityConstraints.GetBundleResolutionSuffix());
                    AnalyticsManager.Instance.LogFlurryTimedEvent("MainBundle download - Started", parameters, AnalyticsManager.PRODUCT_BRAVAVO);
                }

                // Any earlier temporary file is removed before downloading; the two setters passed
                // below mark this attempt as an internet or corrupted-file error.
                FileHelper.DeleteFile(filePath);
			
				yield return _coroutineStarter.StartCoroutine(DownloadManager.Instance.DownloadBundleToFile
											  (
												  _url, 
												  filePath, 
											      _properties.fileCrc, 
												  NotifyProgress,
												  SetInternetError, 
												  SetCorruptedFileError
											  ));

				if(DownloadError)
				{
					yield break;
				}
				bundleCached = false;
			}

			using (WWW www = WWW.LoadFromCacheOrDownload("file://" + filePath, _properties.version, _properties.bundleCrc))
			{
				while (!www.isDone)
				{
					if(NotifyProgress != null && !bundleCached)
					{
						// Load progress is mapped onto 0.75 to 1.0, so a load progress of 0.5
						// reports 0.875.
						NotifyProgress(0.75f+(www.progress*0.25f), 0, -1);
					}
					yield return null;
				}

				// Any load error is recorded as the internet error type, so the retry loop treats
				// it as a failed attempt.
				if(www.error != null)
				{
					SetInternetError();
					Debug.LogWarning("WWW download had an error:" + www.error);
				}
				else
				{
					_bundle = www.assetBundle;
					Debug.Log("Bundle downloaded: " + _url);

					// The stored version only moves upward.
					if(_lastVersion < _properties.version) 
					{
						_lastVersion = _properties.version;
						SetLastVersion(_lastVersion);
					}

					_state = DownloadState.Finished;
					// The temporary file is deleted once the bundle is loaded; later runs find it
					// in Unity's cache by URL and version.
					FileHelper.DeleteFile(filePath);
					NotifySuccess.Fire();
				}
                // The timed event is closed whether or not loading succeeded, since this sits
                // outside the error branch.
                if (logIfdownloaded)
                {
                    AnalyticsManager.Instance.LogFlurryEndTimedEvent("MainBundle download - Started", AnalyticsManager.PRODUCT_BRAVAVO);
                    AnalyticsManager.Instance.LogEvent("MainBundle download - Finished");
                }
			}
        }

        /// <summary>
        /// Clearing the field makes IsReady false and lets Download fetch again; with
        /// unloadAllObjects true, Unity also destroys objects loaded from the bundle.
        /// </summary>
        public void Unload(bool unloadAllObjects = true)
        {
            if(_bundle != null)
            {
                _bundle.Unload(unloadAllObjects);
                _bundle = null;
            }
        }
    }
}
