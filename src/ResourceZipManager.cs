/*
 * Unity component that wraps one ZipDownloader. SetupZip builds the downloader for a URL and
 * version and subscribes to its callbacks, Load starts its download coroutine on this component,
 * and the private handlers turn downloader outcomes into this class's own actions. The
 * _executingDownloading flag is set by Load and cleared by every success or error handler, so a
 * second Load during a run is ignored and IsReady stays false until the run ends. SetupZip must
 * run first; until then every query returns false and Load does nothing.
 */
using System;

using UnityEngine;

public class ResourceZipManager : MonoBehaviour
{
    #region Public properties
    public Action NotifyJsonDownloaded;
    public Action<float, int, int> NotifyDownloadProgress;
    public Action<bool> NotifyDownloadFinished;
    public Action NotifyExtractError;

    public bool ExecutingDownloading
    {
        get
        {
            return this._executingDownloading;
        }
    }

    public bool Downloaded
    {
        get
        {
            return this._downloader != null ? this._downloader.Downloaded : false;
        }
    }
    #endregion

    #region Private variables
    private string _zipURL;
    private bool _executingDownloading = false;
    private Syvelix.BravaVo.ZipDownloader _downloader;
    #endregion

    /// <summary>
    /// The downloader gets no clear-on-interrupt, no retry and no data-use dialog, so a failed
    /// download ends the run after a single error notification.
    /// </summary>
    public void SetupZip(string zipURL, string version)
    {
        this._zipURL = zipURL;

        this._downloader = new Syvelix.BravaVo.ZipDownloader(this, this._zipURL, version, false, false, false);

        if (this._downloader != null)
        {
            this._downloader.NotifyInternetError += this.InternetError;
            this._downloader.NotifyCorruptedFileError += this.CorruptedFileError;
            this._downloader.NotifyLowMemoryError += this.LowMemoryError;
            this._downloader.NotifyProgress += this.SetProgress;
            this._downloader.NotifyJsonDownloaded += this.PropertiesDownloaded;
            this._downloader.NotifySuccess += this.DownloadSuccessful;
        }
    }

    /// <summary>
    /// Call to start the work
    /// </summary>
    public void Load()
    {
        // Skipped when already downloaded or while a run is in progress, so repeated calls start
        // at most one coroutine.
        if (this._downloader != null && !this._downloader.Downloaded && !this._executingDownloading)
        {
            this._executingDownloading = true;
            
            this.StartCoroutine(this._downloader.Download());
        }
    }

    /// <summary>
    /// Clears only the downloader's downloaded flag; a later Load runs the whole download sequence
    /// again.
    /// </summary>
    public void Unload()
    {
        if (this._downloader != null)
        {
            this._downloader.Unload();
        }
    }

    /// <summary>
    /// Returns the resource ready status
    /// </summary>
    /// <returns>true is ready, false otherwise</returns>
    public bool IsReady()
    {
        if (this._downloader != null && !this._executingDownloading && this._downloader.Downloaded)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public bool HasCache()
    {
        if (this._downloader != null)
        {
            return this._downloader.HasCache();
        }
        else
        {
            return false;
        }
    }

    public bool HasNewVersion()
    {
        if (this._downloader != null)
        {
            return this._downloader.HasNewVersion();
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// Internet and corrupted-file errors both report NotifyDownloadFinished(false), so listeners
    /// cannot tell them apart.
    /// </summary>
    private void InternetError()
    {
        this._executingDownloading = false;

        if (this.NotifyDownloadFinished != null)
        {
            this.NotifyDownloadFinished(false);
        }
    }

    private void CorruptedFileError()
    {
        this._executingDownloading = false;

        if (this.NotifyDownloadFinished != null)
        {
            this.NotifyDownloadFinished(false);
        }
    }

    /// <summary>
    /// An extraction failure arrives as the downloader's low-memory notification and goes out as
    /// NotifyExtractError instead of NotifyDownloadFinished(false).
    /// </summary>
    private void LowMemoryError()
    {
        this._executingDownloading = false;

        if (this.NotifyExtractError != null)
        {
            this.NotifyExtractError();
        }
    }

    private void DownloadSuccessful()
    {
        this._executingDownloading = false;

        if (this.NotifyDownloadFinished != null)
        {
            this.NotifyDownloadFinished(true);
        }
    }

    private void SetProgress(float progress, int bytesRead, int totalBytes)
    {
        if (this.NotifyDownloadProgress != null)
        {
            this.NotifyDownloadProgress(progress, bytesRead, totalBytes);
        }
    }

    private void PropertiesDownloaded()
    {
        this.NotifyJsonDownloaded.Fire();
    }
}
