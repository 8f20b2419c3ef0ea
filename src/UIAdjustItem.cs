/*
 * Stores a target RectTransform and a ratio that defaults to 1.
 */
using UnityEngine;
using UnityEngine.UI;
using CalviNor;

public class UIAdjustItem : MonoBehaviour {

	public RectTransform target;
	public float ratio = 1f;
}
