/*
 * Shows a message with a whole-second countdown that Update lowers once per second. After the
 * given time it runs the timeout action and closes.
 */
using System;
using System.Collections;

public class InformationTimerPopup : AbstractPopup
{
    public UILabel _message;
    public UILabel _timer;

    int    _timerCounter;
    float  _lastUpdateTime;

    Action _timeoutAction;

    #region Implemented Methods
    public override IEnumerator Init()
    { 
        yield return null;
    }

    public override IEnumerator Exit()
    {
        yield return null;
    }
    #endregion

    public void SetupPopup(string message, int time, Action timeoutAction)
    {
        _message.text    = message;
        _timerCounter    = time;
        _timer.text      = _timerCounter.ToString();
        _timeoutAction   = timeoutAction;

        StartCoroutine( AutoClose(time) );
    }    

    protected void Update()
    {
        _lastUpdateTime += UnityEngine.Time.deltaTime;

        // The accumulator resets to 0 rather than subtracting 1, and the count never goes below 0;
        // a time of 3 shows 3, 2, 1, 0.
        if(_lastUpdateTime >= 1 && _timerCounter >= 1)
        {
            _timerCounter--;

            _timer.text = _timerCounter.ToString();
            _lastUpdateTime = 0;
        }
    }

    private IEnumerator AutoClose(float time)
    {
        yield return new UnityEngine.WaitForSeconds(time);

        if (_timeoutAction != null)
            _timeoutAction.Fire();

        Close();
    }
}
