using System.Collections;
using TMPro;
using UnityEngine;

/// <summary>
/// A short cut-in shown before a skill's effect: it names the skill, stays up for its duration and
/// then hides. PowerUpIntroController finds it by Name, the value the skill data's PowerUpIntro holds.
/// </summary>
public class SimplePowerUpIntro : MonoBehaviour
{
    [SerializeField]
    private string introName;
    [SerializeField]
    private TextMeshProUGUI skillName;
    [SerializeField]
    private float duration = 1.5f;

    private bool isPlaying;

    public string Name { get { return introName; } }

    public bool IsPlaying { get { return isPlaying; } }

    void Awake()
    {
        if (string.IsNullOrEmpty(introName))
            introName = name.Replace("(Clone)", string.Empty);
    }

    public void Play(ActiveSkillData skill)
    {
        isPlaying = true;
        gameObject.SetActive(true);
        if (skillName != null)
            skillName.text = Evmevan.Language.Get(skill.Name, "Skills");
        StartCoroutine(PlayRoutine());
    }

    private IEnumerator PlayRoutine()
    {
        yield return new WaitForSeconds(duration);
        isPlaying = false;
        gameObject.SetActive(false);
    }
}
