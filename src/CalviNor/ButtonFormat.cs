using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// A popup button: its label key (a "Game" text), what it does, and where it sits.
    /// </summary>
    public class ButtonFormat
    {
        public string ButtonText;
        public System.Action ButtonAction;
        public Vector3 Offset;

        public ButtonFormat() : this(string.Empty, null) { }

        public ButtonFormat(System.Action onClick) : this(string.Empty, onClick) { }

        public ButtonFormat(string text, System.Action onClick = null) : this(text, onClick, SpriteAlignment.BottomCenter, false) { }

        /// <summary>
        /// The alignment and the flag are how the button is drawn; only the offset is kept, as the
        /// button's position.
        /// </summary>
        public ButtonFormat(string text, System.Action onClick, SpriteAlignment alignment, bool highlight, Vector3 offset = default(Vector3))
        {
            ButtonText = text;
            ButtonAction = onClick;
            Offset = offset;
        }
    }
}
