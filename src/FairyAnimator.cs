/*
 * Moves a Spine fairy across the screen and through its gift and exit phases. Play starts a
 * sine-wave sweep between the screen edges, which UpdateProgress advances each frame while the
 * status is Handaround. A click during Handaround or Leave marks the fairy collected, plays the
 * gift animation, starts leaveTimer and raises OnFairyClicked. When leaveTimer fires, ReadyLeave
 * saves the current position and switches to Leave, which flies the fairy up and then calls
 * SetIdle to raise OnFairyEnd. Send uses a different path: when a target is set, it tweens the
 * fairy along waypoints. Start must run first so that width, offset and the timer hook are ready.
 */
using System;
using DG.Tweening;
using CalviNor;
using Spine.Unity;
using UnityEngine;

public class FairyAnimator : AnimatingUpdater
{

	[SerializeField]
	protected SkeletonGraphic fairyAnimation = null;
	[SerializeField]
	protected GameObject flyingEffect = null;
	[SerializeField]
	protected GameObject giftsEffect = null;

	public event MethodVoid OnFairyEnd;
	public event MethodVoid OnFairyClicked;

	public enum FairyStatus
	{
		Handaround,
		Leave,
		Stay,
		Idle,
		Sender
	}

	protected Vector3 offset = Vector3.zero;
	protected Vector3 nextPosition = Vector3.zero;
	protected Vector3 leavePosition = Vector3.zero;
	protected Vector3 targetPosition = Vector3.zero;
	/// <summary>
	/// Shared progress value: the horizontal fraction from 0 to 1 during Handaround, and the lerp
	/// fraction from 0 to 1 during Leave.
	/// </summary>
	private float count = 0;

	protected FairyStatus currentStatus = FairyStatus.Idle;
	/// <summary>
	/// Start replaces this with the camera's full world-space width.
	/// </summary>
	protected float width = 6.5f;
	[SerializeField]
	protected float height = 1.2f;
	[SerializeField]
	protected float flyHeight = 2f;

	[SerializeField]
	private float flySpeed = .3f;
	private float leaveSpeed = 1f;
	/// <summary>
	/// Is +1 when moving right and -1 when moving left; it flips at each edge and also inverts the
	/// sign of the sine.
	/// </summary>
	private float sideModifier = 1;
	private Timer leaveTimer = new Timer(0.667f);

	private bool isCollected = false;

	private GameObject effectPrefab;
	private GameObject effect;
	private GameObject[] waypoints;
	private GameObject target;
	private Sequence sequence;

	public FairyStatus CurrentStatus {
		get {
			return currentStatus;
		}
	}

	public bool IsCollected { get => isCollected; }

	// Use this for initialization
	void Start()
    {
		// For a camera centred at x 0, the world x of the screen's bottom-left corner is the
		// negative half-width, so it becomes the left end of the sweep.
		Vector3 bottomLeft = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
		width = Mathf.Abs(bottomLeft.x * 2);
		offset = new Vector3(bottomLeft.x, flyHeight);
		leaveTimer.OnTimeIsUp += ReadyLeave;

		effectPrefab = Resources.Load<GameObject>("Prefab/Effect/FloatingButtonEffect");
	}

	public void Play()
	{
		// Range with int arguments excludes 100, so 0 to 99 gives 50 even and 50 odd values, an
		// even split between starting left (progress 0) and starting right.
		bool startAtLeft = UnityEngine.Random.Range(0, 100) % 2 == 0;
		Play(startAtLeft ? 0 : 1);
		fairyAnimation.Skeleton.FlipX = startAtLeft;
	}

	public void Send(Vector3 position, GameObject[] points)
	{
		waypoints = points;
		fairyAnimation.Skeleton.flipX = false;
		Send();
	}

	public void Send(GameObject targetObject, GameObject[] points)
	{
		target = targetObject;
		waypoints = points;
		fairyAnimation.Skeleton.flipX = false;
		Send();
	}

	/// <summary>
	/// progress is the starting horizontal fraction, where 0 is the left edge and 1 is the right
	/// edge.
	/// </summary>
	public void Play(float progress)
	{
		isCollected = false;
		this.count = progress;
		currentStatus = FairyStatus.Handaround;
		fairyAnimation.AnimationState.SetAnimation(0, "fly", true);
		flyingEffect.SetActive(true);
	}

	public void Send()
	{
		currentStatus = FairyStatus.Sender;
		fairyAnimation.AnimationState.SetAnimation(0, "fly", true);
		flyingEffect.SetActive(true);
		Place();
	}

	/// <summary>
	/// Only Handaround and Leave move the fairy in this loop; Stay, Idle and Sender do nothing
	/// here.
	/// </summary>
	protected override void UpdateProgress(float deltaTime)
	{
		switch (currentStatus)
		{
			case FairyStatus.Handaround:
				{
					Handaround(deltaTime);
					break;
				}
			case FairyStatus.Leave:
				{
					Leave(deltaTime);
					break;
				}
		}
	}

