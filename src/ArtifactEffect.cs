public class ArtifactEffect
{
    public ArtifactEffect(float effectValue, float baseDamageEffect, float damageEffect)
    {
        MainEffect = effectValue;
        BaseDamageEffect = baseDamageEffect;
        DamageEffect = damageEffect;
    }

    public float MainEffect { get; private set; }
    public float BaseDamageEffect { get; private set; }
    public float DamageEffect { get; private set; }

    /// <summary>
    /// Always recomputed from BaseDamageEffect, so repeated calls replace rather than stack. For
    /// example, base 0.2 with modifier 1.5 gives 0.3.
    /// </summary>
    public void UpdateDamage(float newModifier)
    {
        DamageEffect = BaseDamageEffect * newModifier;
    }
}
