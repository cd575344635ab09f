using System;
using System.Collections.Generic;
using Database;

/// <summary>
/// The equipment wash (smelt) table: for a property key at an equipment level and quality, the
/// range a washed value can take. Rows are found by id = level * 10000 + quality * 1000 + key.
/// </summary>
public class EquipSmeltManager : Singleton<EquipSmeltManager>
{
    public static int WashID(int level, int quality, int key)
    {
        return level * 10000 + quality * 1000 + key;
    }

    public CfgequipWash GetEquipPropInfo(int level, int quality, int key)
    {
        return CfgequipWash.Get(WashID(level, quality, key));
    }
}
