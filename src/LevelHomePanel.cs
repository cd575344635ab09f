/*
 * Shows a popup that lists the items needed to upgrade the player's home from its current level
 * and lets the player send an upgrade request. Open finds or loads the panel. After the UI loads,
 * OnUIResLoaded wires the close button and calls InitPanel. InitPanel groups the level's cost rows
 * by their first value into m_HomeLvDic and clones one row per item under the level line. Each
 * row's button carries its whole group, and OnClickLv sends that group in U2GS_UpgradeHome and
 * closes the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelHomePanel : UIScene
{
    // 关闭按钮
    private Transform m_CloseBtn;
    // 等级的所有线
    private Transform m_LineTrans;
    // 等级线克隆
    private Transform m_LineClone;

    // 家的等级配置表
    Dictionary<int, List<Network.Messages.UpgradeHomeData>> m_HomeLvDic = new Dictionary<int, List<Network.Messages.UpgradeHomeData>>();

    /// <summary>
    /// Reuses an open panel by reactivating its root instead of opening a new scene; InitPanel is
    /// reached only from OnUIResLoaded, so the rows are not rebuilt here.
    /// </summary>
    public static LevelHomePanel Open() 
    {
        LevelHomePanel panel = Common.UIManager.Instance.FindUISceneByType<LevelHomePanel>();
        if( panel == null)
        {
            panel = Common.UIManager.Instance.OpenScene<LevelHomePanel>("UI/Panel/Home/LevelRoomPanel");
        }
        else
        {
            panel.rootGameObject.SetActive(true);
        }
        return panel;
    }

    public static void Close()
    {
        LevelHomePanel panel = Common.UIManager.Instance.FindUISceneByType<LevelHomePanel>();
        if (panel != null)
        {
            Common.UIManager.Instance.CloseScene(panel);
        }
    }

	protected override void OnUIResLoaded () 
	{
        m_CloseBtn = _rootTransform.FindChild("Anchor/CloseBtn");
        m_LineTrans = _rootTransform.FindChild("Anchor/LevelLine");
        m_LineClone = _rootTransform.FindChild("Anchor/Clone");

        UIEventListener.Get(m_CloseBtn.gameObject).onClick += delegate(GameObject _go)
        {
            Close();
        };
        
        InitPanel();
	}


    // 加载进度条
    void InitPanel()
    {
        uint nowLv = Singleton<HomeManager>.Instance.GetMyHomeInfo().m_homeLvl;
        Database.Cfghome_level levelConfig = Database.Cfghome_level.Get((int)nowLv);
        if (levelConfig == null)
        {
            return;
        }
        //  存储需要消耗的等级所消耗的道具
        for (int i = 0; i < levelConfig.cost_item1.Length; i++)
        {
            Network.Messages.UpgradeHomeData itemData = new Network.Messages.UpgradeHomeData();
            itemData.m_itemID = (ushort)levelConfig.cost_item1[i][1];
            itemData.m_num = (byte)levelConfig.cost_item1[i][2];
            if (m_HomeLvDic.ContainsKey(levelConfig.cost_item1[i][0]))
            {
                m_HomeLvDic[levelConfig.cost_item1[i][0]].Add(itemData);
            }
            else
            {
                List<Network.Messages.UpgradeHomeData> itemList = new List<Network.Messages.UpgradeHomeData>();
                itemList.Add(itemData);
                m_HomeLvDic.Add(levelConfig.cost_item1[i][0],itemList);
            }
        }

        // 根据列表 生成更新等级进度条
        int i_index = 1;
        foreach(KeyValuePair<int,List<Network.Messages.UpgradeHomeData>> pair in m_HomeLvDic)
        {
            for (int i = 0; i < pair.Value.Count; i++)
            {
                GameObject lineObj = NGUITools.AddChild(m_LineTrans.gameObject, m_LineClone.gameObject);

                Database.Cfgitem item = Database.Cfgitem.Get(pair.Value[i].m_itemID);

                lineObj.transform.FindChild("Label").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.home_upgradetype) + i_index.ToString();
                lineObj.transform.FindChild("material").GetComponent<UILabel>().text = item.name;

                int haveNum = Goods.BackpackInfoManager.GetItemNum(0, item.id, false);
                int needNum = pair.Value[i].m_num;

                // NGUI color tags mark the count as met or short. For example, having 3 and
                // needing 5 gives the short tag with (3/5) and the Base_Btn_2_0 sprite.
                string countString;
                if (needNum <= haveNum)
                {
                    countString = "[54cf60]({0}/{1})[-]";
                }
                else
                {
                    countString = "[ff4f4f]({0}/{1})[-]";
                }
                
                lineObj.transform.FindChild("Num").GetComponent<UILabel>().text = string.Format(countString, haveNum, needNum);
                lineObj.transform.FindChild("Btn").GetComponent<UISprite>().spriteName = needNum <= haveNum ? "Base_Btn_2_1" : "Base_Btn_2_0";

                // The parameter is the group's whole list, so clicking any row of a group requests
                // the upgrade with all of that group's items.
                UIEventListener.Get(lineObj.transform.FindChild("Btn").gameObject).parameter = pair.Value;
                UIEventListener.Get(lineObj.transform.FindChild("Btn").gameObject).onClick += OnClickLv;

            }
            i_index++;
        } 

    }

    /// <summary>
    /// Sends the group without comparing owned counts on the client, then closes the panel without
    /// waiting for a reply.
    /// </summary>
    void OnClickLv(GameObject go)
    {
        List<Network.Messages.UpgradeHomeData> upgradeDataList = UIEventListener.Get(go).parameter as List<Network.Messages.UpgradeHomeData>;

        Network.Messages.U2GS_UpgradeHome upgradeInfo = new Network.Messages.U2GS_UpgradeHome();
        upgradeInfo.m_upgredeDataList = upgradeDataList;

        Network.Networker.Instance.SendMessage(upgradeInfo);
        Close();
    }
}
