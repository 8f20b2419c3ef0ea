/*
 * Localize subclass for legacy UI Text that sends plain and parameterized keys through the
 * Localization text helpers.
 */
using UnityEngine;
using UnityEngine.UI;
using Evmevan;

namespace CalviNor
{
    [RequireComponent(typeof(Text))]
    public class UILocalize : Localize
    {
        public Text TextField
        {
            get
            {
                if(textField == null)
                {
                    textField = GetComponent<Text>();
                }

                return textField;
            }
        }

        [SerializeField]
        protected Text textField;

        /// <summary>
        /// Goes through Localization.SetText, which uses Evmevan.Language.Find rather than the
        /// "Game" table.
        /// </summary>
        protected override void TextSetter()
        {
            // Checks the serialized field rather than TextField, so an unassigned field skips the
            // update even though the required Text component exists.
            if (textField)
            {
                Localization.SetText(key, ref textField);
            }
        }

        protected override void TextSetterWithParameters()
        {
            if (textField)
            {
                Localization.SetTextWithParameters(key, ref textField, parameters);
            }
        }
    }
}
