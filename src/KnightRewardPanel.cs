/*
 * A popup that shows one knighted level's name, its numbered power list and its reward items. Open
 * reuses an existing instance or opens the prefab, then fills it through OnOpen. The close button,
 * the background and the static Close all close it through OnClose. Power rows come from
 * VipManager's level map joined with Cfgvip_power, and reward cells come from the level config's
 * Rewards. Both lists reuse existing children and hide the leftovers, so reopening the popup for
 * another level needs no clearing.
 */
using UnityEngine;

using GameConfig;
using Common;

class KnightRewardPanel : UIScene
{
    /// <summary>
    /// An existing instance may be inactive, so it is reactivated before being refilled for the new
    /// level.
    /// </summary>
    public static KnightRewardPanel Open(int id)
    {
        KnightRewardPanel panel = UIManager.Instance.FindUISceneByType<KnightRewardPanel>();
        if (null == panel)
        {
            panel = UIManager.Instance.OpenScene<KnightRewardPanel>("UI/Panel/RechargeActivity/KnightRewardPanel");
        }
        else
        {
            panel.gameObject.SetActive(true);
        }

        panel.OnOpen(id);

        return panel;
    }

    public static void Close()
    {
        // Does nothing when no panel is open.
        KnightRewardPanel panel = UIManager.Instance.FindUISceneByType<KnightRewardPanel>();
        if (null != panel)
        {
            panel.OnClose(null);
        }
    }

    protected override void OnUIResLoaded()
    {
        Transform btn_close = rootTransform.FindChild("Anchor/Close");
        // AddMissingComponent avoids adding a second listener, and onClick is assigned rather than
        // added to, so running this again does not stack handlers.
        UIEventListener listener = NGUITools.AddMissingComponent<UIEventListener>(btn_close.gameObject);
        listener.onClick = OnClose;

        btn_close = rootTransform.FindChild("Anchor/Bg");
        listener = NGUITools.AddMissingComponent<UIEventListener>(btn_close.gameObject);
        listener.onClick = OnClose;
    }
    private int m_level;
    void OnOpen(int level)
    {
        m_level = level;
        Database.Cfgknighted_level cfg = Database.Cfgknighted_level.Get(m_level);
        // An unknown level changes nothing, so the previous level's contents stay on screen.
        if (null != cfg)
        {
            UILabel lb_name = rootTransform.FindChild("Anchor/Name").GetComponent<UILabel>();
            if ( lb_name)
            {
                lb_name.text = cfg.txt;
            }

            Transform anchor_power = rootTransform.FindChild("Anchor/Power/List/Grid");
            Transform portoype_power = anchor_power.FindChild("Item");
            int indexPower = 0;
            // Each key and value pair is looked up in Cfgvip_power. Pairs without a config are
            // skipped and do not use up an index, so the numbering stays consecutive.
            System.Collections.Generic.Dictionary<int, int> DicPower = Common.VipManager.Instance.GetPowerLevel(m_level);
            Database.Cfgvip_power cfg_power;
            Transform tPower;
            GameObject goPower;
            UILabel lb_power;
            foreach (System.Collections.Generic.KeyValuePair<int, int> kvp in DicPower)
            {
                cfg_power = Database.Cfgvip_power.Get(kvp.Key, kvp.Value);
                if (null == cfg_power)
                {
                    continue;
                }
                tPower = null;
                // Existing rows are reused by index and new ones cloned from the "Item" prototype;
                // rows beyond this level's count are hidden.
                if (indexPower < anchor_power.childCount)
                {
                    tPower = anchor_power.GetChild(indexPower);
                }
                else
                {
                    goPower = NGUITools.AddChild(anchor_power.gameObject, portoype_power.gameObject);
                    tPower = goPower.transform;
                }

                tPower.gameObject.SetActive(true);
                lb_power = tPower.FindChild("Desc").GetComponent<UILabel>();
                // Rows are numbered from 1, for example "1." followed by the first power's text.
                lb_power.text = (indexPower + 1) + "." + cfg_power.txt;
                ++indexPower;
            }

            for (int i = indexPower; i < anchor_power.childCount; ++i)
            {
                anchor_power.GetChild(i).gameObject.SetActive(false);
            }

            // Both grids are re-laid out and both scroll views are scrolled back to the start
            // after their rows change.
            UIGrid grid = anchor_power.GetComponent<UIGrid>();
            if ( grid)
            {
                grid.repositionNow = true;
            }
            UIScrollView scrollView = anchor_power.parent.GetComponent<UIScrollView>();
            if ( scrollView)
            {
                scrollView.ResetPosition();
            }

            Transform anchor_reword = rootTransform.FindChild("Anchor/Reward/List/Grid");
            // A null Rewards array counts as zero, which hides every reward cell.
            int countReword = null != cfg.Rewards ? cfg.Rewards.Length : 0;
            // Reward cells follow the same reuse pattern; extra cells from a previous level are
            // hidden.
            for (int i = 0; i < countReword; ++i)
            {
                Database.Cfgitem cfg_item = Database.Cfgitem.GetFromDict(cfg.Rewards[i].id);
                if (i < anchor_reword.childCount)
                {
                    Transform tGrid = anchor_reword.GetChild(i);
                    tGrid.gameObject.SetActive(true);
                    GoodGrid goGrid = tGrid.GetComponent<GoodGrid>();
                    goGrid.Set(cfg_item, cfg.Rewards[i].number);
                }
                else
                {
                    GoodGrid goGrid = GoodGrid.Create(cfg_item, cfg.Rewards[i].number);
                    // A newly created cell gets a reset local transform so it lines up with the
                    // reused cells before the grid repositions it.
                    goGrid.transform.parent = anchor_reword;
                    goGrid.transform.localPosition = Vector3.zero;
                    goGrid.transform.localScale = Vector3.one;
                    goGrid.transform.localRotation = Quaternion.identity;
                }
            }
            for (int i = countReword; i < anchor_reword.childCount; ++i)
            {
                anchor_reword.GetChild(i).gameObject.SetActive(false);
            }
            grid = anchor_reword.GetComponent<UIGrid>();
            if (grid)
            {
                grid.repositionNow = true;
            }
            scrollView = anchor_reword.parent.GetComponent<UIScrollView>();
            if (scrollView)
            {
                scrollView.ResetPosition();
            }
        }
    }

    void OnClose(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }
}
