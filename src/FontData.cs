/*
 * Holds settings for generating a font atlas as plain read-write properties with no logic. Nothing
 * is validated, and every value starts at its type default (0, null or false) until a caller sets
 * it.
 */
using CalviNor;

public class FontData
{
    
    public FontData()
    {

    }
    
    public int Id
    {
        get;
        set;
    }
    public string FontSource
    {
        get;
        set;
    }
    public string SourcePath
    {
        get;
        set;
    }
    public int FontSize
    {
        get;
        set;
    }
    public string SaveName
    {
        get;
        set;
    }
    public string SavePath
    {
        get;
        set;
    }
    public int FontPadding
    {
        get;
        set;
    }
    public string PackingMethod
    {
        get;
        set;
    }
    public int AtlasResolutionX
    {
        get;
        set;
    }
    public int AtlasResolutionY
    {
        get;
        set;
    }
    /// <summary>
    /// CharacterSets stays null until assigned, so code reading it must handle a missing array.
    /// </summary>
    public string[] CharacterSets
    {
        get;
        set;
    }
    public string CharacterPath
    {
        get;
        set;
    }
    public string FontStyle
    {
        get;
        set;
    }
    public int StyleSetting
    {
        get;
        set;
    }
    public string FontRenderMode
    {
        get;
        set;
    }
    public bool IsGetKerningPairs
    {
        get;
        set;
    }
}
