/*
 * Shows the state of a material instance: chapter title, kill count, base health bar, material
 * money and three upgradeable towers. Open reuses or opens the panel and passes a server message
 * to setData. initPanel then fills every widget from that message and from the special-instance
 * config read in OnUIResLoaded, so that load must have happened first. Clicking a tower looks up
 * its upgrade cost, asks for confirmation and sends an upgrade request. The reply arrives in
 * upgradeDefense, which swaps in the new tower data, plays an effect if the request was recent and
 * redraws.
 */
using System;
using UnityEngine;
using Common;
using Database;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using UniScene;

/// <summary>
/// UI 材质副本MateriaCopy panel
/// </summary>
public class MateriaCopyPanel : UIScene
{
    const string vfxPath = "ui/vfx_25_100";
    /// <summary>
    /// Reactivates an existing instance when one is found, otherwise opens the scene; either way
    /// the panel is refilled from msg.
    /// </summary>
    public static MateriaCopyPanel Open(GS2U_MaterialInfo msg)
    {
        MateriaCopyPanel panel = Common.UIManager.Instance.FindUISceneByType<MateriaCopyPanel>(false);
        if (panel == null)
            panel = Common.UIManager.Instance.OpenScene<MateriaCopyPanel>("UI/Panel/MaterialCopy/MateriaCopyPanel", false, true);
        else
            panel.rootGameObject.SetActive(true);
        panel.setData(msg);
		return panel;
    }

	#region override
	protected override void OnUIResLoaded()
	{
        m_Title = rootGameObject.transform.Find("Anchor/MateriaAnchor/Title/Name").GetComponent<UILabel>();
        m_MonsterName = rootGameObject.transform.Find("Anchor/MateriaAnchor/Monster/Name").GetComponent<UILabel>();
        m_MonsterNum = rootGameObject.transform.Find("Anchor/MateriaAnchor/Monster/Number").GetComponent<UILabel>();
        m_Progress = rootGameObject.transform.Find("Anchor/MateriaAnchor/Monster/Progress").GetComponent<UIProgressBar>();
        m_Gather = rootGameObject.transform.Find("Anchor/MateriaAnchor/Tower/Gather");
        m_Hurt = rootGameObject.transform.Find("Anchor/MateriaAnchor/Tower/Hurt");
        m_Money = rootGameObject.transform.Find("Anchor/MateriaAnchor/Money/Number").GetComponent<UILabel>();
        m_Cure = rootGameObject.transform.Find("Anchor/MateriaAnchor/Tower/Cure");
        m_hpNumber = rootGameObject.transform.Find("Anchor/MateriaAnchor/Monster/hpNumber").GetComponent<UILabel>();
        // All three tower buttons share one handler, which tells them apart by the tower data that
        // initPanel stores in each listener's parameter.
        UIEventListener.Get(m_Hurt.gameObject).onClick = btnUpHurtHandler;
        UIEventListener.Get(m_Cure.gameObject).onClick = btnUpHurtHandler;
        UIEventListener.Get(m_Gather.gameObject).onClick = btnUpHurtHandler;
        rootTransform.Find("Anchor").GetComponent<UIAnchor>().uiCamera = Common.UIManager.Instance.camera;
        // Money shows the stored property value until initPanel overwrites it with the chapter's
        // own value.
        if (LPersistentData.props != null)
        {
            m_props = LPersistentData.props;
            m_Money.text = m_props.GetBaseProp<UInt64>(RolebaseAttribute.PriProp_MaterialValue).ToString();
        }
        m_spList = Cfgspecialinstance.GetAll();
        // Only the first value of this setting is used as the full base health; if the array is
        // empty, the field stays 0.
        int[] a = Cfgglobalsetup.GetIntArray("specialinstancehealth");
        if (a.Length > 0)
            m_specialinstancehealth = a[0];
	}

