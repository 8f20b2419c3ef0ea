// Stands in for UnityEngine.Audio.AudioMixerGroup: a mixer group an AudioSource can be routed to;
// there is no audio output here.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object { }
}
