/*
 * Links a hero and a mark to one skeleton slot and the attachment to put there.
 */
using UnityEngine;

public class CustomizationData
{
	public int Id
	{
		get;
		set;
	}
	public int HeroId
	{
		get;
		set;
	}
	public string SlotName
	{
		get;
		set;
	}
	public string Mark
	{
		get;
		set;
	}
	public string AttachmentName
	{
		get;
		set;
	}
}
