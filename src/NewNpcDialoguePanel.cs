using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The NPC dialogue screen (UI/Panel/NewNpcDialoguePanel, through GlobalUI): the NPC talked to
/// (m_model) with its name and words. ShopManager closes it before an NPC store opens.
/// </summary>
public class NewNpcDialoguePanel : UIScene
{
    /// <summary>The NPC a dialogue is held with.</summary>
    public class DialogueModel
    {
        public uint NpcId;
        public ulong NpcCode;
    }

    /// <summary>The NPC of the open dialogue.</summary>
    public static DialogueModel m_model = new DialogueModel();

    private UILabel m_name;
    private UILabel m_words;

    /// <summary>Starts a dialogue with an NPC.</summary>
    public static NewNpcDialoguePanel Open(uint npcId, ulong npcCode)
    {
        m_model = new DialogueModel { NpcId = npcId, NpcCode = npcCode };
        NewNpcDialoguePanel panel = Singleton<SinglePanelMgr>.Instance.NewNpcDiaPanel;
        if (panel != null && panel.hasLoaded)
            panel.ShowNpc();
        return panel;
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_name = rootTransform.Find("Anchor/Name").GetComponent<UILabel>();
        m_words = rootTransform.Find("Anchor/Words").GetComponent<UILabel>();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = OnClosePanel;
        ShowNpc();
    }

    private void ShowNpc()
    {
        Cfgnpc npc = Cfgnpc.Get((int)m_model.NpcId);
        m_name.text = npc == null ? string.Empty : npc.name;
        m_words.text = npc == null ? string.Empty : npc.refname;
    }

    /// <summary>Ends the dialogue.</summary>
    public void OnClosePanel(GameObject go = null)
    {
        Game.GlobalUI.sharedInstance.Remove<NewNpcDialoguePanel>();
        UIManager.Instance.CloseScene(this, true);
    }
}
