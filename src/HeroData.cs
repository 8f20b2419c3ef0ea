/*
 * Holds one hero's row from the data table, filled in through property setters. Two setters are
 * write-only converters that feed read-only-looking outputs: SkillColorArray produces SkillColor
 * and GlobalPointVector produces GlobalEmitPoint. An unexpected length falls back to white or to
 * the zero vector.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using UnityEngine;

public class HeroData
{
    /// <summary>
    /// The premium hero bought in the store (ShopItemData.Id_Nakoruru).
    /// </summary>
    public const int NakoruruHeroId = 21;

    #region  Read from table

    public int Id { get; set; }
    public double InitCost { get; set; }
    public string Name { get; set; }
    public string Icon { get; set; }
    public string LockedIcon { get; set; }
    public string PrefabName { get; set; }
    public string DetailIcon { get; set; }
    public string Description { get; set; }
    public List<int> Skills { get; set; }
    public List<float> SkillValues { get; set; }
    public List<string> SkillName { get; set; }
    /// <summary>
    /// Example: [255, 0, 0] gives opaque red and [255, 0, 0, 128] gives half-transparent red. Any
    /// other count, or a null list whose Count throws inside the try, gives white.
    /// </summary>
    public List<byte> SkillColorArray {
        set {
            try
            {
                if (value.Count == 3)
                {
                    SkillColor = new Color32(value[0], value[1], value[2], 255);
                }
                else if (value.Count == 4)
                {
                    SkillColor = new Color32(value[0], value[1], value[2], value[3]);
                }
                else
                {
                    SkillColor = Color.white;
                }
            }
            catch
            {
                SkillColor = Color.white;
            }
        }
    }

    public Color32 SkillColor { get; set; }
    public int AnimationCount { get; set; }

    public float AttackPeroidOffset { get; set; }
    public float[] AttackFrequency { get; set; }
    public float[] AttackDuration { get; set; }
    public float[] AttackHitTime { get; set; }

    public bool[] IsLongDistanceAttack { get; set; }
    public float[] LongDistanceEffectDuration { get; set; }

    public string[] EffectName { get; set; }
    public string[] ExplosionName { get; set; }
    public string[] EmitPoint { get; set; }
    
    public float DieTime { get; set; }

    public string UniqueSkillPrefab { get; set; }
    public string ReservePrefab { get; set; }
    public string HitPrefab { get; set; }
    public string EmitFrom { get; set; }
    public string EmitPointName { get; set; }
    
    /// <summary>
    /// Only a list of exactly three floats is used; for example, [1, 2, 0] becomes (1, 2, 0).
    /// </summary>
    public List<float> GlobalPointVector
    {
        set
        {
            if (value.Count == 3)
            {
                GlobalEmitPoint = new Vector3(value[0], value[1], value[2]);
            }
            else
            {
                GlobalEmitPoint = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Only this class or a subclass can set it, normally through GlobalPointVector.
    /// </summary>
    public Vector3 GlobalEmitPoint { get; protected set; }

    public float HitDuration { get; set; }
    public float HitTime { get; set; }
    public bool ChaseMonster { get; set; }

    public List<int> SkinData { get; set; }
    #endregion
}
