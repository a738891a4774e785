/*
 * Downloads one zip pack, checks it against a CRC and extracts it into a fixed LearnToDraw folder
 * under persistentDataPath, recording the installed version in PlayerPrefs. Download runs
 * TryDownloadZip, which repeats DownloadAndCacheZip while the state is Error; each pass fetches
 * the sibling .json properties, downloads the zip to a temp file, extracts it through ZipExtractor
 * and deletes the temp file. Every step runs as a coroutine on the MonoBehaviour passed in, and
 * results leave only through the Notify actions.
 */
using System;
using System.Collections;
using System.IO;

using UnityEngine;

namespace Syvelix.BravaVo
{	
	public class ZipDownloader
	{
		#region Public actions
		public Action NotifyInternetError;
		public Action NotifyCorruptedFileError;
		public Action NotifyLowMemoryError;
        public Action<float, int, int> NotifyProgress;
		public Action NotifyJsonDownloaded;
        public Action NotifySuccess;
		#endregion
		
		#region Private consts
		private const string ClearCacheOnStartUp = "ClearCacheOnStartUp";
        private const string ZipTempFolder = "Temp/Zips";
		#endregion
		
		#region Private fields
		private AssetZipProperties 		  _properties;
        private DownloadState             _state = DownloadState.None;
        private DownloadErrorType         _errorType = DownloadErrorType.None;
        private DataUseHelper             _dataUseManager = new DataUseHelper();
		private string                    _version;
        private string                    _url;
        private int                       _lastVersion = -1;
        private string                    _lastVersionKey;
        private MonoBehaviour             _coroutineStarter;
        private bool                      _clearIfInterrupted;
        private bool                      _retryIfFailed = false;
        private bool                      _showDataUseDialog = false;
	    private bool _downloaded;
		#endregion
		
		#region Public properties
		public bool Downloaded
        {
            get
            {
                return this._downloaded;
            }
        }
        public bool downloadStarted
        {
            get
            {
                return this._state == DownloadState.Started;
            }
        }
		
		public bool DownloadFinished
		{
			get
			{
                return this._state == DownloadState.Finished;
			}
		}
        public bool DownloadError
        {
            get
            {
                return this._state == DownloadState.Error;
            }
        }
		#endregion
		
        public int LastVersion
        {
            get
            {
                return this._lastVersion;
            }
        }

		#region Constructors

        public ZipDownloader(MonoBehaviour coroutineStarter, string url, string version, bool clearIfInterrupted, bool retryIfFailed, bool showDataUseDialog)
        {
            this._coroutineStarter = coroutineStarter;
            this._retryIfFailed = retryIfFailed;
            this._showDataUseDialog = showDataUseDialog;

            this._url = url;
            this._version = version;
            // The key is the URL's file name without extension plus the version, e.g.
            // ".../pack.zip" with version "7" gives "pack_7", so each content version keeps its
            // own installed-version record.
            _lastVersionKey = Path.GetFileNameWithoutExtension(url) + "_" + _version;

             this._lastVersion = GetLastVersion();

            this._clearIfInterrupted = clearIfInterrupted;
            
			this._state = DownloadState.None;

			// Temp zips are written under persistentDataPath/Temp/Zips; the folder is created here
			// so the later download can write into it.
			string tmpPath = Application.persistentDataPath + "/" + ZipTempFolder;

            if (!Directory.Exists(tmpPath))
            {
                Directory.CreateDirectory(tmpPath);
            }
        }

        #endregion

        #region Version

        /// <summary>
        /// Returns -1 when nothing was stored, so any server version of 0 or more counts as newer.
        /// </summary>
        private int GetLastVersion()
        {
            return PlayerPrefs.GetInt(_lastVersionKey, -1);
        }

        private void SetLastVersion(int version)
        {
            PlayerPrefs.SetInt(_lastVersionKey, version);
            PlayerPrefs.Save();
        }

        #endregion

        #region Set states
		
		private void SetInternetError()
		{
			this._state = DownloadState.Error;
            this._errorType = DownloadErrorType.InternetNotFound;
		}

        private void SetCorruptedFileError()
        {
            this._state = DownloadState.Error;
            this._errorType = DownloadErrorType.CorruptedFile;
        }

        private void SetDownloadStarted()
        {
            this._state = DownloadState.Started;
            this._errorType = DownloadErrorType.None;
        }

        #endregion
		
        public bool HasCache()
        {
            // Checks only that the shared extraction folder exists, whatever the URL or version.
            return Directory.Exists(Application.persistentDataPath + "/MiniGames/LearnToDraw/");
        }

        public bool HasNewVersion()
        {            
            // False until DownloadProperties has run, since _properties is created only there.
            if (this._properties != null)
            {
                return this._properties.version > this._lastVersion;
            }
            return false;
        }

		#region DownloadVersion

		private IEnumerator                       DownloadProperties()
		{	
			this._properties = new AssetZipProperties();
            
			// Download Version Info
			yield return this._coroutineStarter.StartCoroutine(DownloadManager.Instance.DownloadZipProperties(FileHelper.ReplaceExtension(this._url, ".json"), this._properties));
			// A failed properties download leaves version at 0, and any server version below the
			// stored one is raised to it; e.g. stored 3, server 2 gives 3, so HasNewVersion stays
			// false and the stored record is never lowered.
			if (this._properties.version < this._lastVersion)
			{
				this._properties.version = this._lastVersion;
			}

			this.NotifyJsonDownloaded.Fire();
		}

		#endregion

        #region Is Ready

        public bool IsReady()
        {
            return this._downloaded;
        }

        #endregion

        #region Download

