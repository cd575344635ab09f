using System;
using UnityEngine;
using Common;
using PelnoTra;

/// <summary>
/// The privilege page of the recharge activity screen: the player's VIP level and its
/// privileges.
/// </summary>
public class RechargePrivilegePanel : MonoBehaviour
{
    void OnEnable()
    {
        Transform t = transform.Find("Vip");
        UILabel label = t == null ? null : t.GetComponent<UILabel>();
        if (label != null && LPersistentData.props != null)
            label.text = "VIP" + LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Vip);
    }
}
