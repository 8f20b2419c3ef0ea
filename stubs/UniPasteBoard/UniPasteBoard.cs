// Stands in for the UniPasteBoard plug-in: the device clipboard, kept in memory.
public static class UniPasteBoard
{
    static string clipboard = "";

    public static void SetClipBoardString(string text) { clipboard = text ?? ""; }
}
