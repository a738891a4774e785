/*
 * Fetches remote content over HTTP and keeps local copies of it: thumbnails, JSON metadata, asset
 * bundles, zips and videos. Each public coroutine builds an HTTPDownloader and yields on its
 * Download coroutine until the worker thread reports Done or Error. It then parses, stores,
 * verifies or falls back to a local copy, and reports through the handlers passed in. JSON
 * fetchers that take a local path write the raw text there on success, so a later failed fetch can
 * reuse it. The single instance survives scene loads and is reached through Instance; coroutines
 * started here run on this MonoBehaviour, so it has to stay active while downloads are in flight.
 */
using System;
using System.IO;
using System.Collections;
using System.Text;
using System.Diagnostics;
using UnityEngine;
using Syvelix.BravaVo;
using Syvelix.BravaVo.UI;
using Debug = UnityEngine.Debug;

using ICSharpCode.SharpZipLib.Checksum;

public class DownloadManager : MonoBehaviour
{
	/// <summary>
	/// Resources path searched for thumbnails shipped with the build before any download;
	/// DownloadImage appends a per-resolution subfolder.
	/// </summary>
	private const string EmbeddedWagonThumbsFolder = "Embedded/WagonThumbs";
	/// <summary>
	/// Read buffer size of 256 KiB, handed to HTTPDownloader for bundle, zip and video downloads;
	/// the thumbnail path passes 4096 instead.
	/// </summary>
	private const int DownloadBufferSize = 262144;

	/// <summary>
	/// Inserted before ".jpg" in image URLs. Set once in Awake from the platform's thumb resolution
	/// and empty until then.
	/// </summary>
	private string _currentThumbResolutionSuffix = string.Empty;

