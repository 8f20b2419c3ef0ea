using SimpleJSON;
using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// One step of a JSON-driven tutorial run by TutorialManager: it takes its step's JSON node,
    /// shows itself, waits for its button or hides itself, and tells the manager as it goes.
    /// </summary>
    public abstract class TutorialEntry : MonoBehaviour
    {
        public abstract void SetData(JSONNode data);

        public abstract void Show();

        public abstract void Hide();

        public abstract void HandleShowAnimation();

        public abstract void HandleHideAnimation();

        public abstract void ButtonOnClick();
    }
}
