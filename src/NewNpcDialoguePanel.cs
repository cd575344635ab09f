using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The NPC dialogue screen (UI/Panel/NewNpcDialoguePanel, through GlobalUI): the NPC talked to
/// (m_model) with its name and words, and a row (Options/Item) a task of the player's that the
/// NPC gives or takes: a click goes on with the task. ShopManager closes it before an NPC store opens.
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
    private UIGrid m_options;
    private GameObject m_option;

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
        m_options = rootTransform.Find("Anchor/Options").GetComponent<UIGrid>();
        m_option = m_options.transform.Find("Item").gameObject;
        m_option.SetActive(false);
        UIEventListener.Get(rootTransform.Find("Anchor/BtnClose").gameObject).onClick = OnClosePanel;
        ShowNpc();
    }

    private void ShowNpc()
    {
        Cfgnpc npc = Cfgnpc.Get((int)m_model.NpcId);
        m_name.text = npc == null ? string.Empty : npc.name;
        m_words.text = npc == null ? string.Empty : npc.dialogue;
        for (int i = m_options.transform.childCount - 1; i >= 0; --i)
            if (m_options.transform.GetChild(i).gameObject != m_option)
                Destroy(m_options.transform.GetChild(i).gameObject);
        ITaskMangerInternal tasks = Singleton<TaskManager>.Instance;
        foreach (TaskSys.Task task in tasks.TaskHeap)
        {
            Cfgtask cfg = Cfgtask.Get(task.ID);
            if (cfg == null || (cfg.receive_task_npc != m_model.NpcId && cfg.submit_task_npc != m_model.NpcId))
                continue;
            GameObject row = NGUITools.AddChild(m_options.gameObject, m_option);
            row.name = task.ID.ToString();
            row.SetActive(true);
            row.transform.Find("Name").GetComponent<UILabel>().text = task.Name;
            TaskSys.Task chosen = task;
            // As the task book's button: a completed task is handed in, another one goes on.
            UIEventListener.Get(row).onClick = go =>
            {
                OnClosePanel();
                if (chosen.TaskState == TaskSys.eTaskState.Completed)
                    chosen.Sumbit();
                else
                    chosen.Execute();
            };
        }
        m_options.Reposition();
    }

    /// <summary>Ends the dialogue.</summary>
    public void OnClosePanel(GameObject go = null)
    {
        Game.GlobalUI.sharedInstance.Remove<NewNpcDialoguePanel>();
        UIManager.Instance.CloseScene(this, true);
    }
}
