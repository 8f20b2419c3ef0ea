using UnityEngine;

/// <summary>
/// One line of a weapon chest's contents: the weapon's icon and how many came out.
/// </summary>
public class ChestItem
{
    public Sprite Icon { get; private set; }
    public int Amount { get; private set; }

    public ChestItem(Sprite icon, int amount)
    {
        Icon = icon;
        Amount = amount;
    }
}
