// Stand-in for the engine's sound (AudioClip, AudioSource, UnityEngine.Audio.AudioMixer): nothing is heard; a source
// knows what it plays and for how long, by the frame loop's Time.time.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>lengthSamples per channel, so the clip lasts lengthSamples / frequency seconds.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class AudioSource : Behaviour
    {
        [NonSerialized] private bool _playing;
        [NonSerialized] private float _start, _oneShotsEnd = float.NegativeInfinity;

        /// <summary>Test knob: the clips given to PlayOneShot, in order.</summary>
        [NonSerialized] public readonly List<AudioClip> PlayedOneShots = new List<AudioClip>();

        /// <summary>Test knob: how many times Play started the clip.</summary>
        [NonSerialized] public int PlayCount;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        /// <summary>True while the clip played by Play has not run out (always, when looping) or a one-shot still sounds.</summary>
        public bool isPlaying => isActiveAndEnabled &&
            (_playing && clip != null && (loop || Time.time < _start + clip.length) || Time.time < _oneShotsEnd);

        /// <summary>A disabled source does not play, as in the engine.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled || clip == null) return;
            _playing = true;
            _start = Time.time;
            PlayCount++;
        }

        public void PlayOneShot(AudioClip oneShot) => PlayOneShot(oneShot, 1f);

        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (!isActiveAndEnabled || oneShot == null) return;
            PlayedOneShots.Add(oneShot);
            _oneShotsEnd = Math.Max(_oneShotsEnd, Time.time + oneShot.length);
        }

        public void Stop()
        {
            _playing = false;
            _oneShotsEnd = float.NegativeInfinity;
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>Exposed parameters by name; an unset one reads as absent (false, 0).</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => _values.TryGetValue(name, out value);
    }
}
