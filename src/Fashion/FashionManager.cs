using System.Collections.Generic;
using Database;
using Fashion;

/// <summary>Every fashion piece by id, and whether a piece fits a race and sex.</summary>
public class FashionManager : Singleton<FashionManager>
{
    private Dictionary<int, Cfgfashion> m_list;

    /// <summary>Every row of the fashion table by id.</summary>
    public Dictionary<int, Cfgfashion> FashionList
    {
        get
        {
            if (m_list == null)
            {
                m_list = new Dictionary<int, Cfgfashion>();
                Cfgfashion[] all = Cfgfashion.GetAll();
                if (all != null)
                {
                    foreach (Cfgfashion cfg in all)
                    {
                        if (cfg != null) m_list[cfg.Id] = cfg;
                    }
                }
            }
            return m_list;
        }
    }

    /// <summary>Whether one of the piece's [race, sex] pairs is the given race and sex.</summary>
    public bool IsValidRace(FashionData data, int sex, int race)
    {
        if (data == null || data.race == null)
        {
            return false;
        }
        foreach (int[] pair in data.race)
        {
            if (pair != null && pair.Length >= 2 && pair[0] == race && pair[1] == sex)
            {
                return true;
            }
        }
        return false;
    }
}
