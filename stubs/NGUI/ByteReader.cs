// Stands in for NGUI's ByteReader and BetterList<T>: reads a TextAsset's text as "key = value" lines
// (ReadDictionary) or as CSV rows one at a time (ReadCSV), and the small list type the rows come in.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class BetterList<T>
{
    T[] buffer = new T[8];
    public int size;

    public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

    internal void Add(T item)
    {
        if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
        buffer[size++] = item;
    }
}

public class ByteReader
{
    readonly string text;
    int pos;

    public ByteReader(TextAsset asset) { text = asset.text.TrimStart('\uFEFF'); }

    bool canRead { get { return pos < text.Length; } }

    string ReadLine()
    {
        if (!canRead) return null;
        int end = text.IndexOf('\n', pos);
        if (end < 0) end = text.Length;
        string line = text.Substring(pos, end - pos).TrimEnd('\r');
        pos = end + 1;
        return line;
    }

    /// <summary>
    /// "key = value" a line; blank lines, "//" comments and lines without '=' are skipped, a later
    /// key replaces an earlier one, and "\n" in a value is a line break.
    /// </summary>
    public Dictionary<string, string> ReadDictionary()
    {
        var dict = new Dictionary<string, string>();
        for (string line = ReadLine(); line != null; line = ReadLine())
        {
            if (line.StartsWith("//")) continue;
            int eq = line.IndexOf('=');
            if (eq < 0) continue;
            string key = line.Substring(0, eq).Trim();
            if (key.Length == 0) continue;
            dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
        return dict;
    }

    /// <summary>
    /// The cells of the next CSV row, or null at the end. A quoted cell may hold commas, line breaks
    /// and doubled quotes; "\n" in a cell is a line break.
    /// </summary>
    public BetterList<string> ReadCSV()
    {
        if (!canRead) return null;
        var row = new BetterList<string>();
        var cell = new StringBuilder();
        bool quoted = false;
        while (pos < text.Length)
        {
            char c = text[pos++];
            if (quoted)
            {
                if (c != '"') cell.Append(c);
                else if (pos < text.Length && text[pos] == '"') { cell.Append('"'); pos++; }
                else quoted = false;
            }
            else if (c == '"') quoted = true;
            else if (c == ',') { row.Add(cell.ToString().Replace("\\n", "\n")); cell.Clear(); }
            else if (c == '\n') break;
            else if (c != '\r') cell.Append(c);
        }
        row.Add(cell.ToString().Replace("\\n", "\n"));
        return row;
    }
}
