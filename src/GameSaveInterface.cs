/// <summary>
/// An object that keeps part of the game in GameSave: it writes itself in on Save, reads itself
/// back on Load, and starts over on Reset (GameSave.ResetAll).
/// </summary>
public interface GameSaveInterface
{
    void Save();
    void Load();
    void Reset();
}