		public IEnumerator Download()
        {
            if (this._downloaded)
            {
                yield break;
            }
            
            yield return this._coroutineStarter.StartCoroutine(this.TryDownloadZip());
        }

		#endregion


		#region Best Effort Attempts
		
		private void NotifyError()
		{
			// Any error type other than CorruptedFile, including None, is reported as an internet
			// error.
			if (this._errorType == DownloadErrorType.CorruptedFile)
			{
                this.NotifyCorruptedFileError.Fire();
			}
			else // _errorType == InternetNotFound
			{
                this.NotifyInternetError.Fire();
			}
		}
		
		private IEnumerator TryDownloadZip()
		{
			// The loop repeats only while the state is Error. A pass that ends any other way, such
			// as declined data use or a failed extraction that leaves the state at Started, ends
			// it. With retries off, a failed first pass gives one error notification on the next
			// loop entry and then stops.
			int attemps = 0;
			do
			{
				if (attemps > 0)
				{
					this.NotifyError();
					if (!this._retryIfFailed)
					{
						yield break;
					}
				}
				
				// The delay is 2 seconds times the attempt count capped at 5: 0 s before the first
				// try, 2 s before the second, and 10 s from the sixth on.
				yield return new WaitForSeconds(2 * (attemps > 5 ? 5 : attemps));
				yield return this._coroutineStarter.StartCoroutine(this.DownloadAndCacheZip());
				
				++attemps;
			} while (this.DownloadError);
		}
		
		#endregion
		
		#region Download related
			
		private void SetAsNotInterrupted()
		{
			if (this._clearIfInterrupted)
			{
				PlayerPrefs.SetInt(ClearCacheOnStartUp, 0);
				PlayerPrefs.Save();
			}
		}
		
		private IEnumerator DownloadAndCacheZip()
		{
            // Resets the state to Started and clears the error type, so DownloadError reflects
            // only this pass.
            this.SetDownloadStarted();
            

			// Download Version First
			yield return this._coroutineStarter.StartCoroutine(this.DownloadProperties());
			
			yield return this._coroutineStarter.StartCoroutine(this.DownloadingAndCachingZip());
		}

		
		private IEnumerator DownloadingAndCachingZip()
		{
        	string fileName = FileHelper.GetFileNameFromURL(this._url);

            // E.g. version "7" and file "pack.zip" give Temp/Zips/temp_7_pack.zip.
            string zipFilePath = Application.persistentDataPath + "/" + ZipTempFolder + "/temp_" + this._version + "_" + fileName;
			string extractionZipDir = Application.persistentDataPath + "/MiniGames/LearnToDraw/";
			
			// When the extraction folder already exists, the zip is not downloaded and success is
			// reported at once, whatever version was fetched.
			if (!Directory.Exists(extractionZipDir))
			{	
				Debug.Log("Version Not Cached: " + zipFilePath);
				
				if (this._showDataUseDialog)
				{
					// Show data use info
                    yield return this._coroutineStarter.StartCoroutine(this._dataUseManager.ShowDataUsePopup(DataUseHelper.DataUseLocation.Intro));
					// On refusal the pass ends without an error state; on Android the app also
					// quits.
					if (!this._dataUseManager.DataUseAgreed)
					{
						if (Application.platform == RuntimePlatform.Android)
						{
							Application.Quit();
						}
						yield break;
					}
				}
				
				FileHelper.DeleteFile(zipFilePath);
				
				// The error callbacks only set the state; the check below and TryDownloadZip
				// decide what follows.
				yield return this._coroutineStarter.StartCoroutine(DownloadManager.Instance.DownloadZipToFile(this._url, zipFilePath, this._properties.crc, this.NotifyProgress, this.SetInternetError, this.SetCorruptedFileError));
				
				if (this.DownloadError)
				{
					yield break;
				}
				
				// If no error was reported but no file was written, the pass ends quietly with the
				// state still Started.
				if (File.Exists(zipFilePath))
				{
					Debug.Log("Zip downloaded: " + this._url);
					
					ZipExtractor zipExtractor = new ZipExtractor(zipFilePath, extractionZipDir);
					
					yield return this._coroutineStarter.StartCoroutine(zipExtractor.Extract());
					
					if (zipExtractor.ExtractState == ZipExtractor.State.Done)
					{
						Debug.Log("Zip extracted");
						
						this._downloaded = true;

                        // The version is stored only when it increases, and only after extraction
                        // succeeds.
                        if (_lastVersion < _properties.version) {
                            _lastVersion = _properties.version;
                            SetLastVersion(_lastVersion);
                        }

						this.SetAsNotInterrupted();
                        this._state = DownloadState.Finished;

                        // The temp zip is deleted after extraction in both outcomes.
                        FileHelper.DeleteFile(zipFilePath);

                        this.NotifySuccess.Fire();
					}
					else
					{
						Debug.Log("Error on zip extraction");

                        FileHelper.DeleteFile(zipFilePath);
                        this.NotifyLowMemoryError.Fire();
					}
				}
			}
			else
			{
                this._downloaded = true;

                this.NotifySuccess.Fire();
			}	
		}
		
		#endregion

        #region Unload

        public void Unload()
        {
            // Only clears the flag; extracted files and the stored version stay.
            this._downloaded = false;
        }

        #endregion

        #region Internal classes and enums
        enum DownloadErrorType : int
        {
            None = 0,
            CorruptedFile = 1,
            InternetNotFound = 2,
        }
        
        enum DownloadState : int
        {
            None = 0,
            Started = 1,
            Finished = 2,
            Error = 3,
        }
        #endregion
	}
}
