/// <summary>What dealt a hit; achievements and effects count hits by kind.</summary>
public enum AttackType
{
    Normal,
    Critical,
    PerfectHit,
    WeakPoint,
    Advance,
    ActiveSkill,
    Heroes,
    Special,
}

/// <summary>
/// The kinds of enemy DataCenter spawns. The code names the ordinary monster both Normal and
/// NormalMonster, and names the boss Monster where its death ends the round
/// (ActionController.AttackedMonster), so those names share a value.
/// </summary>
public enum EnemyType
{
    Normal,
    ChestMonster,
    Boss,
    NormalMonster = Normal,
    Monster = Boss,
}

public enum EnemyStatus
{
    Idle,
    Alive,
    Dead,
}

public enum GameModeType
{
    Normal,
    Tournament,
}

/// <summary>Shapes a drawn gesture is recognised as; the Pattern tables name them.</summary>
public enum GestureShape
{
    None,
    Thunder,
}

/// <summary>
/// The direction of one step of a drawn gesture, in order round the circle, so that
/// (code + 4) % 8 is the opposite direction. The Pattern tables store these codes.
/// </summary>
public enum GestureStroke
{
    Right,
    RightUp,
    Up,
    LeftUp,
    Left,
    LeftDown,
    Down,
    RightDown,
}

/// <summary>Screen edges for InGameCoordinate.</summary>
public enum Horizontal
{
    Left,
    Right,
    Center,
}

/// <summary>Screen edges for InGameCoordinate; the top edge is also written Top.</summary>
public enum Vertical
{
    Up,
    Down,
    Center,
    Top = Up,
}
