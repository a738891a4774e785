/*
 * Popup that shows terms text and a button opening a store page; the page also opens by itself
 * after the given number of seconds. Update counts _timerCounter down by one per elapsed second
 * until it reaches 0.
 */
using System.Collections;

using UnityEngine;

public class BravaVoCoPopup : AbstractPopup
{
    public UILabel _terms;
    public Clickable _goButton;

    private int _timerCounter;
    private float _lastUpdateTime = 0f;

    public override IEnumerator Init()
    {
        yield return null;
    }

    public override IEnumerator Exit()
    {
        yield return null;
    }

    public void SetupPopup(string terms, int time)
    {
        this._timerCounter = time;

        this._goButton.AddMethodToCallOnClick(this.OpenBravaVoGooglePlayStore);

        if (!string.IsNullOrEmpty(terms))
        {
            this._terms.text = terms;
        }

        // Each call starts another timer coroutine.
        StartCoroutine(GoToBravaVo(time));
    }

    protected void Update()
    {
        this._lastUpdateTime += Time.deltaTime;

        if (this._lastUpdateTime >= 1f && this._timerCounter >= 1)
        {
            this._timerCounter--;

            // Reset to 0 instead of reduced by 1, so time beyond a second is dropped; e.g. 1.03 s
            // counts once and the next tick starts from 0.
            this._lastUpdateTime = 0f;
        }
    }

    private IEnumerator GoToBravaVo(float time)
    {
        yield return new WaitForSeconds(time);

        this.OpenBravaVoGooglePlayStore();
    }

    public void OpenBravaVoGooglePlayStore()
    {
        Application.OpenURL("market://details?id=com.example.kidsapp");
    }
}
