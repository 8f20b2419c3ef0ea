/*
 * Draws point lists in the scene for debugging. Each call creates a "Shape" object holding a
 * sphere at every point, joined by a line on the "Debug" sorting layer. Clear destroys every shape
 * created since the previous Clear.
 */
using System.Collections.Generic;
using UnityEngine;
using CalviNor;

public class PointPrinter : Singleton<PointPrinter>
{
	protected Queue<GameObject> shapeList = new Queue<GameObject>();
	public void PrintShape (List<Vector3> filteredSample, bool printPoint = false)
	{
		// A null or empty list creates and queues nothing.
		if (filteredSample != null && filteredSample.Count > 0)
		{
			GameObject shapeGO = new GameObject();
			shapeList.Enqueue (shapeGO);
			shapeGO.name = "Shape";
			LineRenderer shapeRenderer = shapeGO.AddComponent<LineRenderer>();
			Vector3[] samplePoints = new Vector3[filteredSample.Count];
			// All spheres of one shape share this single material, so Clear destroys it once
			// through the first child's MeshRenderer.
			Material pointMat = new Material (Shader.Find ("Particles/Additive"));
			for (int i = 0; i < filteredSample.Count; i++)
			{
				// The points are screen positions, so this conversion needs a main camera in the
				// scene.
				samplePoints [i] = Camera.main.ScreenToWorldPoint (filteredSample [i]).ClearZ ();

				
				GameObject point = GameObject.CreatePrimitive (PrimitiveType.Sphere);
				point.GetComponent<MeshRenderer>().material = pointMat;
				point.transform.position = samplePoints [i];
				point.transform.localScale = new Vector3 (0.3f, 0.3f, 0.3f);
				point.transform.SetParent (shapeGO.transform);


			}
			shapeRenderer.material = new Material (Shader.Find ("Particles/Additive"));
			shapeRenderer.SetColors (Color.blue, Color.cyan);
			shapeRenderer.SetWidth (0.2f, 0.2f);
			shapeRenderer.SetVertexCount (samplePoints.Length);
			shapeRenderer.SetPositions (samplePoints);
			shapeRenderer.sortingLayerName = "Debug";

		}
	}
	public void Clear ()
	{
		while (shapeList.Count > 0)
		{
			// The shape's two materials were made at run time, so they go with it.
			GameObject shapeGO = shapeList.Dequeue ();
			Destroy (shapeGO.GetComponent<LineRenderer> ().sharedMaterial);
			Destroy (shapeGO.GetComponentInChildren<MeshRenderer> ().sharedMaterial);
			Destroy (shapeGO);
		}
	}
}
