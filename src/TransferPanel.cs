/*
 * Presents the player's next-stage careers on a rotating wheel, with each one's requirements, stat
 * bars, skills and a 3D preview model, and asks the server for a career change after a
 * confirmation dialog. OnUIResLoaded builds both wheels and takes over the scene camera and the 3D
 * UI camera. OnPreDestroy and ResetSceneAnd3DCamera hand them back, and m_cameraHasSet records
 * which side holds them. Input handlers only rotate transforms or set flags, and OnUpdate turns
 * those flags into work each frame: snapping the career wheel, applying a pending career change
 * through SetCareeInfo, and refilling skill slots as the skill wheel turns.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Database;
using Common;
using PelnoTra;
using Locale;
using Network;
using Network.Messages;
using UniScene;

public class TransferPanel : UIScene
{
    /// <summary>
    /// An existing instance is reactivated instead of loading the prefab a second time; only when
    /// none is found is the scene opened from its resource path.
    /// </summary>
    public static TransferPanel Open()
    {
        TransferPanel scene = UIManager.Instance.FindUISceneByType<TransferPanel>();

        if (scene != null)
        {
            scene.gameObject.SetActive(true);
        }
        else
        {
            scene = UIManager.Instance.OpenScene<TransferPanel>("UI/Panel/TransferPanel/TransferPanel");
        }
        return scene;
    }

    /// <summary>
    /// Has no effect when no instance exists, so repeated calls are harmless.
    /// </summary>
    public static void Close()
    {
        TransferPanel scene = UIManager.Instance.FindUISceneByType<TransferPanel>();
        if (scene != null)
        {
            UIManager.Instance.CloseScene(scene);
        }
    }

    #region override
    public override UISceneType sceneType
    {
        get { return UISceneType.ExclusiveScene; }
    }

    protected override void OnUIResLoaded()
    {
        // The forced mask hiding and the 3D camera opened here are undone in OnPreDestroy.
        UIMask.forceHide = true;
        UIManager.Instance.OpenCamera(CameraType.CT_3D);
        base.OnUIResLoaded();

        int curCareer = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
        List<int> nextPreCareerIds = Cfgplayer_desc.GetNextStageCareers(curCareer);
        // With no next stage the panel closes at once, and the early return keeps the node lookups
        // below from running on a closing scene.
        if (nextPreCareerIds == null || nextPreCareerIds.Count == 0)
        {
            //提示已经最高阶
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, "已经最高阶了，敬请期待下一职阶开放", null);
            Close();
            return;
        }
        // Each candidate's transfer music is prepared ahead of time, because LoadModle plays it as
        // soon as that career's model is built.
        nextPreCareerIds.ForEach(id =>
        {
            Cfgplayer_desc data = Cfgplayer_desc.Get(id);
            SoundSystem.Instance.PrepareSound(data.transfer_music, false);
        });

        // Trans is the selection page and Succeed the result page; only ShowSucceed swaps them.
        m_Transfer = rootTransform.Find("Trans");
        m_succeed = rootTransform.Find("Succeed");
        m_Transfer.gameObject.SetActive(true);
        m_succeed.gameObject.SetActive(false);

        m_modelParent = rootTransform.Find("Model").gameObject;
        m_careerDesc = m_Transfer.Find("CareerDesc");
        m_showSkill = m_Transfer.Find("ShowSkill");
        m_skillDesc = m_Transfer.Find("ShowSkill/SkillDesc");
        m_pageState = PageState.ShowCareerInfo;
        m_careerDesc.gameObject.SetActive(true);
        m_showSkill.gameObject.SetActive(false);

        m_curShowSkillVFXIDs = new List<uint>();
        // When hasHide is true the camera is not taken here; m_cameraHasSet stays false, so
        // OnRemoveFormList takes it later.
        if (hasHide == false)
        {
            InitCameraSet(Cfgplayer_desc.CalculateFirstCareer(curCareer));
        }
        // Order matters: InitCareerTurnTable sets m_curSelectCareerID, which SetCareeInfo reads,
        // and InitEvent needs both m_careerList and m_skillList to exist.
        InitCareerTurnTable(nextPreCareerIds);
        InitSkillTurntable();
        // Clears the m_careerChanged flag that InitCareerTurnTable raised, so OnUpdate does not
        // refresh the same career again on the first frame.
        SetCareeInfo();
        InitEvent();

        // The HUD stays shut down while the panel is loaded; OnPreDestroy passes false to restore
        // it.
        Singleton<HUDSys.HUDManager>.Instance.ShutDown(true);
    }

    public override void OnInsertToList()
    {
        base.OnInsertToList();
        // While this panel holds the cameras, they are returned to the scene and the 3D UI camera
        // is restored.
        if (m_cameraHasSet)
        {
            ResetSceneAnd3DCamera();
        }
    }

    public override void OnRemoveFormList()
    {
        base.OnRemoveFormList();
        // Takes the cameras back only if they are not already held, then rebuilds the preview
        // model for the selected career.
        if (m_cameraHasSet == false)
        {
            int curCareer = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
            InitCameraSet(Cfgplayer_desc.CalculateFirstCareer(curCareer));
            Cfgplayer_desc data = Cfgplayer_desc.Get(m_curSelectCareerID);
            StartCoroutine(LoadModle(data));
        }
    }

    #endregion

#region 职业切换
    /// <summary>
    /// Clones the hidden Career template once per career id onto a circle around the list's origin,
    /// spacing entries m_angel degrees apart, and selects the first entry.
    /// </summary>
    void InitCareerTurnTable(List<int> careerIDs)
    {
        Transform careerTable = m_Transfer.Find("CareerTurntable/offset");
        m_careerList = careerTable.Find("CareerList");
        _LoadTexture(careerTable.Find("BG").GetComponent<UITexture>(), "Textures/UI/Base_Bg_44");
        Transform rune = m_careerList.Find("Rune");
        _LoadTexture(rune.GetComponent<UITexture>(), "Textures/UI/Base_Bg_45");
        m_careerToggleClone = m_careerList.Find("Career");
        // The template's distance from the list origin becomes the circle radius that every entry
        // is placed at and later restored to.
        m_normalDistance = m_careerToggleClone.localPosition.magnitude;
        m_careers = new List<Transform>();
        Vector3 defaulDir = new Vector3(1, 0, 0) * m_normalDistance;
        for (int i = 0; i < careerIDs.Count; ++i)
        {
            GameObject careerGo = GameObject.Instantiate(m_careerToggleClone.gameObject);
            careerGo.SetActive(true);
            careerGo.transform.name = careerIDs[i].ToString();
            // Entry i sits at m_angel * i degrees from the +x axis; with -36, entry 2 is at -72°.
            Quaternion q = Quaternion.Euler(0, 0, m_angel * i);
            Matrix4x4 _mat = Matrix4x4.TRS(Vector3.zero, q, Vector3.one);
            careerGo.transform.parent = m_careerList;
            careerGo.transform.Reset();
            careerGo.transform.localPosition = _mat.MultiplyPoint(defaulDir);

            UISprite icon = careerGo.transform.Find("Icon").GetComponent<UISprite>();
            icon.spriteName = PlayerCareer.GetCareerIcon(careerIDs[i], true);

            UIEventListener lisener = UIEventListener.Get(careerGo);
            // onClick replaces any earlier handler, while drag and press are added, so dragging
            // that starts on an entry turns the wheel like dragging the list itself.
            lisener.onClick = OnClick_ChangeCareer;
            lisener.onDrag += OnDragCareerTurntable;
            lisener.onPress += OnCareerTurntablePress;
            m_careers.Add(careerGo.transform);
        }
        // For example, three careers give 108°.
        m_maxAngle = Mathf.Abs(m_angel * m_careers.Count);
        // The list rests rotated by m_careerTableOffsetAngle_Z, and CalculatePosition snaps to
        // this offset plus whole entry steps.
        m_careerList.Rotate(0, 0, m_careerTableOffsetAngle_Z);
        m_careers[0].localPosition = m_careers[0].localPosition.normalized * m_careers[0].localPosition.magnitude;
        m_careers[0].localScale = Vector3.one;
        // The entry's name holds its career id; it is parsed back here and in CalculatePosition.
        m_curSelectCareerID = int.Parse(m_careers[0].name);
        m_careerChanged = true;
    }
#endregion

#region 技能列表
    /// <summary>
    /// Turns the single Skill node into a ring of nine slots that SetSkillInfo and UpdateSkillData
    /// fill with skill icons.
    /// </summary>
    void InitSkillTurntable()
    {
        _LoadTexture(m_Transfer.Find("ShowSkill/SkillTurntable/BG").GetComponent<UITexture>(), "Textures/UI/Base_Bg_46");
        m_skillList = m_Transfer.Find("ShowSkill/SkillTurntable/SkillList");
        _LoadTexture(m_skillList.GetComponent<UITexture>(), "Textures/UI/Transfer_skill_turntable_1");
        GameObject mainSkillGo = m_skillList.Find("Skill").gameObject;
        // The original node becomes slot 0 of the ring.
        mainSkillGo.transform.name = "0";
        m_skills = new List<Transform>();
        m_skills.Add(mainSkillGo.transform);
        Vector3 mainTurnPos = mainSkillGo.transform.localPosition;
        Vector3 defaulDir = new Vector3(-1, 0, 0) * mainTurnPos.magnitude;
        // Slots 1 to 8 are placed 40° apart around the origin, so with slot 0 they cover the full
        // 360°.
        for (int i = 1; i < 9; ++i)
        {
            GameObject skillGo = GameObject.Instantiate(mainSkillGo);
            skillGo.transform.parent = m_skillList;
            skillGo.transform.Reset();
            Matrix4x4 _mat = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0, 0, 40 * i), Vector3.one);
            skillGo.transform.localPosition = _mat.MultiplyPoint(mainTurnPos);
            // Zero world rotation keeps each icon upright despite its rotated position.
            skillGo.transform.eulerAngles = Vector3.zero;

            m_skills.Add(skillGo.transform);
        }
    }
#endregion

    void InitEvent()
    {
        // Handlers are added with +=, so this must run once per load or clicks would fire
        // repeatedly.
        UIEventListener.Get(m_Transfer.Find("TopLeft/Back").gameObject).onClick += OnClick_Back;
        UIEventListener listener = UIEventListener.Get(m_careerList.gameObject);
        listener.onDrag += OnDragCareerTurntable;
        listener.onPress += OnCareerTurntablePress;

        listener = UIEventListener.Get(m_skillList.gameObject);
        listener.onDrag += OnDragSkillTurntable;
        listener.onPress += OnSkillTurntablePress;

        UIEventListener.Get(m_careerDesc.Find("Right/ShowSkill").gameObject).onClick += OnClick_ShowSkillInfo;
        UIEventListener.Get(m_careerDesc.Find("Right/Transfer").gameObject).onClick += OnClick_Transfer;
        // The career page and the skill page each have a Transfer button, and both lead to the
        // same handler.
        UIEventListener.Get(m_skillDesc.Find("Transfer").gameObject).onClick += OnClick_Transfer;
    }

    /// <summary>
    /// Searches the wheel's children linearly for the one named with the career id; other children
    /// such as the template and Rune never match a numeric id, and null is returned if none does.
    /// </summary>
    UIToggle GetCareerToggle(int career)
    {
        string id = career.ToString();
        Transform trans = null;
        for (int i = 0; i < m_careerList.childCount; ++i)
        {
            trans = m_careerList.GetChild(i);
            if (trans.name.Equals(id))
            {
                return trans.GetComponent<UIToggle>();
            }
        }
        return null;
    }

    /// <summary>
    /// Refreshes everything that depends on m_curSelectCareerID: the toggle, the page m_pageState
    /// shows, the speech channel and the preview model.
    /// </summary>
    void SetCareeInfo()
    {
        m_careerChanged = false;
        UIToggle ut = GetCareerToggle(m_curSelectCareerID);
        if (ut != null)
        {
            ut.SetValue(true);
        }

        Cfgplayer_desc data = Cfgplayer_desc.Get(m_curSelectCareerID);
        if (m_pageState == PageState.ShowCareerInfo)
        {
            SetDescInfo(data);
        }
        else if (m_pageState == PageState.ShowSkillInfo)
        {
            SetSkillInfo(data);
        }
        // A -1 id means no speech is playing; the old channel is stopped before LoadModle starts
        // the new career's one.
        if (m_soundId != -1)
        {
            SoundSystem.Instance.StopChannel(m_soundId);
            m_soundId = -1;
        }
        StartCoroutine(LoadModle(data));
    }

    void SetDescInfo(Cfgplayer_desc pData)
    {
        // NGUI colour tags: met conditions are green, unmet ones red, and [-] closes the colour.
        string greenColor = "[6bca4e]";
        string redColor = "[db543b]";
        UILabel label = m_careerDesc.Find("Bottom/CareerName").GetComponent<UILabel>();
        label.text = pData.name;
        int curRace = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Race);
        label = m_careerDesc.Find("Right/DescBG/Desc").GetComponent<UILabel>();
        label.text = pData.GetCareerDesc(curRace);
        label = m_careerDesc.Find("Right/Title/Text").GetComponent<UILabel>();
        label.text = TextManager.Instance.GetWeaponTextByType(pData.weapon);
        Transform condition = m_careerDesc.Find("Right/Condition/List");
        string conditionText = string.Empty;
        int curlevel = LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level);
        // For example, level_limit 40 at level 35 gives "[db543b]40[-]".
        string level = pData.level_limit <= curlevel ? greenColor : redColor;
        level += pData.level_limit + "[-]";
        // Power and Task rows start hidden and are shown again only when their condition applies.
        condition.Find("Power").gameObject.SetActive(false);
        condition.Find("Task").gameObject.SetActive(false);
        ulong curPower = LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_PlayerForce);
        string power = (ulong)pData.zhanli_limit <= curPower ? greenColor : redColor;
        power += pData.zhanli_limit + "[-]";
        conditionText = string.Format(TextManager.GetText_S(TextDef.transfer_limit), level, power);
        // The localised template is split on an ASCII or full-width comma; part 0 becomes the
        // level row and part 1 the power row, so the text needs a comma whenever zhanli_limit is
        // above zero.
        string[] conditionTexts = conditionText.Split(',', '，');
        condition.Find("Level").GetComponent<UILabel>().text = conditionTexts[0];
        if (pData.zhanli_limit > 0)
        {
            condition.Find("Power").gameObject.SetActive(true);
            condition.Find("Power").GetComponent<UILabel>().text = conditionTexts[1];
        }
        if (pData.task_need > 0)
        {
            Cfgtask task = Cfgtask.Get(pData.task_need);
            if (task != null)
            {
                // Only a Completed task counts as met and is shown green.
                string taskCon = (TaskManager.Instance.QueryTaskState(pData.task_need) == TaskSys.eTaskState.Completed ? greenColor : redColor) + task.name + "[-]";
                conditionText = string.Format(TextManager.GetText_S(TextDef.transfer_task_limit), taskCon);
                condition.Find("Task").gameObject.SetActive(true);
                condition.Find("Task").GetComponent<UILabel>().text = conditionText;
            }
        }
        // Repositions the rows after Power and Task were shown or hidden.
        UIGrid grid = condition.GetComponent<UIGrid>();
        if (grid != null)
        {
            grid.Reposition();
        }

        condition = m_careerDesc.Find("Right/Info");
        string template = "Item{0}/Progress";
        // Bar Item{i} shows show_para[i], so the node needs as many Item bars as the config has
        // values.
        for (int i = 0; i < pData.show_para.Length; ++i)
        {
            string barPath = string.Format(template, i);
            condition.Find(barPath).GetComponent<UIProgressBar>().value = pData.show_para[i];
        }

        // Both Transfer labels are set here, so the skill page names the right career even though
        // SetSkillInfo is called without data.
        label = m_careerDesc.Find("Right/Transfer/Text").GetComponent<UILabel>();
        label.text = TextManager.GetText_S(TextDef.transfer_To) + pData.name;

        label = m_skillDesc.Find("Transfer/Text").GetComponent<UILabel>();
        label.text = TextManager.GetText_S(TextDef.transfer_To) + pData.name;

        // Replays a fade from 0.1 to full opacity on each refresh.
        TweenAlpha tween = m_careerDesc.GetComponent<TweenAlpha>();
        tween.from = 0.1f;
        tween.to = 1f;
        tween.Play(true);
    }

    /// <summary>
    /// Coroutine that swaps the preview model for the given career, dressing it from the config's
    /// showEquips and the player's race, sex and hair, then plays the intro clip and the career's
    /// speech.
    /// </summary>
    IEnumerator LoadModle(Cfgplayer_desc pData)
    {
        if (m_showModel != null)
        {
            // Yields once before the old model is destroyed.
            yield return new WaitForSeconds(0f);
            m_showModel.Destroy();
        }
        m_showModel = null;

        RolePropertyComponent props = LPersistentData.props;
        int race = props.GetBaseProp<int>(RolebaseAttribute.Race);
        int career = pData.id;
        int type = props.GetBaseProp<int>(RolebaseAttribute.Sex);
        int hair = props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
        int weapon = 0;
        int body = 0;

        // Only weapon and breastplate entries are used; a later entry of the same type overrides
        // an earlier one, ids with no config are skipped, and a slot with no match stays 0.
        for (int i = 0; i < pData.showEquips.Length; ++i)
        {
            int id = pData.showEquips[i];
            Cfgequipment equip = Cfgequipment.GetFromDict(id);
            if (equip != null)
            {
                EquipmentDefine.EquipmentType equipType = (EquipmentDefine.EquipmentType)equip.Type;
                switch (equipType)
                {
                    case EquipmentDefine.EquipmentType.Weapon:
                        weapon = id;
                        break;
                    case EquipmentDefine.EquipmentType.Breastplate:
                        body = id;
                        break;
                    default:
                        break;
                }
            }
        }
        // The intro clip is the career id followed by "born", e.g. career 12 gives "12born".
        string animName = career.ToString() + PlayerInAnim;
        m_showModel = new PlayerSkinUI(race, type, career, hair, weapon, body, pData.WingLevel, LayerUtils.UIRole, animName);
        m_showModel.SetModelParent(m_modelParent, m_modelParent, new Vector3(0, 180, 0), 300);
        // Dragging stays off during the intro; OnUpdate turns it on when m_curAnimTime runs out.
        m_showModel.canDrag = false;
        m_animState = AnimState.In;
        m_curAnimTime = m_showModel.skin.GetClipLength(animName, SkinComponentsType.Count);
        // The channel id is kept so SetCareeInfo and OnPreDestroy can stop this speech.
        m_soundId = SoundSystem.Instance.PlaySpeech(pData.transfer_music);
    }

    /// <summary>
    /// Fills the skill wheel with the selected career's skills; pData is optional because the
    /// Transfer label only needs updating when the career changed.
    /// </summary>
    void SetSkillInfo(Cfgplayer_desc pData = null)
    {
        if (pData != null)
        {
            UILabel label = m_skillDesc.Find("Transfer/Text").GetComponent<UILabel>();
            label.text = TextManager.GetText_S(TextDef.transfer_To) + pData.name;
        }

        m_skillData = SkillPanelLogic.Instance.GetSkillProtoShowByCareer(m_curSelectCareerID);
        if (m_skillData == null)
        {
            // Without skill data for the career the whole panel closes, and the return skips the
            // slot setup.
            Close();
            return;
        }
        // The wheel is turned back to zero on each fill, so the slot indices below match their
        // on-screen positions.
        m_skillList.eulerAngles = new Vector3(0, 0, 0);
        // Only more than four skills make the wheel draggable.
        isSkillTableCanTurn = m_skillData.Count > 4;
        if (isSkillTableCanTurn == false)
        {
            // A fixed wheel is turned 20°, half the 40° slot spacing.
            m_skillList.Rotate(0, 0, 20);
        }
        int count = Mathf.Min(m_skillData.Count, m_skills.Count);
        for (int i = 0; i < count; ++i)
        {
            UISprite icon = m_skills[i].Find("Icon").GetComponent<UISprite>();
            UIResourPath.SetAllIcon(ResourceType.Skill, icon, m_skillData[i].m_skillIcon.ToString());
            UIEventListener lisener = UIEventListener.Get(m_skills[i].gameObject);
            m_skills[i].eulerAngles = Vector3.zero;
            lisener.onClick -= OnClick_PlaySkill;
            lisener.onClick += OnClick_PlaySkill;
            // parameter carries the data index that OnClick_PlaySkill reads; here it equals the
            // slot index.
            lisener.parameter = i;
        }
        // Slots a previous career filled beyond this one's skills are emptied again.
        for (int i = count; i < m_skills.Count; ++i)
        {
            m_skills[i].Find("Icon").GetComponent<UISprite>().spriteName = string.Empty;
            UIEventListener.Get(m_skills[i].gameObject).onClick -= OnClick_PlaySkill;
        }

        // The window starts with data and slots 0 to 4 aligned; UpdateSkillData moves both ends
        // together from here.
        if (isSkillTableCanTurn)
        {
            for (int i = 0; i < m_skills.Count; ++i)
            {
                if (i >= m_skillData.Count)
                {
                    break;
                }
                SetSkillIcon(i, i);
            }
            m_skillDataHeadIndex = 0;
            m_skillTableHeadIndex = 0;
            m_skillDataEndIndex = 4;
            m_skillTableEndIndex = 4;
        }
        m_curClickSkillIndex = 0;
        // On the skill page the first skill is selected and described at once.
        if (m_pageState == PageState.ShowSkillInfo)
        {
            m_skills[m_curClickSkillIndex].GetComponent<UIToggle>().SetValue(true);
            UpdateSkillInfo(m_skillData[m_curClickSkillIndex]);
        }
    }

    /// <summary>
    /// Shows skill dataIndex in slot tableIndex and makes that slot's click report dataIndex;
    /// removing the handler before adding it keeps one subscription per slot however often slots
    /// are reused.
    /// </summary>
    void SetSkillIcon(int tableIndex, int dataIndex)
    {
        UISprite icon = m_skills[tableIndex].Find("Icon").GetComponent<UISprite>();
        UIResourPath.SetAllIcon(ResourceType.Skill, icon, m_skillData[dataIndex].m_skillIcon);
        UIEventListener lisener = UIEventListener.Get(m_skills[tableIndex].gameObject);
        lisener.onClick -= OnClick_PlaySkill;
        lisener.onClick += OnClick_PlaySkill;
        lisener.parameter = dataIndex;
    }

    /// <summary>
    /// Points the panel's own camera at a fixed spot chosen by careerFirst while the scene's main
    /// camera is closed, and moves the 3D UI camera, saving its old position, rotation and scale
    /// for ResetSceneAnd3DCamera.
    /// </summary>
    void InitCameraSet(int careerFirst)
    {
        Scene scene = WorldState.activeScene;
        CameraControl cameraControl = CameraControl.Instance;
        m_cameraTrans = rootTransform.Find("OwnerCamera");
        Camera camera = m_cameraTrans.GetComponent<Camera>();
        // CopyFrom overwrites the culling mask too, so the panel camera's own mask is saved and
        // put back afterwards.
        LayerMask mask = camera.cullingMask;
        camera.CopyFrom(cameraControl.transMainCamera.GetComponent<Camera>());
        scene.CloseMainCanera();
        m_cameraTrans.Reset();
        // careerFirst indexes four-entry arrays, so it must be 0 to 3.
        m_cameraTrans.localPosition = cameraPos[careerFirst];
        m_cameraTrans.eulerAngles = cameraAngle[careerFirst];
        camera.cullingMask = mask;

        Transform cameraTrans3D = UIManager.Instance.Camera3D.transform;
        prePos = cameraTrans3D.localPosition;
        preRotation = cameraTrans3D.localEulerAngles;
        preScale = cameraTrans3D.localScale;
        UIManager.Instance.SetCameraPRS(CameraType.CT_3D, new Vector3(0, 512, -3000), new Vector3(10, 0, 0), Vector3.one);
        m_cameraHasSet = true;
    }

    /// <summary>
    /// Returns the scene's main camera and the saved 3D camera transform; the null checks let it
    /// run during teardown when the scene or manager may be gone.
    /// </summary>
    void ResetSceneAnd3DCamera()
    {
        Scene scene = WorldState.activeScene;
        if (scene != null)
        {
            scene.OpenMainCanera();
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.SetCameraPRS(CameraType.CT_3D, prePos, preRotation, preScale);
        }
        m_cameraHasSet = false;
    }

    /// <summary>
    /// Loads a texture asynchronously; by the time the callback runs the target widget may have
    /// been destroyed, in which case the texture is unloaded instead of assigned.
    /// </summary>
    void _LoadTexture(UITexture bgTexture, string path)
    {
        TextureLoader.AsyncLoadTexture(path, ((UnityEngine.Object retObject) =>
        {
            Texture2D tex = retObject as Texture2D;
            if (bgTexture != null && tex != null)
            {
                bgTexture.mainTexture = tex;
                // Textures in use are recorded in m_dynaUsedTextures.
                m_dynaUsedTextures.Add(tex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref tex);
            }
        }));
    }

#region 技能
    void UpdateSkillInfo(SkillProtoShow data)
    {
        UILabel info = m_skillDesc.Find("SkillName").GetComponent<UILabel>();
        info.text = data.m_skillName;
        info = m_skillDesc.Find("Type/Value").GetComponent<UILabel>();
        info.text = data.m_skillShortDesc;
        info = m_skillDesc.Find("Desc/Value").GetComponent<UILabel>();
        info.text = data.m_skillDesc;
    }
#endregion

    public override void OnUpdate()
    {
        // A non-negative m_curAnimTime is a running clip timer; the frame it reaches zero the
        // model returns to Idle facing 150°, and after that the else branch updates the model each
        // frame.
        if (m_curAnimTime >= 0)
        {
            m_curAnimTime -= Time.deltaTime;
            if (m_curAnimTime <= 0)
            {
                m_animState = AnimState.Idle;
                m_showModel.skin.root.localEulerAngles = new Vector3(0, 150, 0);
                m_showModel.canDrag = true;
            }
        }
        else if (m_showModel != null)
        {
            m_showModel.Update();
        }

        if (m_showModel != null)
        {
            m_showModel.UpdateSkinAnimEvent();
        }

        // A change raised by CalculatePosition later in this frame is applied on the next frame.
        if (m_careerChanged)
        {
            SetCareeInfo();
        }
        // The wheel is processed while held and after release, until CalculatePosition clears
        // isCareerReset.
        if (isCareerDrag || isCareerReset)
        {
            CalculatePosition();
        }

        // Skill slots are refilled only while the skill wheel is pressed.
        if (isSkillDrag)
        {
            UpdateSkillData();
            UpdateSkillIconAngle();
        }
    }

    /// <summary>
    /// Maps the career wheel's angle to an entry index, keeps an out-of-range wheel turning back 5°
    /// per frame after release, and snaps to the entry's resting angle, selecting it, once no drag
    /// is active.
    /// </summary>
    void CalculatePosition()
    {
        // localEulerAngles.z lies in 0 to 360; for example z = 70 gives index 1 and offset 34, and
        // the snap moves it to 16 + 36 = 52°.
        int index = (int)Mathf.Abs(m_careerList.localEulerAngles.z / m_angel);
        float offetZ = (int)(m_careerList.localEulerAngles.z % m_angel);
        // Past the last entry nothing happens while dragging; after release the wheel turns back
        // against the drag direction, e.g. with three careers at z = 130 it steps down until z is
        // under 108.
        if (index >= m_careers.Count)
        {
            if (isCareerReset == false)
            {
                return;
            }
            if (m_careerDragDir > 0)
            {
                m_careerList.Rotate(0, 0, -5);
            }
            else if (m_careerDragDir < 0)
            {
                m_careerList.Rotate(0, 0, 5);
            }
            return;
        }
        if (isCareerDrag == false)
        {
            // -m_angel * index + offset is 36 * index + 16, the same resting angle
            // OnClick_ChangeCareer uses.
            m_careerList.localEulerAngles = new Vector3(0, 0, -m_angel * index + m_careerTableOffsetAngle_Z);
            offetZ = (int)m_careerTableOffsetAngle_Z;
            isCareerReset = false;
            m_careerDragDir = 0;
        }
        if (offetZ <= m_careerTableOffsetAngle_Z)
        {
            m_careers[index].localScale = Vector3.one;
            m_careers[index].localPosition = m_careers[index].localPosition.normalized * m_normalDistance;
        }
        else if (offetZ <= 32)
        {
            m_careers[index].localScale = Vector3.one;
            m_careers[index].localPosition = m_careers[index].localPosition.normalized * m_normalDistance;
        }
        if (isCareerDrag == false)
        {
            for (int i = 0; i < m_careers.Count; ++i)
            {
                if (i == index)
                {
                    continue;
                }
                m_careers[i].localScale = Vector3.one;
                m_careers[i].localPosition = m_careers[i].localPosition.normalized * m_normalDistance;
            }
            // The entry's name holds its career id; a different id raises m_careerChanged for
            // OnUpdate.
            int tempCareer = int.Parse(m_careers[index].name);
            if (tempCareer != m_curSelectCareerID)
            {
                m_curSelectCareerID = tempCareer;
                m_careerChanged = true;
            }
        }
    }

    /// <summary>
    /// Turns the accumulated skill-wheel rotation in m_skillDragDir into steps of the visible
    /// window, moving the data and slot head/end indices together with wrap-around and filling the
    /// slot that enters view.
    /// </summary>
    void UpdateSkillData()
    {
        int curState = 0;
        int rotationIndex = 0;
        // Large drags are cut back by whole 40° steps: -100 becomes -20 and 95 becomes 15.
        if (m_skillDragDir < -20 * 3)
        {
            rotationIndex = -(int)((m_skillDragDir + 20) / 40);
            m_skillDragDir = ((m_skillDragDir + 20) % 40) - 20;
        }
        else if (m_skillDragDir > 20 + 20)
        {
            rotationIndex = (int)(m_skillDragDir / 40);
            m_skillDragDir = m_skillDragDir % 40;
        }

        // The remainder falls into three bands: below -20 is -1, -20 to 0 is 0, above 0 is 1.
        if (m_skillDragDir < -20)
        {
            curState = -1;
        }
        else if (m_skillDragDir <= 0f)
        {
            curState = 0;
        }
        else
        {
            curState = 1;
        }

        // Moving into a lower band steps forward; e.g. prestate 0 and m_skillDragDir -30 give
        // state -1 and one step, and staying at -1 adds prestate - curState = 0 more.
        if (curState < prestate || curState == -1)
        {
            rotationIndex += prestate - curState;
            for (int i = 0; i < rotationIndex; ++i)
            {
                ++m_skillDataHeadIndex;
                if (m_skillDataHeadIndex >= m_skillData.Count)
                {
                    m_skillDataHeadIndex = 0;
                }
                ++m_skillDataEndIndex;
                if (m_skillDataEndIndex >= m_skillData.Count)
                {
                    m_skillDataEndIndex = 0;
                }
                ++m_skillTableHeadIndex;
                if (m_skillTableHeadIndex >= m_skills.Count)
                {
                    m_skillTableHeadIndex = 0;
                }
                m_skillTableEndIndex++;
                if (m_skillTableEndIndex >= m_skills.Count)
                {
                    m_skillTableEndIndex = 0;
                }
                // With six skills the window 0..4 steps to data 5 in slot 5, then wraps to data 0
                // in slot 6.
                SetSkillIcon(m_skillTableEndIndex, m_skillDataEndIndex);
            }
        }
        else if (curState > prestate || curState == 1)
        {
            // Moving into a higher band steps backward and fills the slot at the new head.
            rotationIndex += curState - prestate;
            for (int i = 0; i < rotationIndex; ++i)
            {
                --m_skillDataHeadIndex;
                if (m_skillDataHeadIndex < 0)
                {
                    m_skillDataHeadIndex = m_skillData.Count - 1;
                }
                --m_skillDataEndIndex;
                if (m_skillDataEndIndex < 0)
                {
                    m_skillDataEndIndex = m_skillData.Count - 1;
                }
                --m_skillTableHeadIndex;
                if (m_skillTableHeadIndex < 0)
                {
                    m_skillTableHeadIndex = m_skills.Count - 1;
                }
                m_skillTableEndIndex--;
                if (m_skillTableEndIndex < 0)
                {
                    m_skillTableEndIndex = m_skills.Count - 1;
                }
                SetSkillIcon(m_skillTableHeadIndex, m_skillDataHeadIndex);
            }
        }
        // prestate keeps this frame's band, so each band crossing counts only once.
        prestate = curState;
    }

    void UpdateSkillIconAngle()
    {
        // Each slot is reset to zero world rotation so icons stay upright while the ring turns.
        for (int i = 0; i < m_skills.Count; ++i)
        {
            m_skills[i].eulerAngles = Vector3.zero;
        }
    }

    /// <summary>
    /// Undoes what OnUIResLoaded and later interaction set up: cameras, skill effects, preview
    /// model, speech, HUD and mask.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        ResetSceneAnd3DCamera();
        UIManager.Instance.CloseCamera(CameraType.CT_3D);
        if (VFXManager.Instance != null)
        {
            for (int i = 0; i < m_curShowSkillVFXIDs.Count; ++i)
            {
                VFXManager.Instance.Unload(m_curShowSkillVFXIDs[i]);
            }
        }
        m_curShowSkillVFXIDs.Clear();
        if (m_showModel != null)
        {
            m_showModel.Destroy();
        }
        if (m_soundId != -1)
        {
            SoundSystem.Instance.StopChannel(m_soundId);
            m_soundId = -1;
        }

        Singleton<HUDSys.HUDManager>.Instance.ShutDown(false);
        UIMask.forceHide = false;
    }

    void OnClick_Back(GameObject go)
    {
        // Back closes the panel from the career page but only returns from the skill page to the
        // career page.
        if (m_pageState == PageState.ShowCareerInfo)
        {
            Close();
        }
        else if (m_pageState == PageState.ShowSkillInfo)
        {
            m_pageState = PageState.ShowCareerInfo;
            m_careerDesc.gameObject.SetActive(true);
            m_showSkill.gameObject.SetActive(false);
            SetCareeInfo();
        }
    }

    void OnClick_ChangeCareer(GameObject go)
    {
        // The wheel is turned to the clicked entry's resting angle without a drag or reset pass.
        int index = m_careers.IndexOf(go.transform);
        // With -36° spacing, entry 2 gives 16 + 72 = 88°.
        m_careerList.localEulerAngles = new Vector3(0, 0, m_careerTableOffsetAngle_Z - m_angel * index);
    }

    void OnDragCareerTurntable(GameObject go, Vector2 vec)
    {
        if (m_careerList != null)
        {
            // The wheel turns vec.y * 0.1 degrees, and only the sign of m_careerDragDir is read,
            // to choose which way CalculatePosition turns an out-of-range wheel back.
            m_careerList.Rotate(0, 0, vec.y * 0.1f);
            m_careerDragDir += vec.y * 0.01f;
        }
    }

    void OnCareerTurntablePress(GameObject go, bool ispress)
    {
        // Pressing starts dragging and releasing starts the reset pass in CalculatePosition.
        isCareerDrag = ispress;
        isCareerReset = !ispress;
    }

    void OnDragSkillTurntable(GameObject go, Vector2 vec)
    {
        if (isSkillTableCanTurn && m_skillList != null)
        {
            // Rotation and m_skillDragDir change by the same amount, so the accumulator tracks
            // degrees turned for UpdateSkillData.
            m_skillList.Rotate(0, 0, -vec.y * 0.5f);
            m_skillDragDir -= vec.y * 0.5f;
        }
    }

    void OnSkillTurntablePress(GameObject go, bool ispress)
    {
        isSkillDrag = ispress;
    }

    /// <summary>
    /// Only the required task's state decides whether the confirmation dialog opens: Completed or
    /// NotInTheQuene opens it, any other state does nothing.
    /// </summary>
    void OnClick_Transfer(GameObject go)
    {
        Cfgplayer_desc data = Cfgplayer_desc.Get(m_curSelectCareerID);
        if (data == null)
        {
            return;
        }
        TaskSys.eTaskState taskState = TaskManager.GetInstance().QueryTaskState(data.task_need);
        switch (taskState)
        {
            case TaskSys.eTaskState.Completed:
            case TaskSys.eTaskState.NotInTheQuene:
                DoTransfer(data);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// The page state is set before SetSkillInfo so it also selects and describes the first skill;
    /// the Transfer label was already set by SetDescInfo.
    /// </summary>
    void OnClick_ShowSkillInfo(GameObject go)
    {
        m_careerDesc.gameObject.SetActive(false);
        m_showSkill.gameObject.SetActive(true);
        m_pageState = PageState.ShowSkillInfo;
        SetSkillInfo();
    }

    void OnClick_PlaySkill(GameObject go)
    {
        // parameter is the data index stored by SetSkillInfo or SetSkillIcon, not the slot index.
        m_curClickSkillIndex = (int)UIEventListener.Get(go).parameter;
        SkillProtoShow curData = m_skillData[m_curClickSkillIndex];
        if (m_showModel == null)
        {
            return;
        }
        
        SkillProtoClient playSkill = SkillManager.Instance.GetSkillProto(curData.m_skillID);
        if (playSkill == null)
        {            
            return;
        }
        // The skill clip plays once, and its length feeds the OnUpdate timer that later returns
        // the model to Idle.
        m_showModel.Play(playSkill.m_baseData.SkillAction, WrapMode.Once);
        m_animState = AnimState.Skill;
        m_curAnimTime = m_showModel.skin.GetClipLength(playSkill.m_baseData.SkillAction, SkinComponentsType.Count);
        
        // Effects from the previous skill are unloaded before the new ones start.
        for (int i = 0; i < m_curShowSkillVFXIDs.Count; ++i)
        {
            VFXManager.Instance.Unload(m_curShowSkillVFXIDs[i]);
        }
        m_curShowSkillVFXIDs.Clear();
        for (int i = 0; i < playSkill.m_baseData.m_attackSfxSlots.Count; ++i)
        {
            // Each effect attaches to its named slot, or to the model root if that slot is
            // missing; the returned ids are kept so this method or OnPreDestroy can unload them.
            Transform trans = SlotTool.FindSlotTransform(m_showModel.skin.root.transform, playSkill.m_baseData.m_attackSfxSlots[i], null);
            if (trans == null)
            {
                trans = m_showModel.skin.root;
            }
            m_curShowSkillVFXIDs.Add(m_showModel.skin.vfxPlayer.Play(playSkill.m_baseData.SkillAttackSfx, true, trans, null, m_showModel.skin.root.gameObject.layer, 1, trans.lossyScale.z, Vector3.zero, true));
        }

        UpdateSkillInfo(curData);
    }

    /// <summary>
    /// Opens a confirm/cancel dialog; only confirming sends the career change request, and
    /// cancelling does nothing.
    /// </summary>
    void DoTransfer(Cfgplayer_desc pData)
    {
        ButtonInformation certain = new ButtonInformation();
        certain.buttonName = TextManager.Instance.GetTextConfirm();
        certain.buttonFunc = () =>
        {
            U2GS_ChangeCarrer msg = new U2GS_ChangeCarrer();
            msg.m_newCareer = (uint)pData.id;
            Networker.Instance.SendMessage(msg);
        };
        ButtonInformation cancle = new ButtonInformation();
        cancle.buttonName = TextManager.Instance.GetTextCancel();
        cancle.buttonFunc = null;
        string tip = string.Empty;
        tip = string.Format(TextManager.GetText_S(TextDef.transfer_two_step_verification), pData.name);
        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, tip, certain, cancle);
    }

    /// <summary>
    /// Switches to the result page, which is only possible after loading; each call adds another
    /// TransferSucceedPanel and another click handler.
    /// </summary>
    public void ShowSucceed()
    {
        if (hasLoaded == false)
            return;
        m_Transfer.gameObject.SetActive(false);
        m_succeed.gameObject.SetActive(true);
        m_succeed.gameObject.AddComponent<TransferSucceedPanel>();
        UIEventListener.Get(m_succeed.Find("BottomRight/Button/BG").gameObject).onClick += (GameObject go) =>
        {
            Close();
        };
    }
    #region define

    enum PageState
    {
        ShowCareerInfo,
        ShowSkillInfo,
    }

    enum AnimState
    {
        In,
        Idle,
        Skill,
        Out,
    }
    /// <summary>
    /// Set to In when a model loads and to Skill when a skill plays, and back to Idle when the
    /// timer ends.
    /// </summary>
    AnimState m_animState = AnimState.Idle;
    const string PlayerInAnim = "born";
    const string PlayerOutAnim = "run";
    const string PlayerIdleAnim = "idle";
    /// <summary>
    /// Seconds left on the current clip; negative once the clip has finished.
    /// </summary>
    float m_curAnimTime = 0;
    PageState m_pageState;
    /// <summary>
    /// Resting rotation of the career wheel, added to every snapped angle.
    /// </summary>
    float m_careerTableOffsetAngle_Z = 16;
    /// <summary>
    /// Angle between neighbouring career entries.
    /// </summary>
    float m_angel = -36;
    /// <summary>
    /// Speech channel of the current career, or -1 when none is playing.
    /// </summary>
    int m_soundId = -1;
    #endregion
    #region camera
    Transform m_cameraTrans;
    /// <summary>
    /// 3D UI camera transform saved by InitCameraSet and restored by ResetSceneAnd3DCamera.
    /// </summary>
    Vector3 prePos = Vector3.zero;
    Vector3 preRotation = Vector3.zero;
    Vector3 preScale = Vector3.one;
    /// <summary>
    /// Panel camera positions indexed by the value from CalculateFirstCareer; entry 0 is the
    /// origin.
    /// </summary>
    Vector3[] cameraPos = new Vector3[] {
                                        new Vector3(0, 0, 0),
                                        new Vector3(189619.9f, 14211.09f, 118003.2f),
                                        new Vector3(190376.4f, 12963.09f, 115488f),
                                        new Vector3(190556.9f, 13669.65f, 120579.8f)
    };
    /// <summary>
    /// Camera rotations matching cameraPos entry for entry.
    /// </summary>
    Vector3[] cameraAngle = new Vector3[] {
                    new Vector3(0, 0, 0),
                    new Vector3(15, 90, 0),
                    new Vector3(2.7f, 0, 0),
                    new Vector3(6.6f, 180, 2.56f)
    };
    /// <summary>
    /// Radius of the career circle, taken from the template's position.
    /// </summary>
    float m_normalDistance;
    float m_maxAngle;
    #endregion

    #region 职业切换
    int m_curSelectCareerID = 0;
    /// <summary>
    /// Set when the selected career changes; OnUpdate calls SetCareeInfo, which clears it.
    /// </summary>
    bool m_careerChanged = false;
    Transform m_careerList;
    Transform m_careerToggleClone;
    List<Transform> m_careers;
    bool isCareerDrag = false;
    bool isCareerReset = false;
    /// <summary>
    /// Accumulated drag direction of the career wheel, cleared on each snap.
    /// </summary>
    float m_careerDragDir = 0;
    #endregion

    #region 技能
    Transform m_showSkill;
    Transform m_skillList;
    List<Transform> m_skills;
    List<SkillProtoShow> m_skillData;
    /// <summary>
    /// True only when the career has more than four skills.
    /// </summary>
    bool isSkillTableCanTurn = false;
    int m_curClickSkillIndex = 0;
    /// <summary>
    /// True while the skill wheel is pressed.
    /// </summary>
    bool isSkillDrag = false;
    /// <summary>
    /// Degrees the skill wheel has turned since UpdateSkillData last took out whole steps.
    /// </summary>
    float m_skillDragDir = 0;
    /// <summary>
    /// Slot and data indices of the first and last positions of the visible skill window, moved in
    /// step by UpdateSkillData.
    /// </summary>
    int m_skillTableHeadIndex = 0;
    int m_skillTableEndIndex = 0;
    int m_skillDataHeadIndex = 0;
    int m_skillDataEndIndex = 0;
    #endregion

    #region UI
    GameObject m_modelParent;
    PlayerSkinUI m_showModel = null;
    List<uint> m_curShowSkillVFXIDs = new List<uint>();
    Transform m_careerDesc;
    Transform m_skillDesc;
    Transform m_Transfer;
    Transform m_succeed;
    /// <summary>
    /// True while this panel holds the scene and 3D cameras; stops them being taken or returned
    /// twice.
    /// </summary>
    bool m_cameraHasSet = false;
    #endregion

    bool changedSkill = false;

    /// <summary>
    /// Band of m_skillDragDir (-1, 0 or 1) from the previous UpdateSkillData call.
    /// </summary>
    int prestate = 0;
}
