/*
 * Wraps one BundleDownloader per SetupBundle call, runs its Download coroutine on this
 * MonoBehaviour, and turns its callbacks into three public notifications. SetupBundle must run
 * first; until then Load does nothing and the query methods return false or null. The
 * _executingDownloading flag is set by Load and cleared by the internet-error, corrupted-file and
 * success handlers, and it gates both Load and IsReady.
 */
using System;
using UnityEngine;
using Syvelix.BravaVo;

/// <summary>
/// This caller is responsible to download a bundle using the bundle downloader class.
/// It also receives the downloader events and notifies listeners about the progress
/// and the result of the download. This class is very likely to be accessed from other classes to
/// manage a particular bundle using the downloader.
/// </summary>
public class ResourceBundleManager : MonoBehaviour
{
    private string _bundleURL;
    private bool _executingDownloading;
    private BundleDownloader _downloader;

    public bool ExecutingDownloading { get { return _executingDownloading; } }
	public AssetBundle Bundle { get { return (_downloader != null) ? _downloader.Bundle : null; } }
    public Action NotifyJsonDownloaded;
    public Action<float, int, int> NotifyDownloadProgress;
    public Action<bool> NotifyDownloadFinished;

    #region public API methods

    /// <summary>
    /// Each call replaces the downloader with a new one for this URL and version and subscribes the
    /// private handlers to its events.
    /// </summary>
    public void SetupBundle(string bundleURL, string bundleName, string version)
	{
		this._bundleURL = bundleURL;
        this._downloader = new BundleDownloader(this, _bundleURL, version, false, false, false);

		if (this._downloader != null)
		{
            this._downloader.NotifyInternetError += InternetError;
            this._downloader.NotifyCorruptedFileError += CorruptedFileError;
            this._downloader.NotifyProgress += SetProgress;
            this._downloader.NotifyJsonDownloaded += PropertiesDownloaded;
            this._downloader.NotifySuccess += DownloadSuccessful;
		}
	}

    /// <summary>
    /// Starts a download only when none is running and Bundle is still null, so repeated calls
    /// during a download, or once a bundle is held, start nothing.
    /// </summary>
    public void Load()
    {
        if ((_downloader != null) && _downloader.Bundle == null &&
            _executingDownloading == false)
        {
            _executingDownloading = true;
            StartCoroutine(_downloader.Download());
        }
    }

    public void Unload()
    {
        if (_downloader != null)
        {
            _downloader.Unload(true);
        }
    }

    /// <summary>
    /// True only when no download is running and Bundle is non-null; while a download runs it is
    /// false even if Bundle already holds a bundle.
    /// </summary>
    public bool IsReady()
    {
        bool isNotEmpty = false;
        if (_downloader != null && !_executingDownloading && _downloader.Bundle != null)
        {
            isNotEmpty = true;
        }

        return isNotEmpty;
    }

    public bool HasCache()
    {
        if (_downloader != null)
        {
            return _downloader.HasCache();
        }

        return false;
    }

    public bool HasNewVersion()
    {
        if (_downloader != null)
        {
            return _downloader.HasNewVersion();
        }

        return false;
    }

    #endregion

    #region private methods

    /// <summary>
    /// Clears the flag before notifying, so a listener can call Load again from inside the
    /// callback.
    /// </summary>
    private void InternetError()
    {
        _executingDownloading = false;

        if (NotifyDownloadFinished != null)
        {
            NotifyDownloadFinished(false);
        }
    }

    private void CorruptedFileError()
    {
        _executingDownloading = false;

        if (NotifyDownloadFinished != null)
        {
            NotifyDownloadFinished(false);
        }
    }

    private void DownloadSuccessful()
    {
        _executingDownloading = false;
        if (NotifyDownloadFinished != null)
        {
            NotifyDownloadFinished(true);
        }
    }

    /// <summary>
    /// Forwards the downloader's fraction and byte counts unchanged.
    /// </summary>
    private void SetProgress(float progress, int bytesRead, int totalBytes)
    {
        if (NotifyDownloadProgress != null)
        {
            NotifyDownloadProgress(progress, bytesRead, totalBytes);
        }
    }

    private void PropertiesDownloaded()
    {
		NotifyJsonDownloaded.Fire();
    }

    #endregion
}
