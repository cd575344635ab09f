/*
 * Runs the on-screen combat control pad: five active skill slots, an attack button, a unique-skill
 * button, three assist-skill buttons, a dash button and a target-cycling button. Presses go
 * through the player blackboard into local.skills.UseSkill. While a button is held,
 * m_continueUseSkillId is set and OnUpdate casts that skill again each interval until the button
 * is released. Skill ids are stored as strings in each button's UICustomDataHolder data, and
 * FindSlotBySkillId, SetCD and SetSpShow parse them back to map skill events onto buttons. Signal
 * subscriptions made in OnUIResLoaded are removed in Destroy. Button tint combines energy and
 * stored-count checks in SetBtnState, and hang-up slot rings are tracked in
 * m_controlPadSlotPrefabs.
 */
using System.Collections.Generic;
using Common;
using UniScene;
using UnityEngine;

public class ControlPadPanel : UIScene, GuideSys.IGuideActionLayer
{
    /// <summary>
    /// Path of the unique-button halo effect, set by SetUniqueVFXByCareer just before
    /// LoadUniqueBtnVFX loads it; it keeps its previous value (empty at first) when the base career
    /// matches none of the listed ones.
    /// </summary>
    private string m_VFXPath = "";
    bool isOpen = true;
    /// <summary>
    /// Seconds a held button must stay down before OnUpdate casts again; OnUpdate compares
    /// m_durationTime against it.
    /// </summary>
    private float m_continueUseSkillIntervalTime = 0.5f;

    #region Panel_SkillInfo
    private const double wakeOffSet = 1100.0;
    /// <summary>
    /// Skill id 0 means "no skill": SetSpShow, SetBtnState and SetSkillBtnData ignore it, and
    /// OnUpdate treats it as nothing held.
    /// </summary>
    const uint m_inValidSkillId = 0;
    /// <summary>
    /// Sentinel stored in m_continueUseSkillId while the attack button is held; OnUpdate resolves
    /// it to the player's generalSkill id on every repeat, because it is not a real skill id.
    /// </summary>
    const uint m_commonAttack = 0xFFFFFFFF;
    /// <summary>
    /// Sentinel for the trans-attack button; OnUpdate resolves it to m_transAttackSkillID.
    /// </summary>
    const uint m_commonTransAttack = 0x7FFFFFFF;
    /// <summary>
    /// Indexes 0..3 are the four pressable active slots, and index 4 holds the unique-skill button.
    /// Server slot indexes are 1-based, so slot N lives at array index N-1.
    /// </summary>
    Transform[] m_skillTrans = new Transform[5] { null, null, null, null, null };
    GameObject[] m_skillButtons = new GameObject[5] { null, null, null, null, null };
    GameObject[] m_skillLockNodes = new GameObject[5] { null, null, null, null, null };                 // 5个技能的锁
    /// <summary>
    /// Per skill id, true when the player has enough energy for it; written by SetSpShow and read
    /// by SetBtnState. A missing entry counts as satisfied.
    /// </summary>
    Dictionary<uint, bool> m_spFactor = new Dictionary<uint, bool>();                       // 技能蓝不足的因素
    /// <summary>
    /// Per skill id, true when the stored use count is above zero; written only for count-limited
    /// skills by SetSaveNumberShow and read by SetBtnState.
    /// </summary>
    Dictionary<uint, bool> m_numFactor = new Dictionary<uint, bool>();                      // 技能储存数(气刃)不足的因素
    Vector3[] m_pos = new Vector3[] { Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero, Vector3.zero };
    // 战斗补助技能
    Transform[] m_assitSkillTrans = new Transform[] { null, null, null };
    /// <summary>
    /// Filled in order from assistSkills by UpdateAssitSkill; buttons beyond the number of assist
    /// skills keep whatever data they had.
    /// </summary>
    GameObject[] m_assitSkillButtons = new GameObject[] { null, null, null };
    /// <summary>
    /// Career skills with m_unNormal 2 and base level above 1, in the order SkillPanelLogic
    /// returned them; only the first three get a button.
    /// </summary>
    List<SkillProtoShow> assistSkills = new List<SkillProtoShow>();
    // 当前角色技能列表
    List<uint> m_skillId = new List<uint>();
    /// <summary>
    /// 1-based rank counted from the nearest end of the sorted target list; each target-cycle press
    /// picks that rank and then increments it.
    /// </summary>
    int num = 1;
    List<UniScene.Entity> targetList = new List<UniScene.Entity>();
    /// <summary>
    /// Radius in world units within which UpdateChooseTarget accepts candidates.
    /// </summary>
    float m_Distance = 30;
    private ControlPadInput m_controlInput;
    Transform offset;

    private GameObject m_hangUpShow;
    #endregion

    #region Panel_UniqueSkillInfo
    private Transform m_attackTrs;
    private GameObject m_changeWeaponModel;
    public GameObject m_wakeTemp;
    private bool isUseUniqueSkill = false;
    #endregion

    #region Wake_Effect
    VFXffect wakeEffect;
	UISprite wakeMask;
    #endregion

    private UISprite m_changePic;
    private bool isHidden;
    #region Continue_Use_Skill
    uint m_continueUseSkillId;
    uint m_transAttackSkillID;
    float m_durationTime = 0f;
    #endregion

    Transform chooseTargetTrs;
    bool isInitUniqueSkill = false;

    /// <summary>
    /// The target most recently chosen by UpdateChooseTarget.
    /// </summary>
    private UniScene.Entity ent;
    private UniScene.Entity oldent;
    private Common.CommonHelper.ContainerUtils.CacheDataByCommand<GameObject> m_cacheSkillRingVFXPrefab;
    /// <summary>
    /// Id of the latest buff-message timeout; each new buff message overwrites it, and Destroy
    /// removes the timeout it holds.
    /// </summary>
    private int m_timerId;

    private uint uniqueVFXId
    {
        get { return m_uniqueVFXId; }
        // A value of 0 looks up the effect stored so far and resets its render order to 0, and a
        // nonzero value looks up the new effect and sets order -2. The stored id changes only
        // while the VFXManager singleton exists. StopAllVfx writes 0 here.
        set
        {
            if (Singleton<VFXManager>.Instance != null)
            {
                VFXBase effect = Singleton<VFXManager>.Instance.Get(value == 0 ? m_uniqueVFXId : value);
                if (effect != null)
                {
                    UnityUtils.SetRenderOrder(effect.transform, value == 0 ? 0 : -2, true);
                }
                m_uniqueVFXId = value;
            }
        }
    }

    #region Panel_SkillEffect
    private SkillProtoClient m_uniqueSkill;
    private UniScene.VFX.BindVFXContainer m_vfxCont;
    private uint m_uniqueVFXId;
    private GameObject m_dashSkill;
    #endregion

    private ControlPadInput controlInput
    {
        // Fetched lazily from GlobalUI on first use; while the lookup returns null it is retried
        // on every access, and OnClick_Skill skips the action callback in that case.
        get
        {
            if (m_controlInput == null)
            {
                m_controlInput = Game.GlobalUI.sharedInstance.TryGet<ControlPadInput>(Game.GlobalUI.GroupId.Default, 0);
            }
            return m_controlInput;
        }
    }

    /// <summary>
    /// Read from persistent data on every access and may be null, so each caller checks it before
    /// use.
    /// </summary>
    private PelnoTra.PlayerBT.Blackboard blackBoard { get { return PelnoTra.LPersistentData.backboard; } }

    protected override void OnUIResLoaded()
    {
        // ChangeSInkillSlotInfo and ChangeTransformSkillSlotInfo both feed SkillSlotChange. Every
        // handler added here has a matching removal in Destroy.
        Game.Sig.skill.slot_SkillInfo += UpdateSkillInfo;
        Game.Sig.skill.slot_ChangeSInkillSlotInfo += SkillSlotChange;
        Game.Sig.skill.slot_ChangeTransformSkillSlotInfo += SkillSlotChange;
        Game.Sig.skill.slot_InitInitiativeSkillSlotInfo += SkillSlotInfo;
        Game.Sig.skill.slot_SetCD += SetCD;
        Game.Sig.skill.slot_ExchangeSkill += ExchangeSkill;
        Game.Sig.scene.slot_HangUpModelChange += HangUpModelChange;

        Game.Sig.skill.slot_AddHangUpSkillSlot += AddHangUpSkillSlot;
        Game.Sig.skill.slot_DelHangUpSkillSlot += DelHangUpSkillSlot;
        Game.Sig.skill.slot_SetSkillWaitCD += ResponseSetSkillWaitCD;
        Game.Sig.skill.slot_CancelSkillWaitCD += ResponseCancelSkillWaitCD;
        Game.Sig.skill.slot_SkillSaveNumberChange += SetSaveNumberShowAck;
        Game.Sig.skill.slot_OpenSkillSlot += OpenSkillSlot;

        Game.Sig.property.slot_AttributeChange_int += OnAttributeChangeInt;
        Game.Sig.scene.slot_ChangeMap += ChangeMap;
        Game.Sig.scene.slot_EnterScene += EnterScene;
        Game.Sig.player.slot_PlayerEntityInited += CreateLocalPlayer;

        PelnoTra.BuffCache.delegate_BuffInfo += OnNetMessage;

        // The lookups below depend on these exact child names in the prefab hierarchy; a missing
        // node makes the following .gameObject access throw.
        offset = this.rootTransform;
        m_attackTrs = this.offset.FindChild("AttackButton");
        {
            // The hang-up indicator lives under MainPanel's Top node, outside this panel's own
            // root, so it is found through the parent chain.
            var panelMainTrans = UnityUtils.GetParentTrans(this.rootTransform, "MainPanel"); 
            var top = panelMainTrans.FindChild("Top");
            m_hangUpShow = top.FindChild("HangUpShow").gameObject;
        }

        chooseTargetTrs = this.rootTransform.FindChild("ChooseTarget");

        {
            Transform skillTrans = offset.FindChild("AllSkill");
            // 5个主动技能

            for (int iter = 0; iter < 5; iter++)
            {
                // Each slot starts with its button hidden and its lock node shown until
                // UpdateSkillIcon and ChangeSkillLock fill it. Only the first four buttons get
                // OnClick_Skill.
                m_skillTrans[iter] = skillTrans.FindChild("Skill_" + iter.ToString());
                m_skillButtons[iter] = m_skillTrans[iter].FindChild("Button").gameObject;
                m_skillButtons[iter].SetActive(false);
                m_skillLockNodes[iter] = (m_skillTrans[iter].Find("Bg/Node")).gameObject;
                m_skillLockNodes[iter].SetActive(true);
                m_pos[iter] = m_skillButtons[iter].transform.localPosition;
                if (iter < 4)
                {
                    UIEventListener.Get(m_skillButtons[iter]).onPress += OnClick_Skill;
                }
            }

            // 绝技
            m_changeWeaponModel = m_skillTrans[4].FindChild("Button").gameObject;
			// The fifth slot's button is the unique-skill button; its Foreground sprite is cached
			// as the wake mask.
			wakeMask = m_changeWeaponModel.transform.FindChild ("Foreground").GetComponent<UISprite> ();
            m_wakeTemp = offset.FindChild("WeaponSkill_Temp").gameObject;
            // 战斗补助技能
            for (int iter = 0; iter < m_assitSkillTrans.Length; iter++)
            {
                // Child names are Buff_1..Buff_3, one higher than the 0-based array index; each
                // assist slot stays hidden until UpdateAssitSkill shows it by level.
                m_assitSkillTrans[iter] = skillTrans.FindChild("Buff_" + (iter + 1));
                m_assitSkillButtons[iter] = m_assitSkillTrans[iter].FindChild("Button").gameObject;
                UIEventListener.Get(m_assitSkillButtons[iter]).onPress += OnClick_Skill;
                m_assitSkillTrans[iter].gameObject.SetActive(false);
            }

            m_dashSkill = offset.FindChild("Dash/Button").gameObject;

            // Attack and unique buttons use onPress so they see both press and release, while dash
            // and target-cycle react to click only.
            UIEventListener.Get(m_attackTrs.gameObject).onPress += OnClick_Attack;
            UIEventListener.Get(m_changeWeaponModel).onPress += OnClick_UniqueSkill;
            UIEventListener.Get(m_dashSkill).onClick += OnClick_Dash;
            UIEventListener.Get(chooseTargetTrs.gameObject).onClick += UpdateChooseTarget;
        }
    }

