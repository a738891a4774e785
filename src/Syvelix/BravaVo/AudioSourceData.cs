using UnityEngine;
using System;

namespace Syvelix.BravaVo
{
    /// <summary>
    /// Class that stores the audio source id and adds a marker to notify a listener when the audio stops playing
    /// </summary>
    public class AudioSourceData
    {
        private string _id;
        private AudioSource _audioSource;
        private Action<string> _endSoundNotification;

        public AudioSourceData(string id, AudioSource audioSource, Action<string> endSoundNotification)
        {
            _id = id;
            _audioSource = audioSource;
            _endSoundNotification = endSoundNotification;
        }

        public string Id
        {
            get { return _id; }
        }

        public bool IsPlaying()
        {
            if (_audioSource != null && _audioSource.clip != null)
            {
                return _audioSource.isPlaying;
            }
            return false;
        }

        public void EndSoundNotification()
        {
            if (_endSoundNotification != null)
            {
                _endSoundNotification(_id);
            }
        }
    }
}
