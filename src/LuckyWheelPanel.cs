/*
 * Shows the lucky wheel's draws left and last prize from LuckyWheelManager. Start and server
 * messages refresh it through UpdteWheelPanel, and the draw button asks the manager for a draw.
 */
using UnityEngine;

/// <summary>The lucky wheel page of the activity hub: the draws left and the last prize, from LuckyWheelManager.</summary>
public class LuckyWheelPanel : MonoBehaviour
{
    private void Start()
    {
        Transform btn = transform.Find("BtnDraw");
        if (btn != null)
        {
            UIEventListener.Get(btn.gameObject).onClick = delegate { LuckyWheelManager.Instance.RequestDraw(); };
        }
        UpdteWheelPanel();
    }

    public void UpdteWheelPanel()
    {
        LuckyWheelManager mgr = LuckyWheelManager.Instance;
        SetLabel("Count", mgr.leftDrawCount.ToString());
        // An item ID of 0 means no prize yet, so the label is emptied without a table lookup.
        Database.Cfgitem prize = mgr.lastPrizeItemID == 0 ? null : Database.Cfgitem.Get(mgr.lastPrizeItemID);
        SetLabel("Prize", prize == null ? string.Empty : prize.name);
    }

    private void SetLabel(string path, string text)
    {
        Transform t = transform.Find(path);
        UILabel label = t == null ? null : t.GetComponent<UILabel>();
        if (label != null) label.text = text;
    }
}
