using UnityEngine;

namespace Abandoned.Cola.Components
{
    /// <summary>
    /// Plays the AudioSource beside it.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class SoundPlay : MonoBehaviour
    {
        private AudioSource _source;

        private AudioSource Source
        {
            get
            {
                if (_source == null)
                {
                    _source = GetComponent<AudioSource>();
                }

                return _source;
            }
        }

        /// <summary>
        /// Does not restart a sound that is still playing.
        /// </summary>
        public void Play()
        {
            if (!Source.isPlaying)
            {
                Source.Play();
            }
        }

        public void ForcePlay()
        {
            Source.Play();
        }
    }
}
