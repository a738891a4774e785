using UnityEngine;
using System;

namespace Syvelix.BravaVo
{
	//information data about the sound - field will be displayed in the editor
	[Serializable]
	public class AudioData
	{
		public string Id;
		public AudioClip Audio;
        public float Volume = 1;
    }
}
