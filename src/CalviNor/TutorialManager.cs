using SimpleJSON;
using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// Runs a JSON-driven tutorial (Resources Tutorial/Data/&lt;name&gt;): {"steps": [ ... ]}, each
    /// step the JSON node of a TutorialEntry built from the prefab Resources Tutorial/&lt;prefab&gt;
    /// under TargetCanvasTransform. A step ends when it has hidden itself, after its button was
    /// tapped or by itself; then the next one shows. The step reached is saved, so a tutorial left
    /// halfway resumes there and a finished one does not play again.
    /// </summary>
    public class TutorialManager : Singleton<TutorialManager>
    {
        public const string KEY_STEPS = "steps";
        public const string KEY_PREFAB = "prefab";

        [SerializeField]
        protected Transform targetCanvasTransform;

        protected JSONArray steps;
        protected TutorialEntry currentEntry;

        public event System.Action OnTutorialFinished;

        public string CurrentTutorial { get; private set; }

        public int CurrentStep { get; private set; }

        public bool IsPlaying
        {
            get { return steps != null; }
        }

        /// <summary>
        /// Where steps are put and scene objects are looked up; this object when none is set.
        /// </summary>
        public Transform TargetCanvasTransform
        {
            get { return targetCanvasTransform != null ? targetCanvasTransform : transform; }
            set { targetCanvasTransform = value; }
        }

        static string SaveKey(string tutorialName)
        {
            return "TUTORIAL_STEP_" + tutorialName;
        }

        public static bool IsFinished(string tutorialName)
        {
            return PlayerPrefs.GetInt(SaveKey(tutorialName), 0) == -1;
        }

        /// <summary>
        /// Starts the tutorial at its saved step; false when it is finished, playing or has no data.
        /// </summary>
        public bool Play(string tutorialName)
        {
            TextAsset data = Resources.Load<TextAsset>("Tutorial/Data/" + tutorialName);
            if (IsPlaying || IsFinished(tutorialName) || data == null)
            {
                return false;
            }
            steps = JSON.Parse(data.text)[KEY_STEPS].AsArray;
            if (steps == null)
            {
                return false;
            }
            CurrentTutorial = tutorialName;
            ShowStep(PlayerPrefs.GetInt(SaveKey(tutorialName), 0));
            return true;
        }

        protected void ShowStep(int index)
        {
            CurrentStep = index;
            if (index >= steps.Count)
            {
                PlayerPrefs.SetInt(SaveKey(CurrentTutorial), -1);
                steps = null;
                currentEntry = null;
                if (OnTutorialFinished != null)
                {
                    OnTutorialFinished();
                }
                return;
            }
            PlayerPrefs.SetInt(SaveKey(CurrentTutorial), index);
            JSONNode step = steps[index];
            GameObject prefab = Resources.Load<GameObject>("Tutorial/" + (string)step[KEY_PREFAB]);
            GameObject go = Instantiate(prefab, TargetCanvasTransform, false);
            TutorialEntry entry = go.GetComponent<TutorialEntry>();
            entry.SetData(step);
            entry.Show();
        }

        public void TutorialWillShow(TutorialEntry entry)
        {
            currentEntry = entry;
        }

        public void TutorialDidShow(TutorialEntry entry)
        {
            SimpleTutorialEntry simpleEntry = entry as SimpleTutorialEntry;
            if (simpleEntry != null)
            {
                simpleEntry.ChangeGeneralText();
            }
        }

        public void TutorialWillHide(TutorialEntry entry)
        {
        }

        /// <summary>
        /// The step is over: it goes and the next one shows.
        /// </summary>
        public void TutorialDidHide(TutorialEntry entry)
        {
            if (entry != currentEntry)
            {
                return;
            }
            Destroy(entry.gameObject);
            ShowStep(CurrentStep + 1);
        }

        /// <summary>
        /// The step's button was tapped: its click sound plays and the step hides.
        /// </summary>
        public void TutorialButtonOnClick(TutorialEntry entry)
        {
            if (entry == currentEntry)
            {
                Singleton<SoundManager>.Instance.Play((string)steps[CurrentStep][SimpleTutorialEntry.KEY_CLICK_SOUND], false);
            }
            entry.Hide();
        }
    }
}
