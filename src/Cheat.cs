/*
 * Grants currencies or weapon draws on demand. Each currency grant grows with the current balance,
 * has a floor and is capped at half of its type's maximum. The two weapon draws also play the
 * button click sound.
 */
using System;
using UnityEngine;
using CalviNor;

public class Cheat : MonoBehaviour
{
    public void CheatGold()
    {
        // Example: with 5e8 gold the grant is 5e10, and with 1e7 gold it is the 1e10 floor; in the
        // same way, 30 gems grant 300 and 0 runes grant the floor of 100.
        SceneInstance<ActionController>.Instance.GainMainCurrency(Math.Min(Math.Max(10000000000, DataCenter.Instance.MainCurrency * 100), double.MaxValue * .5));
    }

    public void CheatGems()
    {
        SceneInstance<ActionController>.Instance.GainPremiumCurrency(Math.Min(Math.Max(100, DataCenter.Instance.PremiumCurrency * 10), long.MaxValue / 2));
    }

    public void CheatRunes()
    {
        SceneInstance<ActionController>.Instance.GainRelics(Math.Min(Math.Max(100, GameSave.Relics * 10), int.MaxValue / 2));
    }

    public void CheatWeapon()
    {
        WeaponListHandler.Instance.DrawWeapon(1);
        Singleton<SoundManager>.Instance.Play("UIButtonClick");
    }

    public void CheatFortuneWeapon()
    {
        WeaponListHandler.Instance.DrawFortuneWeapon(1);
        Singleton<SoundManager>.Instance.Play("UIButtonClick");
    }
}
