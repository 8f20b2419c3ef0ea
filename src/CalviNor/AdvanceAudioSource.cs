using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// An AudioSource that tells when its clip has finished playing. A one-shot source is stopped
    /// there; a looping one keeps playing and never finishes.
    /// </summary>
    public class AdvanceAudioSource : MonoBehaviour
    {
        public delegate void AudioSourceEvent(AdvanceAudioSource source);

        public event AudioSourceEvent AudioSourceDidFinish;

        [SerializeField]
        private AudioSource baseAudioSource;
        [SerializeField]
        private bool isBGM;

        private bool isPlaying;

        public AudioSource BaseAudioSource { get { return baseAudioSource; } }

        /// <summary>Stops the source once its clip has played through.</summary>
        public bool OneShot { get; set; }

        public bool IsBGM { get { return isBGM; } }

        public void InitAudioSource()
        {
            if (baseAudioSource == null || baseAudioSource.gameObject != gameObject)
                baseAudioSource = gameObject.AddComponent<AudioSource>();
            baseAudioSource.playOnAwake = false;
        }

        public void InitWithAudioClip(AudioClip clip)
        {
            InitAudioSource();
            SetClip(clip);
        }

        public void SetClip(AudioClip clip)
        {
            baseAudioSource.clip = clip;
        }

        public void Play()
        {
            baseAudioSource.Play();
            isPlaying = true;
        }

        public void Stop()
        {
            baseAudioSource.Stop();
            isPlaying = false;
        }

        public void Pause()
        {
            baseAudioSource.Pause();
            isPlaying = false;
        }

        /// <summary>
        /// The source it made on its own object goes with it, so a destroyed player falls silent.
        /// </summary>
        void OnDestroy()
        {
            if (baseAudioSource != null && baseAudioSource.gameObject == gameObject)
                Destroy(baseAudioSource);
        }

        void Update()
        {
            if (isPlaying && !baseAudioSource.isPlaying)
            {
                isPlaying = false;
                if (OneShot)
                    baseAudioSource.Stop();
                AudioSourceDidFinish?.Invoke(this);
            }
        }
    }
}
