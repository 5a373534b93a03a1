using System.Collections.Generic;

/// <summary>
/// The game's string table, by string id.
/// </summary>
public class MultiLangMgr
{
    private Dictionary<string, string> _stringTable;

    public MultiLangMgr(Dictionary<string, string> stringTable)
    {
        _stringTable = stringTable;
    }

    public string GetString(int id)
    {
        return _stringTable[id.ToString()];
    }
}
