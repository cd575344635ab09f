/*
 * Drives a head widget for the local player's system pet: portrait, name, health bar, a recall
 * button with a pop-up list of pet states, and a mount button. OnUIResLoaded finds the child
 * widgets and attaches click handlers. If a scene is active, it also subscribes to signal slots
 * and manager events, which OnPreDestroy removes again. Game signals for pet change, HP
 * attributes, death, sleep and task updates flow into InitPanel, UpdateRecallUI, ChangeBlood and
 * SetHighLighting, which light or gray the portrait and fill or empty the bar. The chosen pet
 * state is saved in PlayerPrefs under "PetState" plus the role ID, and the panel is hidden by
 * moving its root to m_hidePos rather than by deactivating it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PelnoTra;
using MountAndPet;
using Common;
using Network;
using Game;
using Common.Base;
using Database;
using Common.CommonHelper;
using Locale;
using Network.Messages;

public class RolePetHead : UIScene
{
    #region Property
    /// <summary>
    /// SetHighLighting divides this by 256 to get the gray channel, so 90 / 256 gives about 0.35
    /// for red, green and blue.
    /// </summary>
    private const float GrayColor = 90f;
    /// <summary>
    /// BeginReviveDisplay counts this many seconds; the label shows whole seconds from 10 down to
    /// 0, then clears.
    /// </summary>
    private const float ReviveCDTime = 10f;


    public GameObject m_blood;
    public UILabel m_name;
    public UILabel m_reviveCD;
    private UILabel m_summButtonLabel;
    public UISprite m_headSp;
    public UIProgressBar m_bloodChange;
    /// <summary>
    /// Holds a bar ratio that ChangeBlood received before m_bloodChange was found. OnUIResLoaded
    /// applies it and resets it to 0, so a pending value of exactly 0 is never applied.
    /// </summary>
    public float m_curHp;
    public HeadBloodEff m_bloodEffect;
    private GameObject m_mount;
    private GameObject m_recallBtn;
    private Transform m_states;
    /// <summary>
    /// Taken from the root's local position at load. UpdatePetPos, InitPanel and OnChangePet switch
    /// the root between this and m_hidePos to show or hide the panel.
    /// </summary>
    Vector3 m_showPos = Vector3.zero;
    Vector3 m_hidePos = new Vector3(-1000, -1000, 0);

    /// <summary>
    /// Mount button sprite names: OnMountedChange uses m_down while the player is mounted and m_up
    /// otherwise.
    /// </summary>
    private string m_up = "Pet_Up";
    private string m_down = "Pet_Down";
    /// <summary>
    /// Localized recall button texts, fetched on the first InitPanel call that finds them empty.
    /// They are static, so every instance shares them.
    /// </summary>
    private static string m_inCombat_str = "";
    private static string m_outCombat_str = "";
    private UISprite m_mountUISprite;
    /// <summary>
    /// Static list of state options, assigned in OnUIResLoaded. Child index equals the PetState
    /// integer, and each child's name is parsed as that integer.
    /// </summary>
    private static Transform m_stateList = null;
    /// <summary>
    /// The state option last clicked; OnUpdatePetStateBtn applies it when the manager raises its
    /// event, and OnPreDestroy clears it.
    /// </summary>
    private static GameObject petStateBtnToggle = null;

    #endregion

    #region Function

    /// <summary>
    /// Picks the list child whose index equals the enum value, so m_stateList must already have
    /// been assigned by a loaded panel.
    /// </summary>
    public static void SetPetStateBtnToggle(PetState state)
    {
        petStateBtnToggle = m_stateList.GetChild((int)state).gameObject;
    }

    protected override void OnUIResLoaded()
    {
        Transform tf = rootTransform;

        m_showPos = this.rootTransform.localPosition;
        m_name = UIHelps.GetComponentInChild<UILabel>(tf, "Name");
        m_recallBtn = UIHelps.GetGameObject(tf, "RecallBtn");
        if (m_recallBtn != null)
        {
            // Clearing onClick before adding the handler keeps OnButtonRecall attached only once
            // if loading runs again.
            UIEventListener.Get(m_recallBtn).onClick = null;
            UIEventListener.Get(m_recallBtn).onClick += OnButtonRecall;
        }
        m_states = tf.Find("States");
        // Clicking the background behind the state list hides the pop-up by scaling it to zero;
        // each list option routes to OnSelectState.
        UIEventListener.Get(m_states.transform.Find("BG").gameObject).onClick = OnClick_HideStates;
        m_stateList = m_states.transform.Find("List");
        for (int i = 0; i < m_stateList.childCount; i++)
        {
            UIEventListener.Get(m_stateList.GetChild(i).gameObject).onClick = OnSelectState;
        }


        m_blood = UIHelps.GetGameObject(tf, "BloodChange");
        if (m_blood != null)
        {
            Transform tfBlood = m_blood.transform;
            m_bloodChange = UIHelps.GetComponentInChild<UIProgressBar>(tfBlood, "Change");
            m_bloodEffect = UIHelps.RequireComponentInChild<HeadBloodEff>(tfBlood, "Effect");

            // A ratio that ChangeBlood stored before the bar existed is applied here, then
            // consumed.
            if (m_curHp != 0)
            {
                m_bloodChange.value = m_curHp;
                m_bloodEffect.SetCurValue = m_bloodChange.value;
                m_curHp = 0;
            }
        }

        GameObject headAsset = UIHelps.GetGameObject(tf, "Head");
        m_reviveCD = UIHelps.GetComponentInChild<UILabel>(tf, "Head/ReviveCD");
        if (m_reviveCD != null)
        {
            m_reviveCD.text = string.Empty;
        }

        m_headSp = UIHelps.GetComponentInChild<UISprite>(tf, "Head");
        // A portrait click opens the ride/pet panel, unless PanelTool.IsInCross(true) is true or
        // MapUtil reports the current map setting as a cross map or a wedding map.
        UIEventListener.Get(headAsset).onClick += delegate(GameObject go)
        {
            if (PanelTool.IsInCross(true))
            {
                return;
            }

            var pStClientScene = WorldState.activeScene;
            var pstCfgmapsetting = pStClientScene == null ? null : Cfgmapsetting.Get(pStClientScene.mapId);
            if (MapUtil.MapIsInCross(pstCfgmapsetting) || MapUtil.MapIsWedding(pstCfgmapsetting))
            {
                return;
            }
            MountAndPet.RidePetPanel.Open();

        };
        m_summButtonLabel = UIHelps.GetComponentInChild<UILabel>(tf, "RecallBtn");

        m_mount = tf.FindChild("Mount").gameObject;
        m_mountUISprite = m_mount.GetComponent<UISprite>();
        if (m_mount != null)
        {
            UIEventListener.Get(m_mount).onClick += OnMountClick;
        }

        // Without an active scene, no signal slots or manager events are attached. OnPreDestroy
        // still removes them, and removing a handler that was never added does nothing to a C#
        // delegate.
        PelnoTra.Scene activeScene = WorldState.activeScene;
        if (activeScene == null)
        {
            return;
        }
        InitDelegate();
        // Each new floating-stone piece runs UpdateStonePiece, which rebuilds the panel contents,
        // the mount button and the panel position.
        Singleton<FloatingStoneManager>.Instance.m_newPieceHandle += UpdateStonePiece;
        Singleton<MAndPManager>.Instance.OnUpdatePetStateBtn += OnUpdatePetStateBtn;
    }

    /// <summary>
    /// Maps a PetState integer to the recall button sprite; any value outside the four cases falls
    /// back to the Passive sprite.
    /// </summary>
    private string SetPetStateIcon(int state)
    {
        switch(state)
        {
            case (int)PetState.Active:
                return "Pet_Fight_1";
            case (int)PetState.Passive:
                return "Pet_Help_1";
            case (int)PetState.Follow:
                return "Pet_Follow_1";
            case (int)PetState.NONE:
                return "Pet_Rest_1";
        }
        return "Pet_Help_1";
    }
    /// <summary>
    /// Reverses the subscriptions made in OnUIResLoaded; each manager singleton is null-checked
    /// before its handler is removed.
    /// </summary>
    protected override void OnPreDestroy()
    {
        UnInitDelegate();
        if (Singleton<FloatingStoneManager>.Instance != null)
        {
            Singleton<FloatingStoneManager>.Instance.m_newPieceHandle -= UpdateStonePiece;
        }
        if (Singleton<MAndPManager>.Instance != null)
        {
            Singleton<MAndPManager>.Instance.OnUpdatePetStateBtn -= OnUpdatePetStateBtn;
        }

        petStateBtnToggle = null;
    }

    void UpdateStonePiece()
    {
        InitPanel();
        InitMountBtn();
        UpdatePetPos();
    }
    /// <summary>
    /// Removes only the Sig slots; the floating-stone and manager handlers stay attached.
    /// </summary>
    public void Destroy()
    {
        UnInitDelegate();
    }
    /// <summary>
    /// 宠物信息初始化界面
    /// </summary>
    void InitPanel()
    {
        if (String.IsNullOrEmpty(m_inCombat_str))
        {
            m_inCombat_str = Locale.TextManager.GetText_S(Locale.TextDef.common_pet_recall);
        }
        if (String.IsNullOrEmpty(m_outCombat_str))
        {
            m_outCombat_str = Locale.TextManager.GetText_S(Locale.TextDef.common_Pet_summ);
        }
        bool isInBattle = false;
        MAPNode mapNode = Singleton<MAndPManager>.Instance.CurBattleInfo;
        if (mapNode != null)
        {
            // A status at or above TState.OnVacation counts as in battle for highlighting and
            // visibility, so this depends on the declared order of TState.
            if (mapNode.Status >= TState.OnVacation)
            {
                isInBattle = true;
                SetHighLighting(true);
            }
            else
            {
                SetHighLighting(false);
            }
            if (m_name != null) { m_name.text = mapNode.Name; }
            UIResourPath.SetAllSprite(ResourceType.Item, m_headSp, "item_" + mapNode.Icon);
            UpdateRecallUI(mapNode);
        }
        else
        {
            SetHighLighting(false);
        }
        // The panel is shown only when the pet is in battle and the mount menu is active.
        // UpdatePetPos, by contrast, checks only the menu.
        if (isInBattle && MainMenuPanel.IsMenuActive(TMenuType.Mount))
        {
            this.rootTransform.localPosition = m_showPos;
        }
        else
        {
            this.rootTransform.localPosition = m_hidePos;
        }
    }
    /// <summary>
    /// 宠物界面位置
    /// </summary>
    public void UpdatePetPos()
    {
        // Pet battle status is not checked here, so task changes can show the panel while the pet
        // is out of battle.
        if (MainMenuPanel.IsMenuActive(TMenuType.Mount))
        {
            this.rootTransform.localPosition = m_showPos;
        }
        else
        {
            this.rootTransform.localPosition = m_hidePos;
        }

    }
    /// <summary>
    /// 界面委托
    /// </summary>
    void InitDelegate()
    {
        // Two handlers share slot_AttributeChange_int. Every line here has a matching removal in
        // UnInitDelegate, and adding a subscription needs its removal too.
        Sig.MountAndPet.slot_ChangePet += OnChangePet;
        Sig.property.slot_AttributeChange_int += OnBloodChange;
        Sig.property.slot_BattleProp += OnMaxHp;
        Sig.MountAndPet.slot_OnUpdateOne += UpdateRecallUI;
        Sig.pet.slot_EnterSleepState += OnPetDormancy;
        Sig.scene.slot_RoleDead += OnRoleDead;
        Sig.property.slot_AttributeChange_int += OnLpPropertyChanged;
        Sig.mission.slot_AddNewCompleteTask += OnTaskChanged;
        Sig.mission.slot_AddNewAcceptTask += OnTaskChanged;
        Sig.mission.slot_SyncTaskWithServer += OnTaskChanged;
    }

    void UnInitDelegate()
    {
        Sig.pet.slot_EnterSleepState -= OnPetDormancy;
        Sig.MountAndPet.slot_OnUpdateOne -= UpdateRecallUI;
        Sig.property.slot_BattleProp -= OnMaxHp;
        Sig.property.slot_AttributeChange_int -= OnBloodChange;
        Sig.MountAndPet.slot_ChangePet -= OnChangePet;
        Sig.scene.slot_RoleDead -= OnRoleDead;
        Sig.property.slot_AttributeChange_int -= OnLpPropertyChanged;
        Sig.mission.slot_AddNewCompleteTask -= OnTaskChanged;
        Sig.mission.slot_AddNewAcceptTask -= OnTaskChanged;
        Sig.mission.slot_SyncTaskWithServer -= OnTaskChanged;

    }
    /// <summary>
    /// 复活倒计时
    /// </summary>
    /// <returns></returns>
    System.Collections.IEnumerator BeginReviveDisplay()
    {
        if (m_reviveCD != null)
        {
            float cdTime = 0f;
            // Waits one frame before the first label update. Afterwards, each loop pass adds that
            // frame's Time.deltaTime until more than ReviveCDTime has passed.
            yield return new WaitForEndOfFrame();
            while (cdTime <= ReviveCDTime)
            {
                if (m_reviveCD != null)
                    m_reviveCD.text = ((int)(ReviveCDTime - cdTime)).ToString();
                cdTime += Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
            if (m_reviveCD != null)
            {
                m_reviveCD.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// 按钮回调,召唤/送回
    /// </summary>
    /// <param name="info"></param>
    void UpdateRecallUI(MAPNode info)
    {
        // Updates for any node other than the manager's current battle pet are ignored.
        if (info == null || info != Singleton<MAndPManager>.Instance.CurBattleInfo)
        {
            return;
        }
        if (info.Status == TState.BattleIn)
        {
            if (m_summButtonLabel != null)
            {
                m_summButtonLabel.text = m_inCombat_str;
                // The label's first child is rotated 0 degrees in battle and 180 degrees out of
                // battle, which turns that child upside down.
                m_summButtonLabel.transform.GetChild(0).localRotation = Quaternion.Euler(0, 0, 0);
            }
            SetHighLighting(true);
        }
        else
        {
            if (m_summButtonLabel != null)
            {
                m_summButtonLabel.text = m_outCombat_str;
                m_summButtonLabel.transform.GetChild(0).localRotation = Quaternion.Euler(0, 0, 180);
            }
            SetHighLighting(false);
        }
        if (m_name != null)
        {
            m_name.text = info.Name;
        }
        // Also refreshes the mount sprite and the selected state toggle.
        OnMountedChange();
    }
    public void OnMountedChange()
    {
        // Skipped until resources load, because m_mountUISprite and m_stateList are assigned in
        // OnUIResLoaded.
        if (!base.hasLoaded)
        {
            return;
        }
        PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
        PelnoTra.LocalPlayer lp = scene == null ? null : scene.GetLocalPlayer();
        if (lp != null)
        {
            m_mountUISprite.spriteName = lp.mounted ? m_down : m_up;
            // The saved state defaults to 1 when nothing is stored. The value is used directly as
            // the list child index and to choose the recall icon.
            int state = PlayerPrefs.GetInt("PetState" + lp.GetProp_RoleID(), 1);
            m_stateList.GetChild(state).GetComponent<UIToggle>().value = true;
            m_recallBtn.GetComponent<UISprite>().spriteName = SetPetStateIcon(state);
        }
    }
    /// <summary>
    /// 宠物替换
    /// </summary>
    /// <param name="to"></param>
    public void OnChangePet(MAPNode to)
    {
        // Pet changes are ignored while the mount menu is inactive. Otherwise the panel is forced
        // visible and lit, and its buttons are shown.
        if (!MainMenuPanel.IsMenuActive(TMenuType.Mount) || to == null)
        {
            return;
        }
        if (rootTransform.localPosition != m_showPos)
        {
            rootTransform.localPosition = m_showPos;
        }
        SetHighLighting(true);
        ShowReCallAndMount(true);
        if (m_name != null) { m_name.text = to.Name; }
        UIResourPath.SetAllSprite(ResourceType.Item, m_headSp, "item_" + to.Icon);
        UpdateRecallUI(to);
    }
    void OnRoleDead(PelnoTra.Character character, PelnoTra.Character.DeadInfo deadMsg)
    {
        // Only the death of the local player's own system pet grays the head and hides the
        // buttons. It also starts the countdown on Common.Root.coro, so the coroutine runs on that
        // object rather than on this panel.
        PelnoTra.Pet lp = character as PelnoTra.Pet;
        if (lp != null && lp.IsLocal())
        {
            if (lp.petType == PetType.System)
            {
                SetHighLighting(false);
                ShowReCallAndMount(false);
                Common.Root.coro.StartCoroutine(BeginReviveDisplay());
            }
        }
    }
    void OnMaxHp(PelnoTra.Character character, AllBattleProp type, float value)
    {
        PelnoTra.Pet lp = character as PelnoTra.Pet;
        if (lp != null && lp.IsLocal())
        {
            if (lp.petType == PetType.System)
            {
                if (type == AllBattleProp.PriProp_HP)
                {
                    if (!lp.IsDead())
                    {
                        // HpPerecnt is read as a whole-number percentage, e.g. 45 gives 0.45;
                        // values below 0 or above 100 clamp to 0 or 1.
                        float hpPer = lp.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt);
                        float hpRatio = Mathf.Clamp(hpPer / 100.0f, 0.0f, 1.0f);
                        ChangeBlood(hpRatio, false);
                    }
                }				
            }
        }
    }
    void OnBloodChange(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        // Reacts only to PerformanceHpPer. The passed value and relativeValue are ignored, and the
        // property is read again from the pet's props.
        if (type == RolebaseAttribute.PerformanceHpPer)
        {
            PelnoTra.Pet lp = character as PelnoTra.Pet;
            if (lp != null && lp.IsLocal())
            {
                if (lp.petType == PetType.System)
                {
                    if (lp.props != null && !lp.IsDead())
                    {
                        float hpPer = lp.props.GetBaseProp<int>(RolebaseAttribute.PerformanceHpPer);
                        float hpRatio = Mathf.Clamp(hpPer / 100.0f, 0.0f, 1.0f);
                        ChangeBlood(hpRatio, false);
                    }
                }
            }
        }
    }
    public void OnPetDormancy(PelnoTra.Pet pet)
    {
        if (pet != null)
        {
            if (pet.IsLocal() && pet.petType == PetType.System)
            {
                SetHighLighting(false);
                ShowReCallAndMount(false);
            }
        }
    }
	/// <summary>
	/// For a living local system pet, lights the head, shows the buttons and sets the bar from
	/// HpPerecnt in the same way as OnMaxHp.
	/// </summary>
	public void SyncInfoPetInfo( PelnoTra.Pet pet)
	{
         if( pet != null )
         {
            if( pet.IsLocal() && pet.petType == PetType.System )
            {
                if( !pet.IsDead() )
                {
                    SetHighLighting(true);
                    ShowReCallAndMount(true);
                    if (pet.props != null)
                    {
                         float hp =  pet.props.GetBattleProp(AllBattleProp.PriProp_HP);
                         if (hp == 0.0f)
                         {
                             hp = 1.0f;
                         }
                         float hpPer = pet.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt);
                         float value = Mathf.Clamp(hpPer / 100.0f, 0.0f, 1.0f);
                         ChangeBlood(value, false);
                    }
                }
            }
         }
	}

    /// <summary>
    /// Both m_mount and m_recallBtn must have been found at load before this is called.
    /// </summary>
    void ShowReCallAndMount(bool isShow)
    {
        m_mount.SetActive(isShow);
        m_recallBtn.SetActive(isShow);
    }
	/// <summary>
	/// Lit state means a white tint and a bar of Hp divided by max HP. Unlit means the gray tint,
	/// an empty bar and a reset effect. The name color changes only when m_headSp exists.
	/// </summary>
	void SetHighLighting(bool isHighlight)
	{
		if( isHighlight )
        {
            if (m_headSp != null)
            {
                m_headSp.color = new Color(1, 1, 1);
                m_name.color = new Color(1, 1, 1);
            }
            PelnoTra.LocalPlayer pContainer = GameUtil.GetLocalPlayer();
            if (pContainer != null)
            {
                PelnoTra.Pet pet = pContainer.FindSystemPet();
                if (pet != null)
                {
                    // Current HP divided by max HP. If the battle prop is 0, the bar is emptied.
                    float maxHp = pet.props.GetBattleProp(AllBattleProp.PriProp_HP);
                    m_bloodChange.value = maxHp > 0 ? pet.props.GetBaseProp<int>(RolebaseAttribute.Hp) / maxHp : 0f;
                }
            }
        }
		else
		{
            if (m_headSp != null)
            {
                float c = GrayColor / 256.0f;
                m_headSp.color = new Color(c, c, c);
                m_name.color = new Color(c, c, c);
            }
            m_bloodChange.value = 0;
            m_bloodEffect.SetCurValueEffect(0, false);
		}
	}
    /// <summary>
    /// Either sets the bar to hpPer or adds hpPer to it, e.g. a relative 0.1 on 0.5 gives 0.6.
    /// Before the bar is found, hpPer is stored in m_curHp and relativeValue is ignored.
    /// </summary>
    void ChangeBlood(float hpPer, bool relativeValue, bool playEffect = true)
    {
        if (m_bloodChange == null)
        {
            m_curHp = hpPer;
            return;
        }
     
        if (relativeValue)
        {
            m_bloodChange.value += hpPer;
        }
        else
        {
            m_bloodChange.value = hpPer;
        }
        // The effect always follows the bar's final value, whether it was set or added to.
        m_bloodEffect.SetCurValue = m_bloodChange.value;
    }

    void OnClick_HideStates(GameObject go)
    {
        m_states.localScale = Vector3.zero;
    }
    /// <summary>
    /// Toggles the pop-up between scale zero and scale one. Opening it pre-selects the toggle of
    /// the saved state, once a scene and local player exist.
    /// </summary>
    void OnButtonRecall(GameObject go)
    {
        m_states.localScale = m_states.localScale == Vector3.zero ? Vector3.one : Vector3.zero;

        PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
        if (scene == null)
        {
            return;
        }
        PelnoTra.LocalPlayer lp = scene.GetLocalPlayer();
        if (lp == null)
        {
            return;
        }
        if (m_states.localScale == Vector3.one)
        {
            int state = PlayerPrefs.GetInt("PetState" + lp.GetProp_RoleID(), 1);
            m_stateList.GetChild(state).GetComponent<UIToggle>().value = true;
        }
    }
    void OnSelectState(GameObject go)
    {
        PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
        if (scene == null)
        {
            return;
        }
        PelnoTra.LocalPlayer lp = scene.GetLocalPlayer();
        if (lp == null)
        {
            return;
        }
        
        // The clicked option's GameObject name must be an integer matching a PetState value, or
        // int.Parse throws.
        PetState petAttackStateSet = (PetState)int.Parse(go.name);
        petStateBtnToggle = go;
        MAPNode node = Singleton<MAndPManager>.Instance.CurBattleInfo;
        if (node == null)
        {
            return;
        }
        // NONE sends a hide request only while the pet is in battle. Other states send a show
        // request while the pet is out of battle, and otherwise apply at once through
        // UpdatePetState. The option is kept in petStateBtnToggle for OnUpdatePetStateBtn.
        switch (petAttackStateSet)
        {
            case PetState.NONE:
                if (node.Status == TState.BattleIn)
                {
                    U2GS_HideMountPet msg = new U2GS_HideMountPet();
                    Networker.Instance.SendMessage(msg);
                }
                break;
            case PetState.Active:
            case PetState.Passive:
            case PetState.Follow:
                if (node.Status == TState.BattleOut)
                {
                    U2GS_ShowMountPet msg = new U2GS_ShowMountPet();
                    Networker.Instance.SendMessage(msg);
                }
                else
                {
                    UpdatePetState(go);
                }
                break;
        }
        m_states.localScale = Vector3.zero;
    }
    void OnUpdatePetStateBtn()
    {
        UpdatePetState(petStateBtnToggle);
    }
    /// <summary>
    /// Writes the state into the system pet's props and saves it under "PetState" plus the role ID.
    /// It then sets the recall sprite to the option's first child sprite name plus "_1", e.g. "X"
    /// becomes "X_1", and checks the option's toggle.
    /// </summary>
    public void UpdatePetState(GameObject go)
    {
        PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
        if (scene == null)
        {
            return;
        }
        PelnoTra.LocalPlayer lp = scene.GetLocalPlayer();
        if (lp == null)
        {
            return;
        }
        if (go == null)
        {
            return;
        }
        PetState petAttackStateSet = (PetState)int.Parse(go.name);
        PelnoTra.Pet petObj = lp.FindSystemPet();
        if (petObj != null)
        {
            petObj.props.petAttackState = petAttackStateSet;
        }
        PlayerPrefs.SetInt("PetState" + lp.GetProp_RoleID(), (int)petAttackStateSet);
        m_recallBtn.transform.GetComponent<UISprite>().spriteName = go.transform.GetChild(0).GetComponent<UISprite>().spriteName + "_1";

        go.transform.GetComponent<UIToggle>().SetValue(true);
        go = null;
        }

    #region UpdateMountButtonShow
    /// <summary>
    /// When the local character's Level changes, the mount button is shown only if the mount menu
    /// is active.
    /// </summary>
    void OnLpPropertyChanged(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue)
    {
        if (character != null && character.IsLocal() && type == RolebaseAttribute.Level)
        {
            m_mount.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Mount));
        }
    }

    /// <summary>
    /// Overloads with and without a task id let the same refresh attach to mission slots of either
    /// form; the id is not used.
    /// </summary>
    void OnTaskChanged(int id)
    {
        UpdatePetPos();
        m_mount.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Mount));
    }
    void OnTaskChanged()
    {
        UpdatePetPos();

        m_mount.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Mount));
    }


    /// <summary>
    /// Mount button visibility follows the mount menu, but only when a scene and local player
    /// exist.
    /// </summary>
    void InitMountBtn()
    {
        if (m_mount != null)
        {
            PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
            if (scene != null)
            {
                PelnoTra.LocalPlayer lp = scene.GetLocalPlayer();
                if (lp != null)
                {
                    m_mount.SetActive(MainMenuPanel.IsMenuActive(TMenuType.Mount));
                }
            }
        }
    }


    #endregion

    /// <summary>
    /// A mounted player is dismounted. Otherwise these checks run in order: player in combat,
    /// player dead, pfsm state 9 or awakened, mount-up process still running, pet missing or
    /// asleep, pet in combat. Each check except the process one shows a prompt, and only when all
    /// pass is the mount-up request sent.
    /// </summary>
    void OnMountClick(GameObject go)
    {
        PelnoTra.Scene scene = PelnoTra.WorldState.activeScene;
        if (scene == null)
        {
            return;
        }
        PelnoTra.LocalPlayer player = scene.GetLocalPlayer();
        if (player == null)
        {
            return;
        }
        // The pet lookup happens before the mounted branch so the checks below can use it.
        PelnoTra.Pet mountPet = player.FindSystemPet();
        
        if (player.mounted)
        {
            player.RequestMountDown();
        }
        else
        {
            if (player.props.IsInCombatState())
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(Locale.TextDef.MountUpFailed_PLInBattle), null, null);
                return;
            }

            if (player.IsDead())
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(Locale.TextDef.MountUpFailed_PLDead), null, null);
                return;
            }

            if (player.pfsm.IsExistState(9) || player.inAwaken)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(Locale.TextDef.MountUpError_ChangedModel), null, null);
                return;
            }

            bool error = false;
            // If a mount-up process has not ended, this click closes it instead of mounting; the
            // error out-value is not read.
            if (!MountUpProcess.IsEnd(out error))
            {
                MountUpProcess.Close();
                return;
            }

            if (mountPet == null || mountPet.isSleep)
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(Locale.TextDef.mount_sleep), null, null);
                return;
            }
            if (mountPet != null && mountPet.props != null && mountPet.props.IsInCombatState())
            {
                Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(Locale.TextDef.pet_warning_1), null, null);
                return;
            }
            
            player.RequsetMountUpEquiped();
        }


    }

    #endregion
}