	private static DownloadManager _instance = null;
	/// <summary>
	/// Returns the instance registered in Awake. On an earlier access it returns the first
	/// DownloadManager found in the scene. If none exists it logs a warning and returns null, and
	/// the search runs again on the next access.
	/// </summary>
	public static DownloadManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = (DownloadManager)FindObjectOfType(typeof(DownloadManager));
				if( _instance == null )
				{
					Debug.LogWarning("DownloadManager: Something is realy wrong here!");
				}
			}
			
			return _instance;
		}
	}
	
	/// <summary>
	/// Registers this object as the shared instance and keeps it across scene loads. The thumb
	/// suffix read here is what GetImageURL uses from then on.
	/// </summary>
	private void Awake()
	{
		DontDestroyOnLoad(this);
		_instance = this;
		_currentThumbResolutionSuffix = PortabilityConstraints.GetThumbResolutionSuffix();
	}

	// Returns the image URL with the current thumb resolution suffix
	public string GetImageURL(string imageUrl)
	{
		// Every ".jpg" in the URL is replaced, not only the extension; with a suffix "S",
		// "a/b.jpg" becomes "a/bS.jpg".
		var suffix = _currentThumbResolutionSuffix + ".jpg";
		return imageUrl.Replace(".jpg", suffix);
	}


	/// <summary>
	/// Fills texture from the first source that works: an embedded thumbnail from Resources, then a
	/// file already at filePath, then a fresh download to filePath that is loaded back. An image of
	/// height 1 or less counts as no image. Every failed load deletes the cached file, so the next
	/// call downloads it again. All paths end by firing successHandler or errorHandler.
	/// </summary>
	public IEnumerator DownloadImage(string filePath, string imageUrl, Texture2D texture, Action successHandler, Action errorHandler)
	{
		var filename = Path.GetFileNameWithoutExtension(filePath);
		// The Resources key drops the extension; filePath "cache/t12.jpg" looks up
		// "Embedded/WagonThumbs/<resolution folder>/t12".
		var resourcesPath = EmbeddedWagonThumbsFolder + "/" + PortabilityConstraints.GetEmbeddedThumbsResolutionFolder() + "/" + filename; 

		// Embedded thumbnails are stored as TextAsset so their raw bytes can be decoded with
		// LoadImage.
		var asset = Resources.Load(resourcesPath, typeof(TextAsset)) as TextAsset;
		if (asset != null) 
		{
			texture.LoadImage(asset.bytes);
			// Unloaded right after decoding, because only the texture copy is needed from here on.
			Resources.UnloadAsset(asset); 

			// if loaded image has any data, fire success handler 
			if (texture.height > 1)
			{
				successHandler.Fire();
				yield break;
			}
		}

		// A file left by an earlier call is reused as is; only the deletions below force a new
		// download.
		if(!File.Exists(filePath))
		{
			// Failures inside DownloadToFile are only logged. The WWW load below is therefore what
			// detects a missing or unreadable file.
			yield return StartCoroutine( Instance.DownloadToFile(GetImageURL(imageUrl), filePath, 4096, null));
		}

		// load the downladed file
		using(WWW www = new WWW("file://" + filePath)) 
		{
			// Waits until the local file read completes before error is inspected.
			yield return www;
			try
			{
				if(www.error == null)
				{
					www.LoadImageIntoTexture(texture);

					// if loaded image has any data, fire success handler
					if (texture.height > 1)
					{
						successHandler.Fire();
					}
					else
					{
						FileHelper.DeleteFile(filePath);
						errorHandler.Fire();
					}
				}
				else
				{
					Debug.Log("Error: Could not load " + filePath + ". " + www.error);
					FileHelper.DeleteFile(filePath);
					errorHandler.Fire();
				}
			}
			catch(Exception e)
			{
				Debug.Log("Error: Could not load " + filePath + ". " + e.Message);
				FileHelper.DeleteFile(filePath);
				errorHandler.Fire();
			}
		}
	}
		
	/// <summary>
	/// Creates or overwrites filePath with all of bytes and returns true. Any exception is logged
	/// and gives false.
	/// </summary>
	public bool SaveFile(byte[] bytes, string filePath)
	{
		var saved = false;
		try
		{
			using(FileStream file = new FileStream(filePath, FileMode.Create))
			{
				file.Write(bytes, 0, bytes.Length);
				file.Close();
			}
			saved = true;
		}
		catch(Exception e)
		{
			Debug.Log("Error: Could Not Store the file " + filePath + " - " + e.Message); 
		}
		return saved;
	}

	/// <summary>
	/// Returns true only when a file existed and was deleted. A missing file gives false without a
	/// log entry, and a delete error is logged and also gives false.
	/// </summary>
	public bool EraseFile(string filePath)
	{
		var erased = false;
		try
		{
			if(File.Exists(filePath))
			{
				File.Delete(filePath);
				erased = true;
			}
		}
		catch(Exception e)
		{
			Debug.Log("Error: Could Not Delete the file " + filePath + " - " + e.Message); 
		}

		return erased;
	}

	/// <summary>
	/// Starts WaitAndLoadCharactersThumbs on this object and returns at once, without waiting for
	/// it.
	/// </summary>
	public void LoadCharactersThumbs ()
	{
		StartCoroutine( WaitAndLoadCharactersThumbs() );
	}

	/// <summary>
	/// Polls once per frame until the main bundle is ready, and only then runs the thumbnail loader
	/// to completion.
	/// </summary>
	public IEnumerator WaitAndLoadCharactersThumbs ()
	{
		while (!BundlesManager.MainBundleReady)
		{
			yield return null;
		}
		yield return StartCoroutine( LoadDataManager.Instance.LoadCharactersThumbs() );
	}

	/// <summary>
	/// Downloads into memory and copies the parsed result into the caller's data object, so the
	/// caller keeps its own reference. Connection failures and decode or parse failures go to
	/// separate handlers. The body is read as plain UTF-8, without the DecompressJsonIfNeeded step
	/// the character and video responses use.
	/// </summary>
	public IEnumerator DownloadGeoIpData (string url, GeoIpData data, Action successHandler, Action connectionErrorHandler, Action jsonErrorHandler)
	{
		var downloader = new HTTPDownloader(url);
		yield return StartCoroutine( downloader.Download(null, 1.0f) );
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("Download error. Could not download " + url);
			connectionErrorHandler.Fire();
		}
		else
		{
			try
			{
				var jsonString = System.Text.Encoding.UTF8.GetString(downloader.Bytes);
				var geoIpData = GeoIpData.FromJson( jsonString );
				data.Copy( geoIpData );
				successHandler.Fire();
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file");
				jsonErrorHandler.Fire();
			}
		}
	}

	/// <summary>
	/// Fetches from url when no cached file exists or forceUpdate is set; a good fetch is copied
	/// into response, written to localFilePath and reported as success. If the fetch or its parse
	/// fails, the cached file is used when one existed at entry; otherwise errorHandler fires. With
	/// a cache present, forceUpdate true and the server down, the cached JSON is parsed and
	/// successHandler fires.
	/// </summary>
	public IEnumerator DownloadCharacterResponse (string localFilePath, string url, CharacterResponse response, bool forceUpdate, Action successHandler, Action errorHandler)
	{
		// Captured before downloading, so the fallback below depends on whether a cache existed at
		// entry.
		var localFileExists = File.Exists(localFilePath);

		if ( !localFileExists || forceUpdate )
		{
			var downloader = new HTTPDownloader(url);
			yield return StartCoroutine( downloader.Download(null, 1.0f) );
			if (downloader.DownloadState == HTTPDownloader.State.Error)
			{
				Debug.LogWarning("Download error. Could not download " + url);
			}
			else
			{
				try
				{
					// The cache receives this decompressed text, so the fallback read can parse it
					// directly.
					var jsonString = IOUtils.DecompressJsonIfNeeded(downloader.Bytes);
					var characterResponse = CharacterResponse.FromJson( jsonString );
					response.Copy( characterResponse );
					// Written only after FromJson and Copy succeed, so an unparseable download
					// never replaces the cached file.
					File.WriteAllText(localFilePath, jsonString, System.Text.Encoding.UTF8);
					successHandler.Fire();
					// Ends here so the cache fallback below runs only after a failed fetch.
					yield break;
				}
				catch
				{
					Debug.LogWarning("Could not parse Json file");
				}
			}
		}

		if (localFileExists)
		{
			// parse stored file
			try
			{
				var jsonString = File.ReadAllText(localFilePath, System.Text.Encoding.UTF8);
				var characterResponse = CharacterResponse.FromJson( jsonString );
				response.Copy( characterResponse );
				successHandler.Fire();
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file");
				errorHandler.Fire();
			}
		}
		else
		{
			errorHandler.Fire();
		}
	}

	/// <summary>
	/// Same fetch-then-cache flow as DownloadCharacterResponse, for a VideoResponse. The difference
	/// is that a cached file that fails to parse is deleted.
	/// </summary>
	public IEnumerator DownloadVideoResponse (string localFilePath, string url, VideoResponse response, bool forceUpdate, Action successHandler, Action errorHandler)
	{
		var localFileExists = File.Exists(localFilePath);

		if ( !localFileExists || forceUpdate )
		{
			var downloader = new HTTPDownloader(url);
			yield return StartCoroutine( downloader.Download(null, 1.0f) );
			if (downloader.DownloadState == HTTPDownloader.State.Error)
			{
				Debug.LogWarning("Download error. Could not download " + url);
			}
			else
			{
				try
				{
					var jsonString = IOUtils.DecompressJsonIfNeeded(downloader.Bytes);
					var videoResponse = VideoResponse.FromJson( jsonString );
					response.Copy( videoResponse );
					File.WriteAllText(localFilePath, jsonString, System.Text.Encoding.UTF8);
					successHandler.Fire();
					yield break;
				}
				catch
				{
					Debug.LogWarning("Could not parse Json file");
				}
			}
		}

		if (localFileExists)
		{
			// parse stored file
			try
			{
				var jsonString = File.ReadAllText(localFilePath, System.Text.Encoding.UTF8);
				var videoResponse = VideoResponse.FromJson( jsonString );
				response.Copy( videoResponse );
				successHandler.Fire();
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file exists");
				// Deleting it means a later call with forceUpdate false downloads again instead of
				// failing on the same file.
				FileHelper.DeleteFile(localFilePath);
				errorHandler.Fire();
			}
		}
		else
		{
			errorHandler.Fire();
		}
	}

	/// <summary>
	/// Copies three fields from the remote JSON into outProperties. A download or parse failure is
	/// only logged, with no local fallback, so failure shows only as outProperties keeping its
	/// earlier values.
	/// </summary>
	public IEnumerator DownloadBundleProperties (string url, AssetBundleProperties outProperties)
	{
		var downloader = new HTTPDownloader(url);
		yield return StartCoroutine( downloader.Download(null, 1.0f) );
		
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("Download error. Could not download " + url);
		}
		else
		{
			try
			{
				var jsonString = System.Text.Encoding.UTF8.GetString(downloader.Bytes);
				var properties = AssetBundleProperties.FromJson( jsonString );
				outProperties.fileCrc = properties.fileCrc;
				outProperties.bundleCrc = properties.bundleCrc;
				outProperties.version = properties.version;
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file");
			}
		}
	}

	/// <summary>
	/// Fetches the bundle list, copies it into outProperties with ShallowCopy and caches the JSON
	/// at localFilePath. If outProperties is still not valid afterwards, the cached file is read
	/// instead. If that read also fails, outProperties stays as it was.
	/// </summary>
	public IEnumerator DownloadBundleProperties (string localFilePath, string url, BundlesProperties outProperties)
	{
		var downloader = new HTTPDownloader(url);
		yield return StartCoroutine( downloader.Download(null, 1.0f) );
		
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("Download error. Could not download " + url);
		}
		else
		{
			try
			{
				var jsonString = System.Text.Encoding.UTF8.GetString(downloader.Bytes);
				var properties = BundlesProperties.FromJson( jsonString );
				outProperties.ShallowCopy(properties);

				File.WriteAllText(localFilePath, jsonString, System.Text.Encoding.UTF8);
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file");
			}
		}

		// Checks the result rather than the download state, so a failed fetch and a parse failure
		// both reach the cached copy.
		if (!outProperties.IsValid())
		{
			try
			{
				var jsonString = File.ReadAllText(localFilePath, System.Text.Encoding.UTF8);
				var lastProperties = BundlesProperties.FromJson(jsonString);
				outProperties.ShallowCopy(lastProperties);
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file (fallback)");
			}
		}
	}

	/// <summary>
	/// Copies crc and version from the remote JSON into outProperties, with no local fallback; on
	/// failure the earlier values remain.
	/// </summary>
	public IEnumerator DownloadZipProperties (string url, AssetZipProperties outProperties)
	{
		var downloader = new HTTPDownloader(url);
		yield return StartCoroutine( downloader.Download(null, 1.0f) );

		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("Download error. Could not download " + url);
		}
		else
		{
			try
			{
				var jsonString = System.Text.Encoding.UTF8.GetString(downloader.Bytes);
				var properties = AssetZipProperties.FromJson( jsonString );
				outProperties.crc = properties.crc;
				outProperties.version = properties.version;

				Debug.Log("Properties crc: " + outProperties.crc);
				Debug.Log("Parsed Json file: version " + outProperties.version);
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file");
			}
		}
	}

	/// <summary>
	/// Zip counterpart of the BundlesProperties overload: fetch, ShallowCopy, cache the JSON, then
	/// read the cached file when outProperties is not valid.
	/// </summary>
	public IEnumerator DownloadZipsProperties (string localFilePath, string url, ZipProperties outProperties)
	{
		var downloader = new HTTPDownloader(url);
		yield return StartCoroutine( downloader.Download(null, 1.0f) );
		
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("Download error. Could not download " + url);
		}
		else
		{
			try
			{
				var jsonString = System.Text.Encoding.UTF8.GetString(downloader.Bytes);
				var properties = ZipProperties.FromJson( jsonString );
				outProperties.ShallowCopy(properties);
				
				File.WriteAllText(localFilePath, jsonString, System.Text.Encoding.UTF8);
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file");
			}
		}
		
		if (!outProperties.IsValid())
		{
			try
			{
				var jsonString = File.ReadAllText(localFilePath, System.Text.Encoding.UTF8);
				var lastProperties = ZipProperties.FromJson(jsonString);
				outProperties.ShallowCopy(lastProperties);
			}
			catch
			{
				Debug.LogWarning("Could not parse Json file (fallback)");
			}
		}
	}

	/// <summary>
	/// Streams url to pathToSave through HTTPDownloader. The outcome is only logged, so callers
	/// find out by inspecting the file themselves.
	/// </summary>
	private IEnumerator DownloadToFile (string url, string pathToSave, int bufferSize, Action<float, int, int> progressionFeedback)
	{   
		var downloader = new HTTPDownloader(url, pathToSave, bufferSize);
		yield return StartCoroutine( downloader.Download(progressionFeedback) );

		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			Debug.LogWarning("Download error. Could not download " + url);
		}
		else
		{
			Debug.Log("Download OK!");
		}
	}

	/// <summary>
	/// Public entry for arbitrary files; it runs DownloadToFile unchanged, with no checksum
	/// comparison.
	/// </summary>
	public IEnumerator DownloadGenericFile (string url, string pathToSave, int bufferSize, Action<float, int, int> progressionFeedback)
	{   
		yield return StartCoroutine( DownloadToFile(url, pathToSave, bufferSize, progressionFeedback) );
	}

	/// <summary>
	/// Downloads with the 256 KiB buffer and compares the CRC32 the downloader computed over the
	/// received bytes with crc. On a mismatch the file is deleted and corruptedFileErrorFeedback
	/// fires. On a connection error only connectionErrorFeedback fires. Success fires nothing and
	/// is only logged.
	/// </summary>
	public IEnumerator DownloadBundleToFile(string url, string pathToSave, long crc, Action<float, int, int> progressionFeedback, Action connectionErrorFeedback, Action corruptedFileErrorFeedback)
	{   
		var downloader = new HTTPDownloader(url, pathToSave, DownloadBufferSize);
		// Progress is scaled by 0.75, so the callback sees values from 0 to 0.75, and it is not
		// called again once the download ends.
		yield return StartCoroutine( downloader.Download(progressionFeedback, 0.75f) );

		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			connectionErrorFeedback.Fire();
			Debug.LogWarning("Download error. Could not download " + url);
		}
		else if (downloader.Crc != crc)
		{
			corruptedFileErrorFeedback.Fire();
			FileHelper.DeleteFile(pathToSave);
			Debug.LogError("Corrupted File. URL: " + url);
		}
		else
		{
			Debug.Log("Download OK!");
		}
	}

	/// <summary>
	/// Same flow as DownloadBundleToFile; the corruption log also prints both checksums.
	/// </summary>
	public IEnumerator DownloadZipToFile(string url, string pathToSave, long crc, Action<float, int, int> progressionFeedback, Action connectionErrorFeedback, Action corruptedFileErrorFeedback)
	{   
		var downloader = new HTTPDownloader(url, pathToSave, DownloadBufferSize);
		yield return StartCoroutine( downloader.Download(progressionFeedback, 0.75f) );
		
		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			connectionErrorFeedback.Fire();
			Debug.LogWarning("Download error. Could not download " + url);
		}
		else if (downloader.Crc != crc)
		{
			corruptedFileErrorFeedback.Fire();
			FileHelper.DeleteFile(pathToSave);
			Debug.LogError("Corrupted File. URL: " + url + " CRC: " + downloader.Crc + " CRC2: " + crc);
		}
		else
		{
			Debug.Log("Download OK!");
		}
	}
	
	/// <summary>
	/// Downloads the matching .srt subtitle first, then the video, copying progress into status. On
	/// error the state goes back to Empty. Otherwise sizeResult receives the size and the state
	/// becomes Downloaded, and a positive size also sends the download rate to analytics. The
	/// subtitle result is not checked, so a missing subtitle does not stop the video.
	/// </summary>
	public IEnumerator DownloadVideo(string url, string pathToSave, VideoManager.VideoStatus status, Action<int> sizeResult)
	{
		// ReplaceExtension returns an empty string when it finds no dot after the first character,
		// and the check below then skips the subtitle.
		var subtitlesURL = FileHelper.ReplaceExtension(url, ".srt");
		var subtitlePathToSave = FileHelper.ReplaceExtension(pathToSave, ".srt");
		
		// The video name is the same as the subtitle name
		if (!String.IsNullOrEmpty(subtitlesURL) && !String.IsNullOrEmpty(subtitlePathToSave))
		{
			var subtitleDownloader = new HTTPDownloader(subtitlesURL, subtitlePathToSave, DownloadBufferSize);
			// Runs to completion before the video starts, so the two downloads never overlap.
			yield return StartCoroutine( subtitleDownloader.Download() );
		}

		var downloader = new HTTPDownloader(url, pathToSave, DownloadBufferSize);
		var stopWatch = new Stopwatch();
		stopWatch.Start();
		// The stopwatch brackets only the video download, not the subtitle.
		yield return StartCoroutine(downloader.Download((progress, bytesRead, totalBytes) => { status.Progress = progress; }, 1f ));
		stopWatch.Stop();

		if (downloader.DownloadState == HTTPDownloader.State.Error)
		{
			status.State = VideoManager.VideoState.Empty;
		}
		else
		{
			// TotalBytes is the Content-Length the server reported, not a count of bytes written.
			sizeResult(downloader.TotalBytes);
			status.State = VideoManager.VideoState.Downloaded;
			// Copies the downloader's final progress, which is 1.0 after a completed 200 response.
			status.Progress = downloader.Progress;

			if (downloader.TotalBytes > 0)
			{
				var locationCode = LocationProvider.Instance.CurrentContentLocation.LocationCode;
				var parameters = new System.Collections.Generic.Dictionary<string, string>();
				// Bytes per millisecond: 5,000,000 bytes in 2,000 ms gives 2500.00.
				var byteRate = (float)downloader.TotalBytes / stopWatch.ElapsedMilliseconds;
				parameters["ByteRate"] = byteRate.ToString("0.00");
				AnalyticsManager.Instance.LogEvent("Video Download - ByteRate " + locationCode, parameters, AnalyticsManager.TYPE_FLURRY, AnalyticsManager.PRODUCT_BRAVAVO);
			}
		}

		yield return null;
	}
}
