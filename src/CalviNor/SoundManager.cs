/*
 * Singleton audio component that keeps one background-music source and a ring of ten pooled
 * sources for one-shot effects, checking the music and effect flags stored in GameSave. Awake
 * keeps the first instance, starts the intro and replays it on each finish, then builds the pool.
 * GameStart swaps that finish handler so each finish loads the next numbered track. Play(string)
 * loads clips from Resources and sends them to the pool or to a new looping component. OnPopupShow
 * and OnPopupClose pause the music behind a looping substitute source, then remove it and resume.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace CalviNor
{
    public class SoundManager : Singleton<SoundManager>
    {
        /// <summary>
        /// PlayBGM replaces this when another source is played as music; its finish event drives
        /// RepeatBGM or SwitchBGM.
        /// </summary>
        [SerializeField] AdvanceAudioSource bgmAudioSource;
        [SerializeField] AudioSource musicSource;
        [SerializeField] AudioMixerGroup sfxMixer;

        private string soundFolderPath = "Audio";
        /// <summary>
        /// Index of the last numbered track loaded; starting at 1 with numOfBGM 2, SwitchBGM
        /// computes 2 % 2 = 0, then 1, alternating bgm0 and bgm1.
        /// </summary>
        private int currentBGM = 1;
        private int numOfBGM = 2;
        /// <summary>
        /// Set in Awake from Instance; a later copy finds it set to another object and destroys its
        /// own game object.
        /// </summary>
        public static SoundManager instance;
        private bool pauseSFX = false;

        private const int ADVANCE_AUDIO_SOURCE_SIZE = 10;

        private AdvanceAudioSource[] advanceAudioSource;
        /// <summary>
        /// Next pool slot; it wraps modulo the pool size, so the eleventh effect takes the slot of
        /// the first.
        /// </summary>
        private int currentAudioSourceIndex = 0;

        /// <summary>
        /// Non-null only between OnPopupShow with music on and OnPopupClose; while it exists,
        /// StopBGM and ResumeBGM act on it instead of the main music.
        /// </summary>
        private AdvanceAudioSource backupSource;


        #region Core

        private void OnEnable()
        {
        }

        private void OnDisable()
        {
            bgmAudioSource.AudioSourceDidFinish -= SwitchBGM;
        }

        protected override void Awake()
        {
            // Only the first instance runs the setup below; any other copy returns before touching
            // the music.
            if (instance == null)
            {
                base.Awake();
                instance = Instance;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }

            // Until GameStart swaps the handler, each finish of the intro replays it.
            bgmAudioSource.AudioSourceDidFinish += RepeatBGM;
            bgmAudioSource.BaseAudioSource.clip = Resources.Load<AudioClip>(soundFolderPath + "/BGM/intro");
            bgmAudioSource.Play();

            // The intro is started first and then stopped at once when the music flag is off.
            if (!GameSave.MusicOn)
            {
                StopBGM();
            }

            SetupAudioSource();
            // Keeps the manager across scene loads.
            DontDestroyOnLoad(this);

        }

        /// <summary>
        /// Call to switch to in game music.
        /// </summary>
        public virtual void GameStart()
        {
            // Stops the current music and swaps the finish handler, then calls SwitchBGM directly
            // to load and start the first numbered track.
            StopBGM();
            bgmAudioSource.AudioSourceDidFinish -= RepeatBGM;
            bgmAudioSource.AudioSourceDidFinish += SwitchBGM;
            SwitchBGM(bgmAudioSource);
        }

        #endregion

        #region Audio Source (one shot)

        private void SetupAudioSource()
        {
            advanceAudioSource = new AdvanceAudioSource[ADVANCE_AUDIO_SOURCE_SIZE];
            for (int i = 0; i < advanceAudioSource.Length; i++)
            {
                // The ten components are added to this same object once and reused by
                // Play(AudioClip).
                advanceAudioSource[i] = gameObject.AddComponent<AdvanceAudioSource>();
                advanceAudioSource[i].InitAudioSource();
            }
        }

        public virtual AdvanceAudioSource Play(string audioClipName, bool loop = false)
        {
            if (!GameSave.SfxOn)
            {
                return null;
            }
            if (string.IsNullOrEmpty(audioClipName))
            {
                return null;
            }

            // Clip names are paths under the Audio folder in Resources; for example "hit" loads
            // Audio/hit.
            AudioClip clip = Resources.Load<AudioClip>(soundFolderPath + "/" + audioClipName);

            if (clip == null)
            {
                Debug.Log("AudioClip not found: " + audioClipName);
                return null;
            }

            // Looping clips get a fresh component instead of a pool slot, so later one-shots do
            // not take them over.
            return loop ? Loop(clip) : Play(clip);
        }

        /// <summary>
        /// Play the given clip as a one shot SFX.
        /// </summary>
        /// <param name="clip"></param>
        /// <returns></returns>
        public virtual AdvanceAudioSource Play(AudioClip clip)
        {
            // Takes the next slot in turn without checking whether it is still busy. Unlike
            // Play(string), this overload does not check the effect flag.
            AdvanceAudioSource audioSource = advanceAudioSource[currentAudioSourceIndex];

            audioSource.OneShot = true;
            audioSource.SetClip(clip);
            audioSource.BaseAudioSource.outputAudioMixerGroup = sfxMixer;
            audioSource.Play();
            currentAudioSourceIndex++;
            currentAudioSourceIndex %= ADVANCE_AUDIO_SOURCE_SIZE;

            return audioSource;
        }

        public virtual AdvanceAudioSource Loop(AudioClip clip)
        {
            AdvanceAudioSource audioSource = gameObject.AddComponent<AdvanceAudioSource>();
            audioSource.InitWithAudioClip(clip);
            audioSource.BaseAudioSource.outputAudioMixerGroup = sfxMixer;
            audioSource.BaseAudioSource.loop = true;
            audioSource.Play();
            return audioSource;
        }

        protected virtual void DestroyAudioSource(AdvanceAudioSource audioSource)
        {
            Destroy(audioSource);
        }

        /// <summary>
        /// Play the audio source as BGM or SFX depending on its IsBGM flag.
        /// </summary>
        /// <param name="audioSource"></param>
        public virtual void Play(AdvanceAudioSource audioSource)
        {
            if (audioSource.IsBGM)
            {
                PlayBGM(audioSource);
            }
            else
            {
                PlaySFX(audioSource);
            }
        }

        #endregion

        #region BGM

        protected virtual void PlayBGM(AdvanceAudioSource audioSource)
        {
            // The old music source is stopped before being replaced, and the new one is stored
            // even when music is off, so a later ResumeBGM can play it.
            if (bgmAudioSource != null && bgmAudioSource != audioSource)
            {
                bgmAudioSource.Stop();
            }

            bgmAudioSource = audioSource;

            if (!GameSave.MusicOn)
            {
                return;
            }
            audioSource.Play();
        }



        protected virtual void PlaySFX(AdvanceAudioSource audioSource)
        {
            if (!GameSave.SfxOn)
            {
                return;
            }
            audioSource.Play();
        }

        public virtual void ResumeBGM()
        {
            // While a popup substitute exists, only it is resumed; otherwise the main music goes
            // back through Play, which routes by IsBGM.
            if (bgmAudioSource && backupSource == null)
            {
                Play(bgmAudioSource);
            }

            if (backupSource)
            {
                Play(backupSource);
            }
        }

        public virtual void PauseBGM()
        {
            if (bgmAudioSource)
            {
                bgmAudioSource.Pause();
            }
        }

        public virtual void StopBGM()
        {
            if (bgmAudioSource && backupSource == null)
            {
                bgmAudioSource.Stop();
            }

            if (backupSource)
            {
                backupSource.Stop();
            }
        }

        #endregion

        #region Setting

        public virtual void ToggleMusic(bool isOn)
        {
            GameSave.MusicOn = isOn;
            if (isOn)
            {
                ResumeBGM();
            }
            else
            {
                StopBGM();
            }
        }

        /// <summary>
        /// Only the saved flag changes; effects already playing go on, and later Play(string) calls
        /// return null.
        /// </summary>
        public virtual void ToggleSFX(bool isOn)
        {
            GameSave.SfxOn = isOn;
        }

        public virtual void PauseSFX()
        {
            pauseSFX = true;
        }

        public virtual void ResumeSFX()
        {
            pauseSFX = false;
        }


        #endregion

        #region Global
        private void RepeatBGM(AdvanceAudioSource bgm)
        {
            bgm.Play();
        }

        private void SwitchBGM(AdvanceAudioSource bgm)
        {
            currentBGM = ++currentBGM % numOfBGM;
            // Loads Audio/BGM/bgm0 or bgm1 into the same source; the clip is swapped even when
            // music is off, but playback starts only when it is on.
            bgm.BaseAudioSource.clip = Resources.Load<AudioClip>(soundFolderPath + "/BGM/bgm" + currentBGM);
            if (GameSave.MusicOn)
            {
                bgm.Play();
            }
        }

        public void OnPopupShow()
        {
            PauseBGM();
            PauseSFX();
            if (GameSave.MusicOn && backupSource == null)
            {
                // The substitute loops the intro through the effects mixer group and is created
                // only when music is on and none exists yet.
                backupSource = gameObject.AddComponent<AdvanceAudioSource>();
                AudioClip clip = Resources.Load<AudioClip>(soundFolderPath + "/BGM/intro");
                backupSource.InitWithAudioClip(clip);
                backupSource.BaseAudioSource.outputAudioMixerGroup = sfxMixer;
                backupSource.BaseAudioSource.loop = true;
                backupSource.BaseAudioSource.Play();
            }
        }

        public void OnPopupClose()
        {
            // The substitute is removed before ResumeBGM, so that call plays the main music again
            // instead of the substitute.
            if (backupSource != null)
            {
                Destroy(backupSource);
                backupSource = null;
            }

            ResumeBGM();
            ResumeSFX();
        }
        #endregion
    }
}
