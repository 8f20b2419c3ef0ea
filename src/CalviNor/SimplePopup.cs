using System.Collections;
using Evmevan;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalviNor
{
    /// <summary>
    /// The popup base. PopupManager opens it with a Hashtable; as a plain popup it shows the
    /// Title, Description and Image it is given, and one button per ButtonFormat under
    /// ConfirmButton, DismissButton and CrossButton. A button closes the popup, then runs its
    /// action; a button without a format is hidden.
    /// </summary>
    public class SimplePopup : MonoBehaviour
    {
        [SerializeField]
        protected TextMeshProUGUI popupTitle;
        [SerializeField]
        protected TextMeshProUGUI popupDescription;
        [SerializeField]
        protected Image popupImage;
        [SerializeField]
        protected Button confirmButton;
        [SerializeField]
        protected TextMeshProUGUI confirmLabel;
        [SerializeField]
        protected Button dismissButton;
        [SerializeField]
        protected TextMeshProUGUI dismissLabel;
        [SerializeField]
        protected Button crossButton;

        protected Hashtable parameters = new Hashtable();

        public bool IsClosed { get; private set; }

        /// <summary>
        /// Called by PopupManager as the popup comes on screen; PopupDidShow follows once it has
        /// shown its first frame (after its own Start).
        /// </summary>
        public void Open(Hashtable parameters)
        {
            this.parameters = parameters ?? new Hashtable();
            IsClosed = false;
            InitPopup();
            StartCoroutine(DidShow());
        }

        IEnumerator DidShow()
        {
            yield return null;
            PopupDidShow();
        }

        protected virtual void InitPopup()
        {
            SetText(popupTitle, parameters[PopupProperty.Title]);
            SetText(popupDescription, parameters[PopupProperty.Description]);
            Sprite sprite = parameters[PopupProperty.Image] as Sprite;
            popupImage.gameObject.SetActive(sprite != null);
            popupImage.sprite = sprite;
            InitButtons();
        }

        /// <summary>
        /// A popup that holds buttons of its own sets them itself, and overrides this.
        /// </summary>
        protected virtual void InitButtons()
        {
            SetButton(confirmButton, confirmLabel, parameters[PopupProperty.ConfirmButton] as ButtonFormat);
            SetButton(dismissButton, dismissLabel, parameters[PopupProperty.DismissButton] as ButtonFormat);
            SetButton(crossButton, null, parameters[PopupProperty.CrossButton] as ButtonFormat);
        }

        /// <summary>
        /// A text is a key of the "Game" texts or, when there is no such key, shown as it is.
        /// </summary>
        protected void SetText(TextMeshProUGUI label, object text)
        {
            string value = text == null ? string.Empty : text.ToString();
            label.gameObject.SetActive(text != null);
            label.text = value.Length == 0 ? value : Language.Get(value, "Game");
        }

        protected void SetButton(Button button, TextMeshProUGUI label, ButtonFormat format)
        {
            button.onClick.RemoveAllListeners();
            button.gameObject.SetActive(format != null);
            if (format == null)
            {
                return;
            }
            if (label != null)
            {
                SetText(label, format.ButtonText);
            }
            button.transform.localPosition = format.Offset;
            button.onClick.AddListener(() =>
            {
                Close();
                if (format.ButtonAction != null)
                {
                    format.ButtonAction();
                }
            });
        }

        public virtual void PopupDidShow()
        {
        }

        /// <summary>
        /// The confirm and dismiss buttons, as a touch on them.
        /// </summary>
        public void Confirm()
        {
            confirmButton.onClick.Invoke();
        }

        public void Dismiss()
        {
            dismissButton.onClick.Invoke();
        }

        /// <summary>
        /// Takes the popup off screen; PopupManager then shows the next queued one.
        /// </summary>
        public virtual void Close()
        {
            if (IsClosed)
            {
                return;
            }
            IsClosed = true;
            gameObject.SetActive(false);
            // A popup whose own OnDisable hides this one's still leaves the manager's list and queue.
            if (SceneInstance<PopupManager>.Instance != null)
            {
                SceneInstance<PopupManager>.Instance.PopupDidClose(this);
            }
            Destroy(gameObject);
        }

        /// <summary>
        /// The device's back key: closes the popup.
        /// </summary>
        public virtual void BackAction()
        {
            Close();
        }

        protected virtual void OnDisable()
        {
            IsClosed = true;
            if (SceneInstance<PopupManager>.Instance != null)
            {
                SceneInstance<PopupManager>.Instance.PopupDidClose(this);
            }
        }
    }
}
