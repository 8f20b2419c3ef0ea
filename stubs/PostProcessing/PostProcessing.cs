// Stands in for the Post Processing Stack v2 (UnityEngine.Rendering.PostProcessing): a volume with
// its profile, and a profile's ColorGrading and Vignette settings, which keep their values.
// Nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
    public class ParameterOverride<T>
    {
        public T value;
    }

    public class FloatParameter : ParameterOverride<float> { }

    public abstract class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
    }

    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter saturation = new FloatParameter();
    }

    public sealed class Vignette : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter();
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        /// <summary>The profile's settings of that kind; a profile made without it gets one added.</summary>
        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings) if (s is T) return (T)s;
            T added = ScriptableObject.CreateInstance<T>();
            settings.Add(added);
            return added;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
}
