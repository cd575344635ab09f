using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Database;

/// <summary>
/// The special reward show (UI/Panel/SpicalShowPanel): a rare reward (equipment, fashion, pet or
/// a notable item) is shown full screen, one after another; each click goes to the next. While
/// it shows, showModel(true) lets screens with a model of their own hide it, and showModel(false)
/// follows when the last one closes. ItemShowOrdinary runs the ordinary reward display once the
/// special ones are over (at once when none are waiting).
/// </summary>
public class SpicalShowPanel : UIScene
{
    public const string ViewPath = "UI/Panel/SpicalShowPanel";

    public delegate void CloseEvent();

    /// <summary>Raised with true when the show starts and false when it ends.</summary>
    public static event Action<bool> showModel;

    private class ShowEntry
    {
        public string name;
        public int quality;
    }

    private static readonly Queue<ShowEntry> s_queue = new Queue<ShowEntry>();
    private static readonly List<CloseEvent> s_afterShow = new List<CloseEvent>();

    private UILabel m_name;

    public static void Show(Cfgequipment equipment)
    {
        if (equipment != null)
            Enqueue(equipment.Name, equipment.QualityType);
    }

    public static void Show(Cfgfashion fashion)
    {
        if (fashion != null)
            Enqueue(fashion.name, 0);
    }

    public static void Show(Cfgitem item)
    {
        if (item != null)
            Enqueue(item.name, item.quality);
    }

    public static void Show(Cfgpet pet)
    {
        if (pet != null)
            Enqueue(pet.PetName, pet.Petquality);
    }

    private static void Enqueue(string name, int quality)
    {
        s_queue.Enqueue(new ShowEntry { name = name, quality = quality });
        if (UIManager.Instance.FindUISceneByType<SpicalShowPanel>(false) == null)
        {
            if (showModel != null)
                showModel(true);
            UIManager.Instance.OpenScene<SpicalShowPanel>(ViewPath, true, true);
        }
    }

    /// <summary>Runs the ordinary reward display after the special show (at once when idle).</summary>
    public static void ItemShowOrdinary(CloseEvent onShown)
    {
        if (onShown == null)
            return;
        if (s_queue.Count == 0 && UIManager.Instance.FindUISceneByType<SpicalShowPanel>(false) == null)
            onShown();
        else
            s_afterShow.Add(onShown);
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_name = rootTransform.Find("Anchor/Name").GetComponent<UILabel>();
        UIEventListener.Get(rootTransform.Find("Anchor/BtnNext").gameObject).onClick = go => ShowNext();
        ShowNext();
    }

    /// <summary>Shows the next waiting reward, or ends the show.</summary>
    private void ShowNext()
    {
        if (s_queue.Count > 0)
        {
            ShowEntry entry = s_queue.Dequeue();
            m_name.text = entry.name;
            UIResourPath.SetQualityBgGrid(rootTransform.Find("Anchor/Quality").GetComponent<UISprite>(), entry.quality);
            return;
        }
        UIManager.Instance.CloseScene(this, true);
        if (showModel != null)
            showModel(false);
        CloseEvent[] after = s_afterShow.ToArray();
        s_afterShow.Clear();
        for (int i = 0; i < after.Length; i++)
        {
            after[i]();
        }
    }
}
