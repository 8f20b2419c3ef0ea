using TMPro;
using UnityEngine;

namespace CalviNor
{
    /// <summary>
    /// A hint or prompt with a picture: a plain popup that also shows a "Name" line under the title
    /// when it is given (the offline gold amount).
    /// </summary>
    public class HintsPopup : SimplePopup
    {
        [SerializeField]
        protected TextMeshProUGUI popupName;

        protected override void InitPopup()
        {
            base.InitPopup();
            SetText(popupName, parameters["Name"]);
        }
    }
}
