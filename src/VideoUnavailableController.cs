/*
 * Shows a blinking frame over a tile. Show activates the object and starts Animate, which toggles
 * _frame.enabled every _period seconds, starting from disabled. Hide and OnDestroy end the
 * blinking through Stop, which halts it at once.
 */
using UnityEngine;
using System.Collections;

public class VideoUnavailableController : MonoBehaviour
{
    public UISprite _frame;

    private bool _stop;
    public float _period = 1.0f;

    public void Play()
    {
        _stop = false;
        StartCoroutine( Animate() );
    }

    public void Stop()
    {
        _stop = true;
        StopAllCoroutines();
    }

    public void Hide()
    {
        Stop();
        gameObject.SetActiveRecursively( false );
    }

    public void Show()
    {
        gameObject.SetActiveRecursively( true );
        Play();
    }

    public IEnumerator Animate()
    {
        bool enable = false;

        while( !_stop )
        {
            _frame.enabled = enable;
            enable = !enable;
            yield return new WaitForSeconds( _period );
        }
    }

    void OnDestroy()
    {
        Stop();
    }
}
