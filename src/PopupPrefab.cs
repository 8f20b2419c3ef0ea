/// <summary>
/// The popup prefabs under Resources/Prefab/Popup, each named after its value.
/// </summary>
public enum PopupPrefab
{
    /// <summary>
    /// Values follow declaration order from zero, so SimplePopup is 0 and SpinPopup is 31.
    /// Inserting or reordering members shifts every later value.
    /// </summary>
    SimplePopup,
    TutorialHints,
    LoadingPopup,
    MathGatePopup,
    StorePopup,
    AchievementPopup,
    ArtifactInfoPopup,
    ArtifactPopup,
    BirthdayPopup,
    BundlePopup,
    ChestPopup,
    CustomizationConfirmPopup,
    CustomizationPopup,
    DailyRewardPopup,
    FacebookSharePopup,
    FairyPopup,
    GameServicesPopup,
    HeroDetailPopup,
    MainHeroDetailPopup,
    OfflinePopup,
    PrestigePopup,
    RatePopup,
    RejectBundlePopup,
    RevivePopup,
    SettingPopup,
    SkinIAPPopup,
    TaskPopup,
    UpdateGamePopup,
    WeaponDetailPopup,
    WeaponResultPopup,
    WeaponSpinPopup,
    SpinPopup
}
