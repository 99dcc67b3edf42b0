using System.Collections.Generic;
using MMO.DbProxy;

/// <summary>
/// The static tables the game reads, loaded from the shipped data on first use.
/// </summary>
public class StaticDb : StaticData.Data
{
    private static StaticDb s_instance;

    public Dictionary<long, StaticData.custom_item> custom_item;
    public Dictionary<long, StaticData.text> text;

    public static StaticDb Instance
    {
        get
        {
            if (s_instance == null)
                s_instance = Load();
            return s_instance;
        }
    }

    /// <summary>
    /// A fresh copy of the shipped tables.
    /// </summary>
    public static StaticDb Load()
    {
        return JSON.Deserialize<StaticDb>(DATA_JSON);
    }
}
