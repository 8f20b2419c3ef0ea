/*
 * Shows the outcome of an artifact spin: a spotlight, a lighting effect, then the result panel
 * with a rarity frame, effects, an icon and localized name, rarity and description. The effects it
 * creates are stored so Close can destroy them, and Comfirm raises OnSpinEnd for listeners. The
 * members are virtual or protected, so a subclass can change how each stage looks.
 */
using System.Collections.Generic;
using DG.Tweening;
using CalviNor;
using CalviNor.UIAnimation;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SpinResultHandler : SceneInstance<SpinResultHandler>
{
    [SerializeField] GameObject spotLight;
    [SerializeField] GameObject resultMenu;
    [SerializeField] UITweenFadeCrossAnimation resultIconEffect;
    [SerializeField] protected Image resultIcon;
    [SerializeField] TextMeshProUGUI name;
    [SerializeField] Text description;
    [SerializeField] TextMeshProUGUI rarityText;
    [SerializeField] Transform spinAnimationContainer;
    [SerializeField] protected Transform resultEffectContainer;
    [SerializeField] Image frame;
    [SerializeField] protected GameObject weaponResultMenu;
    public event MethodVoid OnSpinEnd;
    public Transform SpinAnimationContainer { get { return spinAnimationContainer; } }

    protected List<GameObject> effectList = new List<GameObject>();

    void Awake()
    {
        instance = this;
    }
    public void ShowSpotLight()
    {
        spotLight.SetActive(true);
    }

    public virtual void Close()
    {
        spotLight.SetActive(false);
        resultMenu.SetActive(false);
        resultIconEffect.gameObject.SetActive(false);
        weaponResultMenu.SetActive(false);
        // Destroys every effect created by ShowLighting and ShowResult.
        foreach (var item in effectList)
        {
            Destroy(item);
        }
    }

    public virtual void ShowLighting(ArtifactData data)
    {
        var dataRarity = DataCenter.ArtifactRarityDic[data.Rarity];
        // The prefab path is built from the rarity's lighting effect name, and the effect is
        // placed at the result icon's position.
        var lightingEffect = ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/" + dataRarity.LightingEffect, transform);
        effectList.Add(lightingEffect);
        lightingEffect.transform.position = resultIcon.transform.position;
    }

    public virtual void ShowResult(ArtifactData data)
    {
        var dataRarity = DataCenter.ArtifactRarityDic[data.Rarity];
        frame.sprite = ArtifactTableView.Sprites.GetSpriteByName(dataRarity.SpinFrame);
        // Both rarity effects go under resultEffectContainer and are stored for Close.
        effectList.Add(ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/" + dataRarity.ItemEffect, resultEffectContainer.transform));
        effectList.Add(ReuseableObjectManager.Instantiate("Prefab/Effect/SpinEffect/" + dataRarity.ItemBgEffect, resultEffectContainer.transform));
        resultIcon.sprite = ArtifactTableView.Sprites.GetSpriteByName(data.SpinIconName);
        resultIcon.SetNativeSize();
        name.text = Evmevan.Language.Get(data.Name, "Artifact");
        rarityText.color = dataRarity.RarityColor;
        rarityText.text = Evmevan.Language.Get(DataCenter.ArtifactRarityDic[data.Rarity].Text, "Game");
        // The start value fills the localized format; "Percentage" values are multiplied by 100,
        // so 0.25 is shown as 25.
        description.text = string.Format(Evmevan.Language.Get(data.Description, "Artifact"), data.InitValue * (data.VariableFormat.Equals("Percentage") ? 100 : 1));
        // A second line adds the artifact's damage bonus as a percentage.
        description.text += "\n" + Evmevan.Language.Get("txt_plus_all_damage", "Game") + " " + DataCenter.Instance.ArtifactEffect.GetArtifactEffect(data.Id).DamageEffect.ToPercentage();
        resultIconEffect.gameObject.SetActive(true);
        resultIconEffect.FadeIn();
    }

    public virtual void Comfirm()
    {
        // The null check keeps a spin without listeners from throwing.
        if (OnSpinEnd != null)
            OnSpinEnd();
    }

}
