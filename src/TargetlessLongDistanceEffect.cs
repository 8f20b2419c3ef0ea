/*
 * Projectile effect that flies in a straight line from the emit point to a computed point instead
 * of to a target, using the emit rotation and a randomized distance.
 */
using UnityEngine;

public class TargetlessLongDistanceEffect : LongDistanceEffect
{
    protected bool isFlipX;
    protected float distance = 10f;
    public TargetlessLongDistanceEffect(int attackIndex, Transform emitPoint, GameObject pathEffect, GameObject explosionEffect, float explosionTime, CalviNor.MethodInt attack, float distance) : base(attackIndex, emitPoint, pathEffect, explosionEffect, explosionTime, attack)
    {
        this.distance = distance;
    }

    public virtual void Attack(bool flipX)
    {
        // Stored before base.Attack so the flip applies when Emit computes the end point.
        isFlipX = flipX;
        base.Attack();
    }

    public override void Emit()
    {
        pathEffect.transform.position = emitPoint.position;
        pathEffect.gameObject.SetActive(true);
        effectPathAnimator.Play(emitPoint.position, TargetPoint(emitPoint.position, emitPoint.eulerAngles.z, distance, isFlipX), 1f, PointToPointAnimator.PathType.StraightLine);
    }

    public Vector3 TargetPoint(Vector3 original, float emitAngle, float distance, bool flipX)
    {
        var angle = Calculation.AngleToRadians(emitAngle);
        // Adds jitter, so the actual range is between distance - 1 and distance + 2.
        distance += Random.Range(-1f, 2f);
        var sign = flipX ? 1 : -1;
        // With a 0 degree angle and distance 10, before jitter, the end point is 10 units to the
        // left. flipX sets the sign of the vertical offset.
        return original + new Vector3(-distance * Mathf.Cos(angle), distance * Mathf.Sin(angle) * sign);
    }
}
