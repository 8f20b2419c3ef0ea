using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalviNor
{
    /// <summary>
    /// Opens the popups. ShowPopup puts one on screen at once; AddPopupToQueueAndShow queues it,
    /// and the queued popups come one at a time, in order, each when the one before has closed.
    /// </summary>
    public class PopupManager : SceneInstance<PopupManager>
    {
        /// <summary>
        /// Raised by the popups themselves with their type name when they close.
        /// </summary>
        public System.Action<string> OnPopupClosed;

        protected Queue<KeyValuePair<Hashtable, Transform>> popupQueue = new Queue<KeyValuePair<Hashtable, Transform>>();
        protected List<SimplePopup> openPopups = new List<SimplePopup>();
        protected SimplePopup queuedPopup;

        /// <summary>
        /// The popup opened last that is still open, or null.
        /// </summary>
        public SimplePopup ActivePopup
        {
            get { return openPopups.Count > 0 ? openPopups[openPopups.Count - 1] : null; }
        }

        protected virtual void Awake()
        {
            instance = this;
        }

        protected virtual void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape) && ActivePopup != null)
            {
                ActivePopup.BackAction();
            }
        }

        public GameObject GetPopupPrefab(PopupPrefab prefab)
        {
            return Resources.Load<GameObject>("Prefab/Popup/" + prefab);
        }

        public SimplePopup ShowPopup(Hashtable parameters)
        {
            return ShowPopup(parameters, null);
        }

        /// <summary>
        /// Opens the popup under parent, or under the scene's PopupContainer (else this object).
        /// </summary>
        public SimplePopup ShowPopup(Hashtable parameters, Transform parent)
        {
            GameObject prefab = parameters[PopupProperty.Prefab] as GameObject;
            if (prefab == null)
            {
                Debug.LogError("PopupManager: no popup prefab given");
                return null;
            }
            if (parent == null)
            {
                parent = PopupContainer.Instance != null ? PopupContainer.Instance.transform : transform;
            }
            GameObject go = Instantiate(prefab, parent, false);
            go.transform.SetAsLastSibling();
            SimplePopup popup = go.GetComponent<SimplePopup>();
            if (popup == null)
            {
                Debug.LogError("PopupManager: " + prefab.name + " carries no popup");
                Destroy(go);
                return null;
            }
            openPopups.Add(popup);
            popup.Open(parameters);
            return popup;
        }

        public void AddPopupToQueueAndShow(Hashtable parameters)
        {
            AddPopupToQueueAndShow(parameters, null);
        }

        public void AddPopupToQueueAndShow(Hashtable parameters, Transform parent)
        {
            popupQueue.Enqueue(new KeyValuePair<Hashtable, Transform>(parameters, parent));
            ShowNextQueuedPopup();
        }

        protected void ShowNextQueuedPopup()
        {
            while (queuedPopup == null && popupQueue.Count > 0)
            {
                KeyValuePair<Hashtable, Transform> next = popupQueue.Dequeue();
                SimplePopup popup = ShowPopup(next.Key, next.Value);
                // A popup that closed while opening does not hold the queue.
                if (popup != null && !popup.IsClosed)
                {
                    queuedPopup = popup;
                }
            }
        }

        /// <summary>
        /// Called by a popup as it goes off screen.
        /// </summary>
        public void PopupDidClose(SimplePopup popup)
        {
            openPopups.Remove(popup);
            if (popup == queuedPopup)
            {
                queuedPopup = null;
                if (isActiveAndEnabled)
                {
                    ShowNextQueuedPopup();
                }
            }
        }

        /// <summary>
        /// Closes the active popup.
        /// </summary>
        public void RemoveActivePopup()
        {
            if (ActivePopup != null)
            {
                ActivePopup.Close();
            }
        }

        public void ShowMessagePopup(string title, string description)
        {
            ShowPopup(SimpleMessage(PopupPrefab.SimplePopup, title, description, new ButtonFormat("txt_ok")));
        }

        public void NoInternetPopup()
        {
            ShowMessagePopup("txt_oops", "txt_parse_no_internet");
        }

        public void UnstableInternetPopup()
        {
            ShowMessagePopup("txt_oops", "txt_unstable_internet");
        }

        /// <summary>
        /// The gem store, showing the packs that cover PluginWrapper.InsufficientGemCount.
        /// </summary>
        public void ShowGemShopPopup()
        {
            Hashtable hashtable = new Hashtable();
            hashtable[PopupProperty.Prefab] = GetPopupPrefab(PopupPrefab.StorePopup);
            ShowPopup(hashtable);
        }

        /// <summary>
        /// The parental gate: the action runs only after its sum is answered.
        /// </summary>
        public void HandleShowMathGatePopup(System.Action action)
        {
            Hashtable hashtable = new Hashtable();
            hashtable[PopupProperty.Prefab] = GetPopupPrefab(PopupPrefab.MathGatePopup);
            hashtable["callback"] = new UnityAction(action);
            ShowPopup(hashtable);
        }

        public void ShowAdvanceLoadingPopup(ConditionResult condition, float timeout)
        {
            ShowAdvanceLoadingPopup(condition, null, timeout);
        }

        /// <summary>
        /// A loading popup without buttons that closes once condition holds, or after timeout
        /// seconds, when onTimeout runs.
        /// </summary>
        public void ShowAdvanceLoadingPopup(ConditionResult condition, System.Action onTimeout, float timeout)
        {
            SimplePopup popup = ShowPopup(SimpleMessage(PopupPrefab.LoadingPopup, null, "txt_loading", null));
            StartCoroutine(WaitForLoading(popup, condition, onTimeout, timeout));
        }

        protected IEnumerator WaitForLoading(SimplePopup popup, ConditionResult condition, System.Action onTimeout, float timeout)
        {
            float time = 0f;
            while (!condition())
            {
                if (time >= timeout)
                {
                    break;
                }
                yield return null;
                time += Time.unscaledDeltaTime;
            }
            if (popup != null)
            {
                popup.Close();
            }
            if (!condition() && onTimeout != null)
            {
                onTimeout();
            }
        }

        protected Hashtable SimpleMessage(PopupPrefab prefab, string title, string description, ButtonFormat confirm)
        {
            Hashtable hashtable = new Hashtable();
            hashtable[PopupProperty.Prefab] = GetPopupPrefab(prefab);
            hashtable[PopupProperty.Title] = title;
            hashtable[PopupProperty.Description] = description;
            hashtable[PopupProperty.ConfirmButton] = confirm;
            return hashtable;
        }
    }
}
