/*
 * Stretches a particle effect in four steps by tweening its renderer length scale from zero up to
 * the authored value.
 */
using DG.Tweening;
using UnityEngine;

public class BoostLighting : MonoBehaviour
{
	public enum LightingLevel
	{
		None,
		One,
		Two,
		Three
	}

	[SerializeField] private ParticleSystemRenderer particleRenderer;
	[SerializeField] private ParticleSystem particle;

	private float length = -1;

	private void Awake()
	{
		Init();
	}

	private void Init()
	{
		if (length < 0)
		{
			length = particleRenderer.lengthScale;
			particleRenderer.lengthScale = 0;
		}
	}

	public void Play()
	{
		particle.Play();
	}

	public void Stop()
	{
		particle.Stop();
	}

	public void SetLevel(LightingLevel level)
	{
		Init();
		// Target is length/3 times the level: authored length 6 and level Two tween to 4 over half
		// a second.
		DOTween.To(() => { return particleRenderer.lengthScale; },
			x => { particleRenderer.lengthScale = x; }, length / 3 * (int) level, 0.5f);
	}
}
