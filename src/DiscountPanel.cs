using UnityEngine;

/// <summary>The group-buy page of the activity hub: each goods row shows its buyers and the player's purchases left.</summary>
public class DiscountPanel : MonoBehaviour
{
    private void Start()
    {
        UpdatePanel();
    }

    public void UpdatePanel()
    {
        Transform grid = transform.Find("Grid");
        if (grid == null)
        {
            return;
        }
        var infos = Singleton<DiscountManager>.Instance.groupBuyInfos;
        for (int i = 0; i < grid.childCount; ++i)
        {
            Transform row = grid.GetChild(i);
            bool has = infos != null && i < infos.Count;
            row.gameObject.SetActive(has);
            if (!has) continue;
            SetLabel(row, "Buyers", infos[i].tottleBuyCount.ToString());
            SetLabel(row, "Left", infos[i].leftBuyCount.ToString());
        }
        SetLabel(transform, "Score", Singleton<DiscountManager>.Instance.tottalScore.ToString());
    }

    private static void SetLabel(Transform parent, string path, string text)
    {
        Transform t = parent.Find(path);
        UILabel label = t == null ? null : t.GetComponent<UILabel>();
        if (label != null) label.text = text;
    }
}
