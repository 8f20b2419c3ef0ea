/*
 * Fires a projectile-style effect from an emit point and then an explosion at wherever the
 * projectile is, using two timers started together. Attack starts the explosion timer, the end
 * timer and the flight. When the explosion timer fires, the explosion shows at the path effect's
 * current position, the path effect hides and the attack callback runs. When the end timer fires,
 * IsPlaying clears. The path animator lives on the path effect object, so EffectExchange must add
 * a new one whenever that object is swapped.
 */
using UnityEngine;
using CalviNor;
using DG.Tweening;

public class LongDistanceEffect
{
    protected int attackIndex;
    protected GameObject pathEffect;
    protected GameObject explosionEffect;
    protected float explosionTime;
    protected Timer explosionTimer;
    protected Timer endTimer;
    protected Transform emitPoint;
    protected MethodInt attackCallback;
    protected bool isPlaying;
    protected PointToPointAnimator effectPathAnimator;

    public LongDistanceEffect(int attackIndex, Transform emitPoint, GameObject pathEffect, GameObject explosionEffect, float explosionTime, MethodInt attack)
    {
        this.attackIndex = attackIndex;
        this.emitPoint = emitPoint;
        this.pathEffect = pathEffect;
        this.explosionEffect = explosionEffect;
        this.explosionTime = explosionTime;
        this.attackCallback = attack;

        // The animator is attached to the path object itself, so Emit moves that object.
        effectPathAnimator = pathEffect.AddComponent<PointToPointAnimator>();

        explosionTimer = new Timer(attackIndex, explosionTime);
        explosionTimer.OnTimeIsUp += Explosion;

        // IsPlaying therefore stays true for two seconds past the explosion, e.g. 3.5 s for an
        // explosionTime of 1.5.
        endTimer = new Timer(attackIndex, explosionTime + 2.0f);
        endTimer.OnTimeIsUp += End;

        // Both effects start hidden; only Emit and Explosion make them visible.
        this.pathEffect.SetActive(false);
        this.explosionEffect.SetActive(false);
    }

    // Properties
    public bool IsPlaying { get { return isPlaying; } set { isPlaying = value; } }

    // Duration = explosion time + 2.0f
    public virtual void Attack()
    {
        isPlaying = true;

        explosionTimer.Reset();
        explosionTimer.StartTimer();

        endTimer.Reset();
        endTimer.StartTimer();

        Emit();
    }

    public virtual void Emit()
    {
        // The effect is moved before it is activated, so it does not show for a frame at its old
        // spot.
        pathEffect.transform.position = emitPoint.position;
        pathEffect.gameObject.SetActive(true);

        // The flight always takes 1.0 s in a straight line. An explosionTime under 1.0 makes the
        // explosion appear mid-flight, and a longer one makes it appear at the flight's end point.
        effectPathAnimator.Play(emitPoint.position, Calculation.GetPointFromCircle(new Vector3(0.2f, 1.2f, emitPoint.position.z), 0.5f), 1.0f, PointToPointAnimator.PathType.StraightLine);
    }

    protected virtual void Explosion(int id)
    {
        // The explosion copies the path effect's position before that effect is hidden, so it
        // appears where the projectile is at that moment.
        explosionEffect.transform.position = pathEffect.transform.position;
        explosionEffect.SetActive(true);

        pathEffect.gameObject.SetActive(false);

        if (attackCallback != null)
        {
            // The id comes from the timer that fired, not from attackIndex directly.
            attackCallback(id);
        }
    }

    protected virtual void End(int id)
    {
        isPlaying = false;
    }

    // This is for long distance effect ahh multiple effect
    public void EffectExchange(GameObject pathEffect, GameObject explosionEffect)
    {
        // Destroy last component to be replaced
        GameObject.Destroy(this.pathEffect);
        // The old objects are destroyed before the fields are overwritten, because afterwards no
        // reference to them remains.
        GameObject.Destroy(this.explosionEffect);

        this.pathEffect = pathEffect;
        this.explosionEffect = explosionEffect;

        // Emit uses effectPathAnimator, so it must point at an animator on the new path object.
        effectPathAnimator = pathEffect.AddComponent<PointToPointAnimator>();

        this.pathEffect.SetActive(false);
        this.explosionEffect.SetActive(false);
    }
}
