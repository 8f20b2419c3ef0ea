/// <summary>Looks of a button (ImageSetter and friends).</summary>
public enum ButtonStatus
{
    Normal,
    Active,
    Deactive,
}

/// <summary>
/// The menu panels, indexed by value in MenuController's arrays; Hiden (5) closes the menu.
/// Panel 2 is never named by the code.
/// </summary>
public enum MenuContent
{
    MainHero = 0,
    Heroes = 1,
    Shop = 3,
    Skill = 4,
    Hiden = 5,
}

public enum NoticeType
{
    Store,
}

/// <summary>Where a tutorial indicator points.</summary>
public enum IndicatorDirection
{
    Down,
    Left,
    Right,
}

/// <summary>Sound clip names.</summary>
public enum SoundKey
{
    UIButtonClick,
}

/// <summary>State of a queued item; a new item is Waiting.</summary>
public enum QueueStatus
{
    Waiting,
    Executing,
    Completed,
}
