using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// Wraps an AudioSource of its own: Play plays the clip for the clip's length, after which the
    /// source stops and raises AudioSourceDidFinish. A looping clip never finishes.
    /// </summary>
    public class AdvanceAudioSource : MonoBehaviour
    {
        public delegate void AudioSourceEvent(AdvanceAudioSource audioSource);

        public event AudioSourceEvent AudioSourceDidFinish;

        /// <summary>A one-shot source gives its clip up when it finishes.</summary>
        public bool OneShot { get; set; }

        public bool IsBGM;

        private AudioSource baseAudioSource;
        private bool playing;

        public AudioSource BaseAudioSource
        {
            get
            {
                if (baseAudioSource == null)
                {
                    baseAudioSource = gameObject.AddComponent<AudioSource>();
                    baseAudioSource.playOnAwake = false;
                }
                return baseAudioSource;
            }
        }

        /// <summary>True from Play until the clip has run out, Pause or Stop.</summary>
        public bool IsPlaying
        {
            get { return playing; }
        }

        public void InitAudioSource()
        {
            BaseAudioSource.loop = false;
        }

        public void InitWithAudioClip(AudioClip clip)
        {
            InitAudioSource();
            SetClip(clip);
        }

        public void SetClip(AudioClip clip)
        {
            BaseAudioSource.Stop();
            BaseAudioSource.clip = clip;
            playing = false;
        }

        public void Play()
        {
            if (BaseAudioSource.clip == null)
            {
                return;
            }
            BaseAudioSource.Play();
            playing = true;
        }

        public void Pause()
        {
            BaseAudioSource.Pause();
            playing = false;
        }

        public void Stop()
        {
            BaseAudioSource.Stop();
            playing = false;
        }

        void Update()
        {
            if (!playing || BaseAudioSource.isPlaying)
            {
                return;
            }
            playing = false;
            BaseAudioSource.Stop();
            if (OneShot)
            {
                BaseAudioSource.clip = null;
            }
            if (AudioSourceDidFinish != null)
            {
                AudioSourceDidFinish(this);
            }
        }
    }
}
