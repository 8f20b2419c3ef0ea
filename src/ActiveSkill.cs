public class ActiveSkill
{
    /// <summary>
    /// Id and UnlockLevel are fixed here; the other values stay settable afterwards.
    /// </summary>
    public ActiveSkill(int id, int level, double price, float power, float peroid, float coolDown, int unlockLevel)
    {
        Id = id;
        Level = level;
        Price = price;
        Power = power;
        Peroid = peroid;
        CoolDown = coolDown;
        UnlockLevel = unlockLevel;
    }

    public int Id { get; private set; }
    public int Level { get; set; }
    public double Price { get; set; }
    public float Power { get; set; }
    public float Peroid { get; set; }
    public float CoolDown { get; set; }
    public int UnlockLevel { get; private set; }
}
