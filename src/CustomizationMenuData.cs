/*
 * A plain record for one customization menu category: id, name, icon, default flag and
 * description.
 */
using UnityEngine;

public class CustomizationMenuData
{
	public int Id
	{
		get;
		set;
	}

	public string Catergory
	{
		get;
		set;
	}

	public string Icon
	{
		get;
		set;
	}

	public bool Default
	{
		get;
		set;
	}
	public string EffectDescription
	{
		get;
		set;
	}

}
