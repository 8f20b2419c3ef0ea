/*
 * Recognizes a drawn gesture from a list of screen points. First it drops nearly straight middle
 * points, then points closer than filterDistance to the last kept one. Each pair of neighbouring
 * points becomes one of eight stroke codes. The code sequence is scored against the shapes stored
 * in DataCenter.PatternMapDic under the same filtered point count. Closed shapes are compared
 * cyclically and in both drawing directions, while open ones are compared position by position.
 * StartAnalyze runs this on a worker thread, and Update delivers the result on the main thread
 * through OnGestureRecognizeEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using CalviNor;
using System.Threading;

public class GestureDetector : Singleton<GestureDetector>
{

	public delegate void GestureRecognizeEvent (GestureShape result);

	public static event GestureRecognizeEvent OnGestureRecognizeEnd;

	public const float MaxDetectionTime = 3f;

	public const float MinDetectionTime = 0.5f;

	protected const float baseFilterDistance = 25f;

	protected const float baseClosurePointDistanceOffset = 100f;
	/// <summary>
	/// Distances are scaled by Screen.height / 703. On a 1406-pixel-high screen, the filter
	/// distance goes from 25 to 50 and the closure offset from 100 to 200.
	/// </summary>
	protected const float unityHeight = 703f;

	protected bool isInited = false;
	private static SpriteReference sprites;

	//Thread variables
	protected volatile bool isAnalyzing;
	protected volatile bool isAnalyzeCompleted;
	protected GestureShape returnedResult;
	protected float filterDistance = baseFilterDistance;

	/// <summary>
	/// A middle point is dropped when its two neighbouring directions form an angle of 150 degrees
	/// or more, meaning it lies close to a straight line.
	/// </summary>
	protected float filterAngle = 150f;

	protected int minPointCount = 3;

	protected float minSimilarity = 0.75f;

	protected float closurePointDistanceOffset = baseClosurePointDistanceOffset;

	/// <summary>
	/// This is the slope cut-off for horizontal and vertical strokes. For example, an offset of
	/// (100, 8) has ratio 0.08 and counts as Right, while (100, 10) has ratio 0.1 and counts as
	/// RightUp.
	/// </summary>
	private float magicAngleNumber = 0.0875f;
	void OnEnable ()
	{
		Init ();
	}

	public static SpriteReference Sprites
	{
		get
		{
			if (sprites == null)
			{
				sprites = Resources.Load<SpriteReference> ("ImageDic/GestureImages");
			}
			return sprites;
		}
	}

	/// <summary>
	/// This builds the pattern map and scales both distances once, so it must run before any
	/// recognition.
	/// </summary>
	public void Init ()
	{
		if (!isInited)
		{
			float distanceRateOffset = Screen.height / unityHeight;
			filterDistance = baseFilterDistance * distanceRateOffset;
			closurePointDistanceOffset = baseClosurePointDistanceOffset * distanceRateOffset;
			DataCenter.GeneratePatternMap ();
			isInited = true;
		}
	}
	public GestureShape GestureRecognize (List<Vector3> points)
	{

		// Fewer than three raw or filtered points, or no shapes stored for the filtered count,
		// return None.
		if (points.Count >= minPointCount)
		{
			List<Vector3> filteredPoints = DefaultPointFilter (points);
			if (filteredPoints.Count >= minPointCount && DataCenter.PatternMapDic.ContainsKey (filteredPoints.Count))
			{
				List<Shape> patterns = DataCenter.PatternMapDic [filteredPoints.Count];
				List<int> pattern = GeneratePattern (filteredPoints);
				float bestSimilarity = 0f;
				Shape bestShape = patterns [0];
				// Any shape scoring 1 is returned at once. Otherwise the first shape with the
				// strictly highest score is kept, and it is accepted only if that score reaches
				// 0.75.
				foreach (Shape shape_pattern in patterns)
				{
					float similarity = 0;
					if (shape_pattern.Closure)
					{
						// A closed shape is skipped when the first and last filtered points are
						// farther apart than the scaled closure offset.
						if (Vector3.Distance (filteredPoints [0], filteredPoints [filteredPoints.Count - 1]) > closurePointDistanceOffset)
						{
							continue;
						}
						similarity = ClosurePatternCompare (shape_pattern.CyclePattern, pattern);
						if (similarity >= 1f)
						{
							return shape_pattern.ShapePattern;
						}
						// The reversed sample lets a closed shape drawn in the opposite direction
						// also match.
						similarity = Mathf.Max (similarity, ClosurePatternCompare (shape_pattern.CyclePattern, Reverse (pattern)));
						if (similarity >= 1f)
						{
							return shape_pattern.ShapePattern;
						}
					}
					else
					{
						similarity = PatternCompare (shape_pattern.Pattern, pattern);
						if (similarity >= 1f)
						{
							return shape_pattern.ShapePattern;
						}
					}
					if (similarity > bestSimilarity)
					{
						bestSimilarity = similarity;
						bestShape = shape_pattern;
					}
				}
				Debug.Log ("Best Similarity: " + bestSimilarity + " as " + bestShape.ShapePattern);
				if (bestSimilarity >= minSimilarity)
				{
					return bestShape.ShapePattern;
				}
			}
		}
		return GestureShape.None;
	}

	/// <summary>
	/// Each start offset i lines the sample up with a window of the cycle pattern, and the best
	/// match count becomes a fraction of the sample length. Index j + i goes up to 2n - 2, which
	/// CyclePattern covers for an n-entry pattern. For example, with Pattern [0,2,4] the cycle is
	/// [0,2,4,0,2], and sample [2,4,0] matches fully at i = 1.
	/// </summary>
	public float ClosurePatternCompare (List<int> cyclePattern, List<int> sample)
	{
		int maxSimilarityCount = 0;
		int sampleCount = sample.Count;
		for (int i = 0; i < sampleCount; i++)
		{
			int similarityCount = 0;
			for (int j = 0; j < sampleCount; j++)
			{
				if (sample [j] == cyclePattern [j + i])
				{
					similarityCount ++;
				}
				if (similarityCount >= sampleCount)
				{
					return 1f;
				}
				maxSimilarityCount = Mathf.Max (maxSimilarityCount, similarityCount);
			}
		}
		return (float)maxSimilarityCount / sampleCount;
	}


	/// <summary>
	/// Returns the share of pattern positions equal to the sample, so the sample needs at least as
	/// many entries as the pattern. For example, 3 of 4 matches gives 0.75.
	/// </summary>
	public float PatternCompare (List<int> pattern, List<int> sample)
	{
		int similarityCount = 0;
		for (int i = 0; i < pattern.Count; i++)
		{
			if (pattern [i] == sample [i])
			{
				similarityCount ++;
			}
		}

		return (float)similarityCount / pattern.Count;
	}

	/// <summary>
	/// N points produce N - 1 stroke codes.
	/// </summary>
	public List<int> GeneratePattern (List<Vector3> samples)
	{
		List<int> pattern = new List<int>();
		for (int i = 1; i < samples.Count; i ++)
		{
			pattern.Add ((int)StrokeIdentify (samples [i - 1], samples [i]));
		}
		return pattern;
	}
	/// <summary>
	/// The signs of the offset pick the quadrant, and the two ratios decide between an axis stroke
	/// and a diagonal. After distance filtering, neighbouring points are at least filterDistance
	/// apart, so the offset is never zero.
	/// </summary>
	protected GestureStroke StrokeIdentify (Vector3 a, Vector3 b)
	{
		Vector3 offset = b - a;
		if (offset.y >= 0)
		{
			if (offset.x >= 0)
			{
				if (Mathf.Abs (offset.y / offset.x) <= magicAngleNumber)
				{
					//Right
					return GestureStroke.Right;
				}
				else if (Mathf.Abs (offset.x / offset.y) <= magicAngleNumber)
				{
					//Up
					return GestureStroke.Up;
				}
				else
				{
					//Right-Up
					return GestureStroke.RightUp;
				}
			}
			else
			{
				if (Mathf.Abs (offset.y / offset.x) <= magicAngleNumber)
				{
					//Left
					return GestureStroke.Left;
				}
				else if (Mathf.Abs (offset.x / offset.y) <= magicAngleNumber)
				{
					//Up
					return GestureStroke.Up;
				}
				else
				{
					//Left-Up
					return GestureStroke.LeftUp;
				}
			}
		}
		else
		{
			if (offset.x >= 0)
			{
				if (Mathf.Abs (offset.y / offset.x) <= magicAngleNumber)
				{
					//Right
					return GestureStroke.Right;
				}
				else if (Mathf.Abs (offset.x / offset.y) <= magicAngleNumber)
				{
					//Down
					return GestureStroke.Down;
				}
				else
				{
					//Right-Down
					return GestureStroke.RightDown;
				}
			}
			else
			{
				if (Mathf.Abs (offset.y / offset.x) <= magicAngleNumber)
				{
					//Left
					return GestureStroke.Left;
				}
				else if (Mathf.Abs (offset.x / offset.y) <= magicAngleNumber)
				{
					//Down
					return GestureStroke.Down;
				}
				else
				{
					//Left-Down
					return GestureStroke.LeftDown;
				}
			}
		}
	}
	public List<Vector3> DefaultPointFilter (List<Vector3> points)
	{
		// The line filter runs first and the distance filter second.
		return PointFilterByDistance (PointFilterAsLine (points), filterDistance);
	}
	/// <summary>
	/// The first and last points are always kept. Angles are measured from the last kept point, not
	/// the previous raw one, so a slow curve builds up until a point is kept.
	/// </summary>
	public List<Vector3> PointFilterAsLine (List<Vector3> points)
	{
		List<Vector3> result = new List<Vector3>();
		int count = points.Count;
		result.Add (points [0]);
		Vector3 lastPoint = points [0];
		for (int i = 2; i < count; i++)
		{
			float angle = Vector3.Angle (points [i - 1] - lastPoint, points [i - 1] - points [i]);
			if (angle >= filterAngle)
			{
				continue;
			}
			result.Add (points [i - 1]);
			lastPoint = points [i - 1];
		}
		result.Add (points [count - 1]);
		return result;
	}
	public List<Vector3> PointFilterByDistance (List<Vector3> points, float distance)
	{
		List<Vector3> result = new List<Vector3>();
		result.Add (points [0]);
		Vector3 lastPoint = points [0];
		for (int i =1; i < points.Count; i++)
		{
			if (Vector3.Distance (lastPoint, points [i]) >= distance)
			{
				result.Add (points [i]);
				lastPoint = points [i];
			}
		}
		return result;
	}
	public List<int> Reverse (List<int> pattern)
	{
		List<int> results = new List<int>();
		for (int i = pattern.Count - 1; i >= 0; i--)
		{
			// Adding 4 mod 8 treats codes that are four apart as opposite directions, and this
			// depends on the order of the GestureStroke values.
			results.Add ((pattern [i] + 4) % 8);
		}
		return results;
	}


	public void StartAnalyze (List<Vector3> points)
	{
		// Calls made while an analysis is running are ignored. The list goes to the worker without
		// being copied, so the caller should leave it unchanged until the result arrives.
		if (!isAnalyzing)
		{
			isAnalyzing = true;
			Thread thread = new Thread (ThreadGestureRecognize);
			thread.Start (points);
		}
	}

	protected void ThreadGestureRecognize (object points)
	{
		List<Vector3> pointList = (List<Vector3>)points;
		returnedResult = GestureRecognize (pointList);
		// The completion flag is set only after returnedResult is written, so Update reads a
		// finished result.
		isAnalyzeCompleted = true;
	}

	public void OnAnalyzeCompleted ()
	{
		// If no listener is attached, the result is dropped.
		if (OnGestureRecognizeEnd != null)
		{
			Debug.Log ("[GestureDetector] " + returnedResult.ToString ());
			OnGestureRecognizeEnd (returnedResult);
		}
	}

	void Update ()
	{
		// Listeners are called here, on the main thread, not from the worker thread.
		// The analysis ends here, once its result is delivered, so no new worker can overwrite
		// returnedResult or set isAnalyzeCompleted before it is read.
		if (isAnalyzeCompleted)
		{
			isAnalyzeCompleted = false;
			isAnalyzing = false;
			OnAnalyzeCompleted ();
		}
	}
}