    private void OnNetMessage(Network.Messages.GS2U_BuffInfo msg)
    {
        // The lambda runs 0.2 s later and reads WorldState when it fires, so scene and player
        // checks apply to the scene current at that moment. Lock state is recomputed when the buff
        // has no config, or when its BuffEffect is 33 and the message flag is 1.
        m_timerId = TimerUtil.SetTimeOut(0.2f, () =>
        {
            var cfg = Database.Cfgbuff.Get((int)msg.m_buffID);
            if (WorldState.activeScene == null)
            {
                return;
            }

            var character = WorldState.activeScene.Find<PelnoTra.Character>(msg.m_code);
            if (character == null || !character.IsLocalPlayer())
            {
                return;
            }

            if (cfg == null)
            {
                ChangeSkillLock();
                return;
            }

            if (cfg.BuffEffect == 33 && msg.m_flag == 1)
            {
                ChangeSkillLock();
            }
        });
    }

    private void CreateLocalPlayer(PelnoTra.Player player)
	{
        // Runs on local player creation and again on a Career attribute change: it refreshes the
        // hang-up indicator and rebuilds the career skill lists that UpdateSkillIcon and
        // EnterScene use.
        if (player.IsLocalPlayer())
		{
			ChangeHangUpShowState(player as PelnoTra.LocalPlayer);
			CareerCfgSkill(player as PelnoTra.LocalPlayer);
		}
	}

	void UpdateChooseTarget(GameObject go)
	{
		// The current selection is erased before candidates are gathered, so if nothing qualifies,
		// the player ends with no target and num is left unchanged.
		targetList.Clear();
        var blackboard = PelnoTra.LPersistentData.backboard;
        blackboard.Erase_SelectedEntity();
        blackboard.Erase_ObjectSelected();
		var activeScene = WorldState.activeScene; 
		if (activeScene != null)
		{
			var entities = activeScene.entities;
            System.Action<ulong, UniScene.Entity> func_foreach = (ulong c, UniScene.Entity e) =>
			{
                // Candidates must lack pfsm state 26, be within m_Distance of the local player, be
                // a living Monster or Player, and pass IsMainTargetValid; other entity types are
                // skipped.
                if (e != null && e.pfsm.IsExistState(26u) == false)
				{
                    var local_player = activeScene.GetLocalPlayer();
					float distance = Vector3.Distance(e.position, local_player.transform.localPosition);
					if (distance <= m_Distance)
					{
						PelnoTra.Monster monster = e as PelnoTra.Monster;
                        if (monster != null)
                        {
                            if (monster.IsDead() == false && PelnoTra.CombatUtil.IsMainTargetValid(local_player, 0, monster) == true)
                            {
                                targetList.Add(monster);
                            }
                        }
                        else
                        {
                            PelnoTra.Player player = e as PelnoTra.Player;
                            if (player != null)
                            {
                                if (player.IsDead() == false && PelnoTra.CombatUtil.IsMainTargetValid(local_player, 0, player) == true)
                                {
                                    targetList.Add(player);
                                }
                            }
                        }
					}
				}
			};

            entities.ForEach(func_foreach);

            if (targetList.Count > 0)
            {
                // If the list has shrunk below the current rank, cycling restarts at the nearest
                // target.
                if (num > targetList.Count)
                {
                    num = 1;
                }
                // choose sorts farthest first, so index Count - num counts back from the nearest.
                // With targets at 20, 10 and 5 units, presses pick 5, then 10, then 20; on the
                // fourth press num is 4 and exceeds 3, so it resets and picks 5 again.
                targetList.Sort(choose);
                ent = targetList[targetList.Count - num];
                blackboard.Write_SelectedEntity(ent);
                blackboard.Write_ObjectSelected(ent);
                blackboard.Write_MoveToBreakFlag(false);
				// With auto attack on, the new selection also becomes the attack target so the
				// auto-fight logic switches to it.
				if (blackboard.autoAttack)
				{
                    blackboard.Write_AttackTarget(ent as PelnoTra.Character, true);
				}
                num++;
            }
		}
    }

	int choose(UniScene.Entity ent1, UniScene.Entity ent2)
	{
		// Reversed comparison (ent2 against ent1) gives descending distance. For ent1 at 5 and
		// ent2 at 10, 10.CompareTo(5) is positive, so ent1 sorts after ent2. Called once per
		// comparison, so the local player is fetched repeatedly.
		PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
        return Vector3.Distance(ent2.position, local.transform.localPosition).CompareTo(Vector3.Distance(ent1.position, local.transform.localPosition));
	}

    void OnDisable()
    {
        // isHidden makes PlayHangUpSlotVFX refuse new rings while the panel is disabled; both
        // effect stores are then emptied.
        isHidden = true;
        StopAllVfx();
        StopAllVfx_Ver2();
    }

    void OnEnable()
    {
        isHidden = false;

        // The effect container is created lazily and bound to the panel root; PlayHangUpSlotVFX
        // has the same fallback.
        if (this.m_vfxCont == null)
        {
            this.m_vfxCont = new UniScene.VFX.BindVFXContainer();
            this.m_vfxCont.Bind(this.rootTransform);
        }

        // Replays rings for slots still in hang-up state and reloads icons and CD that may have
        // changed while the panel was disabled.
        InitHangUpSkillSlot();
        UpdateSkillIcon();
    }

