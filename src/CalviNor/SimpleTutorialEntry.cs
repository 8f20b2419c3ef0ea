/*
 * Runs one tutorial step configured by a JSON node. Show tells TutorialManager, drops the previous
 * target button, sets the Image on this object, activates the step and then calls showDelayed
 * after the JSON delay. showDelayed enables and disables the listed objects, finds and optionally
 * highlights the target button, and starts the show animation. Without a show animation type the
 * step finishes at once through tutorialDidShow, which re-activates the target button or, when
 * autoHide is missing or true, hides the step. Hide follows the same pattern with the hide
 * animation, and a click on the target button deactivates it and reports to the manager.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using CalviNor;
using Evmevan;

namespace CalviNor
{
    public class SimpleTutorialEntry : TutorialEntry
    {
        /// <summary>
        /// JSON field names read from tutorialData.
        /// </summary>
        public static string KEY_SHOW_ANIMATION_TYPE = "showAnimationType";
        public static string KEY_SHOW_ANIMATION_NAME = "showAnimationName";

        public static string KEY_HIDE_ANIMATION_TYPE = "hideAnimationType";
        public static string KEY_HIDE_ANIMATION_NAME = "hideAnimationName";

        public static string KEY_AUTO_HIDE = "autoHide";

        public static string KEY_DIALOG_TXT = "dialogText";

        public static string KEY_PREFAB_BUTTON_NAME = "prefabButtonName";
        public static string KEY_SCENE_BUTTON_NAME = "sceneButtonName";

        public static string KEY_CLICK_SOUND = "clickSound";

        public static string KEY_HIGHLIGHT_BUTTON = "highlightButton";

        public static string KEY_ENABLE_GAMEOBJECTS = "enableGameObjects";
        public static string KEY_DISABLE_GAMEOBJECTS = "disableGameObjects";

        public static string KEY_DELAY = "delay";
        public static string KEY_ENABLE_BLOCK = "enableBlock";

        protected JSONNode tutorialData;
        protected GameObject targetButtonObj;

        protected Button targetButton;
        [SerializeField]
        protected Animator tutorialAnimator;
        [SerializeField]
        protected Text generalText;
        [SerializeField]
        protected HighlightWithArrow highlightButton;

        public override void SetData(JSONNode data)
        {
            this.tutorialData = data;
        }

        public override void Show()
        {
            Singleton<TutorialManager>.Instance.TutorialWillShow(this);

            ResetPrefab();

            SetBlock();

            this.gameObject.SetActive(true);

            float delay = this.tutorialData[KEY_DELAY].AsFloat;
            // Invoke calls showDelayed by its name string, so renaming that method breaks this
            // call.
            this.Invoke("showDelayed", delay);
        }

        protected virtual void SetBlock()
        {
            // Tests whether autoHide is present but reads enableBlock: with no autoHide key the
            // Image is always enabled; otherwise enableBlock decides.
            Image graphic = this.GetComponent<Image>();
            if (graphic != null)
            {
                if (this.tutorialData[KEY_AUTO_HIDE] == null)
                {
                    graphic.enabled = true;
                }
                else
                {
                    graphic.enabled = this.tutorialData[KEY_ENABLE_BLOCK].AsBool;
                }
            }
        }

        protected virtual void showDelayed()
        {
            // The enable list runs first, so an object named in both lists ends up inactive.
            SetTargetGameObjects(true);
            SetTargetGameObjects(false);

            SetTargetButton();

            HighlightTargetButton();

            HandleShowAnimation();
        }

        /// <summary>
        /// Only "CrossFade" is handled; it plays the state named by showAnimationName with zero
        /// transition time. With any type set, tutorialDidShow is not called here, and an unknown
        /// type plays nothing.
        /// </summary>
        public override void HandleShowAnimation()
        {
            string animationType = this.tutorialData[KEY_SHOW_ANIMATION_TYPE];
            if (animationType != null)
            {
                switch (animationType)
                {
                    case "CrossFade":
                        {
                            string animationName = this.tutorialData[KEY_SHOW_ANIMATION_NAME];
                            this.tutorialAnimator.CrossFade(animationName, 0.0f);
                            break;
                        }
                }
            }
            else
            {
                tutorialDidShow();
            }
        }

        protected virtual void tutorialDidShow()
        {
            Singleton<TutorialManager>.Instance.TutorialDidShow(this);

            // With a target button the step stays open until the button is clicked.
            if (this.targetButtonObj)
            {
                this.targetButtonObj.SetActive(true);
            }
            else if (string.IsNullOrEmpty(this.tutorialData[KEY_AUTO_HIDE]) || this.tutorialData[KEY_AUTO_HIDE].AsBool)
            {
                this.Hide();
            }
        }

        public override void Hide()
        {
            Singleton<TutorialManager>.Instance.TutorialWillHide(this);

            HandleHideAnimation();
        }

        public override void HandleHideAnimation()
        {
            string hideAnimationType = this.tutorialData[KEY_HIDE_ANIMATION_TYPE];
            if (hideAnimationType != null)
            {
                switch (hideAnimationType)
                {
                    case "CrossFade":
                        {
                            string hideAnimationName = this.tutorialData[KEY_HIDE_ANIMATION_NAME];
                            this.tutorialAnimator.CrossFade(hideAnimationName, 0.0f);
                            break;
                        }
                }
            }
            else
            {
                tutorialDidHide();
            }
        }

        protected virtual void tutorialDidHide()
        {
            Singleton<TutorialManager>.Instance.TutorialDidHide(this);
        }

        public override void ButtonOnClick()
        {
            this.targetButtonObj.SetActive(false);

            Singleton<TutorialManager>.Instance.TutorialButtonOnClick(this);
        }

        /// <summary>
        /// Removes this entry's listener from the previous button, so a reused entry does not
        /// report the same click twice.
        /// </summary>
        public virtual void ResetPrefab()
        {
            if (targetButton)
            {
                targetButton.onClick.RemoveListener(this.ButtonOnClick);
            }
            this.targetButton = null;
            this.targetButtonObj = null;
            if (highlightButton)
            {
                highlightButton.enabled = false;
            }
        }

        /// <summary>
        /// Looks first for a child of this entry named prefabButtonName. Otherwise it finds a scene
        /// object by sceneButtonName and clones it under this entry, so the original stays in place
        /// and only the copy gets the click listener.
        /// </summary>
        public virtual void SetTargetButton()
        {
            Transform buttonTransform;
            string prefabName = this.tutorialData[KEY_PREFAB_BUTTON_NAME];
            if (prefabName != null && (buttonTransform = this.transform.FindRecursively(prefabName)) != null)
            {
                this.targetButton = buttonTransform.GetComponent<Button>();
                this.targetButtonObj = this.targetButton.gameObject;
            }
            else
            {
                string sceneName = this.tutorialData[KEY_SCENE_BUTTON_NAME];
                GameObject sceneButtonObj = GameObject.Find(sceneName);
                if (sceneButtonObj != null)
                {
                    GameObject clone = GameObject.Instantiate(sceneButtonObj, sceneButtonObj.transform.position, sceneButtonObj.transform.rotation);
                    clone.transform.SetParentAndKeepScale(this.transform);

                    this.targetButtonObj = clone;
                    this.targetButton = clone.GetComponentInChildren<Button>();
                }
            }

            if (this.targetButton != null)
            {
                this.targetButton.onClick.AddListener(this.ButtonOnClick);
            }
        }

        /// <summary>
        /// Names are searched under TutorialManager's TargetCanvasTransform; names that are not
        /// found are skipped.
        /// </summary>
        public virtual void SetTargetGameObjects(bool enable)
        {
            JSONArray objectsArray = this.tutorialData[enable ? KEY_ENABLE_GAMEOBJECTS : KEY_DISABLE_GAMEOBJECTS].AsArray;
            if (objectsArray != null)
            {
                foreach (JSONData objData in objectsArray)
                {
                    Transform targetObject = Singleton<TutorialManager>.Instance.TargetCanvasTransform.FindRecursively(objData.Value);
                    if (targetObject != null)
                    {
                        targetObject.gameObject.SetActive(enable);
                    }
                }
            }
        }

        /// <summary>
        /// Needs a target button, highlightButton set to true in the JSON and an active button; it
        /// then fetches HighlightWithArrow from this object, replacing the serialized reference.
        /// </summary>
        public virtual void HighlightTargetButton()
        {
            if (this.targetButton == null || !this.tutorialData[KEY_HIGHLIGHT_BUTTON].AsBool || !this.targetButton.IsActive())
            {
                return;
            }
            this.highlightButton = base.gameObject.GetComponent<HighlightWithArrow>();
            this.highlightButton.TargetGameObject = this.targetButtonObj;
            this.highlightButton.enabled = true;
        }

        public virtual void ChangeGeneralText()
        {
            // The JSON value is a key passed to Language.Get, not the displayed text.
            string dialogText = this.tutorialData[KEY_DIALOG_TXT];
            if (dialogText != null)
            {
                generalText.text = Language.Get(dialogText);
            }
        }
    }
}
