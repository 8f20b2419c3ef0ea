/*
 * Turns every ScrollRect under this object, inactive ones included, on or off. The list is
 * gathered on the first call and cached, so ScrollRects added later are not affected.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class ScrollRectHandler : MonoBehaviour
{
	protected List<ScrollRect> scrollviews;
	public void SetEnable (bool isEnable)
	{
		if (scrollviews == null)
		{
			scrollviews = new List<ScrollRect>(gameObject.GetComponentsInChildren<ScrollRect> (true));
		}
		for (int i = 0; i < scrollviews.Count; i++)
		{
			scrollviews[i].enabled = isEnable;
		}
	}
}
