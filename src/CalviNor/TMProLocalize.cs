/*
 * Localize subclass for TextMeshProUGUI that looks keys up in the Evmevan "Game" table and formats
 * parameterized keys with string.Format.
 */
using UnityEngine;
using TMPro;
using Evmevan;

namespace CalviNor
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class TMProLocalize : Localize
    {
        public TextMeshProUGUI TextField
        {
            get
            {
                if (textField == null)
                {
                    textField = GetComponent<TextMeshProUGUI>();
                }

                return textField;
            }
        }

        [SerializeField]
        protected TextMeshProUGUI textField;

        protected override void TextSetter()
        {
            // Checks the serialized field rather than TextField, so an unassigned field leaves the
            // text untouched even though the component is present.
            if (textField)
            {
                textField.text = Language.Get(key, "Game");
            }
        }

        protected override void TextSetterWithParameters()
        {
            if (textField)
            {
                textField.text = string.Format(Language.Get(key, "Game"), parameters);
            }
        }
    }
}
