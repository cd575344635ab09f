using Common;
using UnityEngine;

/// <summary>
/// The escort plunder screen, opened from the plunder NPC. The NPC's config id is the global
/// setup value "plunder_npc_id".
/// </summary>
public class PlunderPanel : UIScene
{
    public static int m_PlunderNpcId
    {
        get { return Database.Cfgglobalsetup.GetInt("plunder_npc_id"); }
    }
}
