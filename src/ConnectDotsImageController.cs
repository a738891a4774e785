/*
 * Cross-fades between two textures, both hidden at start. Play waits 0.5 s, shows the second image
 * as if pressed, waits 0.4 s and shows the first, and only then enables real presses. After that,
 * each press plays the configured sound and fades to the second image, and each release fades back
 * to the first.
 */
using UnityEngine;
using System.Collections;


public class ConnectDotsImageController : MonoBehaviour
{
    public UITexture _image01Sprite;
    public UITexture _image02Sprite;
    public string _soundName;

    private bool canClick = false;
    public float _fadeTime = 0.1f;
    public float _fadeInTime = 2;

    public UITexture Image01Sprite
    {
        get
        {
            return _image01Sprite;
        }
    }

    public UITexture Image02Sprite
    {
        get
        {
            return _image02Sprite;
        }
    }

    void Start()
    {
        _image01Sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        _image02Sprite.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
    }

    void OnPress(bool isPressed)
    {
        Click(isPressed, false);
    }

    void Click(bool isPressed, bool fakeClick)
    {
        // A real press or release stops any fade still running, so two fades never write the same
        // colours; scripted clicks skip the stop.
        if (canClick && !fakeClick)
        {
            StopAllCoroutines();
        }

        if (canClick || fakeClick)
        {

            if (isPressed)
            {
                if (AudioManager.Instance != null)
                {
                    AudioManager.Instance.Play(_soundName);
                }
                StartCoroutine(Fade(_image02Sprite, _image01Sprite, false));
            }
            else
            {
                StartCoroutine(Fade(_image01Sprite, _image02Sprite, false));
            }
        }
    }

    public void Play()
    {
        StartCoroutine(FakeClick());
    }

    private IEnumerator FakeClick()
    {
        float currentTime = 0;
        while (currentTime < 0.5f)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }
        Click(true, true);
        currentTime = 0;
        while (currentTime < 0.4f)
        {
            currentTime += Time.deltaTime;
            yield return null;
        }
        Click(false, true);
        canClick = true;
    }

    private IEnumerator Fade(UITexture panelShow, UITexture panelHide, bool wait)
    {
        float currentTime = 0;
        if (wait)
        {
            while (currentTime < 0.4f)
            {
                currentTime += Time.deltaTime;
                yield return null;
            }
        }
        currentTime = 0;
        // The shown alpha starts at 0.8 and climbs past 1, while the hidden one falls from 0.9.
        // With _fadeTime 0.1, at 0.05 s they are 1.3 and 0.4; the lines after the loop then set
        // exactly 1 and 0.
        while (currentTime < _fadeTime)
        {
            panelShow.color = new Color (1.0f, 1.0f, 1.0f, 0.8f + currentTime/_fadeTime);
            panelHide.color = new Color (1.0f, 1.0f, 1.0f, 0.9f - currentTime/_fadeTime);
            currentTime += Time.deltaTime;
            yield return null;
        }
        panelShow.color =  new Color (1.0f, 1.0f, 1.0f, 1.0f);
        panelHide.color =  new Color (1.0f, 1.0f, 1.0f, 0.0f);

    }
}
