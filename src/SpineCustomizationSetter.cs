/*
 * Puts customization attachments onto a Spine skeleton's slots. Lookup by id uses
 * DataCenter.CustomizationDic, and lookup by mark uses the hero list for heroId. Both end in the
 * list overload. An unknown id or mark changes nothing.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
[RequireComponent (typeof(SkeletonRenderer))]
public class SpineCustomizationSetter : MonoBehaviour
{
	[SerializeField]
	protected SkeletonRenderer skeleton;
	public SkeletonRenderer Skeleton
	{
		get
		{
			return skeleton;
		}
	}
	[SerializeField]
	protected int heroId;
	public void SetSkeletonRenderer (SkeletonRenderer skeletonRenderer)
	{
		
		skeleton = skeletonRenderer;
	}
	public void SetAttachment (int id)
	{
		if (DataCenter.CustomizationDic.ContainsKey (id))
		{
			SetAttachment (DataCenter.CustomizationDic [id]);
		}
	}
	public void SetAttachment (string mark)
	{
		if (DataCenter.HeroCustomizationListDic.ContainsKey (heroId) && DataCenter.HeroCustomizationListDic [heroId].ContainsKey (mark))
		{
			
			SetAttachment (DataCenter.HeroCustomizationListDic [heroId] [mark].ToArray ());
		}
	}
	public void SetAttachment (params CustomizationData[] list)
	{
		// "empty" clears the slot. A failure on one entry is logged and skipped, so the remaining
		// entries are still applied.
		foreach (var data in list)
		{
			try
			{
				if (data.AttachmentName == "empty")
				{	
					skeleton.skeleton.SetAttachment (data.SlotName, null);
				}
				else
				{
					skeleton.skeleton.SetAttachment (data.SlotName, data.AttachmentName);
				}
			}
			catch (System .Exception e)
			{
				Debug.Log (e.Message);
			}
		}
		
		// Calling the renderer's LateUpdate directly rebuilds the mesh with the new attachments
		// right away.
		skeleton.LateUpdate ();
	}
}