	protected void Handaround(float deltaTime)
	{
		// With flySpeed 0.3, one crossing from edge to edge takes about 1 / 0.3 ≈ 3.3 seconds.
		count += deltaTime * flySpeed * sideModifier;

		nextPosition.x = count;
		// Gives one full sine period per crossing; at count 0.25, y is +1 when moving right and -1
		// when moving left.
		nextPosition.y = Mathf.Sin(count * 2 * Mathf.PI) * sideModifier;

		// Clamping count to the edge and reversing direction keeps it within 0 to 1, so the fairy
		// bounces back instead of leaving the screen.
		if (nextPosition.x >= 1)
		{
			sideModifier *= -1;
			count = 1;
			fairyAnimation.Skeleton.FlipX = false;
		}
		else if (nextPosition.x <= 0)
		{
			sideModifier *= -1;
			count = 0;
			fairyAnimation.Skeleton.FlipX = true;
		}

		// Example: with x 0.5 and y 1, the fairy sits mid-screen, height above flyHeight.
		transform.position = new Vector3(nextPosition.x * width, nextPosition.y * height) + offset;
	}

	protected void Place()
	{
		// The fairy moves along the path only when a target was set through Send(GameObject,
		// GameObject[]).
		if (target != null)
		{
			transform.position = waypoints[0].transform.position;

			if (sequence == null)
			{
				Vector3[] path = new Vector3[waypoints.Length];

				for (int i = 0; i < waypoints.Length; i++)
				{
					path[i] = waypoints[i].transform.position;
				}

				sequence.SetLoops(0);
				// Tweens over 8 seconds along a Catmull-Rom curve through the waypoint positions,
				// then calls MissionComplete.
				var pathTween = transform.DOPath(path, 8, PathType.CatmullRom, PathMode.Sidescroller2D, 10).OnComplete(MissionComplete);
				pathTween.SetEase(Ease.OutSine);
			}

			sequence.Play();
		}
	}

	/// <summary>
	/// Spawns the effect at the last waypoint if none exists yet, then holds in Stay with the gift
	/// animation while leaveTimer runs.
	/// </summary>
	private void MissionComplete()
	{
		if (effect == null)
		{
			effect = Instantiate(effectPrefab, transform.parent);
			effect.transform.position = waypoints[waypoints.Length - 1].transform.position;
		}
		currentStatus = FairyStatus.Stay;
		fairyAnimation.AnimationState.SetAnimation(0, "gift", false);
		leaveTimer.Reset();
		leaveTimer.StartTimer();
		Invoke("Leave", .5f);
	}

	private void Leave()
	{
		// Destroying effect makes it compare equal to null in Unity, so the next MissionComplete
		// spawns a fresh one.
		target.SetActive(true);
		target = null;
		Destroy(effect);
		if (sequence != null)
		{
			sequence.onComplete -= Leave;
		}
	}

	/// <summary>
	/// Moves straight up from leavePosition; with leaveSpeed 1 the exit lasts one second before
	/// SetIdle runs.
	/// </summary>
	protected void Leave(float deltaTime)
	{
		count += deltaTime * leaveSpeed;

		if (count < 1)
			transform.position = Vector3.Lerp(leavePosition, targetPosition, count);
		else
			SetIdle();
	}

	public void OnMouseDown()
	{
		// isCollected blocks a second reward until Play resets it.
		if (!isCollected && (currentStatus == FairyStatus.Handaround || currentStatus == FairyStatus.Leave))
		{
			isCollected = true;
			currentStatus = FairyStatus.Stay;
			fairyAnimation.AnimationState.SetAnimation(0, "gift", false);
			giftsEffect.SetActive(true);
			leaveTimer.Reset();
			leaveTimer.StartTimer();

			Collect();
		}
	}

	private void Collect()
	{
		if (OnFairyClicked != null)
		{
			OnFairyClicked();
		}
	}

	/// <summary>
	/// Timer callback; the id is not used. Keeping x makes the exit vertical.
	/// </summary>
	protected void ReadyLeave(int id)
	{
		leavePosition = transform.position;
		targetPosition = new Vector3(leavePosition.x, 6f);
		currentStatus = FairyStatus.Leave;
		count = 0;
	}

	/// <summary>
	/// Ignored while the gift pause is still counting, so an early call cannot cut that pause
	/// short.
	/// </summary>
	public void SetLeave()
	{
		if (!leaveTimer.IsCounting)
		{
			ReadyLeave(0);
		}
	}

	/// <summary>
	/// Disables both effects and raises OnFairyEnd; after this, UpdateProgress moves nothing until
	/// Play or Send runs again.
	/// </summary>
	public void SetIdle()
	{
		currentStatus = FairyStatus.Idle;
		flyingEffect.SetActive(false);
		giftsEffect.SetActive(false);

		if (OnFairyEnd != null)
		{
			OnFairyEnd();
		}
	}
}
