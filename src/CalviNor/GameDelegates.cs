namespace CalviNor
{
    /// <summary>Raised with the enemy that was spawned or killed.</summary>
    public delegate void MethodEnemy(Enemy enemy);
    /// <summary>Raised with the customization item that was unlocked.</summary>
    public delegate void MethodUnlockCustomization(CustomizationContentData data);
}
