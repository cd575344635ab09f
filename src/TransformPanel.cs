/*
 * Drives the goddess transformation screen. It lists the goddess cards configured for the player's
 * base career and shows the selected card's level, stats, Liveness cost and skills, together with
 * either a draggable 3D model or an illustration. It also sends level-up and summon requests to
 * the server. Open either creates the scene or refreshes an existing one. For a new scene,
 * OnUIResLoaded caches child references, wires handlers and schedules the first UpdateUI 0.1
 * seconds later. UpdateUI picks currCardId, redraws the list and left panel, starts async texture
 * and model loads, and calls UpdateSkillData; that fills curCardInfo, curCardCfg and
 * curStartPassiveSkills, which the skill tips read. OnPreDestroy undoes the camera, model,
 * red-point and timer setup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TransformPanel : UIScene
{
	//获取变身界面
	public static TransformPanel Open(bool _openWithGodess = false,int _goddessId = 0)
	{
		// Returns the panel, opening it from its prefab path when no instance exists. An existing
		// instance is reactivated and refreshed at once. Passing _openWithGodess resets currCardId
		// to -1, so UpdateUI reselects with _goddessId taking priority. For a new panel, the two
		// open fields are set after OpenScene returns, which is still before the delayed first
		// UpdateUI runs.
		TransformPanel panel = Common.UIManager.Instance.FindUISceneByType<TransformPanel>(false);
		if( panel == null ) {
			panel = Common.UIManager.Instance.OpenScene<TransformPanel>("UI/Panel/Transform/TransformPanel",true,true);
		} else {
			panel.gameObject.SetActive(true);
			if(_openWithGodess)
				panel.currCardId = -1;
			panel.openWithGoddess = _openWithGodess;
			panel.openWithGoddessId = _goddessId;
			panel.UpdateUI();
			return panel;
		}
		panel.openWithGoddess = _openWithGodess;
		panel.openWithGoddessId = _goddessId;
		return panel;
	}
	//UI界面加载完成,初始化数据
	protected override void OnUIResLoaded ()
	{
        // The UIRole camera opened here is closed again in OnPreDestroy. The integer Random.Range
        // excludes its upper bound, so currIdleRestIndex gets 0, 1 or 2.
        Common.UIManager.Instance.OpenCamera(Common.CameraType.UIRole);
		currIdleRestIndex = UnityEngine.Random.Range(0,3);
		
		goGoddessRedPoint = rootTransform.Find("Option/1/SpRP").gameObject;
		lblName = rootTransform.Find("PageGoddess/SpBg/SpTitle1/LblName").GetComponent<UILabel>();
		lblDesc = rootTransform.Find("PageGoddess/SpBg/LblDesc").GetComponent<UILabel>();
		lblLv = rootTransform.Find("PageGoddess/SpBg/SpTitle2/LblLv").GetComponent<UILabel>();
		goNextLv = rootTransform.Find("PageGoddess/SpBg/SpTitle2/SpNext").gameObject;
		lblNextLv = rootTransform.Find("PageGoddess/SpBg/SpTitle2/SpNext/LblNextLv").GetComponent<UILabel>();
		texBg = rootTransform.Find("PageGoddess/SpTex/Tex").GetComponent<UITexture>();
		bg = rootTransform.Find("PageGoddess/SpTex/Tex_bg").GetComponent<UITexture>();

		// Filled below with the four SpProperty rows, but UpdateUI writes only the first three.
		listTransProperty = new List<Transform>();
		lblTotalPower = rootTransform.Find("PageGoddess/SpBg/SpPower/LblValue").GetComponent<UILabel>();
		lblCostPower = rootTransform.Find("PageGoddess/SpBg/SpCostPower/LblValue").GetComponent<UILabel>();
		transModelRoot = rootTransform.Find("PageGoddess/ModelDragArea");
		rootTransform.Find("PageGoddess/SpBg/LblTips").GetComponent<UILabel>().text = "完成主线任务和女神日常获得好感度";
		goFightBtn = rootTransform.Find("PageGoddess/Btn/GoddessGoFight").gameObject;
		goShapeBtn = rootTransform.Find("PageGoddess/Btn/GoddessShape").gameObject;

		activeSkillBtn = rootTransform.Find("PageGoddess/SpBg/GoddessActiveSkill").gameObject;
		passiveSkill_IBtn = rootTransform.Find("PageGoddess/SpBg/GoddessPassiveSkill_I").gameObject;
		passiveSkill_IIBtn = rootTransform.Find("PageGoddess/SpBg/GoddessPassiveSkill_II").gameObject;
		passiveSkill_IIIBtn = rootTransform.Find("PageGoddess/SpBg/GoddessPassiveSkill_III").gameObject;

		skillTipsPanel = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel").gameObject;
		skillTipsPanelOffset = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset").GetComponent<Transform>();
		skillTipsPanelMaskBtn = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/mask").gameObject;

		skillTips_Bg = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/bg").GetComponent<UISprite>();
		skillTips_Line = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/line").gameObject;
		skillTips_skillSlot = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/skillSlot").GetComponent<UISprite>();
		skillTips_skillIcon = skillTips_skillSlot.transform.Find("skillIcon").GetComponent<UISprite>();
		skillTips_skillName = skillTips_skillSlot.transform.Find("skillName").GetComponent<UILabel>();
		skillTips_skillTitle = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/skillTitle").GetComponent<UILabel>();
		skillTips_skillDescribe = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/skillDescribe").GetComponent<UILabel>();
		skillTips_nextLevelCondition = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/nextSkillLevel/nextSkillCondition").GetComponent<UILabel>();
		skillTips_nextLevelDescribe = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/nextSkillLevel/nextSkillDescribe").GetComponent<UILabel>();
		skillTips_NextRoot = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/nextSkillLevel").gameObject;
		skillTips_nextSkillIcon = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/nextSkillLevel/nextSkillSlot/skillIcon").GetComponent<UISprite>();
		skillTips_nextSkillName = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/nextSkillLevel/nextSkillSlot/skillName").GetComponent<UILabel>();
		skillTips_nextSkillRoot = rootTransform.Find("PageGoddess/SpBg/SkillTipsPanel/Offset/nextSkillLevel/nextSkillSlot").gameObject;
		// The tips start hidden; the mask click below hides them again.
		CloseSkillTipsPanel();

		lookingShapeGo = goShapeBtn.transform.FindChild("LookingShape").gameObject;
		lookingTextureGo = goShapeBtn.transform.FindChild("LookingTexture").gameObject;

		tipRoot = rootTransform.Find("PageGoddess/TipInfo").gameObject;
		tipLbl = tipRoot.transform.FindChild("Value").GetComponent<UILabel>();

		UIEventListener.Get(goFightBtn).onClick += OnGoFight;
		UIEventListener.Get(goShapeBtn).onClick += OnGoShape;

		UIEventListener.Get(activeSkillBtn).onClick += OnActiveSkill;
		UIEventListener.Get(passiveSkill_IBtn).onClick += OnPassiveSkill_I;
		UIEventListener.Get(passiveSkill_IIBtn).onClick += OnPassiveSkill_II;
		UIEventListener.Get(passiveSkill_IIIBtn).onClick += OnPassiveSkill_III;

		UIEventListener.Get(skillTipsPanelMaskBtn).onClick = delegate(GameObject go)
		{
			CloseSkillTipsPanel();
		};

		updateOptins();

		// Index 0 holds SpProperty1, so property index i in UpdateUI maps to row i+1.
		for(int i = 1; i <= 4; i++)
		{
			listTransProperty.Add(rootTransform.Find("PageGoddess/SpBg/SpProperty" + i));
		}

		//升级按钮
		UIEventListener.Get(rootTransform.Find("PageGoddess/SpBg/BtnLevelUp").gameObject).onClick = delegate (GameObject _go) 
		{
			// The checks run in order, and each failure returns before any message is sent. Wake
			// info must exist, activation must be complete, a next-level config must exist,
			// Liveness must cover the cost, and the next wake level must not pass the player
			// level. 101 is the fallback career when no persistent props are loaded.
			int career = 101;//默认101战士
			if(PelnoTra.LPersistentData.props != null)
				career = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
			Network.Messages.WakeInfo wakeInfo = TransformManager.Instance.GetWakeInfo(currCardId);
			if(wakeInfo == null )
				return;
			// Only m_activeProgress of 10000 or more passes; anything lower shows the open-limit
			// prompt.
			if(wakeInfo.m_activeProgress < 10000)
			{
				SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt
						,Locale.TextManager.GetText_S(Locale.TextDef.transform_openlimit)
						,null,null,0, MsgPriority.Low);	
				return;
			}
			// Looks up the config one wake level above the current one under the base career. Null
			// means the card is already at its top level.
			Database.Cfgtransform cfg = Database.Cfgtransform.Get(Database.Cfgplayer_desc.GetBaseCareer(career),currCardId, wakeInfo.m_level + 1);
			if( cfg == null )
			{
				SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt
						,Locale.TextManager.GetText_S(Locale.TextDef.common_reach_top_level)
						,null,null,0, MsgPriority.Low);	
				return;
			}

			PelnoTra.LocalPlayer mainPlayer = WorldState.activeScene.GetLocalPlayer();
			int energyCost = 0;
			// energyCost holds the Liveness the player currently has, narrowed from ulong to int.
			// It stays 0 when there is no local player.
			if( mainPlayer != null && mainPlayer.props != null )
				energyCost = (int)mainPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_Liveness);   //消耗体力

			// Fragment[1] is the Liveness needed for the next level, and an array shorter than two
			// counts as unaffordable. With a requirement of 300, holding 250 fails and holding 300
			// passes. Players at level 20 or above are sent to ItemJumpPanel entry 33; lower ones
			// get a warning.
			if( cfg.Fragment.Length < 2 || cfg.Fragment[1] > energyCost )
			{
				if( mainPlayer.GetProp_Level() >= 20 )
				{
					ItemJumpPanel.ItemJump(33,null);
				}
				else
				{
					SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt
						,Locale.TextManager.GetText_S(Locale.TextDef.transform_warning)
						,null,null,0, MsgPriority.Low);	
				}
				return;
			}
			int playerLevel = mainPlayer.props.GetBaseProp<int>(RolebaseAttribute.Level);
            // The next wake level may not exceed the player level. Wake level 29 with player level
            // 29 gives 30 > 29, which is refused.
            if (wakeInfo.m_level + 1 > playerLevel)
            {
                SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt
						,Locale.TextManager.GetText_S(Locale.TextDef.transform_leveluplimit)
						,null,null,0, MsgPriority.Low);	
				return;
            }

			Network.Messages.U2GS_OnKeyUpWakeInfo msg = new Network.Messages.U2GS_OnKeyUpWakeInfo();
			// The card id is narrowed to a byte for the message.
			msg.m_cardID = (byte)currCardId;
			Network.Networker.Instance.SendMessage(msg);
			// lastPlayVfxTime starts at 0. Presses at 10.0, 11.5 and 12.1 seconds therefore play,
			// skip and play the effect.
			if(Time.time - lastPlayVfxTime > 2)		//限制播放特效频率
			{
				lastPlayVfxTime =  Time.time;
				UniScene.VFXManager.Instance.PlayAt("ui/vfx_25_82", new Vector3(-0.25f, -0.05f, 0), UniScene.LayerUtils.UITop);
			}
		};

		//拖拽model
		UIEventListener.Get(transModelRoot.gameObject).onDrag = delegate(GameObject _go, Vector2 delta)
		{
			// The model spins about Y by the horizontal drag distance in degrees. Nothing happens
			// until a model has loaded.
			if(transModel != null)
			{
				transModel.transform.Rotate(0, -delta.x, 0);
			}
		};

		//关闭
		UIEventListener.Get(rootTransform.Find("ButtonClose").gameObject).onClick = delegate(GameObject _go)
		{
			Common.UIManager.Instance.CloseScene(this);
		};

		// Registered for both red-point types; OnPreDestroy removes the same registration.
		RedPointManager.Instance.AddRedPointUpdateUI(UpdateRedPoint, RedPointType.Goddess, RedPointType.GoddessRes);

		// Delaying the first refresh lets Open set openWithGoddess and openWithGoddessId first.
		// The timer id is kept so OnPreDestroy can cancel a refresh that is still pending.
		timeID = TimerUtil.SetTimeOut(0.1f,UpdateUI);
	}
	void updateOptins()
	{
	}
	//播放模型待机动画
	void PlayModelIdle()
	{
		// The clip is played first and its state is then set to loop. Models without an Animation
		// component are skipped.
		if (animModel != null)
        {
            animModel.Play("idle");
            animModel["idle"].wrapMode = WrapMode.Loop;
        }
	}
	//更新红点
	void UpdateRedPoint(RedPointType type)
	{
		// Copies the manager's current state for the type onto its indicator, skipping an
		// indicator whose reference is unset.
		switch(type)
		{
		case RedPointType.GoddessRes:
			if(goGoddessResRedPoint != null )
			{
				goGoddessResRedPoint.SetActive(RedPointManager.Instance.GetRedPointState(type));
			}
			break;
		case RedPointType.Goddess:
			if(goGoddessRedPoint != null)
			{
				goGoddessRedPoint.SetActive(RedPointManager.Instance.GetRedPointState(type));
			}
			break;	
		}
	}

	/// <summary>
	/// Central refresh, called by the startup timer, by Open and by head clicks. It ends with the
	/// activation-dependent buttons, after the skills are refreshed.
	/// </summary>
	public void UpdateUI()
    {
		// Unity's overloaded equality reports a destroyed component as null, so a late call on a
		// destroyed panel does nothing.
		if(this == null) {
			return;
		}

		int career = 0;
		if(PelnoTra.LPersistentData.props != null)
			career = Database.Cfgplayer_desc.GetBaseCareer(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career));
		// The head list is rebuilt only when there are more configs than rows. Surplus rows from a
		// longer earlier list are left untouched.
		var currTransformCfgs = Database.Cfgtransform.GetCareerCard(career,TransformManager.Instance.listWakeInfo) ;
		if( listTrans == null || currTransformCfgs.Count  > listTrans.Count )
			InitListTrans(currTransformCfgs.Count);
		int playerGoddessId = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.GoddessId);//玩家已装备女神
		// With no selection, the choice is the first config, then the equipped goddess if listed,
		// then the requested goddess when opened for one. Configs 1, 2, 3 with goddess 2 equipped
		// and 3 requested give 3; without the request they give 2. The list must not be empty
		// here.
		if(currCardId == -1) 
		{
            currCardId = currTransformCfgs[0].CardID;
			foreach( var cfg in currTransformCfgs)
			{
				if( playerGoddessId == cfg.CardID){
					currCardId = cfg.CardID;
					break;
				}
			}
			if(openWithGoddess)
			{
				foreach( var cfg in currTransformCfgs)
				{
					if( openWithGoddessId == cfg.CardID){
						currCardId = cfg.CardID;
						break;
					}
				}
			}
		}
		// curCardInfo is read by the activation section at the end. UpdateSkillData fetches it
		// again for the same card.
		curCardInfo = TransformManager.Instance.GetWakeInfo(currCardId);
		Database.Cfgtransform currCardCfg = null;

		// Besides filling the rows, the loop finds currCardCfg. currCardId must match one of the
		// configs for the left panel to be filled.
		for (int i = 0; i < currTransformCfgs.Count; i++) 
		{ //头像列表
			if(currCardId == currTransformCfgs[i].CardID){
				currCardCfg = currTransformCfgs[i];
			}
			// The row name carries the card id as text; OnClickRoleHead parses it back.
			listTrans[i].gameObject.name = currTransformCfgs[i].CardID.ToString();
			listTrans[i].Find("LblName").GetComponent<UILabel>().text = currTransformCfgs[i].Name;
			listTrans[i].Find("LblLevel").GetComponent<UILabel>().text =  currTransformCfgs[i].Level.ToString();
			listTrans[i].Find("SpSelected").gameObject.SetActive(currCardId == currTransformCfgs[i].CardID);
			listTrans[i].Find("IsFighting").gameObject.SetActive(playerGoddessId == currTransformCfgs[i].CardID);

			UISprite spIcon = listTrans[i].Find("Icon").GetComponent<UISprite>();
			spIcon.spriteName = currTransformCfgs[i].Icon;
			Network.Messages.WakeInfo tempInfo = TransformManager.Instance.GetWakeInfo( currTransformCfgs[i].CardID );//获取进度
			// Progress above 100 counts as activated, the same threshold used for the buttons at
			// the end.
			if( tempInfo.m_activeProgress > 100 )
			{
				spIcon.color = Color.white;
			}
			else
			{
				spIcon.color = Color.gray;
			}
		}
		//左侧UI
		Database.Cfgtransform nextCfg = Database.Cfgtransform.Get(career,currCardCfg.CardID,currCardCfg.Level + 1);
		// nextCfg decides the max-level display. When it is null, the label gets a max suffix and
		// moves to x -81, and the next-level arrow and text are cleared. Otherwise the label sits
		// at x -138.
		lblName.text = currCardCfg.Name;
		lblDesc.text = currCardCfg.Des1;
		lblLv.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.A_11)+"{0}",currCardCfg.Level) + (nextCfg == null ? "(" + Locale.TextManager.GetText_S(Locale.TextDef.godWeapon_levelmax) +")":"");
		lblLv.transform.localPosition = nextCfg == null ? new Vector3(-81,-30,0) : new Vector3(-138,-30,0);
		goNextLv.SetActive( !(nextCfg == null) );
		lblNextLv.text = nextCfg == null ? "" : string.Format(Locale.TextManager.GetText_S(Locale.TextDef.A_11)+"{0}",nextCfg.Level.ToString() );
		PelnoTra.LocalPlayer mainPlayer = WorldState.activeScene.GetLocalPlayer();
		ulong energyHas = 0;
		if( mainPlayer != null && mainPlayer.props != null )
		{
			energyHas = mainPlayer.props.GetBaseProp<ulong>(RolebaseAttribute.PriProp_Liveness);   //拥有海力
			lblTotalPower.text = energyHas.ToString();
		}
		else
			lblTotalPower.text = "0";
		// The cost is 0 with no next level or a short Fragment array. The text uses NGUI color
		// tags: holding 500 against a cost of 300 shows the 300 in green, against 600 shows it in
		// red, and at max level the cost shows white dashes.
		int energyCost = nextCfg == null || nextCfg.Fragment.Length < 2 ? 0 : nextCfg.Fragment[1];   //消耗海力
		if( nextCfg == null )
			lblCostPower.text = energyHas + "/[ffffff]--[-]";
		else
			lblCostPower.text = (ulong)energyCost <= energyHas ? energyHas + "/[4DD621FF]" + energyCost + "[-]" :
			   energyHas + "/[D62121FF]" + energyCost + "[-]";
		//属性
		for(int i = 0; i < 3; i++)
		{
			// Rows beyond the config's Property count are hidden. Index 0 of each entry is the
			// stat id; the whole entry goes to GetValue. The next value is read from the same
			// index in nextCfg.
			if(i >= currCardCfg.Property.Length)
			{
				listTransProperty[i].gameObject.SetActive(false);
			}
			else
			{
				listTransProperty[i].gameObject.SetActive(true);
				listTransProperty[i].Find("LblName").GetComponent<UILabel>().text = Database.CfgbattlePropInfo.Get(currCardCfg.Property[i][0]).desc;
				listTransProperty[i].Find("LblValue").GetComponent<UILabel>().text = GetValue(currCardCfg.Property[i]) + (nextCfg == null ? "(" + Locale.TextManager.GetText_S(Locale.TextDef.godWeapon_upmax) + ")":"");
				listTransProperty[i].Find("LblValue").localPosition = nextCfg == null ? new Vector3(144,2,0) : new Vector3(47,2,0);
				listTransProperty[i].Find("SpNext").gameObject.SetActive( !(nextCfg == null) );
				listTransProperty[i].Find("SpNext/LblNextValue").GetComponent<UILabel>().text = nextCfg == null ? "" : GetValue(nextCfg.Property[i]) ;
			}
		}
		
		UpdateRedPoint(RedPointType.Goddess);
		UpdateRedPoint(RedPointType.GoddessRes);

		// The callback looks the panel up again because the load finishes later. If the panel is
		// gone or the asset is not a Texture2D, the asset is unloaded instead of kept. GetTexBgRes
		// also moves texBg as a side effect.
		TextureLoader.AsyncLoadTexture("Textures/UI/" + GetTexBgRes(), delegate(UnityEngine.Object retObject)
		{
			TransformPanel panel = Common.UIManager.Instance.FindUISceneByType<TransformPanel>(false);
			Texture2D texture = retObject as Texture2D;
			if (panel != null && texture != null) {
				if (texBg != null)
					texBg.mainTexture = texture;
				m_dynaUsedTextures.Add(texture);
			} else {
				TextureLoader.UnloadTexture(ref texture);
			}
		});
		LoadBg();

        // Must run before UpdateSkillData, which indexes goddessStartPassiveSkillsMap.
        Singleton<TransformManager>.Instance.InitGoddessStartPassiveSkillsMap();
        UpdateSkillData();

		// State 0 is treated as 1, and the model is picked at index state-1. State 0 or 1
		// therefore uses Model[0], and state 2 uses Model[1].
		int currState = curCardInfo.m_curState == 0 ? 1: curCardInfo.m_curState;

		ShowShapeModel("Prefab/role/monster/" + currCardCfg.Model[currState - 1]);
		// Mirrors OnGoShape so the visible view matches isLookingShape after every refresh.
		transModelRoot.gameObject.SetActive(isLookingShape);
		texBg.gameObject.SetActive(!isLookingShape);
		lookingShapeGo.SetActive(!isLookingShape);
		lookingTextureGo.SetActive(isLookingShape);

		#region 激活进度
		// Activated cards show the fight button. Otherwise the unlock hint replaces it and the
		// level-up button is grayed.
		if(curCardInfo.m_activeProgress > 100)
		{
			rootTransform.Find("PageGoddess/SpBg/BtnLevelUp").GetComponent<UISprite>().color = Color.white;
			goFightBtn.SetActive(true);
			tipRoot.SetActive(false);
			goFightBtn.GetComponent<UISprite>().color = Color.white;
			string warn_own = Locale.TextManager.GetText_S(Locale.TextDef.pet_own);
			string warn_fighting =Locale.TextManager.GetText_S(Locale.TextDef.pet_fighting);
			// The equipped goddess gets the fighting label on a gray button; OnGoFight separately
			// refuses a repeat request.
			goFightBtn.transform.FindChild("text").GetComponent<UILabel>().text =  playerGoddessId == currCardCfg.CardID ? warn_fighting : warn_own;
			if(playerGoddessId == currCardCfg.CardID)
				goFightBtn.GetComponent<UISprite>().color = Color.gray;
		}
		else
		{
			
			tipRoot.SetActive(true);
			tipLbl.text = GetUnlockDescribe(currCardCfg);
			rootTransform.Find("PageGoddess/SpBg/BtnLevelUp").GetComponent<UISprite>().color = Color.gray;
			goFightBtn.SetActive(false);
		}
		#endregion
	}
	/// <summary>
	/// Index 1 is the value and index 2 the display type. Type 0 prints the integer; type 1 prints
	/// the value times 100 with one decimal and a percent sign, so 5 becomes 500.0%. Any other
	/// length or type gives an empty string.
	/// </summary>
	string GetValue(int[] property)
	{
		if(property.Length == 3)
		{
			int type = property[2];
			switch(type)
			{
			case 0:
				return property[1].ToString();
			case 1:
				return (property[1] * 100).ToString("0.0") + "%";
			}
		}
		return "";
	}

	/// <summary>
	/// Maps the card id modulo 4 to an illustration, with remainder 0 mapped to 4. Card 6 gives 2,
	/// which is Luna_War1; card 8 gives 4, which is the default. Each call resets texBg to x -60,
	/// and only the War image shifts it to -30.
	/// </summary>
	string GetTexBgRes()
	{

		int indexCard = currCardId % 4;
		indexCard = indexCard == 0 ? 4 :indexCard;
		texBg.transform.localPosition = new Vector3(-60,0,0);
		switch (indexCard) 
		{
		case 1:
			return "Luna_Kind1";
		case 2:
			texBg.transform.localPosition = new Vector3(-30,0,0);
			return "Luna_War1";
		case 3:
			return "Luna_Wisdom1";
		default:
			return "Luna_Night1";
		}
	}

	/// <summary>
	/// Outside the shape view the result is always BG_Luna2. Inside it, the result follows the same
	/// modulo-4 mapping as GetTexBgRes.
	/// </summary>
	string GetBgRes()
	{
		if(!isLookingShape)
			return "BG_Luna2";
		int indexCard = currCardId % 4;
		indexCard = indexCard == 0 ? 4 :indexCard;

		switch (indexCard) 
		{
		case 1:
			return "BG_LunaKind";
		case 2:
			return "BG_LunaWar";
		case 3:
			return "BG_LunaWisdom";
		default:
			return "BG_LunaNight";
		}
	}

	/// <summary>
	/// The localized template receives the task name as argument 0 and the goddess name as argument
	/// 1. The task is the second entry of activeTaskList. Both names stay empty when their config
	/// is missing.
	/// </summary>
	string GetUnlockDescribe(Database.Cfgtransform cfg)
	{
		int indexCard = currCardId % 4;
		indexCard = indexCard == 0 ? 4 :indexCard;
		string des = Locale.TextManager.GetText_S(Locale.TextDef.goddess_unlock_string);

		string goddessName = "";
		string taskName = "";
		if(cfg != null)
		{
			goddessName = cfg.Name;
			Database.Cfgtask task = Database.Cfgtask.Get(cfg.activeTaskList[1]);
			if(task != null)
				taskName = task.name;
		}
		des = string.Format(des,taskName,goddessName);
		return des;
	}
	/// <summary>
	/// Skips the load when the path equals lastModelPath, which ShowModel also writes. Because
	/// GetBgRes depends on isLookingShape, each view toggle changes the path and loads again.
	/// </summary>
	void LoadBg()
	{
		string texPath = "Textures/UI/" + GetBgRes();
		if(texPath.Equals(lastModelPath))
			return;
		lastModelPath = texPath;
		TextureLoader.AsyncLoadTexture("Textures/UI/" + GetBgRes(), delegate(UnityEngine.Object retObject)
		{
			// Same late-completion check as the illustration load, but assigns the background
			// texture.
			TransformPanel panel = Common.UIManager.Instance.FindUISceneByType<TransformPanel>(false);
			Texture2D texture = retObject as Texture2D;
			if (panel != null && texture != null) {
				if (bg != null)
					bg.mainTexture = texture;
				m_dynaUsedTextures.Add(texture);
			} else {
				TextureLoader.UnloadTexture(ref texture);
			}
		});
	}

	/// <summary>
	/// Existing children of PageGoddess/List are reused in order, and missing rows are cloned from
	/// child 0, which must exist. Clones are stacked 110 units apart, so row 3 sits at y -330.
	/// Handlers are assigned with =, so a rebuild replaces click callbacks rather than adding more.
	/// </summary>
	void InitListTrans(int count)
	{
		listTrans = new List<Transform>();
		Transform listTransform = rootTransform.Find("PageGoddess/List");
		GameObject go = listTransform.GetChild(0).gameObject;
		Transform transTemp = null;
		for(int i = 0; i < count; i++)
		{
			if(listTransform.childCount <= i)
			{
				transTemp = Instantiate(go).transform;
				transTemp.parent = listTransform;
				transTemp.localPosition = new Vector3(0, i * -110, 0);
				transTemp.localScale = Vector3.one;
			}
			else
			{
				transTemp = listTransform.GetChild(i);
			}
			UIEventListener.Get(transTemp.gameObject).onClick = OnClickRoleHead;
			listTrans.Add(transTemp);
		}
	}

	/// <summary>
	/// Clicking the already selected card does nothing; any other row selects its card and
	/// refreshes the whole panel.
	/// </summary>
	void OnClickRoleHead(GameObject go)
	{
		int tempCardID = Int32.Parse(go.name);
		Network.Messages.WakeInfo tempInfo = TransformManager.Instance.GetWakeInfo(tempCardID);
		if(currCardId == tempCardID)	//已经是当前选择卡牌,不能点击
			return;
		currCardId = tempCardID;
		UpdateUI();
	}

	/// <summary>
	/// Loads a model at scale 40 unless the path equals lastModelPath. Each pair of backslashes in
	/// the path becomes a forward slash. The previous model is unloaded before the load starts. The
	/// callback attaches the result to the panel found at completion, or unloads it when no panel
	/// remains.
	/// </summary>
	void ShowModel(string path)	//展示动态建模
	{
		if(lastModelPath == path)
			return;
		lastModelPath = path;
		path = path.Replace("\\\\","/");
		if (transModel != null)
		{
			UniScene.GameAssetsLoader.Unload(ref transModel);
			animModel = null;
		}
		UniScene.GameAssetsLoader.LoadModelFromFileAsync(path, delegate(Transform objHandler)
		{
			if (!objHandler)
			{
				return;
			}
			TransformPanel panel = Common.UIManager.Instance.FindUISceneByType<TransformPanel>(false);
			if (panel != null)
			{
				panel.transModel  = objHandler;
				panel.transModel.parent = transModelRoot;
				Common.UnityUtils.SetLayerRecursively(panel.transModel, UniScene.LayerUtils.UIRole);
				
				panel.transModel.localScale = Vector3.one * 40;
				panel.transModel.localPosition = new Vector3(-10,-180,1000);
				panel.transModel.localRotation = Quaternion.Euler(0, 177,0);

				panel.animModel = panel.transModel.GetComponent<Animation>();
				panel.PlayModelIdle();
			}
			else
			{
				UniScene.GameAssetsLoader.Unload(ref objHandler);
			}
		});
	}

	/// <summary>
	/// Always reloads, and uses a token to handle overlapping loads. Each call takes the next
	/// shapeModelLoadId, and a finished load is kept only if its token is still the newest. With
	/// tokens 5 and 6 issued, load 5 finishing after 6 is unloaded rather than shown.
	/// </summary>
	void ShowShapeModel(string path)
	{
		int loadId = ++shapeModelLoadId;
		path = path.Replace("\\\\","/");
		// The old model goes away immediately, so the drag area stays empty until the new load
		// completes.
		if (transModel != null)
		{
			UniScene.GameAssetsLoader.Unload(ref transModel);
		}
		UniScene.GameAssetsLoader.LoadModelFromFileAsync(path, delegate(Transform objHandler)
		{
			if (!objHandler)
			{
				return;
			}
			TransformPanel panel = Common.UIManager.Instance.FindUISceneByType<TransformPanel>(false);
			if (panel != null && loadId == shapeModelLoadId)
			{
				transModel  = objHandler;
				transModel.parent = transModelRoot;
				Common.UnityUtils.SetLayerRecursively(transModel, UniScene.LayerUtils.UIRole);
				
				// Scale and rotation are set before the world position is derived from the drag
				// area through the UI-size helper with ratio 2.
				transModel.localScale = Vector3.one * 300;
				transModel.localRotation = Quaternion.Euler(0, 177,0);

				animModel = transModel.GetComponent<Animation>();

				float Ratio = 2f;
				transModel.position = Common.CommonHelper.UIHelps.GetTargetObjectWorldPosAdjustedByUISize(transModelRoot.position, Ratio);
				
				PlayModelIdle();
			}
			else
			{
				UniScene.GameAssetsLoader.Unload(ref objHandler);
			}
		});
	}

	/// <summary>
	/// Maps types 1 to 4 to fixed Chinese labels; any other type gives an empty string.
	/// </summary>
	string GetProperty2Name(int type)
	{
		switch(type)
		{
		case 1:
			return "经验加成";
		case 2:
			return "药水恢复加成";
		case 3:
			return "伤害加成";
		case 4:
			return "伤害减免";
		}
		return "";
	}

	/// <summary>
	/// Releases what OnUIResLoaded and the loads set up: the UIRole camera, the loaded model, the
	/// red-point callback and the pending refresh timer.
	/// </summary>
	protected override void OnPreDestroy ()
	{
		if (Common.UIManager.Instance != null) {
            Common.UIManager.Instance.CloseCamera(Common.CameraType.UIRole);
		}

		if (transModel != null) {
			UniScene.GameAssetsLoader.Unload(ref transModel);
		}
		animModel = null;
		lastModelPath = "";
		RedPointManager.Instance.RemoveRedPointUpdateUI(UpdateRedPoint,RedPointType.Goddess, RedPointType.GoddessRes);
		TimerUtil.RemoveTimeOut(timeID);
	}

	/// <summary>
	/// Returns until UpdateUI has filled curCardInfo. If the card is already equipped, a prompt is
	/// shown; otherwise a summon request is sent and needFightTip is set on TransformManager.
	/// </summary>
	void OnGoFight(GameObject go)
	{
		if(curCardInfo == null)
			return;
		int playerGoddessId = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.GoddessId);	//玩家已装备女神
		if(playerGoddessId == curCardInfo.m_cardID)
		{
			SinglePanelMgr.Instance.MessagePanel(MsgType.SystemPrompt
				,Locale.TextManager.GetText_S(Locale.TextDef.pet_isFight)
				,null,null,0, MsgPriority.Low);	
			return;
		}
		Network.Messages.U2GS_CallGoddess msg = new Network.Messages.U2GS_CallGoddess();
		msg.m_cardID = curCardInfo.m_cardID;
		Network.Networker.Instance.SendMessage(msg);
		TransformManager.Instance.needFightTip = true;
	}

	/// <summary>
	/// LoadBg is called because GetBgRes depends on isLookingShape.
	/// </summary>
	void OnGoShape(GameObject go)
	{
		isLookingShape = !isLookingShape;
		transModelRoot.gameObject.SetActive(isLookingShape);
		texBg.gameObject.SetActive(!isLookingShape);
		lookingShapeGo.SetActive(!isLookingShape);
		lookingTextureGo.SetActive(isLookingShape);
		LoadBg();
	}

	/// <summary>
	/// Scales the drag area root, and with it the model parented under it.
	/// </summary>
	public void SetModelScale(Vector3 scale)
	{
		transModelRoot.transform.localScale = scale;
	}

	#region 技能界面

    /// <summary>
    /// Starting passive skill ids for the card's modulo-4 slot. They are shown for locked passive
    /// slots.
    /// </summary>
    private int[] curStartPassiveSkills;
    private int curCareer;

	void OnActiveSkill(GameObject go)
	{
		OpenSkillTipsPanel(activeSkillBtn.transform,true);
	}

	/// <summary>
	/// The passive handlers pass slots 1 to 3, which are used as slot-1 array indexes.
	/// </summary>
	void OnPassiveSkill_I(GameObject go)
	{
		OpenSkillTipsPanel(passiveSkill_IBtn.transform,false,1);
	}

	void OnPassiveSkill_II(GameObject go)
	{
		OpenSkillTipsPanel(passiveSkill_IIBtn.transform,false,2);
	}

	void OnPassiveSkill_III(GameObject go)
	{
		OpenSkillTipsPanel(passiveSkill_IIIBtn.transform,false,3);
	}

	/// <summary>
	/// First places the offset node at the button's world position, then shifts it in local space.
	/// The background is 333 tall when a next-level section is shown and 185 when it is not. Relies
	/// on curCardInfo, curCardCfg and curStartPassiveSkills from the last refresh.
	/// </summary>
	void OpenSkillTipsPanel(Transform lookAt, bool isActive = true, int passiveSlot = -1)
	{
		skillTips_skillName.text = "";
		skillTips_skillDescribe.text = "";
		skillTips_nextLevelCondition.text = "";
		skillTips_nextLevelDescribe.text = "";
		skillTipsPanelOffset.position = lookAt.position;
		if (!isActive) 
        {
			skillTips_skillTitle.text =  string.Format(Locale.TextManager.GetText_S(Locale.TextDef.transform_skill2));
			// Slots above m_unlockStateMax are locked and show their starting skill. With
			// m_unlockStateMax 1, slot 2 shows curStartPassiveSkills[1].
			if (passiveSlot > curCardInfo.m_unlockStateMax) 
            {
                int skillId = curStartPassiveSkills[passiveSlot - 1];
				skillTips_skillName.text = Database.Cfgskill.Get(skillId).SkillName;
                UIResourPath.SetAllIcon(ResourceType.Skill, skillTips_skillIcon, Database.Cfgskill.Get(skillId).SkillIcon.ToString());
				skillTips_skillDescribe.text = (Database.Cfgskill.Get(skillId).SkillInfo);
				skillTips_nextLevelCondition.text = "";
				skillTips_nextLevelDescribe.text = "";
				skillTipsPanelOffset.localPosition += offSet_Lock;
				skillTips_Bg.height = 185;
				skillTips_Line.SetActive(false);
				skillTips_NextRoot.SetActive(false);
			} 
            else 
            {
                // Unlocked slots read their skill from the current level's config.
                int skillId = curCardCfg.passiveSkills[passiveSlot - 1];
				skillTips_skillName.text = Database.Cfgskill.Get(skillId).SkillName;
                UIResourPath.SetAllIcon(ResourceType.Skill, skillTips_skillIcon, Database.Cfgskill.Get(skillId).SkillIcon.ToString());
				skillTipsPanelOffset.localPosition += offSet;
				skillTips_Bg.height = 333;
				skillTips_Line.SetActive(true);
				skillTips_NextRoot.SetActive(true);
				Database.Cfgskill curSkillCfg = Database.Cfgskill.Get(skillId);
				skillTips_skillDescribe.text = curSkillCfg == null ? "" : curSkillCfg.SkillInfo;
				// A null next-level config means the skill is at its top level, so only the max
				// text is shown.
				Database.Cfgtransform nextLevelGoddessCfg = Database.Cfgtransform.GetNextLevelGoddessCfg(curCardCfg,false,passiveSlot);
				if (nextLevelGoddessCfg == null) {
					skillTips_nextLevelCondition.text = "";
					skillTips_nextLevelDescribe.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.transform_levelmax));
					skillTips_nextSkillRoot.SetActive(false);
				} else if (nextLevelGoddessCfg != null && curSkillCfg != null) {
                    int nextSkillId = nextLevelGoddessCfg.passiveSkills[passiveSlot - 1];
					Database.Cfgskill nextSkillCfg = Database.Cfgskill.Get(nextSkillId);
					// Returning here skips the SetActive at the end, so the tips stay hidden.
					if (nextSkillCfg == null) {
						return;
					}
					skillTips_nextLevelCondition.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.transform_levellimit), nextLevelGoddessCfg.Level);
					skillTips_nextSkillRoot.SetActive(true);
					skillTips_nextLevelDescribe.text = nextSkillCfg.SkillInfo_sp;
					skillTips_nextSkillName.text = Database.Cfgskill.Get(nextSkillId).SkillName;
                    UIResourPath.SetAllIcon(ResourceType.Skill, skillTips_nextSkillIcon, nextSkillCfg.SkillIcon.ToString());
				}
			}
		}
        else 
        {
			// The active skill always uses the tall layout and reads activeSkills[0] from the
			// current and next configs.
			skillTipsPanelOffset.localPosition += offSet;
			skillTips_Bg.height = 333;
			skillTips_Line.SetActive(true);
			skillTips_NextRoot.SetActive(true);

			skillTips_skillTitle.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.transform_skill));
            int skillId = curCardCfg.activeSkills[0];
            Database.Cfgskill skillCfg = Database.Cfgskill.Get(skillId);
            UIResourPath.SetAllIcon(ResourceType.Skill, skillTips_skillIcon, skillCfg.SkillIcon.ToString());
			skillTips_skillName.text = skillCfg.SkillName;
			skillTips_skillDescribe.text = skillCfg == null ? "" : skillCfg.SkillInfo;
			Database.Cfgtransform nextLevelGoddessCfg = Database.Cfgtransform.GetNextLevelGoddessCfg(curCardCfg,true,-1);
			if (nextLevelGoddessCfg == null) 
            {
				skillTips_nextLevelCondition.text = "";
				skillTips_nextLevelDescribe.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.transform_levelmax));
				skillTips_nextSkillRoot.SetActive(false);
			} 
            else if (nextLevelGoddessCfg != null) 
            {
                int nextSkillId = nextLevelGoddessCfg.activeSkills[0];
				Database.Cfgskill nextSkillCfg = Database.Cfgskill.Get(nextSkillId);
				if (nextSkillCfg == null) {
					return;
				}
				skillTips_nextLevelCondition.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.transform_levellimit), nextLevelGoddessCfg.Level);
				skillTips_nextSkillRoot.SetActive(true);
				skillTips_nextLevelDescribe.text = nextSkillCfg.SkillInfo_sp;
				skillTips_nextSkillName.text = Database.Cfgskill.Get(nextSkillId).SkillName;
                UIResourPath.SetAllIcon(ResourceType.Skill, skillTips_nextSkillIcon, nextSkillCfg.SkillIcon.ToString());
			}
		}
		skillTipsPanel.SetActive(true);
	}

	void CloseSkillTipsPanel()
	{
		skillTipsPanel.SetActive(false);
	}

	/// <summary>
	/// Returns early, leaving the buttons as they were, when the wake info or the current-level
	/// config is missing.
	/// </summary>
	void UpdateSkillData()
	{
		curCareer = 101;//默认101战士
		if(PelnoTra.LPersistentData.props != null)
			curCareer = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Career);
		curCardInfo = TransformManager.Instance.GetWakeInfo(currCardId);
		if(curCardInfo == null )
			return;
		curCardCfg = Database.Cfgtransform.Get(Database.Cfgplayer_desc.GetBaseCareer(curCareer),currCardId,curCardInfo.m_level);
		if (curCardCfg == null) {
			return;
		}

		// The slot key is the card id modulo 4, with 0 mapped to 4: card 7 gives 3, card 8 gives
		// 4.
		int pos = currCardId%4==0? 4 : currCardId%4;
		curStartPassiveSkills = TransformManager.Instance.goddessStartPassiveSkillsMap[pos];

		UIResourPath.SetAllIcon(ResourceType.Skill, activeSkillBtn.transform.Find("icon").GetComponent<UISprite>(), Database.Cfgskill.Get(curCardCfg.activeSkills[0]).SkillIcon.ToString());
		// Until progress exceeds 100, the active icon is gray and the label shows the unlock text
		// with level 1.
		activeSkillBtn.transform.Find("lock").gameObject.SetActive(curCardInfo.m_activeProgress > 100 ? false : true);
		if (curCardInfo.m_activeProgress > 100) 
        {
			activeSkillBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.white;
			activeSkillBtn.transform.Find("name").GetComponent<UILabel>().text = Database.Cfgskill.Get(curCardCfg.activeSkills[0]).SkillName;
		} 
        else 
        {
			activeSkillBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.gray;
			activeSkillBtn.transform.Find("name").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.goddess_skill_unlock), 1);
		}

		for (int i = 0; i < 3; i++) 
        {
			//锁定
			if (i + 1 > curCardInfo.m_unlockStateMax) 
            {
				//（锁定技能）绘制初始技能图标
				Database.Cfgtransform tempCardCfg = Database.Cfgtransform.Get(curCardInfo.m_cardID, i + 1); //这里特殊取得下一级就行
				if (i == 0 ) 
                {
                    UIResourPath.SetAllIcon(ResourceType.Skill, passiveSkill_IBtn.transform.Find("icon").GetComponent<UISprite>(), Database.Cfgskill.Get(curStartPassiveSkills[i]).SkillIcon.ToString());
					passiveSkill_IBtn.transform.Find("lock").gameObject.SetActive(true);
					passiveSkill_IBtn.transform.Find("name").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.goddess_skill_unlock), tempCardCfg.Level);
					passiveSkill_IBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.gray;
				} 
                else if (i == 1) 
                {
                    UIResourPath.SetAllIcon(ResourceType.Skill, passiveSkill_IIBtn.transform.Find("icon").GetComponent<UISprite>(), Database.Cfgskill.Get(curStartPassiveSkills[i]).SkillIcon.ToString());
					passiveSkill_IIBtn.transform.Find("lock").gameObject.SetActive(true);
					passiveSkill_IIBtn.transform.Find("name").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.goddess_skill_unlock), tempCardCfg.Level);
					passiveSkill_IIBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.gray;
				} 
                else if (i == 2) 
                {
                    UIResourPath.SetAllIcon(ResourceType.Skill, passiveSkill_IIIBtn.transform.Find("icon").GetComponent<UISprite>(), Database.Cfgskill.Get(curStartPassiveSkills[i]).SkillIcon.ToString());
					passiveSkill_IIIBtn.transform.Find("lock").gameObject.SetActive(true);
					passiveSkill_IIIBtn.transform.Find("name").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.goddess_skill_unlock), tempCardCfg.Level);
					passiveSkill_IIIBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.gray;
				}
			} 
            else if (i == 0) 
            {
                UIResourPath.SetAllIcon(ResourceType.Skill, passiveSkill_IBtn.transform.Find("icon").GetComponent<UISprite>(), Database.Cfgskill.Get(curCardCfg.passiveSkills[i]).SkillIcon.ToString());
				passiveSkill_IBtn.transform.Find("lock").gameObject.SetActive(false);
				passiveSkill_IBtn.transform.Find("name").GetComponent<UILabel>().text = Database.Cfgskill.Get(curCardCfg.passiveSkills[i]).SkillName;
				passiveSkill_IBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.white;
			} 
            else if (i == 1) 
            {
                UIResourPath.SetAllIcon(ResourceType.Skill, passiveSkill_IIBtn.transform.Find("icon").GetComponent<UISprite>(), Database.Cfgskill.Get(curCardCfg.passiveSkills[i]).SkillIcon.ToString());
				passiveSkill_IIBtn.transform.Find("lock").gameObject.SetActive(false);
				passiveSkill_IIBtn.transform.Find("name").GetComponent<UILabel>().text = Database.Cfgskill.Get(curCardCfg.passiveSkills[i]).SkillName;
				passiveSkill_IIBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.white;
			} 
            else if (i == 2) 
            {
                UIResourPath.SetAllIcon(ResourceType.Skill, passiveSkill_IIIBtn.transform.Find("icon").GetComponent<UISprite>(), Database.Cfgskill.Get(curCardCfg.passiveSkills[i]).SkillIcon.ToString());
				passiveSkill_IIIBtn.transform.Find("lock").gameObject.SetActive(false);
				passiveSkill_IIIBtn.transform.Find("name").GetComponent<UILabel>().text = Database.Cfgskill.Get(curCardCfg.passiveSkills[i]).SkillName;
				passiveSkill_IIIBtn.transform.Find("icon").GetComponent<UISprite>().color = Color.white;
			}
		}
	}

	#endregion

	/// <summary>
	/// Head rows, matched by index to the config list built in UpdateUI.
	/// </summary>
	private List<Transform> listTrans;
	private UILabel lblName;
	private UILabel lblDesc;
	private UILabel lblLv;
	private GameObject goNextLv;
	private UILabel lblNextLv;
	private List<Transform> listTransProperty;
	private UILabel lblTotalPower;
	private UILabel lblCostPower;
	private Transform transModelRoot;
	private Transform transModel;
	/// <summary>
	/// Last path requested by ShowModel or LoadBg; both skip a load when the new path matches.
	/// </summary>
	private string lastModelPath;
	private Animation animModel;
	/// <summary>
	/// Game time of the last level-up effect, used for the two-second limit.
	/// </summary>
	private float lastPlayVfxTime;
	private GameObject goGoddessRedPoint;
	private GameObject goGoddessResRedPoint;
	private UITexture texBg;
	private UITexture bg;
	private GameObject Optionsbutn;
	/// <summary>
	/// Config for the selected card at its current wake level, set by UpdateSkillData and read by
	/// the skill tips.
	/// </summary>
	private Database.Cfgtransform curCardCfg;
	private Network.Messages.WakeInfo curCardInfo;
	private GameObject goFightBtn;
	private GameObject goShapeBtn;
	private GameObject activeSkillBtn;
	private GameObject passiveSkill_IBtn;
	private GameObject passiveSkill_IIBtn;
	private GameObject passiveSkill_IIIBtn;
	private GameObject skillTipsPanel;
	private Transform skillTipsPanelOffset;
	private GameObject skillTipsPanelMaskBtn;
	private UISprite skillTips_Bg;
	private GameObject skillTips_Line;
	private UISprite skillTips_skillSlot;
	private UISprite skillTips_skillIcon;
	private UILabel skillTips_skillTitle;
	private UILabel skillTips_skillName;
	private UILabel skillTips_skillDescribe;
	private UILabel skillTips_nextLevelCondition;
	private UILabel skillTips_nextLevelDescribe;
	private GameObject skillTips_NextRoot;
	private UISprite skillTips_nextSkillIcon;
	private UILabel skillTips_nextSkillName;
	private GameObject skillTips_nextSkillRoot;
	private GameObject lookingShapeGo;
	private GameObject lookingTextureGo;
	private GameObject tipRoot;
	private UILabel tipLbl;
	/// <summary>
	/// Set by Open. While currCardId is -1, UpdateUI then prefers openWithGoddessId.
	/// </summary>
	private bool openWithGoddess;
	private int openWithGoddessId;
	private int timeID;
	/// <summary>
	/// Token counter for ShowShapeModel; only the load holding the newest value is kept.
	/// </summary>
	private int shapeModelLoadId;

	/// <summary>
	/// -1 means no card is selected yet, and UpdateUI then picks one.
	/// </summary>
	private int currCardId = -1;
	private int currIdleRestIndex = 1;

	/// <summary>
	/// Local shifts from the button position: offSet for the tall tips, offSet_Lock for the short
	/// locked ones.
	/// </summary>
	private Vector3 offSet = new Vector3(-200, 200, 0);
	private Vector3 offSet_Lock = new Vector3(-200, 55, 0);
	
	/// <summary>
	/// Starts true, so the model view is shown first.
	/// </summary>
	private bool isLookingShape = true;
	private string lastBgPath = "";
}
