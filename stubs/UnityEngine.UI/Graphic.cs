// Stands in for UnityEngine.UI's Graphic, MaskableGraphic and CanvasUpdate: a graphic keeps its
// colour; nothing is drawn, so rebuilding and cross-fading change nothing visible.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public enum CanvasUpdate { PreRender = 3 }

    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] protected Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }

        public virtual void Rebuild(CanvasUpdate update) { }

        /// <summary>Fades only what the renderer draws; nothing is drawn here.</summary>
        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public abstract class MaskableGraphic : Graphic { }
}
