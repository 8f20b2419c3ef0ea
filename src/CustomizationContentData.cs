/*
 * Holds one customization item's identity, display, price and effect settings. Two write-only
 * string properties turn text into enum values case-insensitively. Unknown text is logged and a
 * default is used instead.
 */
using UnityEngine;
using System;

public class CustomizationContentData
{
	public string Mark
	{
		get;
		set;
	}

	public int HeroId
	{
		get;
		set;
	}
	public bool LongDistanceVersion
	{
		get;
		set;
	}
	public string PathEffectName
	{
		get;
		set;
	}
	public string ExplosionName
	{
		get;
		set;
	}
	public int SaveCode
	{
		get;
		set;
	}
	public string Name
	{
		get;
		set;
	}

	public string Catergory
	{
		get;
		set;
	}

	public string WeaponSystem
	{
		get;
		set;
	}

	public bool Default
	{
		get;
		set;
	}
	
	public string Icon
	{
		get;
		set;
	}

	public int Order
	{
		get;
		set;
	}

	/// <summary>
	/// Setting this stores the parsed value in Effect, and an unmatched name falls back to
	/// AllDamage. Null also lands in the fallback, because ArgumentNullException derives from
	/// ArgumentException. A numeric string parses to that number even if no member has it.
	/// </summary>
	public string EffectType
	{
		set
		{
			try
			{
				Effect = (GameProperty)Enum.Parse (typeof(GameProperty), value, true);
			}
			catch (ArgumentException)
			{
				Debug.Log (value + "is not member of GameProperty");
				Effect = GameProperty.AllDamage;
			}
		}
	}
	public GameProperty Effect
	{
		get;
		private set;
	}
	public float EffectValue
	{
		get;
		set;
	}

	public string EffectDescription
	{
		get;
		set;
	}

	public long Cost
	{
		get;
		set;
	}

	/// <summary>
	/// This works like EffectType but fills PriceCurrency, and an unmatched name falls back to Gem.
	/// </summary>
	public string CurrencyType
	{
		set
		{
			try
			{
				PriceCurrency = (Currency)Enum.Parse (typeof(Currency), value, true);
			}
			catch (ArgumentException)
			{
				Debug.Log (value + "is not member of Currency");
				PriceCurrency = Currency.Gem;
			}
		}
	}

	public Currency PriceCurrency
	{
		get;
		private set;
	}


	public string SetAnimationInPreview
	{
		get;
		set;
	}

	public bool NewSign
	{
		get;
		set;
	}

	public int SetID
	{
		get;
		set;
	}

	public bool LimitedTime
	{
		get;
		set;
	}
	public bool Purchasable
	{
		get;
		set;
	}
}
