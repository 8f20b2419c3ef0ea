/*
 * Fades a post-processing volume into a desaturated, vignetted look and back, and shows or hides
 * an animated thorns object alongside it. StartLimbo and EndLimbo only set flags and starting
 * values; Update then calls DoBlackWhite every frame while executingLimbo is true, until the fade
 * finishes. One profile is generated in Awake and reused by every start and end.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public class LimboController : MonoBehaviour {
    public enum Type
    {
        BlackWhite,
        Limbo
    }
    
    [SerializeField]
    private PostProcessProfile defaultProfile;
    [SerializeField]
    private PostProcessVolume volume;
    [SerializeField]
    private GameObject thorns;

    /// <summary>
    /// Assigned in each Awake, so the most recent instance wins.
    /// </summary>
    private static LimboController instance;
    private PostProcessProfile blackWhiteProfile;

    private float _time;
    private float _value = 1;
    private float _aux_value = 1;
    /// <summary>
    /// Fade speed. At rate 0.5 the fade-in takes about 2 seconds and the fade-out about 1, because
    /// the end fade advances twice as fast.
    /// </summary>
    public float rate = 0.5f;
    /// <summary>
    /// Target saturation and vignette intensity reached at the end of the fade-in.
    /// </summary>
    public float value = 0.5f;
    public float aux_value = 0.5f;
    private bool executingLimbo = false;
    private bool limboStarted = false;
    private bool start = false;

    private Type type;

    private ColorGrading colorGrading;
    private Vignette vignette;

    private void Awake()
    {
        instance = this;
        GenerateProfiles();
    }

    private void Start()
    {
    }

    private void Update()
    {
        if (executingLimbo)
        {
            DoBlackWhite(start);
        }
    }

    void GenerateProfiles()
    {
        GenerateBlackWhite();
    }

    public static LimboController Instance
    {
        get
        {
            return instance;
        }
    }

    public bool IsLimboStarted
    {
        get
        {
            return limboStarted;
        }
    }

    public void StartLimbo(Type _type)
    {
        // Ignored while a limbo is already running, so repeated calls do not restart the fade.
        if (!limboStarted)
        {
            if (thorns != null)
            {
                ShowThorns();
            }
            switch (_type)
            {
                case Type.BlackWhite:
                    StartBlackWhite();
                    break;
                default:
                    break;
            }
        }
    }

    public void EndLimbo()
    {
        if (limboStarted)
        {
            if (thorns != null)
            {
                HideThorns();
            }
            switch (type)
            {
                case Type.BlackWhite:
                    EndBlackWhite();
                    break;
                default:
                    break;
            }
        }
    }

    void StartBlackWhite()
    {
        volume.enabled = true;
        executingLimbo = true;
        limboStarted = true;
        start = true;
        _time = 0f;
        colorGrading = blackWhiteProfile.GetSetting<ColorGrading>();
        colorGrading.saturation.value = 0;
        vignette = blackWhiteProfile.GetSetting<Vignette>();
        vignette.intensity.value = 0;
        colorGrading.active = true;
        vignette.active = true;
    }

    void DoBlackWhite(bool _start)
    {
        if (_start)
        {
            // Mathf.Lerp clamps its factor, so _time overshooting 1 on the last frame cannot push
            // values past the targets.
            _value = Mathf.Lerp(1, value, _time);
            _aux_value = Mathf.Lerp(0, aux_value, _time);
            _time += Time.deltaTime * rate;
            if (_time >= 1)
            {
                executingLimbo = false;
            }
        }
        else
        {
            // The fade-out always starts from value and aux_value, not from wherever the fade-in
            // had reached.
            _value = Mathf.Lerp(value, 1, _time);
            _aux_value = Mathf.Lerp(aux_value, 0, _time);
            _time += Time.deltaTime * rate*2;
            if (_time >= 1)
            {
                executingLimbo = false;
                // The volume is switched off only once the fade-out completes, so the effect stays
                // visible while fading.
                volume.enabled = false;
            }
        }
        colorGrading.saturation.value = _value;
        vignette.intensity.value = _aux_value;
    }

    void EndBlackWhite()
    {
        volume.enabled = true;
        executingLimbo = true;
        limboStarted = false;
        start = false;
        _time = 0f;
        // These values last only until the next Update, when DoBlackWhite overwrites them with the
        // fade-out start.
        colorGrading.saturation.value = -79;
        vignette.intensity.value = 0.4f;
    }

    void GenerateBlackWhite()
    {
        // This is a reference to the serialized profile, so the settings written below change that
        // profile object itself.
        blackWhiteProfile = defaultProfile;
        colorGrading = blackWhiteProfile.GetSetting<ColorGrading>();
        colorGrading.saturation.value = 1;
        vignette = blackWhiteProfile.GetSetting<Vignette>();
        vignette.intensity.value = 0;
        _value = 1;
        _time = 0f;
        volume.profile = blackWhiteProfile;
        volume.enabled = false;
    }

    private void ShowThorns() {
        var anim = thorns.GetComponent<Animator>();
        anim.SetBool("Show", true);
    }
    private void HideThorns() {
        var anim = thorns.GetComponent<Animator>();
        anim.SetBool("Show", false);
    }
}
