/*
 * Runs a timed shooting round at a pool date: a server welcome message opens or reuses the panel,
 * and later messages reset the round and update the score. InitPanel starts a pre-start countdown
 * that Update ticks once per second, pushes the total remaining time to the main panel, and builds
 * a list of score thresholds and reward items for the player's level. Each ResetShooting places
 * one scene NPC per server index, tweens it, plays a shooting effect, and starts a HideNpc
 * coroutine. HideNpc sends the round-over message and then hides the NPCs and unloads the effects.
 * The score, the daily entry limit and the effect ids are shared state across these steps.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using FloatCountdown;
using Common;
using Daily;
using Database;
using LC.Async;
using Locale;
using Logic.CombatEntity;
using Network;
using Network.Messages;
using Network.Packets;
using UI;
using UniScene;
using UniScene.VFX;

public class DatePoolParty : UIScene
{

    /// <summary>
    /// Effect prefab and entity slot used by MoveOver; the prefab is preloaded in OnUIResLoaded so
    /// the first shot does not wait on loading.
    /// </summary>
    private const string VFX_Shooting = "other/vfx_26_102";
    private const string ChargeEffectSlot = "p_m_origin";

    private Countdown m_Countdown;
    UILabel m_timeLabel;
    UILabel m_curIntegral;
    UIProgressBar m_pressbar;
    private Transform m_beginTime = null;
    private UISprite m_beginCountdownSp;
    private int m_beginCountDown = 0;
    private int m_endCountDown = 0;
    private bool m_isBegin = false;
   
    /// <summary>
    /// m_beginInitTime is the Time.time of the next pre-start tick, and m_beginWaitTime is the gap
    /// between ticks in seconds.
    /// </summary>
    private ulong m_endInitTime = 0;
    private float m_beginInitTime = 0f;
    private ulong m_endWaitTime = 1;
    private float m_beginWaitTime = 1f;
    private ulong m_hours_0 = 0;
    private ulong m_minutes_0 = 0;
    private ulong m_seconds_0 = 0;
    private ulong m_hours_1 = 0;
    private ulong m_minutes_1 = 0;
    private ulong m_seconds_1 = 0;
    private int m_scoreMax = 0;
    private Transform m_pebbleBar = null;
    private Transform m_pebbleButton = null;
    private bool m_isExpandPebble = true;
    private Transform m_nodePebble = null;
    private Transform m_ItemVrlist = null;
    private Transform m_comboGr = null;
    private UISprite m_combofilled = null;
    private UILabel m_txtNoReward;
    /// <summary>
    /// Once the daily entry count is above m_MaxNum, the reward list is not rebuilt and threshold
    /// effects are not lit; only the score label and bar still update.
    /// </summary>
    private int m_EnterCount;
    private int m_MaxNum;
    private int m_curScore;
    private Transform m_socreItem;
    /// <summary>
    /// Maps a reward score threshold to that row's "vfx" child, which setScore activates once the
    /// score reaches the key.
    /// </summary>
    private Dictionary<int, GameObject> m_DicSocreItem = new Dictionary<int, GameObject>();
    private GS2U_DatePoolShooting_Welcome_Sync m_welcome;
    /// <summary>
    /// One-based indices into m_NpcPosList, one per NPC to show; each m_NpcPosList row holds x1,
    /// z1, x2, z2 of a two-point path.
    /// </summary>
    private List<byte> m_NpcIndexList;
    private int[][] m_NpcPosList;
    /// <summary>
    /// Counts HideNpc steps; each coroutine adds one after 1.5 s and one after 3.5 s, so a round of
    /// n NPCs reaches 2n.
    /// </summary>
    private int m_IndexCount;


    /// <summary>
    /// Reuses an existing panel when one is found, so a repeated welcome only reactivates it;
    /// either way the message is stored before InitPanel reads it.
    /// </summary>
    public static DatePoolParty Open(GS2U_DatePoolShooting_Welcome_Sync msg)
    {
        DatePoolParty parent = UIManager.Instance.FindUISceneByType<DatePoolParty>();
        if (parent == null)
        {
            parent = UIManager.Instance.OpenScene<DatePoolParty>("UI/Panel/DateUndergroundCity/DatePushBoxPanel", false, true);
        }
        else
        {
            parent.gameObject.SetActive(true);
        }

        parent.m_welcome = msg;
        parent.InitPanel();
        return parent;
    }

    override protected void OnUIResLoaded()
    {
        m_NpcIndexList = new List<byte>();

        m_curIntegral = rootTransform.Find("Anchor/missTextInfo/Offset/0/curIntegral").GetComponent<UILabel>();
        m_pressbar = rootTransform.Find("Anchor/missTextInfo/Offset/0/pressbar").GetComponent<UIProgressBar>();

        m_timeLabel = rootTransform.Find("Anchor/Time/countDown/txt").GetComponent<UILabel>();
        m_Countdown = m_timeLabel.gameObject.AddComponent<Countdown>();
        UIEventListener.Get(rootTransform.Find("Anchor/Time/LeaveCopyMap").gameObject).onClick = ActivityPanel.OnClickLeaveCopyMap;
        rootTransform.Find("Anchor/BattleInfo").GetComponent<UIAnchor>().uiCamera = UIManager.Instance.camera;

        m_pebbleBar = rootTransform.Find("Anchor/missTextInfo/Offset");
        rootTransform.Find("Anchor/missTextInfo").GetComponent<UIAnchor>().uiCamera = UIManager.Instance.camera;
        rootTransform.Find("Anchor/Time").GetComponent<UIAnchor>().uiCamera = UIManager.Instance.camera;

        m_beginTime = rootTransform.Find("Anchor/beginTime");
        m_beginTime.gameObject.SetActive(false);
        m_beginCountdownSp = m_beginTime.Find("beginCountdown").GetComponent<UISprite>();
        BoxCollider bc = CommonHelper.UIHelps.CreateMaskCollider(CommonHelper.UIHelps.GetGameObject(m_beginTime, "Bg"));
        if (bc != null)
            bc.enabled = true;

        m_pebbleButton = rootTransform.Find("Anchor/missTextInfo/Offset/Button");
        m_pebbleButton.gameObject.SetActive(true);
        UIEventListener.Get(m_pebbleButton.gameObject).onClick += this.OnButtonExpandInfo;
        m_ItemVrlist = rootTransform.Find("Anchor/missTextInfo/Offset/0/ItemVrlist");
        m_socreItem = rootTransform.Find("Anchor/missTextInfo/Offset/0/Item");
        m_socreItem.gameObject.SetActive(false);


        m_comboGr = rootTransform.Find("Anchor/BattleInfo/comboGr/");
        m_combofilled = m_comboGr.FindChild("combofilled").GetComponent<UISprite>();
        m_comboGr.gameObject.SetActive(false);

        m_txtNoReward = rootTransform.Find("Anchor/missTextInfo/Offset/txtNoReward").GetComponent<UILabel>();

        // Daily counter and the limit from appointment config 3 decide whether rewards are shown;
        // with 3 entries and a limit of 3 rewards still show, and a fourth entry hides them.
        m_EnterCount = DailyManager.Instance.GetDailyCounter(TDailyCounter.DailyType_Date_PoolParty, 0);
        Cfgappointment _data = Cfgappointment.Get(3);
        if (_data != null)
        {
            m_MaxNum = _data.daily_count;
        }

        m_txtNoReward.gameObject.SetActive(m_EnterCount > m_MaxNum ? true : false);

        if (PelnoTra.LPersistentData.props != null)
        {
            m_level = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        }

        VFXManager.Instance.PreloadPrefab(VFX_Shooting, true, true);

        UIEventListener.Get(rootTransform.Find("Anchor/Time/TutorialBtn").gameObject).onClick += OnOpenTutorialPanel;
        int roleID = 0;
        if (PelnoTra.LPersistentData.props != null)
        {
            roleID = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.RoleID);
        }
        // The per-role key makes the tutorial open automatically only once for each role on this
        // device; the button still opens it later.
        int tutorialShown = UnityEngine.PlayerPrefs.GetInt(roleID + "DatePoolParty");
        if (tutorialShown == 0)
        {
            UnityEngine.PlayerPrefs.SetInt(roleID + "DatePoolParty", 1);
            TheTutorialPanel.Open(_data);
        }

        // The saved view type is read here, and the camera is switched to the pool view until
        // OnPreDestroy resets it.
        m_curViewType = PlayerPrefs.GetInt("ViewType", 2);
        CameraControl cam = PelnoTra.Scene.GetCameraControl();
        if (cam != null)
        {
            cam.curViewType = ViewType.VIEW_DATE_POOL;
            cam.ResetViewSetting();
        }
    }

    private void OnOpenTutorialPanel(GameObject go)
    {
        Cfgappointment _data = Cfgappointment.Get(3);
        if (_data != null)
        {
            TheTutorialPanel.Open(_data);
        }
    }

    private void OnButtonExpandInfo(GameObject go)
    {
        // Slides the info bar fully out by its back sprite's width, or back to x = 0, over 0.8 s;
        // the button's z rotation sign flips so it points the other way.
        m_isExpandPebble = !m_isExpandPebble;

        Vector3 s = (m_pebbleBar).transform.localPosition;
        float width = m_pebbleBar.Find("Back").GetComponent<UISprite>().width;
        s.x = m_isExpandPebble ? 0 : -width;

        TweenPosition.Begin(m_pebbleBar.gameObject, 0.8f, s);

        m_pebbleButton.localRotation = new Quaternion(0, 0, m_isExpandPebble ? -1 : 1, 1);
    }

    void Update()
    {
        // Ticks once per m_beginWaitTime: with m_timeForBegin = 3, InitPanel shows 3, then Update
        // shows 2, 1 and 0 about a second apart, and the round starts when it reaches 0.
        if (m_beginCountDown > 0 && m_beginInitTime < Time.time)
        {
            m_beginInitTime = Time.time + m_beginWaitTime;
            m_beginCountDown--;
            FloatCountdown.FloatCountdown.Instance.SetStartCountdown((byte)m_beginCountDown);
            m_beginCountdownSp.spriteName = "";
            if (m_beginCountDown <= 0)
            {
                m_isBegin = true;
                m_beginTime.gameObject.SetActive(false);
            }
        }
    }

    private void InitPanel()
    {
        // Both config lookups run on every open, so changed config takes effect on each welcome;
        // only the first scoreMax entry is used.
        m_NpcPosList = Cfgglobalsetup.GetIntArray_2d("date_swimmingparty_pointgroup");
        m_scoreMax = Cfgglobalsetup.GetIntArray("date_nbox_scoreMax")[0];
        //开启前倒计时
        m_beginCountDown = m_welcome.m_timeForBegin;   
        m_beginTime.gameObject.SetActive(m_beginCountDown > 0);
        m_beginInitTime = Time.time + m_beginWaitTime;
        if (m_beginCountDown > 0)
        {
            FloatCountdown.FloatCountdown.Instance.SetStartCountdown((byte)m_beginCountDown);
        }
        // With no pre-start time the round counts as begun at once, and the begin overlay stays
        // hidden.
        m_isBegin = m_beginCountDown > 0 ? false : true;
        // 进行中倒计时
        m_endCountDown = m_welcome.m_timeForEnd + m_welcome.m_timeForBegin;
        if (m_endCountDown > 0)
        {
            MainPanel mainpanel = UIManager.Instance.FindUISceneByType<MainPanel>();
            if (mainpanel)
            {
                mainpanel.SetMainPanelCountDown(true, Singleton<WeaponMaterialManager>.Instance.TransTimeFormat((uint)m_endCountDown), (uint)m_endCountDown, true);
            }
        }
        else
        {
            m_hours_0 = 0;
            m_minutes_0 = 0;
            m_seconds_0 = 0; 
        }
        // The score is applied before the reward list is rebuilt, so threshold effects are lit
        // only against the entries in m_DicSocreItem at that moment.
        setScore(m_welcome.m_score);
        updateIntegralPanel();
    }

    private void setScore(int score)
    {          
        m_curScore = score;
        m_curIntegral.text = "" + score;
        // The bar is the fraction of the configured maximum: 150 of 300 fills it halfway.
        m_pressbar.value = score / (float)m_scoreMax;
        if (m_EnterCount > m_MaxNum)
        {
            return;
        }

        GameObject fxEffect = null;
        // Every threshold at or below the score is lit and none is switched off: with keys 100 and
        // 300, a score of 250 lights only the 100 row.
        foreach (int key in m_DicSocreItem.Keys)
        {
            if (score >= key)
            {
                fxEffect = m_DicSocreItem[key];
                if (fxEffect != null)
                {
                    fxEffect.SetActive(true);
                }
            }
        }
    }

    private void updateIntegralPanel()
    {
        if (m_EnterCount > m_MaxNum)
        {
            return;
        }

        Cfgappointment_reward[] all = Cfgappointment_reward.GetAll();
        if (all != null)
        {
            Cfgappointment_reward appointment_Reward = null;
            // Keeps the last reward row for appointment 3 whose level requirement the player
            // meets, in array order.
            for (int j = 0; j < all.Length; j++)
            {
                if (all[j].id == 3)
                {
                    if (m_level >= all[j].level)
                    {
                        appointment_Reward = all[j];
                    }
                }
            }

            // The "Item" child stays hidden as a template; every other child is destroyed so
            // reopening does not stack duplicate rows.
            Transform scoreItem = m_ItemVrlist.Find("Item");
            scoreItem.gameObject.SetActive(false);
            for (int c = m_ItemVrlist.childCount - 1; c >= 0; c--)
            {
                Transform child = m_ItemVrlist.GetChild(c);
                if (child != scoreItem)
                {
                    UnityEngine.Object.Destroy(child.gameObject);
                }
            }
            m_DicSocreItem.Clear();

            // Each reward row is a pair of score threshold and item id; rows with a zero threshold
            // are skipped.
            for (int i = 0; i < appointment_Reward.reward.Length; i++)
            {
                if (appointment_Reward.reward[i][0] != 0)
                {
                    GameObject item = UnityEngine.Object.Instantiate(scoreItem.gameObject) as GameObject;
                    item.transform.parent = m_ItemVrlist;
                    item.transform.localScale = Vector3.one;
                    item.transform.localPosition = Vector3.zero;
                    item.SetActive(true);
                    item.transform.Find("Score").GetComponent<UILabel>().text = appointment_Reward.reward[i][0].ToString();
                    showRewardItemList(item.transform, appointment_Reward.reward[i][1]);
                    // If two rows share a threshold, both rows are shown but only the first one's
                    // effect is lit by setScore.
                    if (!m_DicSocreItem.ContainsKey(appointment_Reward.reward[i][0]))
                    {
                        m_DicSocreItem.Add(appointment_Reward.reward[i][0], item.transform.Find("vfx").gameObject);
                    }                
                }
            }

            // Rows were added at the origin, so the grid must lay them out again.
            m_ItemVrlist.GetComponent<UIGrid>().repositionNow = true;
        }
    }

    private void showRewardItemList(Transform parent, int itemID)
    {
        #region 奖励显示
        Cfgitem cfgitem = null;

        GoodGrid itemCell = null;

        // Only ids below 30000 that have an item config get a cell; other rewards leave the row
        // with just its score label.
        bool isItem = itemID < 30000;

        if (isItem)
        {
            cfgitem = Cfgitem.GetFromDict(itemID);
        }

        if ((isItem) && (cfgitem != null))
        {

            itemCell = GoodGrid.Create(cfgitem);
        }
        else
        {
            return;
        }

        itemCell.transform.parent = parent;
        itemCell.name = itemID.ToString();

        // The cell is shrunk to fit the row, and its icon is drawn one depth above its background
        // layers.
        itemCell.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);

        itemCell.transform.localPosition = Vector3.zero;
        itemCell.transform.Find("Icon").GetComponent<UISprite>().depth = 22;

        itemCell.transform.Find("QualityBG").GetComponent<UISprite>().depth = 21;
        itemCell.transform.Find("Bind").gameObject.SetActive(true);
        itemCell.transform.Find("Num").GetComponent<UILabel>().depth = 21;
        Transform bg = itemCell.transform.Find("BG");
        bg.GetComponent<UISprite>().depth = 21;
        #endregion
    }

    /// <summary>
    /// Steps a clock down by one second with borrowing, so 01:00:00 becomes 00:59:59, and writes it
    /// zero-padded after the optional title; time drops by one on every call.
    /// </summary>
    private void CountDown(ref int time, ref ulong hours, ref ulong minutes, ref ulong seconds, UILabel textCountdown, string titleName = "")
    {
        time = time - 1;
        // At 00:00:00 it returns before touching the label, leaving the last text shown.
        if (seconds <= 0)
        {
            if (minutes <= 0)
            {
                if (hours <= 0)
                {
                    return;
                }

                hours -= 1;
                minutes = 59;
                seconds = 59;
            }
            else
            {
                minutes -= 1;
                seconds = 59;
            }
        }
        else
        {
            seconds -= 1;
        }

        string strHour = "";
        strHour = hours < 10 ? "0" + hours : hours.ToString();
        string strMin = "";
        strMin = minutes < 10 ? "0" + minutes : minutes.ToString();
        string strSec = "";
        strSec = seconds < 10 ? "0" + seconds : seconds.ToString();
        string format = "{0}:{1}:{2}";
        textCountdown.text = titleName + string.Format(format, strHour, strMin, strSec);

        // Once the linked counter runs out, the label is emptied even if the clock fields still
        // hold time.
        if (time <= 0)
        {
            textCountdown.text = "";
        }
    }

    public void ResetShooting(GS2U_Date_ResetPoolShooting_Sync msg)
    {
        // The scene's NPC list is cached on first use; later rounds reuse the same list.
        if (m_lstNpcs == null)
        {
            m_lstNpcs = WorldState.activeScene.entities.listNpc;
        }
        m_NpcIndexList = msg.m_listPoolShootingPosIndex;
        ShowNpcAndPlayShooting();
    }

    public void RefreshSocre(GS2U_Date_RefreshSocre_Sync msg)
    {
        // The gain must be taken before setScore overwrites m_curScore: going from 120 to 170
        // reports 50.
        int gainSocre = msg.m_score - this.m_curScore;
        setScore(msg.m_score);

        // The message gets the number of hits, 2, 1 or 0, along with the points gained.
        if (msg.m_hitA && msg.m_hitB)
        {
            EggRewardPanel.Open(string.Format(TextManager.GetText_S(TextDef.date_swimmingparty_connect), 2,gainSocre));
        }
        else if (!msg.m_hitA && !msg.m_hitB)
        {
            EggRewardPanel.Open(string.Format(TextManager.GetText_S(TextDef.date_swimmingparty_connect), 0, gainSocre));
        }
        else
        {
            EggRewardPanel.Open(string.Format(TextManager.GetText_S(TextDef.date_swimmingparty_connect), 1, gainSocre));
        }
    }

    private float m_targetY = 13f;
    private System.Random m_rand = new System.Random();
    private List<PelnoTra.Npc> m_lstNpcs;
    private List<uint> m_EffectIDlist;
    private int m_level;
    private int m_curViewType;

    private void ShowNpcAndPlayShooting()
    {
        if (m_lstNpcs == null)
        {
            m_lstNpcs = WorldState.activeScene.entities.listNpc;
        }

        // Resets the step count that HideNpc uses for this round, and hides every NPC so only
        // those with an index are shown.
        m_IndexCount = 0;
        //显示npc
        for (int i = 0; i < m_lstNpcs.Count; i++)
        {
            m_lstNpcs[i].gameObject.SetActive(false);
        }

        if (m_NpcIndexList.Count > 0)
        {
            m_EffectIDlist = new List<uint>();
            for (int i = 0; i < m_NpcIndexList.Count; i++)
            {
                int index = m_NpcIndexList[i];

                // The i-th scene NPC is used for the i-th index, so the scene needs at least as
                // many NPCs as the server sends indices.
                PelnoTra.Npc npc = m_lstNpcs[i];

                int rand = m_rand.Next(0, 10);

                // Indices are one-based: index 2 reads row 1, and both points sit at height -6.
                Vector3 pos1 = new Vector3(m_NpcPosList[index - 1][0], -6, m_NpcPosList[index - 1][1]);
                Vector3 pos2 = new Vector3(m_NpcPosList[index - 1][2], -6, m_NpcPosList[index - 1][3]);
                // An even random number runs the NPC from the first point to the second, an odd
                // one the other way; a draw of 4 starts at pos1 and faces pos2.
                Vector3 startPos = rand % 2 == 0 ? pos1 : pos2;

                Vector3 targetPos = rand % 2 == 0 ? pos2 : pos1;

                npc.gameObject.SetActive(true);
                npc.SetPosition(startPos);
                // The look target has y = 0 so the skin turns only around its vertical axis.
                Vector3 _localtion = new Vector3(startPos.x, 0, startPos.z);
                Vector3 lookatPos;
                lookatPos.x = targetPos.x;
                lookatPos.y = 0;
                lookatPos.z = targetPos.z;

                npc.skin.root.transform.LookAt(lookatPos);
                // The skin root moves in local space to the start point's x and z over one second;
                // the old finish handlers are cleared so only this round's MoveOver runs.
                TweenPosition tp = TweenPosition.Begin(npc.skin.root.gameObject, 1, _localtion, false);
                tp.onFinished.Clear();
                EventDelegate.Add(tp.onFinished, delegate()
                {
                    MoveOver(npc, lookatPos);
                });
            }
        }
    }

    private void MoveOver(UniScene.Entity go, Vector3 lookatPos)
    {
        uint EffectID = 0;
        // The effect id is recorded only when the effect actually started. The HideNpc hide
        // threshold counts only these; the round-over threshold counts the NPCs.
        if (VFXHelper.PlayEntitySlotVFX(go, VFX_Shooting, ChargeEffectSlot, out EffectID, true))
        {
            m_EffectIDlist.Add(EffectID);
            VFXBase vfxBase = VFXManager.Instance.Get(EffectID);
            vfxBase.SetLookAt(lookatPos);
        }

        // Every NPC starts a HideNpc, whether or not its effect played, because the round-over
        // check counts NPCs.
        Root.coro.StartCoroutine(HideNpc());

    }

    private IEnumerator HideNpc()
    {
       yield return new WaitForSeconds(1.5f);
       m_IndexCount++;
       // Equality sends the over message just once per round: with three NPCs whose tweens end
       // together, the counts reach 1, 2 and 3 after 1.5 s and the message goes at 3.
       if (m_IndexCount == m_NpcIndexList.Count)
       {
           U2GS_DateShooting_Over msg = new U2GS_DateShooting_Over();
           Networker.Instance.SendMessage(msg);
       }
       yield return new WaitForSeconds(2f);
       m_IndexCount++;
       // In that round, after two more seconds the count passes the number of played effects, so
       // the first second step hides the NPCs and unloads the effects; later steps find the list
       // empty.
       if (m_IndexCount >= m_EffectIDlist.Count)
       {
           for (int i = 0; i < m_lstNpcs.Count; i++)
           {
               m_lstNpcs[i].gameObject.SetActive(false);
           }

           for (int i = 0; i < m_EffectIDlist.Count; ++i)
           {
               VFXManager.Instance.Unload(m_EffectIDlist[i]);
           }

           m_EffectIDlist.Clear();
       }
    }

    protected override void OnPreDestroy()
    {
        // Effects still playing when the panel closes are unloaded here, since their HideNpc steps
        // may not have run.
        if (m_EffectIDlist != null)
        {
            for (int i = 0; i < m_EffectIDlist.Count; ++i)
            {
                VFXManager.Instance.Unload(m_EffectIDlist[i]);
            }
        }

        m_curViewType = PlayerPrefs.GetInt("ViewType", 2);
        CameraControl cam = PelnoTra.Scene.GetCameraControl();
        if (cam != null)
        {
            // Resets the camera view that OnUIResLoaded set to the pool view.
            cam.ResetViewSetting(true);
        }
    }
    
}
