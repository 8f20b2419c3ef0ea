/*
 * Captures a pointer stroke and sends it to gesture recognition. Pointer down resets the sample.
 * Dragging adds mouse positions and moves a slash trail, created on the first drag event. Pointer
 * up adds the last point and, with at least three points, prints the filtered shape and analyses
 * the raw sample. ShowResult is subscribed to recognition results only while the component is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using CalviNor;

public class TestPointInput : MonoBehaviour, IPointerUpHandler, IPointerDownHandler, IDragHandler
{

	[SerializeField]
	protected Text resultText;

	protected List<Vector3> gestureSample;

	protected GameObject slashEffect;

	protected bool isDrag = false;

	void OnEnable()
	{
		GestureDetector.OnGestureRecognizeEnd += ShowResult;
	}

	void OnDisable()
	{
		GestureDetector.OnGestureRecognizeEnd -= ShowResult;
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Samples Input.mousePosition rather than eventData, so the stroke follows the mouse
		// position.
		gestureSample.Add(Input.mousePosition);

		Vector3 pos = Input.mousePosition.ScreenToWorldPoint(); //mouse's world position
		if (!isDrag)
		{
			isDrag = true;
			// A new trail is created for each stroke, since isDrag resets on pointer up.
			slashEffect = (Resources.Load("Prefab/Effect/Slash_Effect_b") as GameObject).ToInstantiate(transform);

            slashEffect.GetComponent<TrailRenderer>().sortingLayerName = "Top";
		}
		
		if (slashEffect != null)
			slashEffect.transform.position = pos;	//to tranfrom efect object's position
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		gestureSample.Add(Input.mousePosition);
		// With fewer than three points, for example a tap that adds only the down and up
		// positions, nothing is analysed.
		if (gestureSample.Count >= 3)
		{
			List<Vector3> filteredPoints = Singleton<GestureDetector>.Instance.DefaultPointFilter(gestureSample);

			// visualize stroke
			Singleton<PointPrinter>.Instance.PrintShape(filteredPoints, true);			

			// analyze sample
			Singleton<GestureDetector>.Instance.StartAnalyze(gestureSample);
		}

		// AutoDestroyer removes the finished trail after its 0.5 second default, while slashEffect
		// keeps pointing to it until the next drag replaces it.
		if (slashEffect != null)
			slashEffect.AddComponent<AutoDestroyer>(); //destroy object after 0.5s from point up

		isDrag = false;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
			resultText.text = "Detecting";
			gestureSample = new List<Vector3>();
			gestureSample.Add(Input.mousePosition);
	}

	#region Extras

	public void ShowResult(GestureShape result)
	{
		resultText.text = result.ToString();
	}

	public void Clear()
	{
		this.resultText.text = "-";
		Singleton<PointPrinter>.Instance.Clear();
	}
	#endregion

	void OnGUI()
	{
		// Pressing C clears the result text and the printed shapes.
		if (Input.GetKeyUp(KeyCode.C))
		{
			Clear();
		}
	}
}
