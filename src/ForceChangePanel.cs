/*
 * Drives the on-screen power-change display for the local player and the mount or pet in battle.
 * Before initialisation, attribute-change signals only write the current total into the label.
 * After that, local-player changes are handed to ShowEffectUIController, and PlayForceChange turns
 * a new total into a ChangeInfo queued together with its starting value. While the queue has
 * entries, OnUpdate starts at most one ShowForceChange coroutine per half second. Each coroutine
 * counts the label up to the new total and shows the delta on a label taken from a small rotating
 * pool. Pet changes go instead to a ForceChange component added to the Change/Pet child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using UniScene;

class ForceChangePanel : UIScene {

	Color red = new Color(0xf6 / 255f, 0x33 / 255f, 0x33 / 255f, 255 / 255f);
	Color yellow = new Color(0xf4 / 255f, 0xf4 / 255f, 0x0e / 255f, 255 / 255f);
	Color green = new Color(0, 255 / 255f, 2 / 255f);

	const int maxShowNum = 4;
	Vector2 m_offChangeSmall = new Vector2(0, 180);
	Vector2 m_offChangeMid = new Vector2(0, 400);
	/// <summary>
	/// Static baseline for the first role change; PlayForceChange sets it to -1 once a change is
	/// recorded after an earlier one.
	/// </summary>
	static public int forceOfLogin = 0;
	/// <summary>
	/// Last known total per TValueType index (Role 0, Pet 1); zero means nothing has been recorded
	/// yet in this instance.
	/// </summary>
	long[] m_forceArr = new long[2];
	/// <summary>
	/// Role total last shown without a change (on load and before m_init); the baseline of the
	/// first change of a reopened panel, once forceOfLogin is -1.
	/// </summary>
	long m_forceShown = 0;
	ForceChange[] m_script = new ForceChange[2]; //0:人物面板, 1:宠物坐骑
	/// <summary>
	/// Static, so shared across instances. The first pet report sets it and OnPreDestroy clears it;
	/// until it is true, role changes only refresh the label.
	/// </summary>
	static public bool m_init = false;
    /// <summary>
    /// Labels are hidden by moving them to this position rather than deactivating them.
    /// </summary>
    Vector3 improssiblePos = new Vector3(0, 10000, 0);
    Queue<ChangeInfo> changeInfos = new Queue<ChangeInfo>(); //战力变化信息

    /// <summary>
    /// Rotating pool of at most maxShowNum delta labels; ShowForceChange takes the head and puts it
    /// straight back at the tail.
    /// </summary>
    Common.Collections.Generic.Queue<ForceValue> showItem = new Common.Collections.Generic.Queue<ForceValue>(maxShowNum); //ui展示池对列
    [SerializeField]
    UISprite arrow; //涨跌标志
    [SerializeField]
    UILabel changeLabel; //涨跌量
    string roleName;
    /// <summary>
    /// Pool entry of the newest running display; older coroutines compare against it to learn that
    /// they were superseded.
    /// </summary>
    ForceValue lastInfo = null;
    Vector3 labelPos = new Vector3(0, 0, 0); //涨跌标签数值
    GameObject forceNewObj;
    GameObject m_originalObj;
    UIArrayTexture m_originalLab;
    /// <summary>
    /// Earliest time at which the next queued change may start, which keeps a half-second gap
    /// between starts.
    /// </summary>
    float lastShowTime = 0;

    private enum TValueType
    {
        Role = 0, //人物战力
        Pet, //宠物战力
        End,
    }

    /// <summary>
    /// Reuses the scene if the UIManager already has one and reactivates it; otherwise loads the
    /// scene from the prefab path.
    /// </summary>
    public static ForceChangePanel Open()
    {

        ForceChangePanel panel = UIManager.Instance.FindUISceneByType<ForceChangePanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<ForceChangePanel>("UI/Panel/MainPanel/ForceChangePanel", false);
        }
        else {
            panel.gameObject.SetActive(true);
        }
        return panel;
    }

    /// <summary>
    /// Does nothing if the UIManager or the panel is gone.
    /// </summary>
    public static void Close()
    {
        if (UIManager.Instance != null)
        {
            ForceChangePanel panel = UIManager.Instance.FindUISceneByType<ForceChangePanel>(false);
            if (panel != null)
            {
                panel.OnClose(null);
            }
        }
    }

    protected override void OnUIResLoaded()
    {
        arrow = rootTransform.Find("New/RoleNew/OriginalForce/arrow").GetComponent<UISprite>(); //涨跌标签
        roleName = Locale.TextManager.GetText_S(Locale.TextDef.common_FightingForce) +": ";
        InitShowInfo();
        //小人
        Transform heroChange = rootTransform.FindChild("Change/Role");
        if (heroChange)
        {
            m_script[0] = heroChange.gameObject.AddComponent<ForceChange>();
            PelnoTra.Scene scene = WorldState.activeScene;
            PelnoTra.LocalPlayer lp = scene.GetLocalPlayer();
            // With no local player the baseline is 0; the label shows the baseline, and
            // m_forceShown keeps it as the start point for a reopened panel.
            long force = (long)((lp == null) ? 0 : lp.GetForce());
            AddShowInfo(force, 0); //新的战力展示界面，当前战力
            m_forceShown = force;
            //角色切换的时候，此处还是以前的信息，更新不了。
            m_script[0].Init(force, Locale.TextManager.GetText_S(Locale.TextDef.force_total));
        }

        //坐骑
        Transform petChange = rootTransform.FindChild("Change/Pet");
        if (petChange)
        {
            m_script[1] = petChange.gameObject.AddComponent<ForceChange>();
            // The pet display starts at 0; OnPetForceChanged supplies the total before each delta.
            m_script[1].Init(0, Locale.TextManager.GetText_S(Locale.TextDef.mount_force_main));
        }

        // Unsubscribed in OnPreDestroy.
        Game.Sig.property.slot_AttributeChange_UInt64 += OnAttributeChange_UInt64;
    }

    public override void OnUpdate()
    {
        UpdateInfos();
    }

    void OnEnable()
    {
        // Plays one queued change as soon as the panel is shown again.
        StartCoroutine(ShowForceChange());
    }

    /// <summary>
    /// Hides the block and parks every pool label at improssiblePos, so none is left showing when
    /// the panel is re-enabled; queued changes are kept.
    /// </summary>
    void OnDisable() {
        if (forceNewObj != null)
        {
            forceNewObj.SetActive(false);
        }
        if (showItem.Count > 0)
        {
            Common.Collections.Generic.Queue<ForceValue>.Iterator it = showItem.Begin();
            while ((bool)it) {
                ForceValue value = it.Value;
                Transform trans = null;
                if (value != null) {
                    trans = value.trs;
                    if (trans != null) {
                        trans.localPosition = improssiblePos;
                    }
                }
                it.Next();
            }
        }
    }

    protected override void OnPreDestroy()
    {
        Game.Sig.property.slot_AttributeChange_UInt64 -= OnAttributeChange_UInt64;
        // Resetting the static flag makes the next instance treat role changes as initial again.
        m_init = false;
        ClearInfos();
        StopAllCoroutines();
        if (forceNewObj != null)
        {
            forceNewObj.SetActive(false);
        }
    }

    void OnClose(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }

    void OnChatWindowChanged(int type)
    {
        // Type 0 moves the block 400 pixels up and any other type 180; the anchor is enabled so it
        // repositions with the new offset.
        UIAnchor anchor = rootTransform.FindChild("Change").GetComponent<UIAnchor>();
        if (anchor != null)
        {
            if (type == 0)
                anchor.pixelOffset = m_offChangeMid;
            else
                anchor.pixelOffset = m_offChangeSmall;
            anchor.enabled = true;
        }
    }

    void OnPetForceChanged(int id, int force)
    {
        MountAndPet.MAPNode node = MountAndPet.MAndPManager.Instance.CurBattleInfo;
        // Only the mount or pet currently in battle counts; its id is compared as a ushort.
        if (node != null && node.ID == (ushort)id)
        {
            // The first report only records a baseline and marks the panel initialised, so no
            // change is shown for it.
            if (m_init == false)
            {
                m_forceArr[(int)TValueType.Pet] = force;
                m_init = true;
                return;
            }

            long val = m_forceArr[(int)TValueType.Pet];
            m_forceArr[(int)TValueType.Pet] = force;


            // For example, with 800 stored and 850 reported, +50 goes to the pet ForceChange.
            if (force != val)
            {
                OnForceChanged((long)force - val, (int)TValueType.Pet);
            }
        }
    }

    public void PlayForceChange(PelnoTra.Character owner, RolebaseAttribute type, ulong value)
    {
        PelnoTra.LocalPlayer lp = owner as PelnoTra.LocalPlayer;
        if (lp != null)
        {
            // Example: with forceOfLogin 1000 and a first call at total 1050, the stored original
            // of 0 falls back to 1000 and +50 is queued. The next call at 1100 finds 1050 stored,
            // sets forceOfLogin to -1 and queues +50. When the fallback equals the new total the
            // change is 0, and only the label updates.
            long newForce = (long)lp.GetForce();
            long original = m_forceArr[(int)TValueType.Role];
            // Before any change is recorded the login force is the baseline; once a baseline
            // exists forceOfLogin is set to -1, and a reopened panel starts from the total it
            // last showed.
            if (original == 0)
            {
                original = ForceChangePanel.forceOfLogin;
                if (original < 0)
                {
                    original = m_forceShown > 0 ? m_forceShown : newForce;
                }
            }
            else
            {
                ForceChangePanel.forceOfLogin = -1;
            }
            AddShowInfo(original, (int)(newForce - original));
            m_forceArr[(int)TValueType.Role] = newForce;
        }
    }

    //owner挂载状态下,人物吸收其他玩家属性，现在不作区分，都显示
    void OnAttributeChange_UInt64(PelnoTra.Character owner, RolebaseAttribute type, ulong value)
    {
        // Player and pet power types are handled the same way.
        if (type == RolebaseAttribute.PriProp_PlayerForce || type == RolebaseAttribute.PriProp_PetForce) // 玩家人物战力
        {
            //完整战力提示,战力变化才弹tips
            if (m_init == false)
            {
                PelnoTra.LocalPlayer lp = owner as PelnoTra.LocalPlayer;
                if (lp != null)
                {
                    AddShowInfo((long)lp.GetForce(), 0);
                    m_forceShown = (long)lp.GetForce();
                }
                return;
            }
            //原有战力弹框
            if (owner is PelnoTra.LocalPlayer)
            {
                // For the local player, the change goes to ShowEffectUIController through
                // AddShowType rather than into this panel's queue; the info carries the owner,
                // attribute type and value that PlayForceChange takes as arguments.
                ShowEffectNeedInfo info = new ShowEffectNeedInfo();
                info.type = ShowType.ForceChange;
                info.character = owner;
                info.bute = type;
                info.value = value;
                ShowEffectUIController.Instance.AddShowType(info);
            }
        }

    }

    void OnForceChanged(long val, int type)
    {
        if (val != 0 && m_script[type] != null)
        {
            // The total must be set before the delta, because ForceChange derives its start value
            // as total minus delta.
            m_script[type].SetForce(m_forceArr[type]);
            m_script[type].OnForceChanged(val);
        }
    }

    void InitShowInfo()
    {
        Transform trs = rootTransform.FindChild("New/RoleNew");
        forceNewObj = trs.gameObject;
        m_originalObj = trs.FindChild("OriginalForce").gameObject;//原始战力
        m_originalLab = m_originalObj.GetComponent<UIArrayTexture>();
        m_originalObj.SetActive(false);
        Transform valueParent = trs.FindChild("OriginalForce/Value");
        // Looks for children named 0 to 3; missing ones are skipped, so the pool may hold fewer
        // than four labels.
        for (int j = 0; j < maxShowNum; j++)
        {
            Transform value = valueParent.FindChild(j.ToString());
            if (value != null)
            {
                value.localPosition = improssiblePos;
                showItem.Enqueue(new ForceValue(value));
            }
        }
    }
    /// <summary>
    /// 添加战力变化信息
    /// </summary>
    void AddShowInfo(long original, int change)
    {
        // A zero change writes the total straight to the label instead of animating it.
        if (change != 0)
        {
            changeInfos.Enqueue(new ChangeInfo(original, change));
        }
        else
        {
            m_originalLab.SetStrContent(original.ToString(), Color.white, '!');
        }
    }

    /// <summary>
    /// 更新战力消息
    /// </summary>
    void UpdateInfos()
    {
        if (changeInfos.Count > 0)
        {
            // At most one coroutine starts per half second, and each takes one queued change; for
            // example, three changes queued together start about 0.5 s apart.
            if (lastShowTime < Time.time)
            {
                lastShowTime = Time.time + 0.5f;
                StartCoroutine(ShowForceChange());
            }
        }
    }

    /// <summary>
    /// Shows or hides the total label; the value is written only when showing.
    /// </summary>
    void SetForceValue(bool show, long value)
    {
        m_originalObj.SetActive(show);
        if (show)
        {
            m_originalLab.SetStrContent(value.ToString(), Color.white, '!');
        }
    }

    void ClearInfos()
    {
        changeInfos.Clear();
    }

    IEnumerator ShowForceChange()
    {
        if (changeInfos.Count > 0)
        {
            forceNewObj.SetActive(true);
            ChangeInfo info = changeInfos.Dequeue();
            if (info != null)
            {
                // The head of the pool is reused and re-enqueued at once, so the labels cycle
                // round-robin.
                ForceValue value = showItem.Dequeue(); //先进先出，并取出
                //当之前的弹出队列还没有显示完毕，就进来，放上面
                if (lastInfo != null && value != lastInfo)
                {
                    // If an earlier display is still up on another label, that label is parked, so
                    // only the newest delta shows.
                    lastInfo.trs.localPosition = improssiblePos;
                }
                lastInfo = value; //保存下来最新的
                showItem.Enqueue(value);
                m_originalObj.SetActive(true);
                m_originalLab.alpha = 1;
                // Zero is never queued, so this branch means a gain; for a loss, ToString already
                // adds the minus sign.
                if (info.change >= 0)
                {
                    value.lab.text = info.change.ToString();
                    value.lab.color = green;
                    arrow.spriteName = "Arrow_LevelUp";
                }
                else
                {
                    value.lab.text = info.change.ToString();//"-"
                    value.lab.color = red;
                    arrow.spriteName = "Arrow_RankDown";
                }
                value.trs.localPosition = labelPos;
                float tempValue = 0;
                // Plays the effect at the total label's position and sets its render order to 3.
                uint vfxId = VFXManager.Instance.PlayAt("ui/vfx_25_47", m_originalObj.transform.position, LayerUtils.UITop, null, 1f, 1, false, true);
                VFXBase vfx = VFXManager.Instance.Get(vfxId);
                if (vfx != null)
                {
                    Common.UnityUtils.SetRenderOrder(vfx.transform, 3);
                }
                //0-0.5s之间
                tempValue = 0;
                // Counts up over half a second: with original 1000 and change 50 the label shows
                // 1025 at 0.25 s. The last frame may pass 0.5 s slightly, so SetForceValue
                // afterwards writes the exact total.
                while (tempValue <= 0.5f)
                {
                    tempValue += Time.deltaTime;
                    m_originalLab.SetStrContent(((int)((int)info.original + info.change * (tempValue / 0.5f))).ToString(), Color.white, '!');
                    yield return new WaitForEndOfFrame();
                }
                SetForceValue(true, info.original + info.change);
                // Only the newest display fades and hides; superseded coroutines stop here.
                if (value == lastInfo)
                {
                    yield return new WaitForSeconds(1f);
                    // Alpha counts down from 2 and reaches 0 after about two seconds; a newer
                    // display cuts the fade short and takes over the label.
                    tempValue = 2f;
                    while (tempValue > 0 && value == lastInfo)
                    {
                        tempValue -= Time.deltaTime;
                        m_originalLab.alpha = tempValue;
                        yield return new WaitForEndOfFrame();
                    }
                    if (value == lastInfo)
                    {
                        SetForceValue(false, 0);
                        value.trs.localPosition = improssiblePos;
                    }
                }
            }
        }
    }
    /// <summary>
    /// 战力变化信息
    /// </summary>
    class ChangeInfo
    {
        /// <summary>
        /// Total before the change; change is the signed delta and is never 0 when queued.
        /// </summary>
        public long original;
        public int change;
        public ChangeInfo(long original, int change)
        {
            this.original = original;
            this.change = change;
        }
    }
    /// <summary>
    /// 显示区域
    /// </summary>
    class ForceValue {
        /// <summary>
        /// Transform and UILabel of a pooled delta label, used to place or park it.
        /// </summary>
        public Transform trs;
        public UILabel lab;

        public ForceValue(Transform trans)
        {
            trs = trans;
            lab = trs.GetComponent<UILabel>();
        }
    }
}
