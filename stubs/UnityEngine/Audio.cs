// Stand-in for Unity's sound, which plays nothing: silent clips of a length, audio sources that
// count as playing for their clip's length, and a mixer whose snapshots take over when asked.
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        /// <summary>A silent clip of lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1;
        public float pitch = 1;
        [NonSerialized] float mPlayEnd = -1;

        /// <summary>True for the clip's length after Play, always while looping; never while off.</summary>
        public bool isPlaying
        {
            get
            {
                if (mPlayEnd < 0 || !isActiveAndEnabled) return false;
                return loop || Time.realtimeSinceStartup < mPlayEnd;
            }
        }

        public void Play() { mPlayEnd = Time.realtimeSinceStartup + (clip != null ? clip.length : 0); }

        internal override void OnEngineEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        internal override void OnEngineDisable() { mPlayEnd = -1; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        /// <summary>Stand-in only: the snapshot the mixer last transitioned to.</summary>
        public AudioMixerSnapshot CurrentSnapshot;
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer;

        public void TransitionTo(float timeToReach) { audioMixer.CurrentSnapshot = this; }
    }
}
