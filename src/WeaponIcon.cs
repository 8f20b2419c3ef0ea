/*
 * Icon whose frame image is chosen by comparing the weapon's level with the evolve thresholds.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponIcon : SimpleIcon
{
	[SerializeField]
	protected Image frameImage;

	/// <summary>
	/// Scans from the highest threshold down. With thresholds 1, 10, 20 and level 15, frame 1 is
	/// used. Reaching only the first threshold gives bronze, and reaching none leaves the sprite
	/// unchanged.
	/// </summary>
	protected void SetFrame()
	{
		for(int i = GameSetting.EvolveLevel.Length - 1; i >= 0; i--)
		{
			if(GameSave.GetWeaponLevel(Id) >= GameSetting.EvolveLevel[i])
			{
				if(i == 0)
				{
					frameImage.sprite = Resources.Load<SpriteReference>("ImageDic/WeaponImages").GetSpriteByName("menu_data_frame_bronze");
				}
				else
				{
					frameImage.sprite = Resources.Load<SpriteReference>("ImageDic/WeaponImages").GetSpriteByName(GameSetting.EvolveLevelFrame[i]);
					break;
				}
			}
		}
	}
}