    // 重新显示已处于挂机状态的技能位特效
    void InitHangUpSkillSlot()
    {
        // The Count == 0 guard replays rings only when none exist, so OnEnable and EnterScene can
        // both call this without duplicating rings. Slot indexes come from the player's
        // hangUpSkillSlot list.
        PelnoTra.Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            PelnoTra.LocalPlayer local = scene.GetLocalPlayer();
            if (local != null && local.skills != null && m_controlPadSlotPrefabs.Count == 0)
            {
                List<byte> hangUpSlots = local.skills.hangUpSkillSlot;
                if (hangUpSlots != null && hangUpSlots.Count > 0)
                {
                    for (int iter = 0; iter < hangUpSlots.Count; iter++)
                    {
                        PlayHangUpSlotVFX(hangUpSlots[iter], FindSlotByIndex(hangUpSlots[iter]));
                    }
                }
            }
        }
    }

    void ChangeMap(Database.Cfgmapsetting mapInfo)
    {
		// Leaving a map drops all queued UseSkill inputs and stops any held repeat cast, so a held
		// button does not keep firing in the new map.
		PelnoTra.PlayerBT.Blackboard blackboard = blackBoard;
        if (blackboard != null)
        {
            blackboard.CancelInputTypeAll(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
        }

        SetContinueUseSkillId(0);
    }

	public void EnterScene(int mapid)
	{
		// Same reset as ChangeMap, then a full rebuild: hang-up indicator, lock icons, slot icons,
		// unique skill, hang-up rings, and finally lock state four frames later rather than
		// immediately.
		PelnoTra.PlayerBT.Blackboard blackboard = blackBoard;
		if (blackboard != null)
		{
			blackboard.CancelInputTypeAll(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
		}
        SetContinueUseSkillId(0);

		PelnoTra.Scene activeScene = WorldState.activeScene;
		if (activeScene != null)
		{
			PelnoTra.LocalPlayer local = activeScene.GetLocalPlayer();
			if (local != null)
			{
                ChangeHangUpShowState(local);
				// Bounded by both lengths, so extra career skills beyond five slots get no lock
				// icon; InitSkillLock itself skips the unique skill id.
				for (int iter = 0; iter < m_skillId.Count && iter < m_skillTrans.Length; iter++)
				{
					InitSkillLock(m_skillId[iter], m_skillLockNodes[iter].transform);
				}
			}
		}

		SkillSlotLoad();
        InituniqueSkill();
        InitHangUpSkillSlot();
        TimerUtil.AddFramesAction(() =>
        {
            ChangeSkillLock();
        }, 4u);

    }

    // 加载绝技
    private void InituniqueSkill()
    {
        // Seeds the unique button's CD display once, then refreshes its icons and halo effect if
        // the button exists.
        InituniqueSkillCd();       // 当初始化的时候，是不是有加绝技。
        if (m_changeWeaponModel)
        {
            SetuniqueSkill();
        }
    }

    // 当角色冲线时。绝技显示。
    private void InituniqueSkillCd()
    {
        // isInitUniqueSkill is set only after m_uniqueSkill is known, so calls made before the
        // career list loads return early and a later call still does the seeding. Nothing shown
        // resets the flag, so seeding happens once per panel.
        if (isInitUniqueSkill)
        {
            return;
        }
        if (m_uniqueSkill == null)
        {
            return;
        }

        isInitUniqueSkill = true;
        int skillId = m_uniqueSkill.m_baseData.SkillID;
        PelnoTra.SkillComponent progress = PelnoTra.LPersistentData.skillStatus;
        if (progress != null && progress.skillCD != null)
        {
            // The remaining CD comes from LPersistentData.skillStatus rather than the scene's
            // local player; a negative value leaves the display untouched.
            if (progress.skillCD.Contains(skillId))
            {
                double cdTime = progress.GetSkillCD(skillId);
                if (cdTime >= 0)
                {
                    var skillCD = UnityUtils.RequireComponent<SkillCDShow>(m_changeWeaponModel);
                    if (skillCD != null)
                    {
                        skillCD.maxTime = SetMaxTime(m_uniqueSkill.m_cd, skillCD.maxTime, skillId);
                        skillCD.isCD = true;
                        if (IsSpecialWeaponSkill(skillId) == false)
                        {
                            skillCD.skillCDRemainTime = (int)cdTime;
                        }
                    }
                }
            }
        }
    }

    /// 按下的时候添加特效。提示可以按下
    void AddHangUpSkillSlot(byte slotIndex, PelnoTra.Character owner)
    {
        // Hang-up start for a slot adds its ring; events for other characters are ignored.
        if (owner != null && owner.IsLocalPlayer())
        {
            GameObject go = FindSlotByIndex(slotIndex);
            if (go != null)
            {
                PlayHangUpSlotVFX(slotIndex, go);
            }
        }
    }

    GameObject FindSlotByIndex(byte slotIndex)
    {
        // slotIndex is 1-based: 1..5 map to m_skillButtons[0..4], and 6 or more returns null.
        if ((slotIndex - 1) < m_skillButtons.Length)
        {
            return m_skillButtons[slotIndex - 1];
        }

        return null;
    }

    /// 松开的时候去除特效。
    void DelHangUpSkillSlot(byte slotIndex, PelnoTra.Character owner)
    {
        // Mirror of AddHangUpSkillSlot: the ring for that slot is destroyed and its entry removed.
        if (owner != null && owner.IsLocalPlayer())
        {
            GameObject go = FindSlotByIndex(slotIndex);
            if (go != null)
            {
                StopHangUpSlotVFX(slotIndex, go);
            }
        }
    }

    void PlayHangUpSlotVFX(byte slotIndex, GameObject go)
    {
        // No ring is created while the panel is hidden; OnEnable replays the player's current
        // hang-up slots later.
        if (go == null || isHidden) return;
        if (m_vfxCont == null)
        {
            this.m_vfxCont = new UniScene.VFX.BindVFXContainer();
            this.m_vfxCont.Bind(this.rootTransform);
        }

        PlayBtnEffect(slotIndex, go);
    }

    void StopHangUpSlotVFX(byte slotIndex, GameObject go)
    {
        if (go == null) return;
        StopSkillSlotBtnEffect(slotIndex);
    }

    public void Destroy()
    {
        // Mirrors every subscription in OnUIResLoaded; handlers left attached would keep calling
        // into this panel after it is destroyed.
        Game.Sig.skill.slot_SkillInfo -= UpdateSkillInfo;
        Game.Sig.skill.slot_ChangeSInkillSlotInfo -= SkillSlotChange;
        Game.Sig.skill.slot_InitInitiativeSkillSlotInfo -= SkillSlotInfo;
        Game.Sig.skill.slot_SetCD -= SetCD;
        Game.Sig.skill.slot_ExchangeSkill -= ExchangeSkill;
        Game.Sig.scene.slot_HangUpModelChange -= HangUpModelChange;

        Game.Sig.skill.slot_AddHangUpSkillSlot -= AddHangUpSkillSlot;
        Game.Sig.skill.slot_DelHangUpSkillSlot -= DelHangUpSkillSlot;
        Game.Sig.skill.slot_SetSkillWaitCD -= ResponseSetSkillWaitCD;
        Game.Sig.skill.slot_CancelSkillWaitCD -= ResponseCancelSkillWaitCD;
        Game.Sig.skill.slot_SkillSaveNumberChange -= SetSaveNumberShowAck;
        Game.Sig.skill.slot_OpenSkillSlot -= OpenSkillSlot;

        Game.Sig.property.slot_AttributeChange_int -= OnAttributeChangeInt;
        Game.Sig.skill.slot_ChangeTransformSkillSlotInfo -= SkillSlotChange;
        Game.Sig.scene.slot_ChangeMap -= ChangeMap;
        Game.Sig.scene.slot_EnterScene -= EnterScene;
        Game.Sig.player.slot_PlayerEntityInited -= CreateLocalPlayer;

        PelnoTra.BuffCache.delegate_BuffInfo -= OnNetMessage;

        // Effects are stopped before m_vfxCont is dropped, since StopAllVfx reaches the container
        // through that field.
        StopAllVfx();
        StopAllVfx_Ver2();
        m_vfxCont = null;
        TimerUtil.RemoveTimeOut(m_timerId);
    }

    void StopAllVfx()
    {
        // Setting uniqueVFXId to 0 goes through its setter, which resets the render order of the
        // previously stored effect.
        if (this.m_vfxCont != null)
        {
            this.m_vfxCont.StopAll();
        }
        uniqueVFXId = 0;
    }

    public void SetBasicsSkillIcon()
    {
        PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
        if (local != null)
        {
            var skillId = local.skills.generalSkill.m_id;
        }
    }


    void OpenSkillSlot(SkillTypeMark type, byte slotIndex, PelnoTra.Character owner)
    {
        // Only the active skill type (0) is handled; other types leave skillButton null and
        // nothing changes.
        var localPlayer = owner as PelnoTra.LocalPlayer;
        if (localPlayer != null)
        {
            GameObject skillButton = null, lockNode = null;
            // SkillTypeMark_Initiative
            if (type == 0)
            {
                skillButton = m_skillButtons[slotIndex - 1];
                lockNode = m_skillLockNodes[slotIndex - 1];
            }
            if (skillButton != null)
            {
                // When the open condition holds, the lock is hidden and slot 5 moves to its shown
                // position; otherwise the lock is shown and slot 5 is pushed to the hidden
                // position.
                if (UpdateSkillOpenCondition(localPlayer))
                {
                    // 当切换到第四个技能时，位置特殊处理。
                    if (slotIndex == 5)
                    {
                        m_skillTrans[slotIndex - 1].localPosition = skill_4ShowPos;
                    }

                    lockNode.SetActive(false);
                    return;
                }

                // 当切换到第四个技能时，位置特殊处理。
                if (slotIndex == 5)
                {
                    m_skillTrans[slotIndex - 1].localPosition = skill_4HidePos;
                }
                lockNode.SetActive(true);
            }
        }
    }

    public void OnAttributeChangeInt(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        // Only local-player changes matter. An Sp change re-checks energy on all five buttons, and
        // a Career change rebuilds the career skill lists through CreateLocalPlayer.
        if (!character.IsLocalPlayer())
        {
            return;
        }

        if (type == RolebaseAttribute.Sp)
        {
            character.props.GetBaseProp<int>(RolebaseAttribute.Sp);
            for (var iter = 0; iter < m_skillButtons.Length; iter++)
            {
                SetSpShow(m_skillButtons[iter]);
            }
            var localPlayer = character as PelnoTra.LocalPlayer;
            if (localPlayer == null || localPlayer.skills == null)
            {
                return;
            }
            DataTable dataTable = localPlayer.skills.initiative;
            if (dataTable == null)
            {
                return;
            }

            for (int iter = 0; iter < dataTable.GetArrayCount(); ++iter)
            {
                Network.Messages.SkillSlotInfo slotInfo = null;
                dataTable.TryGet(iter, ref slotInfo);
            }
        }
        else if (type == RolebaseAttribute.Career)
        {
            CreateLocalPlayer(character as PelnoTra.Player);
        }
    }

    void SetSpShow(GameObject skillButton)
    {
        // The skill id is parsed from the button's data string; the "0" written by ClearSlot or
        // unparsable data skip the check. A new id is first recorded as having enough energy, then
        // overwritten by the real check.
        if (WorldState.activeScene != null)
        {
            PelnoTra.LocalPlayer localPlayer = WorldState.activeScene.GetLocalPlayer();
            if (localPlayer != null)
            {
                string dataValue = UICustomDataHolder.Get(skillButton).data as string;
                uint skillId = 0;
                if (uint.TryParse(dataValue, out skillId) && skillId != m_inValidSkillId)
                {
                    SkillProtoClient skill = Singleton<SkillManager>.Instance.GetSkillProto(skillId);
                    if (m_spFactor.ContainsKey(skillId) == false)
                    {
                        m_spFactor.Add(skillId, true);
                    }
                    if (skill != null)
                    {
                        // When the skill proto is missing, the default true stays recorded but the
                        // button state is not refreshed here.
                        if (PelnoTra.CombatUtil.CheckEnergyValid(localPlayer, skill) == true)
                        {
                            m_spFactor[skillId] = true;
                        }
                        else
                        {
                            m_spFactor[skillId] = false;
                        }
                        SetBtnState(skillId, skillButton.transform);
                    }
                }
            }
        }
    }

    void SetBtnState(uint skillId, Transform btnTrans)
    {
        // Enabled only when no recorded factor is false, and a missing entry counts as satisfied.
        // Energy true with count false disables; no energy entry with count true enables; no
        // entries at all enables.
        if (skillId == m_inValidSkillId || btnTrans == null)
        {
            return;
        }
        bool spValid;
        if (m_spFactor.TryGetValue(skillId, out spValid) == true)
        {
            if (spValid == true)
            {
                bool numValid;
                if (m_numFactor.TryGetValue(skillId, out numValid) == true)
                {
                    if (numValid == true)
                    {
                        EnableBtn(btnTrans);
                    }
                    else
                    {
                        UnableBtn(btnTrans, skillId);
                    }
                }
                else
                {
                    EnableBtn(btnTrans);
                }
            }
            else
            {
                UnableBtn(btnTrans, skillId);
            }
        }
        else if (m_numFactor.TryGetValue(skillId, out spValid) == true)
        {
            if (spValid == true)
            {
                EnableBtn(btnTrans);
            }
            else
            {
                UnableBtn(btnTrans, skillId);
            }
        }
        else
        {
            EnableBtn(btnTrans);
        }
    }

    public void CoverSkillButton()
    {
        // Same input and repeat-cast reset as ChangeMap, exposed for callers outside this panel.
        PelnoTra.PlayerBT.Blackboard blackboard = blackBoard;
        if (blackboard != null)
        {
            blackboard.CancelInputTypeAll(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
        }

        SetContinueUseSkillId(0);
    }

	public void ShowShareCD(uint skillId)
	{
	}

    private void HangUpModelChange(PelnoTra.Character owner)
    {
        if (owner != null && owner.IsLocalPlayer())
        {
            ChangeHangUpShowState(owner as PelnoTra.LocalPlayer);
        }
    }
    /// <summary>
    /// 挂机状态切换
    /// </summary>
    void ChangeHangUpShowState(PelnoTra.LocalPlayer lp)
    {
        // With auto attack on, the indicator is shown and an immediate dismount is requested. It
        // is hidden when auto attack is off or when the player has no action controller.
        if (lp != null && lp.actionCmdController != null)
        {
            var lc = lp.actionCmdController as PelnoTra.PlayerController;
            if (lc != null && lc.blackboard != null)
            {
                var blackboard = lc.blackboard;

                if (blackboard.autoAttack == true)        // 设置是挂机。
                {
                    lp.RequestMountDownImediately();
                    m_hangUpShow.SetActive(true);
                }
                else
                {
                    m_hangUpShow.SetActive(false);
                }
            }
        }
        else
        {
            m_hangUpShow.SetActive(false);
        }
    }


    // Remark:  AutoHangUp
    public void BeginAutoAttack()
    {
        // Goes through the same toggle as the auto-fight button, so calling it while auto attack
        // is already on turns it off.
        OnClick_AutoFight(null);
    }

    void ResponseSetSkillWaitCD(uint skillId, PelnoTra.Character owner)
    {
        // The skill being held for repeat casting is not dimmed, so the held button keeps its tint
        // while OnUpdate keeps recasting.
        if (m_continueUseSkillId != skillId && owner != null && owner.IsLocalPlayer())
        {
            var slotBtn = FindSlotBySkillId(skillId);
			UnableBtn(slotBtn, skillId);
        }
    }

    void UnableBtn(Transform slotBtn, uint skillId)
    {
        // Only the Background sprite's tint changes (RGB 0.3); OnClick_Skill checks UIButtonScale,
        // not this tint, so a dimmed button still accepts presses.
        if (slotBtn != null)
        {
            var tempSprite = slotBtn.Find("Background").GetComponent<UISprite>();
            if (tempSprite != null)
            {
                tempSprite.color = new Color(0.3f, 0.3f, 0.3f);
            }
        }
    }

    void ResponseCancelSkillWaitCD(uint skillId, PelnoTra.Character owner)
    {
        if (owner != null && owner.IsLocalPlayer())
        {
            // When the wait ends, the button is not simply whitened; SetBtnState re-applies the
            // energy and count checks.
            CancelSlotWaitCDBySkillId(skillId);
        }

    }

    void CancelSlotWaitCDBySkillId(uint skillId)
    {
        var slotBtn = FindSlotBySkillId(skillId);
        // Re-evaluates from both factor maps, so a skill still short of energy or stored uses
        // stays dimmed.
        SetBtnState(skillId, slotBtn);

    }

    void EnableBtn(Transform slotBtn)
    {
        if (slotBtn != null)
        {
            // Undoes UnableBtn by restoring a white tint on the Background sprite.
            var tempSprite = slotBtn.Find("Background").GetComponent<UISprite>();
            if (tempSprite != null)
            {
                tempSprite.color = Color.white;
            }
        }
    }

    public Transform FindSlotBySkillId(uint skillId)
    {
        // Active buttons are searched before assist buttons, and the unique button is never
        // searched. int.TryParse sets value to 0 on failure, so unparsable data matches id 0. The
        // int-to-uint comparison widens both to long, so ids above int.MaxValue, such as the
        // attack sentinels, never match.
        for (int iter = 0; iter < m_skillButtons.Length; iter++)
        {
            object userData = UICustomDataHolder.Get(m_skillButtons[iter]).data;
            if (userData != null)
            {
                string valueStr = userData as string;
                int value = -1;
                int.TryParse(valueStr, out value);
                if (value == skillId)
				{
                    return m_skillButtons[iter].transform;
				}
			}
        }
        for (int iter = 0; iter < m_assitSkillButtons.Length; iter++)
        {
            object userData = UICustomDataHolder.Get(m_assitSkillButtons[iter]).data;
            if (userData != null)
            {
                string valueStr = userData as string;
                int value = -1;
                int.TryParse(valueStr, out value);
                if (value == skillId)
				{
                    return m_assitSkillButtons[iter].transform;
				}
            }
        }
        return null;
    }

    public override void OnUpdate()
    {
        // Nothing runs until the panel's resources have loaded and the buttons are cached.
        if (!hasLoaded)
        {
            return;
        }

        // The press handler casts once on press; this branch repeats the cast each time
        // m_durationTime passes the interval, then resets the timer. At 60 fps with a 0.5 s
        // interval, about 31 frames pass between casts.
        if (m_continueUseSkillId != m_inValidSkillId && m_durationTime > m_continueUseSkillIntervalTime)
        {
            if (WorldState.activeScene != null)
            {
                PelnoTra.LocalPlayer localPlayer = WorldState.activeScene.GetLocalPlayer();
                if (localPlayer != null && localPlayer.skills != null)
                {
                    uint skillId = m_continueUseSkillId;
                    Transform slotBtn = null;
                    // Sentinel ids are turned into real skill ids and leave slotBtn null; only a
                    // real slot id looks up its button.
                    if (m_continueUseSkillId == m_commonAttack)
                    {
                        skillId = localPlayer.skills.generalSkill.m_id;
                    }
                    else if (m_continueUseSkillId == m_commonTransAttack)
                    {
                        skillId = m_transAttackSkillID;
                    }
                    else
                    {
                        slotBtn = FindSlotBySkillId(m_continueUseSkillId);
                    }
                    SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto(skillId);
                    // Channel and spell skills are recast only when the skill cache says they are
                    // not already playing; other types are recast unconditionally.
                    if (skillProto != null && (skillProto.m_skillType == SkillType.ST_Channel || skillProto.m_skillType == SkillType.ST_Spell))
                    {
                        if (localPlayer.skillCache != null && !localPlayer.skillCache.IsSkillPlay(skillId))
                        {
                            UseSkill(skillId, slotBtn);
                        }
                    }
                    else
                    {
                        UseSkill(skillId, slotBtn);
                    }
                }
            }
            m_durationTime = 0;
        }
        else if (m_continueUseSkillId != m_inValidSkillId && m_durationTime <= (m_continueUseSkillIntervalTime + 1f))
        {
            // While held and below the interval, time accumulates; releasing resets it to 0 in the
            // click handlers.
            m_durationTime += Time.deltaTime;
        }
    }

    void SetContinueUseSkillId(uint value, bool first = true)
    {
        // Writing 0 stops OnUpdate's repeat casting; m_durationTime is reset separately by the
        // release handlers.
        m_continueUseSkillId = value;
    }

    /// 点击了之后使用技能统一处理的地方。
    void UseSkill(uint skillId, Transform slotBtn = null)
    {
        // The shared path for every button press and repeat. A pending hang-over wait has its
        // begin flag cleared, the move-to break flag is set, running task data is cleared, and
        // then the skill request is made. The request goes out even when the blackboard is null.
        PelnoTra.Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            PelnoTra.LocalPlayer local = scene.GetLocalPlayer();
            if (local != null && local.skills != null)
            {
                PelnoTra.PlayerBT.Blackboard blackboard = PelnoTra.LPersistentData.backboard;
                if (blackboard != null)
                {
                    if (blackboard.IsWaitTimeHangOver == false)
                    {
                        blackboard.Write_WaitTimeHangOverBeginFlag(false);
                    }
                    blackboard.Write_MoveToBreakFlag(true);
                }
                TaskManager.GetInstance().ClearTaskRunningData();
                local.skills.UseSkill(skillId);
            }
        }
    }

    void SetCD(ulong code, int id)
    {
        // Only a CD event whose code matches the local player updates a button.
        ShowShareCD((uint)id);

        if (WorldState.activeScene != null)
        {
            PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
            if (local != null && local.code == code)
            {
                SkillCDShow skillShow = null;
                SkillProtoClient skillProto = Singleton<SkillManager>.Instance.GetSkillProto((uint)id);
                if (skillProto != null)
                {
                    // 显示绝技的CD。
                    if (skillProto.m_baseData.Unnormal == 3 && m_changeWeaponModel != null)
                    {
                        // A skill with Unnormal 3 maps to the unique button, whose halo effect is
                        // unloaded while the CD runs.
                        skillShow = UnityUtils.RequireComponent<SkillCDShow>(m_changeWeaponModel);
                        skillShow.isWakeSkillMainCD = true;

                        UnloadUniqueBtnVFX();
                    }
                    else
                    {
                        // Unnormal 2 skills are searched among the assist buttons, all others
                        // among the active buttons; the first button whose data parses to the id
                        // is used.
                        GameObject[] buttons = skillProto.m_baseData.Unnormal == 2 ? m_assitSkillButtons : m_skillButtons;
                        for (int iter = 0; iter < buttons.Length; iter++)
                        {
                            object userData = UICustomDataHolder.Get(buttons[iter]).data;
                            if (userData != null)
                            {
                                string valueStr = userData as string;
                                int value = -1;
                                int.TryParse(valueStr, out value);
                                if (value == id)
                                {
                                    skillShow = UnityUtils.RequireComponent<SkillCDShow>(buttons[iter]);
                                    break;
                                }
                            }
                        }
                    }

                    if (skillShow != null)
                    {
                        skillShow.SkillID = id;
                        // On weapon material maps SetMaxTime can keep the current max when the new
                        // proto CD is zero.
                        skillShow.maxTime = SetMaxTime(skillProto.m_cd, skillShow.maxTime, id);
                        double cdTime = 0;
                        // The player's live CD wins when it exists and is not negative; otherwise
                        // the full proto CD is shown. With no live entry and a proto CD of 8, the
                        // display starts at 8.
                        if (local.skills.skillCD.Contains(id))
                        {
                            // CD重置问题
                            cdTime = local.skills.GetSkillCD(id);
                            if (cdTime >= 0)
                            {
                                skillShow.isCD = true;
                                if (IsSpecialWeaponSkill(id) == false)
                                {
                                    skillShow.skillCDRemainTime = cdTime;
                                }
                                return;
                            }
                        }
                        if (skillProto.m_cd > 0)
                        {
                            if (IsSpecialWeaponSkill(id) == false)
                            {
                                skillShow.skillCDRemainTime = skillProto.m_cd;
                            }
                            skillShow.isCD = true;
                        }
                    }
                }
            }
        }
    }

    public static bool IsSpecialWeaponSkill(int id)
    {
        // Returns false for every id, so every caller writes the remaining CD time.
        return false;
    }

    void ClearSlot()
    {
        if (m_skillButtons == null)
            return;

        // All five buttons are hidden, their data reset to "0" and their count label hidden; the
        // unique button at index 4 is shown again later by ChangeSkillIcon through SetuniqueSkill.
        for (int iter = 0; iter < m_skillButtons.Length; iter++)
        {
            m_skillButtons[iter].SetActive(false);
            UICustomDataHolder.Get(m_skillButtons[iter]).data = "0";
            Transform saveNumberNode = m_skillButtons[iter].transform.Find("24_n_5");
            saveNumberNode.gameObject.SetActive(false);
        }
    }

    void SkillSlotInfo(ulong code)
    {
        if (WorldState.activeScene != null)
        {
            PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
            if (local != null && local.code == code)
            {
                SkillSlotLoad();
            }
        }
    }

    void SkillSlotChange(ulong code, uint index, uint mark, uint oldIndex, uint oldID, uint skillID)
    {
        if (WorldState.activeScene != null)
        {
            PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
            if (local != null && local.code == code)
            {
                // The mark selects which skill's wait-dim state is re-evaluated before the full
                // reload: the new skill for mark 1, or the old one for mark 0 with a nonzero old
                // index.
                if (mark == 1)
                {
                    CancelSkillBtnData(skillID);
                }
                else if (mark == 0 && oldIndex != 0)
                {
                    CancelSkillBtnData(oldID);
                }

                SkillSlotLoad();
            }
        }
    }

    // UpdateSkillInfoAck
    void UpdateSkillInfo(ulong code, uint skillID, uint playerLevel)
    {
        // Only assist skills (Unnormal 2) refresh anything here, and they use the level carried by
        // the event.
        if (WorldState.activeScene != null)
        {
            PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
            if (local != null && local.code == code)
            {
                Database.Cfgskill cfgskill = Database.Cfgskill.Get((int)skillID);
                if (cfgskill == null)
                {
                    return;
                }
                if (cfgskill.Unnormal == 2)
                {
                    UpdateAssitSkill(playerLevel);
                }
            }
        }
    }

    void SkillSlotLoad()
    {
        // Order matters: ClearSlot resets every button to "0" data before UpdateSkillIcon writes
        // the current ids back.
        ClearSlot();
        UpdateSkillIcon();
    }

    void ExchangeSkill(bool toSubtitude)
    {
        PelnoTra.Scene scene = null;

        // Only the switch to the substitute set does anything: the first transform slot that
        // exists and is open is cast once, then the method stops.
        if (toSubtitude)
        {
            if ((scene = WorldState.activeScene) != null)
            {
                PelnoTra.LocalPlayer local = scene.GetLocalPlayer();
                if (local != null && local.skills != null)
                {
                    DataTable tranformSkillSlotInfo = local.skills.tranformSkill;
                    if (tranformSkillSlotInfo != null && m_skillButtons != null)
                    {
                        for (int iter = 0; iter < tranformSkillSlotInfo.GetArrayCount(); ++iter)
                        {
                            byte slotIndex = (byte)(iter + 1);
                            if (tranformSkillSlotInfo.Contains(slotIndex) && local.skills.IsActiveSlotOpen(slotIndex))
                            {
                                uint skillId = tranformSkillSlotInfo.Get<Network.Messages.SkillSlotInfo>(slotIndex).m_skillID;
                                UseSkill(skillId);
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    public void LoadUniqueBtnVFX()
    {
        // A new load starts only when no halo is held. Since wakeEffect is set inside the
        // callback, a second call before it completes can start another load; the callback unloads
        // any halo already stored before keeping the new one.
        if (wakeEffect == null)
        {
            SetUniqueVFXByCareer();
            Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(m_VFXPath, true, (vfx_halo, arrObj) =>
            {
                if (vfx_halo == null) return;
                // arrObj carries the m_skillTrans[4] argument passed below; without it the loaded
                // effect has no parent and is unloaded at once.
                if (arrObj == null)
                {
                    Singleton<VFXManager>.Instance.Unload(vfx_halo);
                    return;
                }

                if (wakeEffect != null)
                {
                    Singleton<VFXManager>.Instance.Unload(wakeEffect);
                    wakeEffect = null;
                }

                UnityUtils.SetLayerRecursively(vfx_halo.transform, LayerUtils.UI, true);
                vfx_halo.transform.SetParent(arrObj[0] as Transform);
                vfx_halo.transform.localPosition = Vector3.zero;
                // The halo is placed on the UI layer at the slot's origin, scaled by 12, and its
                // render queue is tied to the slot's Button/Background sprite.
                vfx_halo.transform.localScale = Vector3.one * 12f;
                wakeEffect = vfx_halo;
				UIVFXRenderQueue.SetUIVFXRenderQueue(wakeEffect,((Transform)arrObj[0]).Find ("Button/Background").GetComponent<UISprite>(),true);

			}, m_skillTrans[4]);
		}
	}

    private void SetUniqueVFXByCareer()
    {
        //获得角色职业
        int core = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career); 
        // The career attribute is reduced to its base career before matching; only three base
        // careers choose a path.
        int bCareer = Database.Cfgplayer_desc.GetBaseCareer(core);
        if (bCareer == 101)
        {
            m_VFXPath = "ui/vfx_25_93";
        }
        else if (bCareer == 201)
        {
            m_VFXPath = "ui/vfx_25_89";
        }
        else if (bCareer == 301)
        {
            m_VFXPath = "ui/vfx_25_94";
        }
    }

    public bool UnloadUniqueBtnVFX()
    {
        // Returns true only if a halo was held and has now been unloaded.
        if (wakeEffect != null)
        {
            Singleton<VFXManager>.Instance.Unload(wakeEffect);
            wakeEffect = null;
            return true;
        }
        return false;
    }

    public SkillCDShow GetUniqueSkillCDShow()
    {
        // Adds a SkillCDShow to the unique button when it has none, so the result is non-null
        // while the button exists.
        return UnityUtils.RequireComponent<SkillCDShow>(m_changeWeaponModel);
    }

    public bool IsUseWakeSkill_Manual  // 主动使用了.
    {
        // Set to true by OnClick_UniqueSkill when the unique skill is requested; nothing shown
        // clears it except this setter.
        get
        {
            return isUseUniqueSkill;
        }
        set
        {
            isUseUniqueSkill = value;
        }
    }

    void SetuniqueSkill()
    {
        // isSwitch : 角色数据、配置文件存在，而且等级达到配置表上绝技的技能等级。
        bool isSwitch = PelnoTra.LPersistentData.props != null &&
            m_uniqueSkill != null &&
            m_uniqueSkill.m_baseData.BaseLevel <= PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);

        // Below the unique skill's base level, icons, halo and preload are skipped, and the button
        // still shows.
        if (isSwitch)
        {
            LoadUniqueBtnVFX();

            UISprite[] sprites = new UISprite[4] { null, null, null, null };

            // The same icon goes on four sprites: the slot button's background and foreground, and
            // the wake template's background and foreground.
            sprites[0] = m_skillTrans[4].FindChild("Button/Background").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Skill, sprites[0], m_uniqueSkill.m_baseData.SkillIcon.ToString());

            sprites[1] = m_skillTrans[4].FindChild("Button/Foreground").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Skill, sprites[1], m_uniqueSkill.m_baseData.SkillIcon.ToString());

            sprites[2] = m_wakeTemp.transform.FindChild("Background").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Skill, sprites[2], m_uniqueSkill.m_baseData.SkillIcon.ToString());

            sprites[3] = m_wakeTemp.transform.FindChild("Foreground").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Skill, sprites[3], m_uniqueSkill.m_baseData.SkillIcon.ToString());

            Singleton<VFXManager>.Instance.PreloadPrefab(m_uniqueSkill.m_baseData.SkillAttackSfx, true);
        }

		bool isShowWakeTemp = false;
        if (WorldState.activeScene != null)
        {
            Database.Cfgmapsetting mapSettingData = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (mapSettingData != null)
            {
                if (!Singleton<Daily.DailyManager>.Instance.IsWeaponMaterialMap(mapSettingData))
                {
                    Database.MapUtil.MapIsDate(mapSettingData);
                }
                // The wake template shows only when the unique skill is unlocked and the current
                // map is a weapon material map.
                isShowWakeTemp = Singleton<Daily.DailyManager>.Instance.IsWeaponMaterialMap(mapSettingData);
            }
        }

        m_wakeTemp.SetActive(isSwitch && isShowWakeTemp);     // 灵力变换模板
        m_changeWeaponModel.SetActive(true);
    }

    void ChangeSkillIcon(uint id, GameObject skillButton, bool needCd = true)
    {
        List<UISprite> sprites = new List<UISprite>();
        // Collects up to four sprites: the button's Background and Foreground, and the sibling
        // lock node's Background and optional Foreground.
        UISprite sprite = skillButton.transform.FindChild("Background").GetComponent<UISprite>();
        UISprite foreSprite = skillButton.transform.FindChild("Foreground").GetComponent<UISprite>();
        UISprite spriteLock = skillButton.transform.parent.FindChild("Bg/Node" + "/Background").GetComponent<UISprite>();
        UISprite lockForeSprite = null;
        if (skillButton.transform.parent.FindChild("Bg/Node" + "/Foreground") != null)
        {
            lockForeSprite = skillButton.transform.parent.FindChild("Bg/Node" + "/Foreground").GetComponent<UISprite>();
        }
        if (sprite != null)
        {
            sprites.Add(sprite);
        }
        if (foreSprite != null)
        {
            sprites.Add(foreSprite);
        }
        if (spriteLock != null)
        {
            sprites.Add(spriteLock);
        }
        if (lockForeSprite != null)
        {
            sprites.Add(lockForeSprite);
        }
        SkillProtoClient skill = Singleton<SkillManager>.Instance.GetSkillProto(id);
        // Writing the id string here is what lets FindSlotBySkillId, SetCD and SetSpShow find this
        // button later.
        UICustomDataHolder.Get(skillButton).data = id.ToString();
        // The unique skill's icons are set by SetuniqueSkill instead, and only once its level
        // requirement is met.
        if (m_uniqueSkill == null || m_uniqueSkill.m_baseData.SkillID != id)
        {
            for (int iter = 0; iter < sprites.Count; iter++)
            {
                UIResourPath.SetAllIcon(ResourceType.Skill, sprites[iter], skill.m_baseData.SkillIcon.ToString());
            }
        }


        // The unique button is shown through SetuniqueSkill, which also refreshes its halo and
        // template; other buttons are just activated.
        if (skillButton == this.m_changeWeaponModel)
        {
            SetuniqueSkill();
        }
        else
        {
            skillButton.SetActive(true);
        }
        if (!needCd)
        {
            return;
        }

        SkillCDShow skillCD = UnityUtils.RequireComponent<SkillCDShow>(skillButton);
        // Max time comes from the proto CD, except on weapon material maps where SetMaxTime may
        // keep the current max.
        skillCD.maxTime = SetMaxTime(skill.m_cd, skillCD.maxTime, (int)id);
        PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
        if (local != null)        // 获得了自己才判断。
            if (local.skills.skillCD.Contains((int)id))
            {
                // The live CD may be replaced by the shown remaining time through SetRemainTime. A
                // non-negative result is truncated to whole seconds (3.7 shows 3); a negative one
                // clears the CD display.
                double cdTime = SetRemainTime(local.skills.GetSkillCD((int)id), skillCD.skillCDRemainTime, (int)id);
                if (cdTime >= 0)
                {
                    SkillCDShow cdShow = UnityUtils.RequireComponent<SkillCDShow>(skillButton);
                    if (cdShow != null)
                    {
                        cdShow.isCD = true;
                        if (IsSpecialWeaponSkill((int)id) == false)
                        {
                            cdShow.skillCDRemainTime = (int)cdTime;
                        }
                    }
                }
                else
                {
                    SkillCDShow cdShow = UnityUtils.RequireComponent<SkillCDShow>(skillButton);
                    if (cdShow != null)
                    {
                        if (IsSpecialWeaponSkill((int)id) == false)
                        {
                            cdShow.isCD = false;
                            cdShow.skillCDRemainTime = 0;
                        }
                    }
                }
            }
    }

    double SetRemainTime(double cd, double currentCD, int id)
    {
        // Only applies on weapon material maps, and only to skills listed in the first column of
        // soulactivity_skillopposite. There, a new CD of 0 keeps the remaining time already shown:
        // current 5 and new 0 returns 5. Every other case returns cd.
        if (WorldState.activeScene != null)
        {
            Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (mapSetting != null && Singleton<Daily.DailyManager>.Instance.IsWeaponMaterialMap(mapSetting))
            {
                foreach (int[] cell in Database.Cfgglobalsetup.soulactivity_skillopposite)
                {
                    if (cell[0] == id)
                    {
                        if (currentCD > 0 && cd == 0)
                        {
                            return currentCD;
                        }
                    }
                }
            }
        }
        return cd;
    }

    double SetMaxTime(double maxTime, double currentMaxTime, int id)
    {
        // Same rule as SetRemainTime for the max time, but an id matches if it is in either of the
        // table's first two columns.
        if (WorldState.activeScene != null)
        {
            Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (mapSetting != null && Singleton<Daily.DailyManager>.Instance.IsWeaponMaterialMap(mapSetting))
            {
                int[][] soulactivity_skillopposite = Database.Cfgglobalsetup.soulactivity_skillopposite;
                for (int iter = 0; iter < soulactivity_skillopposite.Length; iter++)
                {
                    if (soulactivity_skillopposite[iter][0] == id || soulactivity_skillopposite[iter][1] == id)
                    {
                        if (currentMaxTime > 0 && maxTime == 0)
                        {
                            return currentMaxTime;
                        }
                    }
                }
            }
        }

        return maxTime;
    }

    void UpdateSkillIcon()
    {
        if (WorldState.activeScene != null)
        {
            PelnoTra.LocalPlayer local = WorldState.activeScene.GetLocalPlayer();
            if (local != null)
            {
                DataTable skills = local.skills.initiative;
                if (skills != null && m_skillButtons != null)
                {
                    // Table slot keys are 1-based and map to m_skillButtons[iter]. A slot is
                    // filled only when it exists, is open and holds a skill the player has
                    // learned; other slots stay as ClearSlot left them.
                    for (int iter = 0; iter < skills.GetArrayCount(); ++iter)
                    {
                        byte slotIndex = (byte)(iter + 1);
                        if (skills.Contains(slotIndex) && local.skills.IsActiveSlotOpen(slotIndex))
                        {
                            uint skillId = skills.Get<Network.Messages.SkillSlotInfo>(slotIndex).m_skillID;

                            if (local.skills.Contains(skillId) == true)
                            {
                                SetSkillBtnData(m_skillButtons[iter], skillId);
                            }

                        }
                    }
                }

                // The unique button gets its data and max time before ChangeSkillIcon, which
                // recomputes the max and the remaining CD.
                if (m_changeWeaponModel != null && m_uniqueSkill != null)
                {
                    UICustomDataHolder.Get(m_changeWeaponModel).data = m_uniqueSkill.m_baseData.SkillID.ToString();
                    SkillCDShow skillCD = UnityUtils.RequireComponent<SkillCDShow>(m_changeWeaponModel);
                    skillCD.maxTime = SetMaxTime(m_uniqueSkill.m_cd, skillCD.maxTime, m_uniqueSkill.m_baseData.SkillID);
                    ChangeSkillIcon((uint)m_uniqueSkill.m_baseData.SkillID, m_changeWeaponModel);
                }
                UpdateAssitSkill();
            }
        }
    }

    void UpdateAssitSkill(uint playerLevel = 0)
    {
        // A playerLevel of 0 means "use the stored Level property"; UpdateSkillInfo passes the
        // level from its event instead.
        int levle = (int)(playerLevel == 0 ? PelnoTra.LPersistentData.props.GetBaseProp<uint>(RolebaseAttribute.Level) : playerLevel);

        for (int iter = 0; iter < m_assitSkillTrans.Length; iter++)
        {
            // All three assist slots are hidden first, then only those whose base level is reached
            // are shown. Button data is written even for slots that stay hidden.
            if (m_assitSkillTrans[iter] != null)
            {
                m_assitSkillTrans[iter].gameObject.SetActive(false);
            }
        }

        for (int iter = 0; iter < assistSkills.Count; iter++)
        {
            if (iter < m_assitSkillTrans.Length)
            {
                if (m_assitSkillTrans[iter] != null && assistSkills[iter].m_baseLevel <= levle)
                {
                    m_assitSkillTrans[iter].gameObject.SetActive(true);
                }
                SetSkillBtnData(m_assitSkillButtons[iter], assistSkills[iter].m_skillID);
            }
        }
    }

    bool UpdateSkillOpenCondition(PelnoTra.LocalPlayer localPlayer)
    {
        // Skills can be shown only when the skills component allows icons and the equipment
        // property is nonzero; a missing player, skills or props gives false.
        bool canShowSkills = false;
        if (localPlayer != null && localPlayer.skills != null && localPlayer.props != null)
        {
            canShowSkills = localPlayer.skills.getShowSkillIcon && localPlayer.props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin) != 0;
            if (localPlayer.pfsm.IsExistState(5u))
            {
                canShowSkills &= true;
            }
        }
        return canShowSkills;
    }

    /// 其实切换技能的锁状态如果屏蔽到了【技能交换】这个消息里面会方便很多。
    public void ChangeSkillLock()
    {
        // For each of the five slots, the lock shows when the open condition fails or the server
        // slot (index + 1) is closed. The fifth slot is moved between its show and hide positions
        // instead of being deactivated.
        PelnoTra.LocalPlayer localPlayer = WorldState.activeScene == null ? null : WorldState.activeScene.GetLocalPlayer();
        if (localPlayer == null)
        {
            return;
        }

        bool canOpen = UpdateSkillOpenCondition(localPlayer);
        for (int iter = 0; iter < m_skillTrans.Length; ++iter)
        {
            bool asLock = (canOpen == false || localPlayer.skills.IsActiveSlotOpen((byte)(iter + 1)) == false);
            if (m_skillLockNodes[iter] != null)
            {
                m_skillLockNodes[iter].SetActive(asLock);
            }

            // 当切换到第四个技能时时，位置特殊处理。
            if (iter == 4)
            {
                if (m_skillTrans[iter] != null)
                {
                    m_skillTrans[iter].localPosition = (!asLock ? skill_4ShowPos : skill_4HidePos);
                }
            }
        }
    }

    /// <summary>
    /// The unique skill is skipped. Icons go on the lock node's Background and Foreground, and the
    /// Lock child is shown or hidden.
    /// </summary>
    void InitSkillLock(uint id, Transform skillTrans, bool asLock = true)
    {
        // 绝技不用处理
        if (m_uniqueSkill != null && m_uniqueSkill.m_baseData.SkillID == id)
        {
            return;
        }

        SkillProtoClient skillPeoto = Singleton<SkillManager>.Instance.GetSkillProto(id);

        UISprite sprite = skillTrans.Find("Background").GetComponent<UISprite>();
        UIResourPath.SetAllIcon(ResourceType.Skill, sprite, skillPeoto.m_baseData.SkillIcon.ToString());


        UISprite foreSprite = skillTrans.Find("Foreground").GetComponent<UISprite>();
        UIResourPath.SetAllIcon(ResourceType.Skill, foreSprite, skillPeoto.m_baseData.SkillIcon.ToString());

        GameObject lock_Go = skillTrans.Find("Lock").gameObject;

        lock_Go.SetActive(asLock);

        if (asLock)
        {
            // Handlers are assigned with =, replacing earlier ones, so repeated calls do not stack
            // listeners. A locked node explains why on click, using the proto stored as the
            // parameter.
            UIEventListener lockListener = UIEventListener.Get(lock_Go);
            lockListener.onClick = OnClick_SkillLock;
            lockListener.parameter = skillPeoto;
        }
        else
        {
            // An unlocked node becomes a press target itself, carrying the skill id as data like a
            // normal button.
            UIEventListener skillListener = UIEventListener.Get(skillTrans.gameObject);
            UICustomDataHolder.Get(skillTrans.gameObject).data = id.ToString();
            skillListener.onPress = OnClick_Skill;
        }
    }

    /// setUseSkill = true 的时候显示radiokit
    public void SetSkillLockForTransToUse(bool setUse, List<uint> skillIDs = null)
    {
        // Turning the mode off reactivates every slot, restores the attack sprite and hides the
        // trans button, without touching the lock nodes changed while the mode was on.
        GameObject transBtn = m_attackTrs.Find("TransBuffAttack").gameObject;

        if (!setUse)
        {
            for (int iter = 0; iter < m_skillButtons.Length; iter++)
            {
                m_skillButtons[iter].transform.parent.gameObject.SetActive(true);
            }

            m_attackTrs.GetComponent<UISprite>().enabled = true;
            transBtn.SetActive(false);
            return;
        }

        // Turning the mode on needs at least one id; an empty or null list changes nothing.
        if (skillIDs == null || skillIDs.Count == 0)
        {
            return;
        }

        m_attackTrs.GetComponent<UISprite>().enabled = false;
        transBtn.SetActive(true);
        // The first id becomes the trans attack and is removed from the caller's own list. The
        // rest fill slot lock nodes in order, and extra slots are hidden. With [A, B, C], A
        // becomes the trans attack, slots 0 and 1 get B and C, and slots 2 to 4 are hidden.
        m_transAttackSkillID = skillIDs[0];
		UIEventListener.Get(transBtn).onPress = OnClick_TransAttack;
		skillIDs.RemoveAt (0);
        for (int iter = 0; iter < m_skillButtons.Length; iter++)
        {
			if (iter < skillIDs.Count)
			{
				m_skillTrans [iter].gameObject.SetActive (true);
				m_skillLockNodes [iter].SetActive (true);
				InitSkillLock (skillIDs [iter], m_skillLockNodes [iter].transform, false);
			}
			else
			{
				m_skillTrans [iter].gameObject.SetActive (false);
			}
        }
    }

    void CareerCfgSkill(PelnoTra.LocalPlayer localPlayer)
    {
        Career cre = localPlayer.GetProp_Career();
        addSkilllist(cre);
    }

    void addSkilllist(Career career)
    {
        // A null list returns before clearing, so previous lists stay. m_uniqueSkill is replaced
        // only when an entry with m_unNormal 3 exists, and is kept otherwise.
        var temList = Singleton<SkillPanelLogic>.Instance.GetSkillProtoShowByCareer((int)career);
        if (temList == null)
        {
            return;
        }
        assistSkills.Clear();
        m_skillId.Clear();
        var localPlayer = PelnoTra.LPersistentData.localPlayer;
        for (var iter = 0; iter < temList.Count; ++iter)
        {
            if (temList[iter].m_unNormal == 3)
            {
                m_uniqueSkill = Singleton<SkillManager>.Instance.GetSkillProto(temList[iter].m_skillID);
            }
            else if (temList[iter].m_baseLevel > 1 && temList[iter].m_unNormal == 0)
            {
                m_skillId.Add(temList[iter].m_skillID);
            }
            else if (temList[iter].m_baseLevel > 1 && temList[iter].m_unNormal == 2)
            {
                assistSkills.Add(temList[iter]);
            }
        }

        // The unique skill id is appended after the normal skills, so it is last in m_skillId.
        if (m_uniqueSkill != null)
        {
            m_skillId.Add((uint)m_uniqueSkill.m_baseData.SkillID);
        }
    }

    void SetSkillBtnData(GameObject btn, uint skillId, bool needCd = true)
    {
        if (btn != null && skillId != m_inValidSkillId)
        {
            PelnoTra.Scene scene = WorldState.activeScene;
            if (scene != null)
            {
                PelnoTra.LocalPlayer local = scene.GetLocalPlayer();
                if (local != null && local.skills.Contains(skillId) == true)
                {
                    // The icon and data string go first so the button can be found by id; then
                    // come the count label, the energy check and the combined tint.
                    ChangeSkillIcon(skillId, btn, needCd);

                    SetSaveNumberShow(skillId);

                    SetSpShow(btn);

                    SetBtnState(skillId, btn.transform);
                }
            }
        }
    }

    void CancelSkillBtnData(uint skillID)
    {
        CancelSlotWaitCDBySkillId(skillID);
    }

    void SetSaveNumberShowAck(uint skillId, PelnoTra.Character owner)
    {
        if (owner != null && owner.IsLocalPlayer())
        {
            SetSaveNumberShow(skillId);
        }
    }

    void SetSaveNumberShow(uint skillId)
    {
        Transform slotTrans = FindSlotBySkillId(skillId);
        // Only count-limited skills that are on a button are updated. The count label is shown,
        // and a count of 0 records the shortfall so SetBtnState dims the button.
        if (Singleton<SkillManager>.Instance.IsSkillNumberLimit(skillId) && slotTrans != null)
        {
            UILabel numberNode = slotTrans.Find("24_n_5").GetComponent<UILabel>();
            if (WorldState.activeScene != null)
            {
                PelnoTra.LocalPlayer localPlayer = WorldState.activeScene.GetLocalPlayer();
                if (numberNode != null && localPlayer != null && localPlayer.skills != null)
                {
                    int number = localPlayer.skills.GetSkillSaveNumber(skillId);
                    numberNode.text = number.ToString();
                    numberNode.gameObject.SetActive(true);
                    if (m_numFactor.ContainsKey(skillId) == false)
                    {
                        m_numFactor.Add(skillId, true);
                    }
                    if (number > 0)
                    {
                        m_numFactor[skillId] = true;
                    }
                    else
                    {
                        m_numFactor[skillId] = false;
                    }
                    SetBtnState(skillId, slotTrans);
                }
            }
        }
    }

    void SetSaveNumberHidden(uint skillId)
    {
        Transform slotTrans = FindSlotBySkillId(skillId);
        if (Singleton<SkillManager>.Instance.IsSkillNumberLimit(skillId) && slotTrans != null)
        {
            Transform numberNode = slotTrans.Find("24_n_5");
            numberNode.gameObject.SetActive(false);
        }
    }

    public void SetJoyCanTouch(bool isCanTouch)
    {
        // 150 is the joystick background's collider radius when touch is allowed; 0 makes it take
        // no touches.
        float joystickHotRangeWidth = 150F;

        if (!isCanTouch)
        {
            joystickHotRangeWidth = 0.0f;
        }

        GameObject UIGamePlay = rootTransform.gameObject;
        if (UIGamePlay != null)
        {
            GameObject directionCircleBg = UIGamePlay.transform.FindChild("ControlPad_LB_Anchor/Offset/DirectionBackground").gameObject;
            if (directionCircleBg != null)
            {
                SphereCollider directionCircleBgCollider = directionCircleBg.GetComponent<SphereCollider>();
                if (directionCircleBgCollider != null)
                {
                    directionCircleBgCollider.radius = joystickHotRangeWidth;
                }
            }
        }
    }

    #region Skill_Click_Handlers
    private void OnClick_Skill(GameObject go, bool isPress)
    {
        PelnoTra.LocalPlayer local = null;
        uint skillId = m_inValidSkillId;
        // A button whose UIButtonScale is disabled ignores presses entirely; without a blackboard
        // neither the cast nor the action callback happens.
        if (go.GetComponent<UIButtonScale>().enabled == false)
        {
            return;
        }
        PelnoTra.PlayerBT.Blackboard blackboard = blackBoard;
        if (blackboard != null)
        {
            if (isPress)
            {
                // On press, a UseSkill input is queued, the SkillCDShow is ensured, the id is
                // parsed from the button data, repeat casting starts, an immediate dismount is
                // requested, and the skill is cast once.
                blackboard.InsertInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
                UnityUtils.RequireComponent<SkillCDShow>(go);
                string value = UICustomDataHolder.Get(go).data as string;
                uint.TryParse(value, out skillId);
                SetContinueUseSkillId(skillId);

                PelnoTra.Scene scene = WorldState.activeScene;
                if (scene != null)
                {
                    local = scene.GetLocalPlayer();
                    if (local != null)
                    {
                        local.RequestMountDownImediately();
                    }
                }

                UseSkill(skillId, go.transform);
            }
            else
            {
                // On release the input is withdrawn and repeat casting stops. skillId is still 0
                // on this path, so onActionButton receives id 0 for a release.
                blackboard.CancelInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
                SetContinueUseSkillId(0);
                m_durationTime = 0;
            }

            if (controlInput != null && controlInput.onActionButton != null)
            {
                controlInput.onActionButton((int)skillId, isPress);
            }
        }
    }

    private void OnClick_Dash(GameObject go)
    {
        PelnoTra.FSM.Dash.DashLogic.OnSlashSucc_Dash(go);
    }

    private void OnClick_Attack(GameObject go, bool isPress)
    {
        // Without an active scene the press is ignored, including the release path.
        PelnoTra.Scene scene = null;
        if ((scene = WorldState.activeScene) != null)
        {
            PelnoTra.PlayerBT.Blackboard blackboard = blackBoard;
            if (isPress)
            {
                if (blackboard != null)
                {
                    blackboard.InsertInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
                }

                // The sentinel, not the general skill id, is stored, so each repeat in OnUpdate
                // reads the player's current general skill.
                SetContinueUseSkillId(m_commonAttack, isPress);
                PelnoTra.LocalPlayer local = scene.GetLocalPlayer();
                if (local != null && local.skills != null)
                {
                    local.RequestMountDownImediately();
                    UseSkill(local.skills.generalSkill.m_id);
                }
            }
            else
            {
                if (blackboard != null)
                {
                    blackboard.CancelInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
                }

                SetContinueUseSkillId(0, isPress);
                m_durationTime = 0;
            }
        }
    }

    private void OnClick_TransAttack(GameObject go, bool isPress)
    {
        PelnoTra.Scene scene = null;
        if ((scene = WorldState.activeScene) != null)
        {
			PelnoTra.PlayerBT.Blackboard blackboard = blackBoard;
            if (isPress)
            {
                if (blackboard != null)
                {
                    blackboard.InsertInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
                }
                // Same flow as the attack button, with the trans-attack sentinel resolved in
                // OnUpdate to m_transAttackSkillID.
                SetContinueUseSkillId(m_commonTransAttack, isPress);
                PelnoTra.LocalPlayer local = scene.GetLocalPlayer();
                if (local != null && local.skills != null)
                {
                    local.RequestMountDownImediately();
                    UseSkill(m_transAttackSkillID);
                }
            }
            else
            {
                if (blackboard != null)
                {
                    blackboard.CancelInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
                }
                SetContinueUseSkillId(0, isPress);
                m_durationTime = 0;
            }
        }
    }

    private void OnClick_UniqueSkill(GameObject go, bool isPress)
    {
        PelnoTra.PlayerBT.Blackboard blackboard = blackBoard;
        // The unique skill is never repeat-cast; release only withdraws the input.
        if (!isPress)
        {
            if (blackboard != null)
            {
                blackboard.CancelInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
            }

            return;
        }

        if (blackboard != null)
        {
            blackboard.InsertInput(PelnoTra.PlayerBT.Blackboard.InputPriorityType.UseSkill);
        }

        PelnoTra.Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            PelnoTra.LocalPlayer local = scene.GetLocalPlayer();
            if (local != null)
            {
                // Riding or mounting blocks the unique skill with a prompt.
                if (local.mounted)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.TransformModelFaild_LPMounted), null, null, 0, MsgPriority.Low);
                }
                else if (local.mountState == PelnoTra.TMountState.Upping)
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.transform_error_in_mounting), null, null, 0, MsgPriority.Low);
                }
                else
                {
                    // 绝技
                    if (m_uniqueSkill != null)
                    {
                        // The cast happens only when the skill is not in CD; a missing skills
                        // component also falls through to the CD prompt.
                        if (local.skills != null && !local.skills.IsSkillInCD(m_uniqueSkill.m_baseData.SkillID))
                        {
                            isUseUniqueSkill = true;
                            UseSkill((uint)m_uniqueSkill.m_baseData.SkillID);
                        }
                        else
                        {
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.skill_inCoolDown), null, null, 0, MsgPriority.Low);
                        }
                    }
                }
            }
        }
    }

    void OnClick_AutoFight(GameObject go)
    {
        // Toggles auto fight. Miss flags are cleared, the controller is stopped and cleared, and
        // the current position is locked before anything else; if auto attack was on, it is turned
        // off and nothing more happens.
        if (WorldState.activeScene != null)
        {
            var lp = WorldState.activeScene.GetLocalPlayer();
            if (lp != null && !lp.IsDead() && lp.actionCmdController != null)
            {
                var lc = lp.actionCmdController as PelnoTra.PlayerController;
                if (lc != null && lc.blackboard != null)
                {
                    var blackboard = lc.blackboard;
                    blackboard.Clean_AllAutoMissFlag();
                    //阻止多次点击发送进入挂机中的信息
                    lc.StopAction();
                    lc.Clear();
                    blackboard.lockedPostion = lp.position;
                    if (blackboard.autoAttack == true)        // 设置是非挂机。
                    {
                        blackboard.Erase_AutoAttack();
                        return;
                    }
                    if (lp.mounted)
                    {
                        // 认为切换到战斗状态
                        if (lp.fsm.GetCurrentState().GetId() == 23u)
                        {
                            // 二次确认
                            var confirmButton = new ButtonInformation();
                            // When mounted and the fsm's current state id is 23, the dismount and
                            // auto-fight start wait for confirmation in a dialog; cancel does
                            // nothing.
                            confirmButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
                            confirmButton.buttonFunc = () =>
                            {
                                if (lc != null && lc.isFreezed == false)
                                {
                                    lp.mountState = PelnoTra.TMountState.Downing;
                                    var downMountPetMsg = new Network.Messages.U2GS_OffMountPet();
                                    Network.Networker.Instance.SendMessage(downMountPetMsg);
                                    // 进行挂机。
                                    StartAutoAttck();
                                }
                            };

                            var cancelButton = new ButtonInformation();
                            cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
                            cancelButton.buttonFunc = () =>
                            {
                            };
                            string confirmText = "";
                            confirmText = Locale.TextManager.GetText_S(Locale.TextDef.mount_futali_text1);
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, confirmText, confirmButton, cancelButton);
                        }
                        else if (lp.mountState == PelnoTra.TMountState.Mounted)            // 如果不是战斗状态下 而且 还骑着宠物 就把宠物waitdown
                        {
                            // 宠物下来
                            if (lc != null && lc.isFreezed == false)
                            {
                                // Mounted but not in that state: the mount state is set to
                                // Downing, the off-mount message is sent and auto fight starts at
                                // once, unless the controller is frozen.
                                lp.mountState = PelnoTra.TMountState.Downing;
                                var downMountPetMsg = new Network.Messages.U2GS_OffMountPet();
                                Network.Networker.Instance.SendMessage(downMountPetMsg);
                                // 进行挂机。
                                StartAutoAttck();
                            }

                        }
                        else                // 若不是战斗状态下，直接挂机
                        {
                            StartAutoAttck();
                        }
                    }
                    else
                    {
                        StartAutoAttck();
                    }
                }
            }
        }
    }
    void StartAutoAttck()
    {
        // When pfsm has state 21, the player confirms first; confirming sends a request to remove
        // the scale-effect buff and then enables auto attack. Otherwise auto attack is enabled
        // directly. Both paths mark the auto-attack guide as over.
        var lp = WorldState.activeScene.GetLocalPlayer();
        var lc = lp.actionCmdController as PelnoTra.PlayerController;
        var bd = lc.blackboard;

        if (lp.pfsm.IsExistState(21u) == true)
        {
            var confirmButton = new ButtonInformation();
            confirmButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextConfirm();
            confirmButton.buttonFunc = () =>
            {
                var buffMsg = new Network.Messages.U2GS_DelBuff();
                buffMsg.m_code = lp.code;
                buffMsg.m_buffID = (uint)lp.buffCache.FindBuffByType(PelnoTra.BuffEffectType.BuffEffectScale).m_id;
                Network.Networker.Instance.SendMessage(buffMsg);
                // 进行挂机。
                PelnoTra.LPersistentData.isAutoAttackGuideOver = true;
                bd.Write_AutoAttack();
            };

            var cancelButton = new ButtonInformation();
            cancelButton.buttonName = Singleton<Locale.TextManager>.Instance.GetTextCancel();
            cancelButton.buttonFunc = () =>
            {
            };
            string confirmText = "";
            confirmText = Locale.TextManager.GetText_S(Locale.TextDef.distortion_skill_text);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, confirmText, confirmButton, cancelButton);
        }
        else
        {
            PelnoTra.LPersistentData.isAutoAttackGuideOver = true;
            bd.Write_AutoAttack();
        }
    }

    private void OnClick_SkillLock(GameObject go)
    {
        // The parameter was stored by InitSkillLock. Messages are checked in order: level below
        // the base level, then the skills component's show-icon flag, then a task-transform buff,
        // with a fallback text for anything else.
        SkillProtoClient skProtoOne = UIEventListener.Get(go).parameter as SkillProtoClient;
        PelnoTra.LocalPlayer localPlayer = PelnoTra.LPersistentData.localPlayer;
        if (skProtoOne == null || localPlayer == null)
        {
            return;
        }

        if (WorldState.activeScene.GetLocalPlayer().GetProp_Level() < skProtoOne.m_baseData.BaseLevel)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.G_1), skProtoOne.m_baseData.BaseLevel), null, null, 0, MsgPriority.Low);
        }
        else if (localPlayer.skills.getShowSkillIcon)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.skill_unlocktext1)));
        }
        else if (localPlayer.buffCache.FindBuffByType(PelnoTra.BuffEffectType.BuffEffectTaskTransform) != null)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.distortion_skill_forbidden)));
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.goods_noDress)));
        }
    }
    #endregion

    #region Skill_Effect
    void PlayBtnEffect(byte slotIndex, GameObject go)
    {
        // One ring per slot index: an index already in the map returns at once.
        if(m_controlPadSlotPrefabs!=null && m_controlPadSlotPrefabs.ContainsKey(slotIndex) )
        {
            return;
        }

        if (go != null)
        {
            var scenceParentGo = go.transform.parent;
            if(scenceParentGo != null && m_controlPadSlotPrefabs != null && m_controlPadSlotIndex != null)
            {
                GameObject sceneGo = null;
                if(m_controlPadSlotPrefabs.TryGetValue(slotIndex, out sceneGo)==false)
                {
                    // The ring is added as a child of the button's parent at depth
                    // SkillEffectDepth and size 90x90, and recorded in both the map and the index
                    // list.
                    var skillRing = Singleton<CommonTools.UIBtnEffectTool>.Instance.AddSkillRingAsChild(scenceParentGo.gameObject, SkillEffectDepth, new Vector2(90, 90));

                    if (skillRing != null)
                    {
                        m_controlPadSlotPrefabs.Add(slotIndex, skillRing);
                        m_controlPadSlotIndex.Add(slotIndex);
                    }
                }
                else if(sceneGo!=null)
                {
                    sceneGo.SetActive(true);
                }
            }
        }
    }

    // ControlPadPanel 生命周期结束
    private void StopAllVfx_Ver2()
    {
        // Destroys every ring listed in the index list and clears both collections, so hang-up
        // rings can be replayed from scratch later.
        if(m_cacheSkillRingVFXPrefab!=null)
        {
            m_cacheSkillRingVFXPrefab.Release();
            m_cacheSkillRingVFXPrefab = null;
        }

        if (m_controlPadSlotPrefabs != null && m_controlPadSlotIndex != null)
        {
            GameObject tempGO = null;
            m_controlPadSlotIndex.ForEach((_index) =>
            {
                if (m_controlPadSlotPrefabs.TryGetValue(_index, out tempGO) && tempGO != null)
                {
                    UnityEngine.GameObject.Destroy(tempGO);
                }
            });
            m_controlPadSlotPrefabs.Clear();
            m_controlPadSlotIndex.Clear();
        }
    }

    /// <summary>
    /// 按照 Slot Index 销毁指定的特效
    /// </summary>
    private void StopSkillSlotBtnEffect(byte index)
    {
        // The entry is removed even when its object was already gone, so the slot can get a fresh
        // ring later.
        if (m_controlPadSlotPrefabs != null && m_controlPadSlotIndex != null)
        {
            GameObject tempGO = null;
            if (m_controlPadSlotPrefabs.TryGetValue(index, out tempGO) && tempGO != null)
            {
                UnityEngine.GameObject.Destroy(tempGO);
            }

            m_controlPadSlotPrefabs.Remove(index);
            m_controlPadSlotIndex.Remove(index);
        }
    }
    #endregion

    /// <summary>
    /// Both positions share x and y; the hidden one moves the fifth slot far along z rather than
    /// deactivating its GameObject.
    /// </summary>
    private Vector3 skill_4ShowPos = new Vector3(-177f, 31f, 2f);
    private Vector3 skill_4HidePos = new Vector3(-177f, 31f, -99999f);

    /// <summary>
    /// Kept in step: the map finds a slot's ring, and the list gives the order used to destroy them
    /// all.
    /// </summary>
    private Dictionary<byte, GameObject> m_controlPadSlotPrefabs = new Dictionary<byte, GameObject>();
    private List<byte> m_controlPadSlotIndex = new List<byte>();
    /// <summary>
    /// Depth passed to AddSkillRingAsChild for each hang-up ring.
    /// </summary>
    private const int SkillEffectDepth = 12;


    
    #region IGuideActionLayer
    void GuideSys.IGuideActionLayer.PreGuideAction()
    {
        // Before a guide step, the main panel's bottom-left functions are closed if shown, then
        // completion is reported through PreGuideActionDone.
        var sself = this as GuideSys.IGuideActionLayer;
        var onePanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
        if (onePanel != null && onePanel.m_isShowSystem)
        {
            onePanel.CloseBottomLeftFunc(false);
        }
        sself.PreGuideActionDone = true;
    }

    void GuideSys.IGuideActionLayer.AfterGuideAction()
    {
    }

    bool GuideSys.IGuideActionLayer.CouldBeSkip(GameObject uiTarget)
    {
        // Guide steps on this panel can never be skipped.
        return false;
    }

    /// <summary>
    /// Nullable auto-property; it stays null until PreGuideAction first sets it to true.
    /// </summary>
    bool? GuideSys.IGuideActionLayer.PreGuideActionDone { get; set; }

    #endregion
}
