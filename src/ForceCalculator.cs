/*
 * Computes an equipment combat-power score: the sum of each equipment property value times a
 * weight looked up for the player's career.
 */
using Database;
using Goods;
using UnityEngine;
using PelnoTra;

public class ForceCalculator {

    #region 计算战斗力
    private const int addPropsBegin = 2;
    private const int addPropsEnd = 4;
    public static float GetEquipForce(EquipInfo equip)
    {
        float force = 0;
        if (equip != null)
        {
            // Weights come from the CfgfightForce row for the current career; with no row or no
            // equipment the score is 0. Values 10 and 5 with weights 2 and 3 give 35.
            CfgfightForce cfg = CfgfightForce.GetByCareer(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
            if (cfg != null)
            {
                var infos = equip.info;
                for (int i = 0; i < infos.Count; ++i)
                {
                    force += infos[i].m_propValue * cfg.GetAddProps(infos[i].m_propKey);
                }
            }
        }
        return force;
    }
    public static float GetEquipForce(int equipId, int equipQuality, bool isBind)
    {
        return GetEquipForce(UICommon.EquipProduced.ProduceEquip(equipId, equipQuality, isBind));
    }
    #endregion
}
