/*
 * Holds a skin's table row and its list of effects. SkinEffectData parses a GameProperty name from
 * the Effect setter, without regard to case, into the public EffectType field. When parsing fails
 * it logs and uses AllDamage. Value and Icon accompany each effect.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class SkinData : MonoBehaviour
{
    #region Read from table

    public int Id { get; set; }
    public int HeroId { get; set; }
    public string Name { get; set; }
    public string Frame { get; set; }
    public string Icon { get; set; }
    public string SkinName { get; set; }

    /// <summary>
    /// Although the property is named EffectType, it holds SkinEffectData entries, and each entry
    /// has its own EffectType.
    /// </summary>
    public List<SkinEffectData> EffectType { get; set; }

    #endregion
}

public class SkinEffectData
{

    public SkinEffectData()
    {
    }

    public string Effect
    {
        set
        {
            try
            {
                EffectType = (GameProperty)Enum.Parse(typeof(GameProperty), value, true);
            }
            catch (ArgumentException)
            {
                Debug.Log(value + "is not member of GameProperty");
                EffectType = GameProperty.AllDamage;
            }
        }
    }

    public GameProperty EffectType;

    public float Value { get; set; }

    public string Icon { get; set; }

}
