using Common;
using Locale;
using Network;
using Network.Messages;
using UnityEngine;

/// <summary>Asks whether to leave the activity map, and leaves it on confirmation.</summary>
public static class ActivityLeaveTip
{
    public static void Show()
    {
        ButtonInformation ok = new ButtonInformation();
        ok.buttonName = TextManager.Instance.GetTextConfirm();
        ok.buttonDelegate = delegate (GameObject go) { Networker.Instance.SendMessage(new U2GS_LeaveCopyMap()); };
        ButtonInformation cancel = new ButtonInformation();
        cancel.buttonName = TextManager.Instance.GetTextCancel();
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, TextManager.GetText_S(TextDef.map_play_leave_comfirm), ok, cancel, 0, MsgPriority.Low, true, true);
    }
}
