using UnityEngine;
using UnityEngine.UI;

namespace CalviNor.Extensions
{
    public static partial class UnityExtensions
    {
        /// <summary>
        /// A copy of a live button under the parent, on top of the original. As in Unity, listeners
        /// added in code are not copied; when <paramref name="clickOriginal"/> is true a click on
        /// the copy also clicks the original.
        /// </summary>
        public static Button CopyButton(this GameObject original, Transform parent, bool clickOriginal = true)
        {
            Button button = original.CopyObject(parent).GetComponent<Button>();
            button.onClick = new Button.ButtonClickedEvent();
            if (clickOriginal)
            {
                Button source = original.GetComponent<Button>();
                button.onClick.AddListener(() => source.onClick.Invoke());
            }
            return button;
        }
    }
}
