// Stands in for UnityEngine.UI's ScrollRect, layout groups and ContentSizeFitter: they keep their
// settings; nothing is laid out or scrolled on a screen here.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        public bool vertical = true;
        [SerializeField] float m_VerticalNormalizedPosition = 1f;

        /// <summary>0 is the bottom, 1 the top.</summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); }
        }
    }

    public abstract class LayoutGroup : UIBehaviour { }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup { }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 spacing = Vector2.zero;
    }

    public class ContentSizeFitter : UIBehaviour { }
}
