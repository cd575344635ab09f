using UnityEngine;

/// <summary>
/// The liveness tab of the daily screen: the day's liveness points and whether a liveness
/// reward waits to be claimed.
/// </summary>
public class DailyActivePanel : MonoBehaviour
{
    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        Transform red = transform.Find("RewardRedPoint");
        if (red != null)
        {
            red.gameObject.SetActive(Singleton<DailyActiveManager>.Instance.haveNoGetedReward);
        }
        Transform points = transform.Find("Points");
        UILabel label = points == null ? null : points.GetComponent<UILabel>();
        if (label != null && PelnoTra.LPersistentData.props != null)
        {
            label.text = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.PriProp_Liveness).ToString();
        }
    }
}
