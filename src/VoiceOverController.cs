using CalviNor;
using UnityEngine;

/// <summary>
/// Plays the voice lines (Resources Audio/VO/&lt;name&gt;) one at a time, a new line cutting the
/// one before. The voice setting is kept; with voices off nothing plays and no clip is returned.
/// </summary>
public class VoiceOverController : MonoBehaviour
{
    const string VoiceOnKey = "VOICE_OVER_ON";

    private static VoiceOverController instance;
    private AdvanceAudioSource voiceSource;

    /// <summary>
    /// The scene's controller; with none in the scene, a plain one is made.
    /// </summary>
    public static VoiceOverController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<VoiceOverController>();
                if (instance == null)
                {
                    instance = new GameObject("VoiceOverController").AddComponent<VoiceOverController>();
                }
            }
            return instance;
        }
    }

    public static bool IsOn
    {
        get { return PlayerPrefs.GetInt(VoiceOnKey, 1) == 1; }
    }

    protected virtual void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    /// <summary>
    /// Plays the line and returns its clip (callers wait its length), or null when voices are off
    /// or no such line exists.
    /// </summary>
    public AudioClip PlayVoiceOverByName(string name)
    {
        if (!IsOn || string.IsNullOrEmpty(name))
        {
            return null;
        }
        AudioClip clip = Resources.Load<AudioClip>("Audio/VO/" + name);
        if (clip == null)
        {
            return null;
        }
        if (voiceSource == null)
        {
            voiceSource = gameObject.AddComponent<AdvanceAudioSource>();
            voiceSource.InitAudioSource();
        }
        voiceSource.SetClip(clip);
        voiceSource.Play();
        return clip;
    }

    public void ToggleVO(bool isOn)
    {
        PlayerPrefs.SetInt(VoiceOnKey, isOn ? 1 : 0);
        PlayerPrefs.Save();
        if (!isOn && voiceSource != null)
        {
            voiceSource.Stop();
        }
    }
}
