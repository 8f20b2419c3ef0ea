/*
 * Base component that keeps a text showing the localized value of its key. It applies the text in
 * Start and again whenever Localization.LocalizeUpdate fires while enabled, leaving the lookup to
 * a subclass's TextSetter or TextSetterWithParameters. Set chooses the plain or formatted path
 * before assigning Key, because the Key setter applies the text at once.
 */
using UnityEngine;


namespace CalviNor
{
    [DisallowMultipleComponent]
    public abstract class Localize : MonoBehaviour
    {
        public string Key
        {
            get => key;
            set
            {
                key = value;
                OnLocalize();
            }
        }

        [SerializeField]
        protected string key;

        protected bool mStarted = false;
        protected bool withParameters = false;

        protected object[] parameters;

        protected abstract void TextSetter();
        protected abstract void TextSetterWithParameters();

        protected virtual void OnEnable()
        {
            Localization.LocalizeUpdate += OnLocalize;

            // Before Start has run, the first apply is left to Start, so enabling alone does not
            // set text on the first pass.
            if (mStarted)
            {
                OnLocalize();
            }
        }

        protected virtual void OnDisable()
        {
            Localization.LocalizeUpdate -= OnLocalize;
        }

        protected virtual void Start()
        {
            mStarted = true;
            OnLocalize();
        }

        public virtual void OnLocalize()
        {
            // An empty or null key leaves the current text unchanged.
            if (!string.IsNullOrEmpty(key))
            {
                if (withParameters)
                {
                    TextSetterWithParameters();
                }
                else
                {
                    TextSetter();
                }
            }
        }

        public void Set(string key)
        {
            withParameters = false;
            Key = key;
        }

        public void Set(string key, params object[] parameter)
        {
            withParameters = true;
            parameters = parameter;
            Key = key;
        }
    }
}
