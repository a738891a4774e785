using UnityEngine;
using Syvelix.BravaVo;

/// <summary>
/// Collection of sounds and music. One instance of this class is needed for each executable.
/// </summary>
public class LocalizedAudioDataCollection : AudioDataCollection
{
    private void Awake()
    {
        DontDestroyOnLoad(this);
        Init();
        AudioManager.Instance.RegisterLocalizedAudioDataCollection(this);
    }

    // Unregisters the AudioDataCollection when being destroyed
    private void OnDestroy()
    {
        if (AudioManager.Instance != null)
        {
            AudioManager.Instance.UnregisterLocalizedAudioDataCollection(this);
        }
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }
}
