/// <summary>
/// The player's tap damage, gold and critical modifiers when a hero died; DataCenter also uses it
/// for the difference between then and now.
/// </summary>
public class DeadDataSet
{
    public double TapDamage { get; private set; }
    public float GoldModifier { get; private set; }
    public float CriticalDamageModifier { get; private set; }

    public DeadDataSet(double tapDamage, float goldModifier, float criticalDamageModifier)
    {
        TapDamage = tapDamage;
        GoldModifier = goldModifier;
        CriticalDamageModifier = criticalDamageModifier;
    }
}
