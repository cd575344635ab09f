/*
 * Routes server messages about material, chapter, tower and money dungeons to their panels, and
 * builds the confirmation dialog for giving up a money dungeon. Initialize binds one OnNetMessage
 * overload per message type through NetMessageReg, and UnInitialize disposes that registration.
 * Material info and both result messages open their panels, while chapter and tower info only
 * update a MateriaCopyPanel that is already found open.
 */
#region
using Common;
using Network;
using Network.Messages;
using UnityEngine;
using Locale;
using PelnoTra;
using Daily;
#endregion
public class MaterialCopyManager : Singleton<MaterialCopyManager>
{
    protected NetMessageReg m_msgReg;
    /// <summary>
    /// The null check keeps repeated calls from binding the handlers twice; UnInitialize resets the
    /// field so a later call can bind again.
    /// </summary>
    public override void Initialize()
    {
        if (m_msgReg == null)
        {
            m_msgReg = new NetMessageReg(
            NetMessageReg.Bind<GS2U_MaterialInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_ChapterInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_MaterialCopyMapResult>(OnNetMessage),
            NetMessageReg.Bind<GS2U_TowerInfo>(OnNetMessage),
            NetMessageReg.Bind<GS2U_MoneyDungeonCopyMapResult>(OnNetMessage), //任务副本结算
             NetMessageReg.Bind<GS2U_MoneyDungeonInfo>(OnNetMessage)//任务副本信息
            );
        }
    }

    void OnNetMessage(GS2U_MoneyDungeonInfo msg)
    {
        if (msg != null)
        {
            GoldCopy.Open(msg);
        }
    }

    void OnNetMessage(GS2U_MoneyDungeonCopyMapResult msg)//金币副本结算
    {
        if (msg != null)
        {
            GoldCopyResult.Open(msg);
        }
    }

    /// <summary>
    /// Ignored unless the message carries info and a MateriaCopyPanel is found.
    /// </summary>
    void OnNetMessage(GS2U_TowerInfo msg)
    {
        if (msg != null && msg.m_info != null)
        {
            MateriaCopyPanel mcp = UIManager.Instance.FindUISceneByType<MateriaCopyPanel>(false);
            if (mcp != null)
                mcp.upgradeDefense(msg);
        }
    }

    void OnNetMessage(GS2U_MaterialInfo msg)
    {
        MateriaCopyPanel.Open(msg);
    }
    void OnNetMessage(GS2U_ChapterInfo msg)
    {
        MateriaCopyPanel mcp = UIManager.Instance.FindUISceneByType<MateriaCopyPanel>(false);
        if (mcp != null)
            mcp.ReffushChapterInfo(msg);
    }
    void OnNetMessage(GS2U_MaterialCopyMapResult msg)
    {
        MaterialCopyResultPanel.Open(msg);
    }

    /// <summary>
    /// Asks the player to confirm leaving; nothing is shown without an active scene and a local
    /// player.
    /// </summary>
    public void ShowOutTip()
    {
        PelnoTra.Scene scene = WorldState.activeScene;

        if (scene == null)
        {
            return;
        }
        PelnoTra.LocalPlayer lp = scene.GetLocalPlayer();
        if (lp == null)
        {
            return;
        }

        ButtonInformation leftButton = new ButtonInformation();
        ButtonInformation rightButton = new ButtonInformation();

        leftButton.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.C_4);
        // On confirm, clears the player controller's blackboard when there is one, closes any open
        // GoldCopy panel, then sends the give-up request. The right button has no delegate
        // attached.
        leftButton.buttonDelegate = delegate(GameObject go)
        {
            var ctrl = lp.actionCmdController as PelnoTra.PlayerController;
            var pbbl = ctrl == null ? null : ctrl.blackboard;
            if (pbbl != null)
            {
                pbbl.EraseAll();
            }
            GoldCopy goldCopyPanel = Common.UIManager.Instance.FindUISceneByType<GoldCopy>(false);
            if (goldCopyPanel != null)//舍弃掉任务副本
            {
                Common.UIManager.Instance.CloseScene(goldCopyPanel, true);
            }
            U2GS_MoneyDungeonGiveup msg = new U2GS_MoneyDungeonGiveup();
            Network.Networker.Instance.SendMessage(msg);
        };

        rightButton.buttonName = Singleton<TextManager>.Instance.GetText(TextDef.D_4);

        string content = string.Empty;

        content = Locale.TextManager.GetText_S(Locale.TextDef.map_play_leave_comfirm);

        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, content, leftButton, rightButton);
    }

    public void UnInitialize()
    {
        if (m_msgReg != null)
        {
            m_msgReg.Dispose();
            m_msgReg = null;
        }
    }
}
