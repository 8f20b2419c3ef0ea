// Stand-in for UnityEngine.Audio.AudioMixerGroup: a named mixer output; nothing is mixed here.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object { }
}
