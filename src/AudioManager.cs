using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Syvelix.BravaVo;

/// <summary>
/// Manages a pool of audio players for sound effects playback and an audio player for background music.
/// </summary>
public class AudioManager : MonoBehaviour
{
	private const float MAX_VOLUME = 1f;
	private const int AudioPoolSize = 4;
	private static AudioManager _instance = null;

    private LocalizedAudioDataCollection _localizedAudioDataCollection;
    private AudioDataCollection _audioDataCollection;

	private AudioSource _backgroundAudioSource;

	public AudioDataCollection AudioDataCollection
	{
		get { return _audioDataCollection;}
		set { _audioDataCollection = value; }
    }

    // Clips for the background music
    public AudioClip DayBackgroundMusic;
    public AudioClip NightBackgroundMusic;
    public AudioClip _loadingBackgroundMusic;

    public static AudioManager Instance
	{
		get { return _instance;}
	}
	
	//Pool for audio source things
	private List<AudioSource> _audioSources = new List<AudioSource>();
    private List<AudioSource> _dynamicAudioSources = new List<AudioSource>();
    private List<AudioSourceData> _playingAudioList = new List<AudioSourceData>();
    private List<AudioSourceData> _stoppedAudioList = new List<AudioSourceData>();

	//bring the awake - get and not destroy the instance
	private void Awake()
	{
		//verifica se o manager ja foi criado
		if (_instance != null)
		{
			//if it was created, destroy this instance
			Destroy(this.gameObject);
		}
		else
		{
			_instance = this;

            this._backgroundAudioSource = this.gameObject.AddComponent<AudioSource>();
			
			//n destroy mesmo troncando de tela
			DontDestroyOnLoad(transform.gameObject);
			//iniciando o pooling de audio
			LoadPool();
		}
	}

