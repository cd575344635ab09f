/*
 * Shows a head display for the currently selected target: its name, level, portrait, health bar
 * split into stacked bars, and a buff list. OnUIResLoaded waits four seconds and then runs
 * DelayInit, which finds the child widgets and subscribes the game signal handlers; a SetRole call
 * that arrives before that runs DelayInit at once through ResetComponentPosition. SetRole fills
 * the display through ChangeRole, ResetComponentPosition, SetHeadMes and ChangeBlood/SetBlood,
 * then seeds the buffs with InitBuffIcon. Every signal handler checks the event against
 * m_character or m_code, and all buff edits go into m_userInfoAry, from which UpdateIconPos
 * rebuilds every icon row. OnUpdate refreshes the buff timers once a second, and Destroy removes
 * the subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using PelnoTra;
using Locale;
using Friends;
using System;

public class OtherHeadPanel : UIScene {
    /// <summary>
    /// Local position used while the panel is shown; SetHeadActive switches between this and
    /// offsetPosition.
    /// </summary>
    static Vector3 originPosition = new Vector3(388.0f, -128.0f, 0);
    /// <summary>
    /// Far off-screen position; SetHeadActive hides the panel by moving it here instead of
    /// deactivating its GameObject.
    /// </summary>
    static Vector3 offsetPosition = new Vector3(10000.0f, 10000.0f, 0);

    /// <summary>
    /// Seconds between buff timer label refreshes in OnUpdate.
    /// </summary>
    private const float waitTime = 1.0f;
    /// <summary>
    /// Passed as picName to SetBossShow, which loads its texture from its own fixed path.
    /// </summary>
    private const string ms_target_boss = "target_boss";
    private const string m_BossbgPath = "Textures/UI/BossHeadUI";

    /// <summary>
    /// Set to rootTransform in DelayInit; every child widget lookup goes through it.
    /// </summary>
    Transform m_offset;
    UITexture m_bossShow;

    UILabel m_name;
    UILabel m_level;

    /// <summary>
    /// Health widgets; m_bloodNum shows how many stacked bars remain when a monster has more than
    /// one.
    /// </summary>
    UIArrayTexture m_bloodNum;
    UIProgressBar  m_bloodChangeBar;
    UISprite       m_bloodChange;
    UISprite       m_bloodEffectSprite;
    UISprite       m_bloodChangeBG;
    HeadBloodEff   m_bloodEffect;

    GameObject m_headPic;
    UISprite m_headsprite;
    UITexture m_roleTexture;

    UISprite   m_headbg;
    UISprite   m_Bloodbg;

    UISprite   m_blueChange;
    UISprite   m_blueEffect;

    /// <summary>
    /// Current target; handlers compare incoming characters to it by reference.
    /// </summary>
    private Character m_character;
    public Character M_Character { get { return m_character; } }

    /// <summary>
    /// Entity code of the target, matched in OnDisapear; 0 until a target has been set.
    /// </summary>
    private ulong      m_code = 0;
    /// <summary>
    /// Number of stacked health bars from the monster config; ChangeRole resets it to 0 for every
    /// target, and 0 means the plain single-bar display.
    /// </summary>
    private int        m_bloodCount = 0;
    /// <summary>
    /// Portrait id of a player target; ChangeRole sets it to 0 for any non-player so that late
    /// downloads cannot match.
    /// </summary>
    private ulong      m_roleId;
    /// <summary>
    /// Last health fraction, clamped to [-1, 1] in ChangeBlood.
    /// </summary>
    private float      m_bloodValue = 0.0f;
    /// <summary>
    /// Set when a DamageHp attribute arrives for the target; the next ChangeBlood consumes it to
    /// flash the bar.
    /// </summary>
    private bool       m_isDamage = false;

    Transform m_buffPanel;
    UISprite m_buffBg;
    UIGrid m_buffGrid;
    GameObject m_buff;
    /// <summary>
    /// Instantiated detail rows, one per bufnumList entry in the same order, so UpdateBuffTime can
    /// write row i from bufnumList[i].
    /// </summary>
    List<GameObject> m_buffList;


    /// <summary>
    /// Display record for one buff; m_remainTime is in milliseconds, and -1 marks a permanent buff.
    /// </summary>
    class BuffIconNode {
        public ulong    m_uid;
        public int      m_id;
        public double   m_remainTime;
        public double   m_runTime;
    }

    private BuffIconNode expbuf = new BuffIconNode();
    /// <summary>
    /// Copy of m_userInfoAry without null or non-positive ids, rebuilt by UpdateIconPos and read by
    /// UpdateBuffTime.
    /// </summary>
    private List<BuffIconNode> bufnumList = new List<BuffIconNode>();
    /// <summary>
    /// Pixel height of one detail row; it sets both row spacing and panel size in UpdateIconPos.
    /// </summary>
    private float buffheight = 86;

    Color invisible = new Color(255, 255, 255, 0);


    /// <summary>
    /// Sprite suffix numbers for stacked bar colours, replaced by the global "blood_colour" config
    /// in DelayInit; SetBlood cycles through them by bar count.
    /// </summary>
    int[] bloodColor = new int[] { };
    Color m_bloodcolorSingle = new Color(255, 255, 255);

    /// <summary>
    /// Boss and non-boss sprite names and sizes; ResetComponentPosition picks one set depending on
    /// whether curRole is Boss.
    /// </summary>
    string boss_headBg_Spr = "HeadBg_WorldBos";
    string boss_bloodBg_Spr = "BloodBg_WroldBos";
    Vector2 boss_bloodBg_Vec = new Vector2(370, 38);

    string boss_blood_Spr = "HP_Boss_1";
    Vector2 boss_blood_Vec = new Vector2(340, 15);

    string unBoss_headBg_Spr = "HeadBg_Player";
    string unBoss_bloodBg_Spr = "BloodBg_Player";
    Vector2 unBoss_bloodBg_Vec = new Vector2(200, 17);

    string unBoss_blood_Spr = "HP_Monster_1";
    Vector2 unBoss_blood_Vec = new Vector2(196, 15);

    /// <summary>
    /// Single-bar sprite name chosen by ResetComponentPosition and applied by SetBlood when one bar
    /// or fewer is left.
    /// </summary>
    string m_blood_SprName = "";

    /// <summary>
    /// Time.time of the last buff timer refresh.
    /// </summary>
    float curTime = 0.0f;

    protected override void OnUIResLoaded()
    {
        // The timer index is kept so that Destroy, or an early ResetComponentPosition, can cancel
        // this delayed setup.
        m_timeindex = TimerUtil.SetTimeOut(4.0f, DelayInit);      
    }

    void DelayInit() {
        // The delayed call can fire after the panel has closed; stop before touching widgets.
        if (hasClosed)
            return;

        // When the config has no entry, the default empty array is kept.
        int[] tmp_bloodColor = Database.Cfgglobalsetup.GetIntArray("blood_colour");
        if (tmp_bloodColor != null)
            bloodColor = tmp_bloodColor;

        m_offset = rootTransform;

        m_name = m_offset.FindChild("Name").GetComponent<UILabel>();
        m_level = m_offset.FindChild("Level").GetComponent<UILabel>();
        m_headPic = m_offset.FindChild("Head").gameObject;
        m_headsprite = m_offset.FindChild("Head/Sprite").GetComponent<UISprite>();

        m_headbg = m_offset.FindChild("BG").GetComponent<UISprite>();
        m_Bloodbg = m_offset.FindChild("BG/BloodBg").GetComponent<UISprite>();

        m_roleTexture = m_offset.FindChild("HeadTexture").GetComponent<UITexture>();

        // Must run after m_offset is assigned, because InitBossShow looks up its child through it.
        InitBossShow();

        //blood begin
        m_bloodChangeBar = m_offset.FindChild("BloodChange/Change").GetComponent<UIProgressBar>();
        // The progress bar and the sprite sit on the same child: the bar drives the fill, while
        // the sprite's name, size and alpha are changed separately.
        m_bloodChange = m_offset.FindChild("BloodChange/Change").GetComponent<UISprite>();
        m_bloodEffectSprite = m_offset.FindChild("BloodChange/Effect").GetComponent<UISprite>();
        m_bloodChangeBG = m_offset.FindChild("BloodChange/ChangeBG").GetComponent<UISprite>();
        m_bloodNum = m_offset.FindChild("BloodChange/Num").GetComponent<UIArrayTexture>();
        // The effect component on the Effect child is driven by ChangeBlood through
        // SetCurValueEffect.
        m_bloodEffect = Common.UnityUtils.RequireComponent<HeadBloodEff>(m_offset.FindChild("BloodChange/Effect").gameObject);

        //蓝
        m_blueChange = m_offset.FindChild("BlueChange/Change").GetComponent<UISprite>();
        m_blueEffect = m_offset.FindChild("BlueChange/Effect").GetComponent<UISprite>();

        // Subscriptions come after the widget lookups because the handlers write straight into
        // those widgets.
        GetBroadcast();


        // Clicking the portrait only acts for remote players: battle royale maps show a system
        // prompt, cross-server, wedding and arena maps do nothing, and any other map opens the
        // role info window for that player.
        UIEventListener.Get(m_headPic).onClick = delegate(GameObject _go) {
            if (m_character != null && m_character is RemotePlayer)
            {
                Scene scene = WorldState.activeScene;
                // A missing active scene passes a null map setting on to the MapUtil checks.
                Database.Cfgmapsetting mapSetting = scene == null ? null: Database.Cfgmapsetting.Get(scene.mapId);

                if (Database.MapUtil.MapIsBattleRoyale(mapSetting))
                {
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt,
                        TextManager.GetText_S(Locale.TextDef.otherserver_strings_1)
                            );
                }
                else if (Database.MapUtil.MapIsInCross(mapSetting) || Database.MapUtil.MapIsWedding(mapSetting)
                    || Database.MapUtil.MapIsArena(mapSetting))
                {
                    // 在服务器的情况
                    return;
                }
                else
                {
                    Singleton<SinglePanelMgr>.Instance.RoleLookInfo(_go, m_character as RemotePlayer);
                }
            }
        };

        //buff begin
        m_buffPanel = m_offset.FindChild("buff/buffpanel");
        m_buffBg = m_offset.FindChild("buff/BuffBg").GetComponent<UISprite>();
        m_buffGrid = m_offset.FindChild("buff/Grid").GetComponent<UIGrid>();
        m_buff = m_offset.FindChild("buff/Buff").gameObject;
        // Every grid slot toggles the same detail panel when clicked.
        for (int i = 0; i < m_buffGrid.transform.childCount; i++)
        {
            UIEventListener.Get(m_buffGrid.transform.GetChild(i).gameObject).onClick += BufNumOnClick;
        }
        // Created here, and UpdateIconPos clears it, so buff rebuilds depend on DelayInit having
        // run.
        m_buffList = new List<GameObject>();
        //buff end

    }

    /// <summary>
    /// Shows or hides the detail panel and its background together; opening it rebuilds the rows
    /// first, so they match the current m_userInfoAry.
    /// </summary>
    void BufNumOnClick(GameObject obj)
    {
        if (m_buffPanel.gameObject.activeSelf && m_buffBg.gameObject.activeSelf) {
            m_buffPanel.gameObject.SetActive(false);
            m_buffBg.gameObject.SetActive(false); 
        } else {            
            m_buffPanel.gameObject.SetActive(true);
            m_buffBg.gameObject.SetActive(true);
            UpdateIconPos();
        }
    }

	/// <summary>
	/// Null-checked because it can be called publicly, or from UpdateIconPos, before DelayInit has
	/// found the widgets.
	/// </summary>
	public void CloseBufShowPanel()
	{
		if (m_buffPanel != null && 
			m_buffBg != null &&
			m_buffPanel.gameObject.activeSelf &&
			m_buffBg.gameObject.activeSelf)
		{
			m_buffPanel.gameObject.SetActive(false);
			m_buffBg.gameObject.SetActive(false);
		}
	}

    /// <summary>
    /// Copies fresh times from the buff cache, then writes a formatted remaining time into each
    /// detail row's "time" label.
    /// </summary>
    private void UpdateBuffTime()
    {
        UpdateBuff();
        if (m_buffList != null)
        {
            if (m_buffList.Count > 0)
            {
                for (int i = 0; i < bufnumList.Count; i++)
                {
                    string sTime = null;
                    if (bufnumList[i].m_remainTime > 0)
                    {
                        // Example: m_remainTime 93784000 ms is 93784 s, which gives day 1, hour 2,
                        // minute 3, second 4; because day > 0, only day and hour are formatted,
                        // through buff_1.
                        int day = (int)(bufnumList[i].m_remainTime / 1000.0 / 60 / 60 / 24);
                        int hour = (int)(bufnumList[i].m_remainTime / 1000.0 % (24 * 3600) / 60 / 60.0);
                        int minute = (int)(bufnumList[i].m_remainTime / 1000.0 / 60 % 60);
                        int second = (int)(bufnumList[i].m_remainTime / 1000.0 % 60);

                        //buff效果显示
                        if (day > 0)
                            sTime = string.Format(TextManager.GetText_S(TextDef.buff_1), day, hour);
                        else if (hour > 0)
                            sTime = string.Format(TextManager.GetText_S(TextDef.buff_2), hour, minute);
                        else if (minute > 0) {
                            sTime = string.Format(TextManager.GetText_S(TextDef.buff_3), minute, second);
                        } else if (second >= 0) {
                            sTime = string.Format(TextManager.GetText_S(TextDef.buff_4), second);
                        }
                            

                    }
                    else if (bufnumList[i].m_remainTime == -1)
                    {
                        sTime = TextManager.GetText_S(TextDef.buff_eternal);
                    }
                    // Row i matches bufnumList[i], because UpdateIconPos adds a row for every
                    // entry before any check that skips the rest of that row.
                    if (m_buffList[i] != null)
                    {
                        m_buffList[i].transform.FindChild("time").GetComponent<UILabel>().text = sTime;
                    }
                }
            }
        }
    }

    public override void OnUpdate()
    {
        // Widgets are only found once DelayInit runs, so updating before load would touch unset
        // fields.
        if(!hasLoaded)
            return;

        // Example: curTime 9.4 and Time.time 10.5 differ by 1.1 > 1, so the timers refresh and
        // curTime becomes 10.5.
        if (Time.time - curTime > waitTime)
        {
             curTime = Time.time;
             UpdateBuffTime();
        }
    }

    protected override void OnStart()
    {
    }

    /// <summary>
    /// Destroy removes these same handlers one by one, so any change here must be mirrored there.
    /// </summary>
    void GetBroadcast()
    {
        Game.Sig.property.slot_AttributeChange_int += OnAttributeChangeInt;
        Game.Sig.property.slot_AttributeChange_str += OnAttributeChangeStr;
        Game.Sig.scene.slot_RoleDead += OnRoleDead;
        Game.Sig.scene.slot_EnterScene += SceneChanged;
        Game.Sig.scene.slot_ChangeMap += OnChangeMap;
        Game.Sig.scene.slot_Disapear += OnDisapear;

        Game.Sig.skill.slot_AddBuff += OnAddBuff;
        Game.Sig.skill.slot_DeleteBuff += OnDeleteBuff;
        Game.Sig.skill.slot_UpdateBuff += OnUpdateBuff;
        // 图像下载
        Singleton<RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;
    }

    /// <summary>
    /// Reverses GetBroadcast and cancels the delayed DelayInit timer; the head picture manager
    /// instance is checked for null before unsubscribing.
    /// </summary>
    public void Destroy()
    {
        Game.Sig.property.slot_AttributeChange_int -= OnAttributeChangeInt;
        Game.Sig.property.slot_AttributeChange_str -= OnAttributeChangeStr;
        Game.Sig.scene.slot_RoleDead -= OnRoleDead;
        Game.Sig.scene.slot_EnterScene -= SceneChanged;
        Game.Sig.scene.slot_ChangeMap -= OnChangeMap;
        Game.Sig.scene.slot_Disapear -= OnDisapear;

        Game.Sig.skill.slot_AddBuff -= OnAddBuff;
        Game.Sig.skill.slot_DeleteBuff -= OnDeleteBuff;
        Game.Sig.skill.slot_UpdateBuff -= OnUpdateBuff;

        if (Singleton<RoleHeadPicManager>.Instance != null)
        {
            Singleton<RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
        }
        TimerUtil.RemoveTimeOut(m_timeindex);
    }

    /// <summary>
    /// A null character only moves the panel off screen; m_character and m_code keep the previous
    /// target.
    /// </summary>
    public void SetRole(Character character) {
        if (character != null)
        {
            SetHeadActive(true);
            m_character = character;
            m_code = character.code;
            ChangeRole(m_character);

            // Buffs are reseeded after ChangeRole, so the icons belong to the new target.
            InitBuffIcon(m_character);
        }
        else
        {
            SetHeadActive(false);
        }
    } 

    /// <summary>
    /// Collects name, level, health percent and curRole according to the character's runtime type,
    /// then applies the layout and the text; curRole must be settled before ResetComponentPosition,
    /// because that chooses between boss and normal assets.
    /// </summary>
    private void ChangeRole(Character character) {
        if (character == null)
            return;
        string name = "";
        int level = 1;
        int percent = 100;
        // Cleared so that only monsters with a multiblood config get stacked bars.
        m_bloodCount = 0;
        curRole = TargetDefine.Undefine;
        
        // The sprite head is the default; a downloaded player portrait may replace it later in
        // OnPicDownloadHandler.
        if (m_headsprite != null)
        {
            m_headsprite.gameObject.SetActive(true);
        }
        if (m_roleTexture != null)
        {
            m_roleTexture.gameObject.SetActive(false);
        }
        if (character is Monster)
        {
            curRole = TargetDefine.Monster;
            Database.Cfgmonster monster = Database.Cfgmonster.GetFromDict((int)character.props.id);
            if (monster != null)
            {
                m_bloodCount = monster.multiblood;

                // Monster types 1 and 7 use the boss layout, types 4 and 6 take their icon
                // category from the config career value, and all others stay Monster.
                if (monster.MonsterType == 1 || monster.MonsterType == 7)
                {
                    curRole = TargetDefine.Boss;
                }
                else if (monster.MonsterType== 4 || monster.MonsterType == 6)//1 BOSS怪, 2 BOSS精英怪, 3 普通怪物, 4 精英怪物, 5 首领怪物, 6 首领精英怪, 7 世界BOSS
                {
                    curRole = (TargetDefine)monster.career;
                }
            }

            if (character.props != null)
            {
                // Health arrives as a 0–100 percentage, which SetHeadMes passes on to ChangeBlood.
                percent = character.props.GetBaseProp<int>(RolebaseAttribute.PerformanceHpPer);
                level = character.props.GetBaseProp<int>(RolebaseAttribute.Level);
                name = character.props.GetBaseProp<string>(RolebaseAttribute.Name);
            }
        }
        else if (character is Npc)
        {
            // NPCs keep percent 100, so their bar is always drawn full; a missing config leaves
            // name empty and level 1.
            Database.Cfgnpc cfgNpc = Database.Cfgnpc.Get((int)character.props.id);
            if (cfgNpc != null)
            {
                name = character.props.GetBaseProp<string>(RolebaseAttribute.Name);
                level = cfgNpc.npc_level;
            }
            curRole = TargetDefine.Npc;
        }
        else if (character is Player && character != null && character.props != null)
        {
            percent = character.props.GetBaseProp<int>(RolebaseAttribute.PerformanceHpPer);
            name = character.props.GetBaseProp<string>(RolebaseAttribute.Name);
            int career = character.props.GetBaseProp<int>(RolebaseAttribute.Career);
            level = character.props.GetBaseProp<int>(RolebaseAttribute.Level);
            curRole = (TargetDefine)career;
            // This call compares against the m_roleId from before the next line; the call in
            // SetHeadMes runs after m_roleId has been updated for this player.
            OnPicDownloadHandler(character.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
            m_roleId = character.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID);
        }
        else if (character is Pet && character != null && character.props != null)
        {
            percent = character.props.GetBaseProp<int>(RolebaseAttribute.PerformanceHpPer);
            Database.Cfgpet pet = Database.Cfgpet.Get((int)character.props.id);
            // The literal "XXX" is shown when the pet has no config entry.
            name = pet == null ? "XXX" : pet.PetName;
            Pet miniObj = character as Pet;
            if (miniObj != null)
            {
                Character host = miniObj.hostEntity;
                if (host != null && host.props != null)
                {
                    // The level is read from the pet's own props, but only when its host entity
                    // and the host's props exist; otherwise it stays 1.
                    level = miniObj.props.GetBaseProp<int>(RolebaseAttribute.Level);
                }
            }
            curRole = TargetDefine.Pet;
        }
        else if (character is Collection)
        {
            // The collection's name comes from the object config looked up by its id.
            Collection Coll = (object)character as Collection;
            name = Database.Cfgobject.Get(Coll.id).name;
            level = character.props.GetBaseProp<int>(RolebaseAttribute.Level);
            curRole = TargetDefine.Atcion;
        }
        // A target that is not a player has no portrait, so a late download for the previous
        // player must not match.
        if (!(character is Player))
            m_roleId = 0;
        // Runs before SetHeadMes so that SetBlood inside it sees the new m_blood_SprName and
        // sizes.
        ResetComponentPosition();
        SetHeadMes(name, level, percent, curRole, character);

    }

    /// <summary>
    /// Receives every portrait download event; it reacts only when the id is the current player's
    /// nonzero m_roleId, showing the texture if one is cached and falling back to the sprite head
    /// if not.
    /// </summary>
    void OnPicDownloadHandler(ulong id)
    {
        if (m_roleId != 0 && id == m_roleId)
        {
            UnityEngine.Texture2D t2d = Singleton<RoleHeadPicManager>.Instance.GetRoleHeadPic(id);
            if (t2d != null)
            {
                m_headsprite.gameObject.SetActive(false);
                m_roleTexture.gameObject.SetActive(true);
                m_roleTexture.mainTexture = t2d;
            }
            else
            {
                m_headsprite.gameObject.SetActive(true);
                m_roleTexture.gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Layout category set by ChangeRole; only the Boss value switches the assets in
    /// ResetComponentPosition.
    /// </summary>
    TargetDefine curRole = TargetDefine.Undefine;
    private void ResetComponentPosition() {
        // SetRole can arrive before the four-second DelayInit timer has fired; the timer is
        // cancelled and setup runs now, so the widget fields below are set.
        if (m_headbg == null)
        {
            TimerUtil.RemoveTimeOut(m_timeindex);
            DelayInit();
        }
        // Example: a boss gets a 370x38 bar background and a 340x15 bar; any other target gets
        // 200x17 and 196x15.
        m_headbg.spriteName = curRole == TargetDefine.Boss ? boss_headBg_Spr : unBoss_headBg_Spr;
        m_Bloodbg.spriteName = curRole == TargetDefine.Boss ? boss_bloodBg_Spr : unBoss_bloodBg_Spr;
        m_Bloodbg.width = curRole == TargetDefine.Boss ?  (int)boss_bloodBg_Vec.x : (int)unBoss_bloodBg_Vec.x;
        m_Bloodbg.height = curRole == TargetDefine.Boss ? (int)boss_bloodBg_Vec.y : (int)unBoss_bloodBg_Vec.y;

        m_bloodChange.spriteName = curRole == TargetDefine.Boss ? boss_blood_Spr : unBoss_blood_Spr;
        m_bloodChange.width = curRole == TargetDefine.Boss ? (int)boss_blood_Vec.x : (int)unBoss_blood_Vec.x;
        m_bloodChange.height = curRole == TargetDefine.Boss ? (int)boss_blood_Vec.y : (int)unBoss_blood_Vec.y;
 
        m_bloodChangeBG.width = curRole == TargetDefine.Boss ? (int)boss_blood_Vec.x : (int)unBoss_blood_Vec.x;
        m_bloodChangeBG.height = curRole == TargetDefine.Boss ? (int)boss_blood_Vec.y : (int)unBoss_blood_Vec.y;
        // The stacked-bar background and the effect sprite start visible only for bosses; SetBlood
        // can switch them again according to the bar count.
        m_bloodChangeBG.gameObject.SetActive(curRole == TargetDefine.Boss);

        m_bloodEffectSprite.width = curRole == TargetDefine.Boss ? (int)boss_blood_Vec.x : (int)unBoss_blood_Vec.x;
        m_bloodEffectSprite.height = curRole == TargetDefine.Boss ? (int)boss_blood_Vec.y : (int)unBoss_blood_Vec.y;
        m_bloodEffectSprite.gameObject.SetActive(curRole == TargetDefine.Boss);

        // The same two names as boss_blood_Spr and unBoss_blood_Spr.
        m_blood_SprName = curRole == TargetDefine.Boss ? ("HP_Boss_1") : "HP_Monster_1";
    }


    private void SceneChanged(int mapid)
    {
        // The panel hides only when the entered scene is still in one of the two loading states.
        if((GameSceneManager.curScene.GetCurrentState() is SceneLoadingState) ||
            (GameSceneManager.curScene.GetCurrentState() is SameResSceneLoadingState))
        {
            SetHeadActive(false);
        }
    }

    private void OnChangeMap(Database.Cfgmapsetting map)
    {
        // Map changes before load or after close are ignored, because SetHeadActive moves the
        // transform.
        if (!hasLoaded || hasClosed)
        {
            return;
        }

        SetHeadActive(false);
    }

    private void OnAttributeChangeInt(Character character, RolebaseAttribute type, int value, bool relativeValue) {
        // Level changes update the label at once; DamageHp only sets the flash flag, which takes
        // effect at the next HpPerecnt change; HpPerecnt redraws the bar with its effect.
        if (m_character != null && m_character == character) {
            switch (type) {
                case RolebaseAttribute.Level:
                    m_level.text = value.ToString();
                    break;
                case RolebaseAttribute.DamageHp:
                    m_isDamage = true;
                    break;
                case RolebaseAttribute.HpPerecnt:
                    ChangeBlood(value, relativeValue);  
                    break;
            }         
        }
    }

    private void OnAttributeChangeStr(Character character, RolebaseAttribute type, string value)
    {
        // Only name changes of the current target are shown; other string attributes are ignored.
        if (m_character != null && m_character == character)
        {
            switch (type)
            {
                case RolebaseAttribute.Name:
                    m_name.text = value;
                    break;
                default:
                    break;
            }
        }
    }

    private void OnRoleDead(Character character, Character.DeadInfo deadMsg)
    {
        // Hides the panel when the shown target dies.
        if (character != null && character == m_character)
            SetHeadActive(false);
    }

    private void OnDisapear(ulong code)
    {       
        // Hides by entity code; the zero check keeps the panel from matching before any target has
        // been set.
        if (m_code != 0 && code == m_code)
            SetHeadActive(false);
    }

    /// <summary>
    /// Showing and hiding only move the transform; hiding also closes the role info window that a
    /// portrait click may have opened.
    /// </summary>
    private void SetHeadActive(bool active)
    {
        var ws = WorldState.activeScene;
        if (active)
        {
            transform.localPosition = originPosition;
        }
        else
        {
            transform.localPosition = offsetPosition;
            RoleLookInfo rolesingle = Game.GlobalUI.sharedInstance.TryGet<RoleLookInfo>(Game.GlobalUI.GroupId.Default, 0);
            if (rolesingle != null)
                rolesingle.Close();
        }
    }

    /// <summary>
    /// Fills name, level, health and head icon; red-named targets get a red label, and the health
    /// bar is set without its effect so that switching targets does not animate.
    /// </summary>
    void SetHeadMes(string name, int level, int hpPerecent, TargetDefine role,Character character) {
        m_name.text = name;
        if (PelnoTra.CombatUtil.IsRedName(character))
        {
           m_name.color = Color.red;
        }else
        {
            m_name.color = Color.white;
        }
        m_level.text = Convert.ToString(level);  
        ChangeBlood(hpPerecent, false, false);
        UIResourPath.SetTragetHead(role, m_headsprite, character);

        if (role == TargetDefine.Boss)
        {
            SetBossShow(true, ms_target_boss);
        }
        else
        {
            SetBossShow(false, ms_target_boss);
        }
        // Reads RoleID from the target's props and retries the portrait; it only changes anything
        // when that id equals m_roleId.
        OnPicDownloadHandler(character.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID));
    }

    int m_timeindex;
    int timeSetIndex;

    /// <summary>
    /// Turns a percentage into a fraction and, for stacked monsters, splits it into a bar count and
    /// the fill of the top bar.
    /// </summary>
    private void ChangeBlood(float hpPerecent, bool relativeValue, bool playEffect = true)
    {
        float value = Mathf.Clamp(hpPerecent / 100.0f, -1.0f, 1.0f);
        if (relativeValue)
            m_bloodValue = value;
        else
            m_bloodValue = value;
        float curBlood = m_bloodValue;
        int count = 1;
        float bonu = 0.0f;
        // Example: m_bloodCount 5 and 37% give bonu 1.85, count 1, fill 0.85 and then count 2;
        // when bonu is exactly 2, the top bar is full with count 2; 0% gives count 0 plus one, so
        // count 1 with fill 0. Without stacking, count is 1 and the fill is the fraction.
        if (m_bloodCount > 0)
        {
            bonu = curBlood * m_bloodCount;
            count = (int)bonu;
            if(bonu == count && bonu > 0f)
            {
                curBlood = 1f;
            }
            else
            {
                curBlood = bonu - count;
                count += 1;
            }
        }

        SetBlood(count);
        m_bloodChangeBar.value = curBlood;
        m_bloodEffect.SetCurValueEffect(curBlood, playEffect);

        // Damage flash: the bar drops to half alpha and goes back to full after 0.2 s; the timer
        // index is kept so OnPreDestroy can cancel it.
        if (m_isDamage)
        {
            m_isDamage = false;
            m_bloodChange.alpha = 0.5f;
            timeSetIndex = TimerUtil.SetTimeOut(0.2f, () =>
            {
                // Unity's overloaded equality treats a destroyed component as null, so the
                // callback stops if the panel is already gone.
                if (this == null)
                {
                    return;
                }
                m_bloodChange.alpha = 1f;
            });
        }
    }

    /// <summary>
    /// With one bar or fewer, the single-bar sprite is used and the number and background bar are
    /// hidden; otherwise the top bar colour is bloodColor[(count-1) % length] and the background
    /// shows the colour one step lower.
    /// </summary>
    private void SetBlood(int count)
    {
        if(count <= 1)
        {
            m_bloodChangeBG.gameObject.SetActive(false);

            // The effect sprite is hidden only when the monster is configured with exactly one
            // bar.
            if(m_bloodCount == 1)
            {
                m_bloodEffectSprite.gameObject.SetActive(false);
            }
            
            // The effect sprite takes half of the bar's RGB values, which draws it as a darker
            // copy.
            m_bloodEffectSprite.color = new Color(m_bloodChange.color.r / 2.0f, m_bloodChange.color.g / 2.0f, m_bloodChange.color.b / 2.0f);
  
            m_bloodEffectSprite.spriteName = m_blood_SprName;
            m_bloodChange.spriteName = m_blood_SprName;
            m_bloodNum.gameObject.SetActive(false);
            return;
        }

        // Example with three colours: count 5 gives index 1, so the top bar is bloodColor[1] and
        // the background bloodColor[0]; count 4 gives index 0, so the background wraps round to
        // bloodColor[2].
        int index = ((count-1) % bloodColor.Length);
        m_bloodEffectSprite.gameObject.SetActive(true);
        m_bloodChangeBG.gameObject.SetActive(true);
        m_bloodNum.gameObject.SetActive(true);
       
        m_bloodChange.spriteName = string.Format("HP_Boss_{0}", bloodColor[index]);
        m_bloodEffectSprite.spriteName = string.Format("HP_Boss_{0}", bloodColor[index]);
        m_bloodEffectSprite.color = new Color(m_bloodChange.color.r / 2.0f, m_bloodChange.color.g / 2.0f, m_bloodChange.color.b / 2.0f);
        m_bloodNum.SetStrContent(count.ToString(), Color.white, (char)22);
        index--;

        if (index < 0)
        {
            m_bloodChangeBG.spriteName = count >= bloodColor.Length ? string.Format("HP_Boss_{0}", bloodColor[bloodColor.Length - 1]) : string.Format("HP_Boss_{0}", "-1");
        }
        else
        {
            m_bloodChangeBG.spriteName = string.Format("HP_Boss_{0}", bloodColor[index]);
        }
    }

    //********************************Buff Begin********************************
    void OnAddBuff(Character owner, ulong uid, int id, float during, bool isRotate)
    {
        // Only buffs on the current target are shown; times come from the target's buff cache, not
        // from the during argument.
        if (m_character != null && owner == m_character)
        {
            Buff buff = m_character.buffCache.FindBuffByID(id);
            AddBuff(uid, id, (float)buff.m_remainTime, (float)buff.m_runTime, isRotate);
        }
    }

    void OnDeleteBuff(Character owner, ulong uid)
    {
        // Removes the first node with this uid and rebuilds the rows; events for other characters
        // fall through to the empty label refresh.
        if (m_character != null && owner == m_character)
        {
            for (int i = 0; i < m_userInfoAry.Count; i++)
            {
                var node = m_userInfoAry[i];
                if (node != null && node.m_uid == uid)
                {
                    m_userInfoAry.Remove(node);
                    UpdateIconPos();
                    return;
                }
            }
        }
        updatebufLabel();
    }

    void OnUpdateBuff(Character owner, ulong uid, int id, float during, bool isRotate)
    {
        // The old node for this uid is removed and a fresh one is appended, so an updated buff
        // moves to the end of the list.
        if (m_character != null && owner == m_character)
        {
           
            for (int i = 0; i < m_userInfoAry.Count; i++)
            {
                var node = m_userInfoAry[i];
                if (node != null && node.m_uid == uid)
                {
                    m_userInfoAry.Remove(node);
                    break;
                }
            }

            Buff buff = m_character.buffCache.FindBuffByID(id);
            AddBuff(uid, id, (float)buff.m_remainTime, (float)buff.m_runTime, isRotate);

        	
        }
    }

    void UpdateBuff()
    {
        // Nodes are matched by buff id, not uid; a node whose buff is no longer cached keeps its
        // last times.
        if (m_character != null)
        {
            for (int i = 0; i < m_userInfoAry.Count;i++)
            {
                var node = m_userInfoAry[i];
                Buff buff = m_character.buffCache.FindBuffByID(node.m_id);
                if (buff != null && node != null)
                {
                    node.m_remainTime = buff.m_remainTime;
                    node.m_runTime = buff.m_runTime;
                }
            }

        }
    }


    void updatebufLabel()
    {
    }

    /// <summary>
    /// Buffs on display in insertion order; every buff handler edits this list and UpdateIconPos
    /// rebuilds all icons from it.
    /// </summary>
    private List<BuffIconNode> m_userInfoAry = new List<BuffIconNode>();
    /// <summary>
    /// Buffs without a config, with isdisplay 0 or with a non-positive id are dropped; runtime and
    /// isRotate are not stored on the node.
    /// </summary>
    void AddBuff(ulong uid, int id, float during, float runtime, bool isRotate = true)
    {
        Database.Cfgbuff buff = Database.Cfgbuff.Get(id);
        if (buff == null)
        {
            return;
        }

        if (buff.isdisplay == 0)
        {
            return;
        }

        if (id > 0)
        {
            BuffIconNode node = new BuffIconNode();
            node.m_uid = uid;
            node.m_id = id;          
            node.m_remainTime = during;
            m_userInfoAry.Add(node);
            UpdateIconPos();
        }
        updatebufLabel();
    }

    /// <summary>
    /// Throws away all detail rows and builds them again from m_userInfoAry, then updates the six
    /// grid slots and the panel size.
    /// </summary>
    private void UpdateIconPos()
    {
        if(m_buffList != null)
        {
            for (int i = 0; i < m_buffList.Count; i++)
            {
                UnityEngine.Object.Destroy(m_buffList[i]);
            }
        }
      
        m_buffList.Clear();
        bufnumList.Clear();
        updatebufLabel();

        for (int i = 0; i < m_userInfoAry.Count; i++)
        {
            var node = m_userInfoAry[i];
            if (node != null && node.m_id > 0)
                bufnumList.Add(node);
        }

        for (int i = 0; i < bufnumList.Count; i++)
        {
            BuffIconNode node = bufnumList[i];
            Database.Cfgbuff buff = Database.Cfgbuff.Get(node.m_id);
            //实例化BufNum
            Transform tran = NGUITools.AddChild(m_buffPanel.gameObject, m_buff.gameObject).transform;
            tran.gameObject.SetActive(true);
            // Rows stack upward from the last entry: with three buffs, rows 0, 1 and 2 go to y
            // -172, -86 and 0, so the newest sits at the top.
            tran.localPosition = new Vector3(0, -((bufnumList.Count>0? bufnumList.Count -i-1 :0) * buffheight), 0);

            m_buffList.Add(tran.gameObject);
            var buffFront = tran.FindChild("bufficon/buffFront").GetComponent<UISprite>();
            var buffIcon = tran.FindChild("bufficon/buffIcon").GetComponent<UISprite>();

            UIResourPath.SetAllIcon(ResourceType.Skill, buffIcon, buff.BuffICON.ToString());
            UIResourPath.SetAllIcon(ResourceType.Skill, buffFront, buff.BuffICON.ToString());
            //计算阴影填充
            Buff NowBuff = m_character.buffCache.FindBuffByID(node.m_id);
            if(NowBuff == null)
            {
                // The error and the skipped fill leave the row already added to m_buffList, so
                // indices stay aligned with bufnumList.
                UnityEngine.Debug.LogError(node.m_id + ":" + buff.BuffName);
                continue;
            }
            // Full duration is the base plus per-level growth in seconds; example: BuffDuration
            // [10000, 2000] at level 3 gives 14 s, so 7000 ms remaining passes 7 s and a start
            // fraction of 0.5 to the tween.
            double TotalTime = (buff.BuffDuration[0] + (double)buff.BuffDuration[1] * (NowBuff.m_level - 1)) / 1000.0;
            float fRemainTime = (float)(node.m_remainTime / 1000.0);
            if (node.m_remainTime > 0)
            {
                TweenSpriteFillAmount.Begin(buffIcon, fRemainTime, (float)(fRemainTime / TotalTime), 0);
            }
            else
                TweenSpriteFillAmount.Begin(buffIcon, fRemainTime, 1, 1);
            

            var buffName = tran.FindChild("name").GetComponent<UILabel>();
            buffName.text = buff.BuffName;
            var buffTime = tran.FindChild("time").GetComponent<UILabel>();
            var buffDesc = tran.FindChild("describe").GetComponent<UILabel>();
            buffDesc.text = buff.BuffDescribe.ToString();
            // BuffType 0 colours name and time green; any other type colours them red.
            if (buff.BuffType == 0)
            {
                buffName.color = Color.green;
                buffTime.color = Color.green;
            }
            else
            {
                 buffName.color = Color.red;
                 buffTime.color = Color.red;
            }   
        }

        //buffGrid背景图
        for (int i = 0; i < 6; i++)
        {
            Transform aaa = m_buffGrid.transform.FindChild(i + "");
            if (bufnumList != null && bufnumList.Count >= i + 1)
            {
                BuffIconNode node = bufnumList[i];
                Database.Cfgbuff buff = Database.Cfgbuff.Get(node.m_id);
                aaa.localScale = Vector3.one;
                UISprite icon = aaa.FindChild("Icon").GetComponent<UISprite>();
                UISprite bg = aaa.FindChild("BG").GetComponent<UISprite>();

                UIResourPath.SetAllIcon(ResourceType.Skill, bg, buff.BuffICON.ToString());
                UIResourPath.SetAllIcon(ResourceType.Skill, icon, buff.BuffICON.ToString());
                Buff NowBuff = m_character.buffCache.FindBuffByID(node.m_id);
                if (NowBuff == null)
                    continue;
                double TotalTime = (buff.BuffDuration[0] + (double)buff.BuffDuration[1] * (NowBuff.m_level - 1)) / 1000.0;
                float fRemainTime = (float)(node.m_remainTime / 1000.0);
                if (node.m_remainTime > 0)
                {
                    TweenSpriteFillAmount.Begin(icon, fRemainTime, (float)(fRemainTime / TotalTime), 0);
                }
                else
                    TweenSpriteFillAmount.Begin(icon, fRemainTime, 1, 1);
            }
            else
                aaa.localScale = Vector3.zero;
        }

        //buff背景大小  
        if(bufnumList.Count <= 4)
        {
            var panel = m_buffPanel.GetComponent<UIPanel>();
            if (panel != null)
            {
                panel.SetRect(0, -((bufnumList.Count > 0 ? bufnumList.Count - 1 : 0) * buffheight / 2), 360, bufnumList.Count * buffheight);
                m_buffBg.height = 20 + bufnumList.Count * (int)(buffheight);
            }
        }
        // With no buffs left, an open detail panel is closed.
        if ((bufnumList == null) || bufnumList.Count == 0)
        {
            CloseBufShowPanel();            
        }
    }

    /// <summary>
    /// Clears the old target's buffs, then seeds at most the last four cached buffs, walking
    /// backward: with six cached, indices 5 down to 2 are added in that order.
    /// </summary>
    private void InitBuffIcon(Character entity)
    {
        m_userInfoAry.Clear();
        UpdateIconPos();
        if (entity == null || entity.buffCache == null)
            return;
        List<Buff> buffAry = entity.buffCache.BuffAry;
        float time = Time.time;
        for (int i = buffAry.Count - 1, j = Math.Max(0, buffAry.Count - 4); i >= j; i--)
        {
            Buff buff = buffAry[i];
            if (buff.m_id > 0)
                AddBuff(buff.m_uid, buff.m_id, (float)buff.m_remainTime, (float)buff.m_runTime, buff.m_durationDisplay);
        }
    }
    //********************************Buff End********************************

    protected override void OnPreDestroy()
    {
        // Cancels a pending damage flash restore before the base teardown.
        TimerUtil.RemoveTimeOut(timeSetIndex);
        base.OnPreDestroy();
    }

    private void InitBossShow()
    {
        // The boss backdrop is optional; without a BG_Boss child, SetBossShow does nothing.
        if (m_offset != null)
        {
            Transform tmp = m_offset.FindChild("BG_Boss");
            if (tmp != null)
            {
                m_bossShow = tmp.GetComponent<UITexture>();
                SetBossShow(false);
            }
        }
    }

    /// <summary>
    /// Switches the backdrop on or off at once and starts loading the texture on every call; the
    /// loaded texture is recorded in m_dynaUsedTextures, or unloaded when the widget is gone.
    /// </summary>
    private void SetBossShow(bool setShow = false, string picName = null)
    {
        if (m_bossShow != null)
        {
            m_bossShow.enabled = setShow;
            string tmp_path = "Textures/UI/BossHeadUI";
            TextureLoader.AsyncLoadTexture(tmp_path, (retObject) => {
                Texture2D t2d = retObject as Texture2D;
                if (m_bossShow != null && t2d != null)
                {
                    m_bossShow.mainTexture = t2d;
                    m_dynaUsedTextures.Add(t2d);
                }
                else
                {
                    TextureLoader.UnloadTexture(ref t2d);
                }
            });
        }
    }
}