    void btnUpHurtHandler(GameObject go)
    {
        // Clicks within 0.5 seconds of the previous one are ignored. The wait restarts even when
        // the clicked tower has no data yet.
        if (waitTime < Time.time)
        {
            towerInfo tf = go.GetComponent<UIEventListener>().parameter as towerInfo;
            if (tf != null)
            {
                int UpGold = 0;
                // The cost is column 1 of the level's row in the first config entry for this map.
                // For example, a level-2 tower of type 2 reads levelup_2[1][1]. Types 1 and 2 have
                // their own tables and any other type uses levelup_3. If no entry matches, the
                // cost shown is 0.
                for (int i = 0; i < m_spList.Length; i++)
                {
                    if (m_spList[i].id == m_materialInfo.m_mapID)
                    {
                        if (tf.m_type == 1)
                        {
                            UpGold = m_spList[i].levelup_1[tf.m_level - 1][1];
                        }
                        else if (tf.m_type == 2)
                        {
                            UpGold = m_spList[i].levelup_2[tf.m_level - 1][1];
                        }
                        else
                        {
                            UpGold = m_spList[i].levelup_3[tf.m_level - 1][1];
                        }
                        break;
                    }
                }
                ButtonInformation m_ButtonA = new ButtonInformation();
                m_ButtonA.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
                // On confirm, any earlier timer is cancelled and needVfx stays on for 2 seconds,
                // so only a reply arriving in that window plays the upgrade effect.
                m_ButtonA.buttonFunc = () =>
                {
                    TimerUtil.RemoveTimeOut(autoTimer);
                    needVfx = true;
                    autoTimer = TimerUtil.SetTimeOut(2f, () => { if (needVfx) { needVfx = false; } });
                    U2GS_UpTower tmsg = new U2GS_UpTower();
                    tmsg.m_dataID = tf.m_dataID;
                    tmsg.m_type = tf.m_type;
                    Networker.Instance.SendMessage(tmsg);
                };
                ButtonInformation m_ButtonB = new ButtonInformation();
                m_ButtonB.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
                // Cancel carries no action.
                m_ButtonB.buttonFunc = null;
                string text = TextManager.GetText_S(TextDef.specialinstancelevelup);
                text = string.Format(text, UpGold);
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, text, m_ButtonA, m_ButtonB, 0, MsgPriority.Low, true, true);
            }
            waitTime = Time.time + 0.5f;
        }
    }
	#endregion

    public void setData(GS2U_MaterialInfo msg)
    {
        // Keeps the message itself; upgradeDefense later edits this same tower list in place.
        m_materialInfo = msg;
        m_chapterInfo = m_materialInfo.m_chapter;
        initPanel();
    }

    void initPanel()
    {
        // There is no break, so when several entries share the map and the current chapter, the
        // last one sets the title. A boss entry shows the battle title; otherwise the title
        // carries the chapter number.
        for (int i = 0; i < m_spList.Length; i++)
        {
            if (m_spList[i].id == m_materialInfo.m_mapID && m_spList[i].turn == m_chapterInfo.m_curChapter)
            {
                var data = m_spList[i];
                if (data.boss > 0)
                {
                    m_Title.text = TextManager.GetText_S(TextDef.specialinstancebattletitle);
                    m_MonsterName.text = TextManager.GetText_S(TextDef.specialinstancebattlecontent2);
                }
                else
                {
                    m_Title.text = string.Format(TextManager.GetText_S(TextDef.specialinstanceend5), m_chapterInfo.m_curChapter);
                    m_MonsterName.text = TextManager.GetText_S(TextDef.specialinstancebattlecontent1);
                }
            }
        }
        m_MonsterNum.text = m_chapterInfo.m_curChapterMonsterKilled + "/" + m_chapterInfo.m_curChapterMonsterMax;
        // The bar is headCount divided by the configured health: 30 and 100 give 0.3, also shown
        // as 30/100.
        m_Progress.value = ((float)m_chapterInfo.m_headCount) / m_specialinstancehealth;
        m_Money.text = m_chapterInfo.m_materialVal.ToString();
        m_hpNumber.text = string.Format("{0}/{1}", m_chapterInfo.m_headCount, m_specialinstancehealth); ;
        // Without a tower list, only the chapter widgets are refreshed.
        if (m_materialInfo.m_towerList == null)
            return;
        // Money is read back from the label just written and compared with each cost to show the
        // tower's Up mark. For example, 500 against a cost of 300 shows it.
        int t = int.Parse(m_Money.text);
        int UpGold = 0;
        int spIdx = -1;
        for (int j = 0; j < m_spList.Length; j++)
        {
            if (m_spList[j].id == m_materialInfo.m_mapID)
            {
                spIdx = j;
                break;
            }
        }
        // Each tower type maps to a fixed widget. Types outside 1 to 3 are skipped, and a later
        // entry of the same type overwrites an earlier one.
        for (int i = 0; i < m_materialInfo.m_towerList.Count; i++)
        {
            var tmsg = m_materialInfo.m_towerList[i];
            if (tmsg != null)
            {
                if (tmsg.m_type == 1)
                {
                    // Costs come from the first config entry for the map, as in the click
                    // handler.
                    UpGold = spIdx < 0 ? 0 : m_spList[spIdx].levelup_1[tmsg.m_level - 1][1];
                    m_Hurt.Find("Level").GetComponent<UILabel>().text = "lv." + tmsg.m_level;
                    m_Hurt.GetComponent<UIEventListener>().parameter = tmsg;
                    m_Hurt.Find("Up").gameObject.SetActive(t >= UpGold);
                }
                else if (tmsg.m_type == 2)
                {
                    UpGold = spIdx < 0 ? 0 : m_spList[spIdx].levelup_2[tmsg.m_level - 1][1];
                    m_Cure.Find("Level").GetComponent<UILabel>().text = "lv." + tmsg.m_level;
                    m_Cure.GetComponent<UIEventListener>().parameter = tmsg;
                    m_Cure.Find("Up").gameObject.SetActive(t >= UpGold);
                }
                else if (tmsg.m_type == 3)
                {
                    UpGold = spIdx < 0 ? 0 : m_spList[spIdx].levelup_3[tmsg.m_level - 1][1];
                    m_Gather.Find("Level").GetComponent<UILabel>().text = "lv." + tmsg.m_level;
                    m_Gather.GetComponent<UIEventListener>().parameter = tmsg;
                    m_Gather.Find("Up").gameObject.SetActive(t >= UpGold);
                }
            }
        }
    }

    public void upgradeDefense(GS2U_TowerInfo msg)
    {
        // Replaces the first tower entry whose type matches the reply. If none matches, the list
        // is unchanged; the panel is redrawn either way.
        for (int i = 0; i < m_materialInfo.m_towerList.Count; i++)
        {
            if (m_materialInfo.m_towerList[i].m_type == msg.m_info.m_type)
            {
                m_materialInfo.m_towerList[i] = msg.m_info;
                // needVfx is set only by a confirmed upgrade and is cleared after playing, so one
                // request yields at most one effect.
                if (needVfx)
                {
                    var tmsg = msg.m_info;
                    Vector3 defenceVfxPos = new Vector3();
                    switch (tmsg.m_type)
                    {
                        case 1:
                            defenceVfxPos = m_Hurt.transform.position;
                            break;
                        case 2:
                            defenceVfxPos = m_Cure.transform.position;
                            break;
                        case 3:
                            defenceVfxPos = m_Gather.transform.position;
                            break;
                    }
                    Singleton<VFXManager>.Instance.PlayAt(vfxPath, defenceVfxPos, LayerUtils.UITop, null, 1f, 0.1f, false, true);
                    needVfx = false;
                }
                break;
            }
        }
        initPanel();
    }

    public void ReffushChapterInfo(GS2U_ChapterInfo msg)
    {
        // Null messages, or messages without chapter data, are ignored.
        if (msg != null && msg.m_chapter != null)
        {
            m_chapterInfo = msg.m_chapter;
            initPanel();
        }
    }
    
    public override void OnUpdate()
    {
        // CopyProcessPanel is shut again on every update this panel receives.
        CopyProcessPanel.Close();
    }

    UILabel m_Title;
    UILabel m_MonsterName;
    UILabel m_MonsterNum;
    UIProgressBar m_Progress;
    Transform m_Gather;
    Transform m_Hurt;
    Transform m_Cure;
    UILabel m_Money;
    UILabel m_hpNumber;
    GS2U_MaterialInfo m_materialInfo;
    chapterInfo m_chapterInfo;
    RolePropertyComponent m_props;
    Cfgspecialinstance[] m_spList;
    int m_specialinstancehealth;
    /// <summary>
    /// Time.time after which the next tower click is accepted.
    /// </summary>
    float waitTime = 0;
    /// <summary>
    /// True between a confirmed upgrade and either its reply or the 2-second timeout.
    /// </summary>
    bool needVfx = false;
    /// <summary>
    /// Handle of the timeout that clears needVfx, kept so a new confirm can cancel it.
    /// </summary>
    int autoTimer;
}