    // Make sure we remove the singleton reference when destroyed
    private void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }

    // Update is called once per frame
    // it checks if the audio that was playing has stopped playing to notify relevant observers
    private void Update()
    {
        foreach (AudioSourceData audioSourceData in _playingAudioList.ToArray())
        {
            if (!audioSourceData.IsPlaying())
            {
                audioSourceData.EndSoundNotification();
                _stoppedAudioList.Add(audioSourceData);
            }
        }

        foreach (AudioSourceData stoppedAudio in _stoppedAudioList)
        {
            _playingAudioList.Remove(stoppedAudio);
        }
        _stoppedAudioList.Clear();
    }

    // Pool of four audio sources that will be used independently
    private void LoadPool()
	{
		for (int i = 0; i < AudioPoolSize;i++)
		{
			AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
			_audioSources.Add(audioSource);
		}
    }

    /// <summary>
    /// Play Background for the night scene with the default fade..
    /// </summary>
    public void PlayNight()
    {
        StartCoroutine(PlayBackgroundMusic(NightBackgroundMusic));
    }

    /// <summary>
    /// Play the Background music for the day scene with the default fade.
    /// </summary>
    public void PlayDay()
    {
        StartCoroutine(PlayBackgroundMusic(DayBackgroundMusic));
    }

    /// <summary>
    /// Play the background music for the loading screen with the default fade.
    /// </summary>
    public void PlayLoading()
    {
        StartCoroutine(PlayBackgroundMusic(_loadingBackgroundMusic));
    }

    /// <summary>
	/// Fades the volume then plays the background music for the new scene.
    /// </summary>
    /// <param name="audioClip">Audio clip of the background music</param>
    private IEnumerator PlayBackgroundMusic(AudioClip audioClip)
    {
        
		var isPlaying = (_backgroundAudioSource.isPlaying);
		if (isPlaying && audioClip.name.Equals(_backgroundAudioSource.clip.name))
		{
			yield return null;
			yield break;
		}

        if (isPlaying)
        {
            // Fade existing background music
            yield return StartCoroutine(VolumeFadeOut(0f));

            // Stop existing background music
            _backgroundAudioSource.Stop();
        }

        // Load background music
        _backgroundAudioSource.loop = true;
        _backgroundAudioSource.clip = audioClip;

        // Play background music from zero volume + fade in
        this.audio.volume = 0f;
        _backgroundAudioSource.Play();
        yield return StartCoroutine(VolumeFadeIn(MAX_VOLUME));
    }

    public void StopBackground()
    {
        _backgroundAudioSource.Stop();
    }

    public void StopBackgroundWithFade()
    {
        StopAllCoroutines();
        StartCoroutine(StopBackgroundWithFade(0f));
    }

    private IEnumerator StopBackgroundWithFade(float finalVolume)
    {
        yield return StartCoroutine(VolumeFadeOut(finalVolume));
        StopBackground();
    }

    public void DecreaseBackgroundVolumeWithFade(float volume)
    {
        StopAllCoroutines();
        StartCoroutine(VolumeFadeOut(volume));
    }

    public void IncreaseBackgroundVolumeWithFade(float volume)
    {
        StopAllCoroutines();
        StartCoroutine(VolumeFadeIn(volume));
    }
	
	/// <summary>
	/// Plays the background.
	/// </summary>
	public void PlayBackground()
	{
		if (!_backgroundAudioSource.isPlaying)
		{
			this.audio.volume = 0f;
			StartCoroutine(VolumeFadeIn(MAX_VOLUME));
			_backgroundAudioSource.Play();
		}
	}

    /// <summary>
    /// Fades in the volume up to <paramref name="volume"/>.
    /// </summary>
    /// <param name="volume">Final desired volume.</param>
    public IEnumerator VolumeFadeIn(float volume)
    {
        var maxVolume = volume * MAX_VOLUME;
        while (this.audio.volume < volume && this.audio.volume < maxVolume)
        {
            this.audio.volume += 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Fades out the volume down to <paramref name="volume"/> or 0.
    /// </summary>
    /// <param name="volume">Final desired volume.</param>
    public IEnumerator VolumeFadeOut(float volume)
    {
        while (this.audio.volume > volume && this.audio.volume > 0)
        {
            this.audio.volume -= 0.01f;
            yield return new WaitForSeconds(0.01f);
        }
    }

    // Plays the sound if there is no other sound from this manager playing
    public void PlayIfUnique(string id)
    {
        if (!SoundPlaying())
        {
            Play(id);
        }
    }

    // Plays the sound if a different sound is not playing
    public void PlayIfDifferent(string id)
    {
        if (!SoundPlaying(id))
        {
            Play(id);
        }
    }

	// Plays an audio clip from the active player in the pool
	public void Play(string id)
	{
        Play(id, null);
    }

    // Plays an audio clip from the active player in the pool and also notifies a caller when the audio stops playing
    public void Play(string id, Action<string> endSoundNotification)
    {
        var audioSource = GetAudioSource();
        if (audioSource == null)
        {
            return;
        }

        audioSource.loop = false;
        AudioData data = GetAudioDataById(id);

        if (data != null)
        {
            audioSource.clip = data.Audio;
            if (audioSource.clip != null)
            {
                audioSource.volume = data.Volume * MAX_VOLUME;
                audioSource.Play();
               _playingAudioList.Add(new AudioSourceData(id, audioSource, endSoundNotification));
            }
        }
    }

    // Plays an audio clip in an audio source that is independent from the pool
    public void PlayWithDynamicAudioSource(string id)
    {
        var audioSource = GetDynamicAudioSource();
        if (audioSource == null)
        {
            return;
        }

        audioSource.loop = false;
        AudioData data = GetAudioDataById(id);

        if (data != null)
        {
            audioSource.clip = data.Audio;
            if (audioSource.clip != null)
            {
                audioSource.volume = data.Volume * MAX_VOLUME;
                audioSource.Play();
            }
        }
    }

    // Stop the audio 
    public void Stop(string id)
    {
        AudioData data = GetAudioDataById(id);
        if (data != null)
        {
            AudioClip audioClip = data.Audio;
            if (audioClip != null)
            {
                foreach (AudioSource source in _audioSources)
                {
                    if (source != null && source.clip != null && source.clip.name.Equals(audioClip.name) && source.isPlaying)
                    {
                        source.Stop();
                        break;
                    }
                }
            }
            else
            {
                Debug.LogWarning("Could Not Stop Audio Clip: " + id);
            }
        }
        else
        {
            Debug.LogWarning("Could Not Stop Audio Clip: " + id);
        }
    }

    // Checks if there is an audio source that is not being used in the pool
    // returns the audio source or null
    public AudioSource GetAudioSource()
    {
        foreach (AudioSource audioSource in _audioSources)
        {
            if (!audioSource.isPlaying)
            {
                return audioSource;
            }
        }
        return null;
    }

    public AudioSource GetDynamicAudioSource()
    {
        foreach (AudioSource audioSource in _dynamicAudioSources)
        {
            if (!audioSource.isPlaying)
            {
                return audioSource;
            }
        }

        AudioSource source = this.gameObject.AddComponent<AudioSource>();
        source.mute = _backgroundAudioSource.mute;
        _dynamicAudioSources.Add(source);
        return source;
    }

    // Checks in the pool if there is any audio source playing a sound effect
	private bool SoundPlaying()
	{
		foreach (AudioSource audioSource in _audioSources)
		{
            if(audioSource.isPlaying)
            {
                return true;
            }
		}
		return false;
	}
	
    // Checks in the pool if there is any audio source playing a sound clip
    private bool SoundPlaying(string id)
    {
        foreach (AudioSourceData audioSourceData in _playingAudioList)
        {
            // Searchs for the same sound id
            if (Equals(audioSourceData.Id, id))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Gets the audio data identified by the specified id.
    /// </summary>
    /// <param name="id">The id.</param>
    public AudioData GetAudioDataById(string id)
    {
        AudioData data = null;
        if (data == null && _localizedAudioDataCollection != null)
            data = _localizedAudioDataCollection.GetAudioDataById(id);
        if (data == null && _audioDataCollection != null)
            data = _audioDataCollection.GetAudioDataById(id);
        if (data == null)
            Debug.Log("Audio error. Clip not found: " + id);
        return data;
    }

    /// <summary>
    /// Mutes all audio sources.
    /// </summary>
    /// <param name="mute">If set to <c>true</c> mute.</param>
	public void SetMute(bool mute)
	{
		_backgroundAudioSource.mute = mute;
		foreach (var audioSource in _audioSources)
		{
			audioSource.mute = mute;
		}
		foreach (var audioSource in _dynamicAudioSources)
		{
			audioSource.mute = mute;
		}
	}

    public void RegisterLocalizedAudioDataCollection(LocalizedAudioDataCollection collection)
    {
        _localizedAudioDataCollection = collection;
    }

    public void UnregisterLocalizedAudioDataCollection(LocalizedAudioDataCollection collection)
    {
        if (_localizedAudioDataCollection == collection)
        {
            _localizedAudioDataCollection = null;
        }
    }
}
