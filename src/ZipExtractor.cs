/*
 * Runs IOUtils.Extract on a background thread and lets a coroutine wait for it. Extract starts the
 * thread, then yields one frame at a time until the state leaves None. The thread writes Done or
 * Error through the locked property, and the field is volatile so the main-thread loop sees the
 * change.
 */
using System.Threading;
using System.Collections;

using UnityEngine;

public class ZipExtractor
{
    public enum State
    {
        None = 0,
        Done = 1,
        Error = 2,
    }

    #region Private variables
    private Thread _thread;
    private volatile State  _extractState;
    private string _zipFilePath;
    private string _extractionZipDir;
    private object _lock = new object();
    #endregion

    public ZipExtractor(string zipFilePath, string extractionZipDir)
    {
        this._zipFilePath = zipFilePath;
        this._extractionZipDir = extractionZipDir;
    }

    public State ExtractState
    {
        get
        {
            lock (this._lock)
            {
                return this._extractState;
            }
        }
        set
        {
            lock (this._lock)
            {
                this._extractState = value;
            }
        }
    }

    public IEnumerator Extract()
    {
        this.StartExtract();

        // When this returns, ExtractState is Done or Error, never None.
        while (this._extractState == State.None)
        {
            yield return null;
        }
    }
    
    private void StartExtract()
    {
        this._extractState = State.None;

        this._thread = new Thread(this.DoExtract);

        this._thread.Start();
    }

    private void DoExtract()
    {
        bool success = Syvelix.BravaVo.IOUtils.Extract(this._zipFilePath, this._extractionZipDir);

        if (success)
        {
            this.ExtractState = State.Done;
        }
        else
        {
            this.ExtractState = State.Error;
        }
    }
}
