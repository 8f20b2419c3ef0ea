/*
 * Holds one weapon's table row, including name, id, icon index, description, rarity, modifier and
 * probability, as a ProbabilitySet.
 */
using UnityEngine;

public class WeaponData : ProbabilitySet
{
    public WeaponData()
    {
    }

    public string WeaponName { get; set; }

    public int Id { get; set; }
    public int Icon { get; set; }
    public string Description { get; set; }
    public int Rarity { get; set; }
    public float Modifier { get; set; }
    public float Probability { get; set; }
}
