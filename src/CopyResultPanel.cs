/*
 * Builds and plays the end-of-dungeon result screen: reward, time, rank, per-player damage,
 * dropped items and an exp bar that fills up. SetCopyResult and SetPlayerHurt load the data.
 * SetCopyResult also stamps curTime, which starts the clock for both the reveal and the auto-leave
 * countdown. After that, OnUpdate polls each frame: OpenPanel waits waitTime seconds, then
 * schedules a chain of TimerUtil timeouts that reveal the score, the damage list, the drops one by
 * one, and finally the leave button. The exp bar only moves once two callbacks have both run: the
 * score tween's finish sets speed, and the damage grid tween's finish sets isStart.
 */
using UnityEngine;
using Locale;
using Common;
using Database;
using System;
using System.Collections;
using System.Collections.Generic;
using Common.ClientLog;
using Network;
using Network.Messages;
using GwConstDefine;
using UICommon;

public class CopyResultPanel : UIScene
{
	/// <summary>
	/// Seconds before the panel leaves on its own, counted from curTime. SetCopyResult replaces the
	/// default with the map's finish_time when that config exists.
	/// </summary>
	int leaveTime = 10;
	int setHurtNum = 1;
	const int lineNum = 5;
	/// <summary>
	/// Delay in seconds between SetCopyResult and OpenPanel revealing the panel's content.
	/// </summary>
	const float waitTime = 3.0f;
	/// <summary>
	/// Degrees per second used by ChangeSun; the two sun sprites turn in opposite directions at
	/// this rate.
	/// </summary>
	const float sunSpeed = 20f;
	const int itemMinCount = 15;
    const string vfxPath_Perfect = "ui/vfx_25_104";
    const string vfxPath_Win = "ui/vfx_25_51";
    const string vfxPath_Point = "ui/vfx_25_105"; 
	const string Texture_win_Path = "Textures/UI/Base_Bg_51"; 
    private UInt16 curMapId;
	Vector3 m_modelScale = new Vector3(140f,140f,140f);
	Vector3 m_modelPos = Vector3.zero;
	Vector3 m_goddessPos = Vector3.zero;

	GameObject[] m_items;

	/// <summary>
	/// Pairs a player id with that row's head texture transform, so OnPicDownloadHandler can fill
	/// the right slot when an avatar arrives.
	/// </summary>
	List<NewFriendChatPanel.ChatInfoTrans> teamIconList = new List<NewFriendChatPanel.ChatInfoTrans>();
	/// <summary>
	/// Sorted highest combined player-plus-pet damage first by SetPlayerHurt. Its count sets the
	/// damage grid layout and the delays OpenPanel uses for items and the leave button.
	/// </summary>
	List<CopyMapStatHurt> hurtList = new List<CopyMapStatHurt>();
	List<CopyMapDropItem> m_dropItems = new List<CopyMapDropItem>();

	/// <summary>
	/// ShowPlayerHurt moves the damage grid to the first position for a single entry and to the
	/// second position otherwise.
	/// </summary>
	Vector3 hurtGridPosForOne = new Vector3(-37f,-195.9f,0f);
	Vector3 hurtGridPosForMore = new Vector3(-71.3f,-195.9f,0f);
    /// <summary>
    /// Exp bar and item positions: the one-row pair is used for up to two damage entries, the
    /// two-row pair for three or more.
    /// </summary>
    Vector3 expPosForOneRow = new Vector3(228f,-491.8f,0f);
    Vector3 expPosForTwoRow = new Vector3(228f,-570f,0f);
    Vector3 itemPosForOneRow = new Vector3(69.2f,-279.8f,0f);
    Vector3 itemPosForTwoRow = new Vector3(69.2f,-359.6f,0f);

	Transform offsetTrs;
	UILabel m_leavePrompt;

	UILabel m_exp;
	UILabel m_gold;
    UISprite m_scorePic;
    UISprite m_scoreBG;
    UILabel m_Score1;
	UILabel m_time;
    
	Transform m_sunOne;
	Transform m_sunTwo;
	/// <summary>
	/// Time.time when SetCopyResult ran; both the reveal delay and the leave countdown measure from
	/// it.
	/// </summary>
	float curTime;
	/// <summary>
	/// Stays false until the reveal; once OpenPanel sets it, the timeout chain is never scheduled
	/// again.
	/// </summary>
	bool isOpen;
	Texture m_BlueBg;
    UITexture BlueBg;
	Transform hurtParentTrs;
	Transform pastTrs;

	Transform m_playerRole;
	GameObject m_playerWhirl;
	PlayerSkinUI roleSkinUi;
	
	Transform rolePosTrs;
	Transform m_goddessRole;
	Transform goddessPosTrs;
    Transform transModel;

    GameObject m_goddessWhirl;

	UIProgressBar expBar;
	UILabel addExp;
	UILabel showLvl;
	/// <summary>
	/// Exp gained this run; oldExp is the exp before it (current minus reward), and fullNum is the
	/// max exp used for the bar ratio.
	/// </summary>
	uint addExpValue;
	int oldExp;
    int fullNum;

	GameObject itemRoot;
	/// <summary>
	/// Set by UpdateOnceMoreBtn from the remaining entry count; OnceAgain only sends a request when
	/// it is true.
	/// </summary>
	bool canContinue;
	UISprite continueBG;
	/// <summary>
	/// Exp already animated in UpdateExpBar; it is reset to 0 when the fill completes.
	/// </summary>
	float addCount;
	bool isStart;
	float speed;

    Transform perfectVfxRoot;
    Transform winVfxRoot;
    Transform pointVfxRoot;

	GameObject ScoreRoot;
	GameObject TimeRoot;
	GameObject LeaveBtn;
	GameObject OnceMoreBtn;
	GameObject WinGo;

    TweenPosition offsetTween;

    GameObject noAwardTips;
    /// <summary>
    /// When true, the item area shows noAwardTips instead of listing dropped items.
    /// </summary>
    bool isAssit=false;
    UIArrayTexture myHurt;
	/// <summary>
	/// Caches the panel's transforms, starts the background texture load, and wires up click
	/// handlers plus the map-change and avatar-download events. The content stays hidden until
	/// OpenPanel runs.
	/// </summary>
	override protected void OnUIResLoaded()
	{
		UIMask.forceHide = true;
		offsetTrs = rootTransform.FindChild("Anchor/Offset");
	    myHurt = offsetTrs.Find("myHurt/Value").GetComponent<UIArrayTexture>();
        offsetTween = offsetTrs.GetComponent<TweenPosition>();

		m_leavePrompt = offsetTrs.FindChild("LeavePrompt").GetComponent<UILabel>();
		pastTrs = offsetTrs.FindChild("Past");
		m_exp = pastTrs.FindChild("Exp").GetComponent<UILabel>();
		m_gold = pastTrs.FindChild("Gold").GetComponent<UILabel>();
		
		m_scorePic = pastTrs.FindChild("ScoreRoot/Score").GetComponent<UISprite>();
        m_scoreBG = pastTrs.FindChild("ScoreRoot/Score/BG").GetComponent<UISprite>();
		m_Score1 = pastTrs.FindChild("Score1").GetComponent<UILabel>();
		m_Score1.gameObject.SetActive(false);

	    m_time = pastTrs.FindChild("TimeRoot/Time").GetComponent<UILabel>();

	    m_sunOne = pastTrs.FindChild("ScoreRoot/Score/Sun0");
		m_sunTwo = pastTrs.FindChild("ScoreRoot/Score/Sun1");
		
		hurtParentTrs = offsetTrs.FindChild("TotalHurt");
		BlueBg=pastTrs.FindChild("BG").GetComponent<UITexture>();
		itemRoot = offsetTrs.FindChild("Items").gameObject;
		// The background texture loads asynchronously. If the texture or target widget is missing
		// when it arrives, the texture is unloaded; otherwise it is recorded in m_dynaUsedTextures
		// and set on both background UITextures.
		TextureLoader.AsyncLoadTexture(Texture_win_Path, delegate(UnityEngine.Object texture){
			Texture2D usedTexture = texture as Texture2D;
			if ( texture != null && BlueBg != null)
			{
				m_dynaUsedTextures.Add( usedTexture);
				BlueBg.mainTexture = usedTexture as Texture;
				pastTrs.FindChild("BG/Texture").GetComponent<UITexture>().mainTexture = usedTexture as Texture;
			}
			else
			{
				TextureLoader.UnloadTexture( ref usedTexture);
			}
		} );
		UIEventListener.Get( m_leavePrompt.gameObject).onClick += LeaveCopyMap;
		UIEventListener.Get( offsetTrs.FindChild ("OnceAgain").gameObject ).onClick += OnceAgain;
        continueBG = offsetTrs.FindChild("OnceAgain/BG").GetComponent<UISprite>();

		LoadLocalPlayerInit();
        // This subscription and the avatar-download one are removed again in OnPreDestroy.
        Game.Sig.scene.slot_ChangeMap += MapChanged;

		// isOpen is still false here, so the content starts hidden.
		offsetTrs.gameObject.SetActive(isOpen);

		Singleton<global::Friends.RoleHeadPicManager>.Instance.onPicDownload += OnPicDownloadHandler;

		// Requests the friend list; SetHurtInfo later asks FriendsManager whether each teammate is
		// already a friend to decide whether to show the add-friend button.
		FriendsManager.Instance.RequestAllListByType(FriendsCategory.Friend);

		ScoreRoot = pastTrs.FindChild("ScoreRoot").gameObject;
		TimeRoot = pastTrs.FindChild("TimeRoot").gameObject;
		LeaveBtn = m_leavePrompt.gameObject;
		OnceMoreBtn = offsetTrs.FindChild("OnceAgain").gameObject;
        noAwardTips = offsetTrs.Find("Items/noAwardTips").gameObject;
        // Kept disabled until OpenPanel enables it for a short burst after the score appears.
        if (offsetTween != null)
        {
            offsetTween.enabled = false;
        }
        UIManager.Instance.OpenCamera(Common.CameraType.UICamera3);
	}

	/// <summary>
	/// Goes through every registered row whose id matches the downloaded one. When both a picture
	/// and a UITexture exist, it shows the picture and hides the fallback icon sprite; otherwise
	/// the sprite shows. SetHurtInfo also calls it directly so an already available picture is used
	/// straight away.
	/// </summary>
	void OnPicDownloadHandler(ulong id)
	{
		if(teamIconList.Count > 0)
		{
            for(int i = 0;i<teamIconList.Count;i++)
            {
                if(id == teamIconList[i].sendId)
                {
                    Texture2D texture = Singleton<global::Friends.RoleHeadPicManager>.Instance.GetRoleHeadPic(teamIconList[i].sendId, true);
                    UITexture icon = teamIconList[i].trans.GetComponent<UITexture>();
                    GameObject iconBG = teamIconList[i].trans.parent.transform.FindChild("icon").gameObject;
                    if (texture != null && icon != null)
                    {
                        iconBG.SetActive(false);
                        icon.gameObject.SetActive(true);
                        icon.mainTexture = texture;
                    }
                    else
                    {
                        iconBG.SetActive(true);
                        icon.gameObject.SetActive(false); 
                    } 
                }
            }
		}
	}

	/// <summary>
	/// Runs every frame: the one-time reveal check, the countdown, the sun rotation and the exp
	/// fill.
	/// </summary>
	public override void OnUpdate()
	{
	    OpenPanel();
	    LeaveTime(Time.time);
	    ChangeSun(Time.deltaTime);
        UpdateExpBar(Time.deltaTime);
	}

	/// <summary>
	/// Times are counted from the reveal. With 3 damage rows and 4 drops: the score shows at 1.5s,
	/// time and damage at 2s, items start at 3*0.4+2=3.2s and the last lands at 4.0s (0.2s each),
	/// and the leave button fades in at 1.2+3+0.8=5.0s.
	/// </summary>
	void OpenPanel()
	{
		if(!isOpen)
		{
			if(Time.time - curTime > waitTime)
			{
				isOpen = true;
				offsetTrs.gameObject.SetActive(isOpen);
                ScoreRoot.SetActive(false);
					TimeRoot.SetActive(false);
					LeaveBtn.SetActive(false);
					OnceMoreBtn.SetActive(false);

                // The win banner starts at zero scale so its TweenScale can grow it in; the win
                // VFX attaches once that tween finishes.
                WinGo.transform.localScale = Vector3.zero;
				TweenScale sca=WinGo.GetComponent<TweenScale>();
                if(sca)
                {
					sca.PlayForward();
                    SoundSystem.Instance.Play("pvp_success");
                    sca.onFinished.Add(new EventDelegate(() => LoadVFX(winVfxRoot, vfxPath_Win, 180, 0)));
                }
                // After 1.5s the score appears and offsetTween runs for 0.3s. The offset is then
                // pinned back to local zero so the panel ends at a fixed place.
                TimerUtil.SetTimeOut(1.5f, () => 
                {
                    if (ScoreRoot != null)
                        ScoreRoot.SetActive(true);

                    if (offsetTween != null)
                    {
                        offsetTween.enabled = true;
                    }
                   

                    TimerUtil.SetTimeOut(0.3f, () =>
                    {
                        // Unity's overloaded equality makes a destroyed panel compare equal to
                        // null, so a late timeout returns early instead of touching destroyed
                        // objects.
                        if (this == null)
                            return;

                        if (offsetTween != null)
                        {
                            offsetTween.enabled = false;
                        }
                        this.offsetTrs.transform.localPosition = Vector3.zero;
                    });

                    // speed starts at 0 and is only set when this tween finishes. Until then,
                    // UpdateExpBar adds nothing even if isStart is already true.
                    TweenScale scoreScale=m_scorePic.GetComponent<TweenScale>();

                        if(scoreScale)
                        {
                            scoreScale.PlayForward();
                            scoreScale.onFinished.Add(new EventDelegate(() => 
                            {
                                LoadVFX(perfectVfxRoot, vfxPath_Perfect, 50, 0);
                                // Sets the exp bar speed so the full reward fills in about five
                                // seconds; for example, 1000 exp gives 200 per second. The
                                // division is done in floating point so small rewards still fill.
                                speed = addExpValue/5f;
                             }));
                        }

                    

                });

                // The time label and damage rows appear at 2s. ShowPlayerHurt's grid tween then
                // sets isStart.
                TimerUtil.SetTimeOut(2f, () => 
                {
                    if (this == null)
                        return;

                    TimeRoot.SetActive(true);
					ShowPlayerHurt();
                });


                // Each damage row adds 0.4s so the items wait for the damage list; for example, 2
                // rows give 2.8s.
                float hurtTimer = hurtList.Count * 0.4f + 2;
                TimerUtil.SetTimeOut(hurtTimer, () =>
                {
                    if (this == null)
                        return;
                    itemRoot.transform.localScale = Vector3.one;
                    if (isAssit)
                    {
                        noAwardTips.SetActive(true);
                    }
                    else
                    {
                        // Reveals the drops one at a time with a 0.2s gap; see
                        // SetDropItemIEnumerator.
                        StartCoroutine(SetDropItemIEnumerator(m_dropItems));
                    }
                });

				// Null lists count as zero. The extra 0.2s per drop matches the coroutine's wait
				// per item, so the leave button comes after the last item.
				float totalTimer = (this.hurtList == null ? 0 : this.hurtList.Count * 0.4f) + 3f + (this.m_dropItems == null ? 0 : this.m_dropItems.Count * 0.2f);
                TimerUtil.SetTimeOut(totalTimer, () =>
                {
                    if (this == null)
                        return;
                       LeaveBtn.SetActive(true);
                        TweenAlpha tp_l = LeaveBtn.GetComponent<TweenAlpha>();
                        if (tp_l)
                        {
                           tp_l.PlayForward();
                        }
                });
			}
		}
	}

	/// <summary>
	/// Undoes OnUIResLoaded: restores the mask flag, removes both event handlers, destroys the
	/// loaded models and any point VFX, and closes the extra UI camera.
	/// </summary>
	protected override void OnPreDestroy()
	{
		UIMask.forceHide = false;
        Game.Sig.scene.slot_ChangeMap -= MapChanged;
		Singleton<global::Friends.RoleHeadPicManager>.Instance.onPicDownload -= OnPicDownloadHandler;
		LoadLocalPlayerUninit();
        if (pointVFX != null)
        {
            Singleton<UniScene.VFXManager>.Instance.Unload(pointVFX);
            
        }
        UIManager.Instance.CloseCamera(Common.CameraType.UICamera3);
	}

	/// <summary>
	/// Caches the anchors for the player and goddess models. It turns the UI anchor positions into
	/// 3D camera positions so the models sit over their UI slots. It also caches the exp bar
	/// widgets and the VFX roots.
	/// </summary>
	void LoadLocalPlayerInit()
	{
		m_playerRole = pastTrs.FindChild("Player/Role");
		m_playerWhirl = pastTrs.FindChild("Player/Whirl").gameObject;
		rolePosTrs = pastTrs.FindChild("Player/RolePos");
		m_modelPos = CommonHelper.UIHelps.GetPositionFromUICameraTo3DCamera(rolePosTrs.position);
		m_playerRole.localScale = m_modelScale;
		
        m_goddessRole = pastTrs.FindChild("PlayerGodsess/RoleGoddess");
		goddessPosTrs = pastTrs.FindChild("PlayerGodsess/RoleGoddessPos");
		m_goddessWhirl = pastTrs.FindChild("PlayerGodsess/RoleWhirl").gameObject;

		m_goddessPos = CommonHelper.UIHelps.GetPositionFromUICameraTo3DCamera(goddessPosTrs.position);
        UIEventListener.Get(m_goddessWhirl).onDrag = delegate(GameObject _go, Vector2 delta) { };

		expBar =  pastTrs.FindChild("ExpProgressBar").GetComponent<UIProgressBar>();
		addExp = pastTrs.FindChild("ExpProgressBar/progressValue").GetComponent<UILabel>();
		showLvl = pastTrs.FindChild("ExpProgressBar/lvlValue").GetComponent<UILabel>();
        perfectVfxRoot = m_scorePic.transform;
        winVfxRoot = pastTrs.FindChild("BG/Texture").transform;
		WinGo = pastTrs.FindChild("BG/Sprite").gameObject;
	}

	/// <summary>
	/// Builds the local player's skin from persistent properties. Only the weapon and breastplate
	/// slots of equipId are filled. The skin is placed at the converted anchor position and scaled
	/// by 0.8.
	/// </summary>
	void LoadLocalPlayerModel()
	{
        if (PelnoTra.LPersistentData.props == null)
            return;

        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;

		int[] equipId = new int[4];
		int career = props.GetBaseProp<int>(RolebaseAttribute.Career);
		int race = props.GetBaseProp<int>(RolebaseAttribute.Race);
		int golesm = props.GetBaseProp<int>(RolebaseAttribute.Sex);
		int HeadID = props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
        // Weapon
        equipId[0] = props.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);
        equipId[3] = props.GetBaseProp<int>(RolebaseAttribute.Breastplate);

        
        int wingId = props.GetBaseProp<int>(RolebaseAttribute.WingLevel);
        roleSkinUi = new PlayerSkinUI(race, golesm, career, HeadID, equipId[0], equipId[3], wingId, itemMinCount, string.Empty);
        
        if(roleSkinUi.skin != null)
        {
            roleSkinUi.skin.SetChangeCallback(OnSkinChange);
            roleSkinUi.skin.root.parent = m_playerRole;
            roleSkinUi.skin.root.Reset();
            roleSkinUi.skin.root.position = m_modelPos;
            roleSkinUi.skin.root.transform.localScale = Vector3.one * 0.8f;

            // Fashion is applied only when bit 0 of FashionFlag is clear; for example, flag 2
            // applies it and flag 3 does not.
            if ((props.GetBaseProp<int>(RolebaseAttribute.FashionFlag) & 1) == 0)
                roleSkinUi.SetFashion(PelnoTra.LPersistentData.localPlayer.GetProp_FashionList());
        }

        // LoadLocalPlayerUninit nulls roleSkinUi, so the delayed victory animation does nothing
        // once the panel is gone.
        TimerUtil.SetTimeOut(2.6f, () =>
        {
            if (roleSkinUi == null)
                return;
            roleSkinUi.Play("victory", WrapMode.Loop);
        });
        
	}

    /// <summary>
    /// A change callback of type 4 restarts the looping victory animation so it keeps playing after
    /// the skin changes.
    /// </summary>
    void OnSkinChange(int type, object param)
    {
        if (type == 4)
        {
            roleSkinUi.Play("victory", WrapMode.Loop);
        }
    }

	/// <summary>
	/// Loads the goddess model chosen by base career, goddess id and level. GoddessShapeId is
	/// 1-based, so shape 1 picks Model[0]. The C# literal "\\\\" is two backslash characters, and
	/// each such pair is replaced with "/".
	/// </summary>
	void LoadPlayerGoddess()
	{
        if (PelnoTra.LPersistentData.props == null)
            return;
        PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
		int Factionid = props.GetBaseProp<int>(RolebaseAttribute.Career);
		int GoddessId = props.GetBaseProp<int>(RolebaseAttribute.GoddessId);
		int GoddessLevel = props.GetBaseProp<int>(RolebaseAttribute.GoddessLevel);
		int GoddessShapeId = props.GetBaseProp<int>(RolebaseAttribute.GoddessShapeId);

		int career = Database.Cfgplayer_desc.GetBaseCareer(Factionid);
		Database.Cfgtransform config_gd = Database.Cfgtransform.Get(career, GoddessId, GoddessLevel);
		if (config_gd == null)
			return;

		string path = ("Prefab/role/monster/" + config_gd.Model[GoddessShapeId - 1]).ToString().Replace("\\\\", "/");

		UniScene.GameAssetsLoader.LoadModelFromFileAsync(path, (Transform objHandler) =>
		{
			if (!objHandler)
				return;
			// The load is asynchronous; if the panel has closed by then, the loaded model is
			// unloaded instead of being attached.
			CopyResultPanel openPanel = UIManager.Instance.FindUISceneByType<CopyResultPanel>();

			if (null != openPanel)
			{
                transModel = objHandler;
                transModel.parent = m_goddessRole;
                Common.UnityUtils.SetLayerRecursively(transModel, UniScene.LayerUtils.UIRole);
                transModel.localScale = Vector3.one * 70;
                transModel.localRotation = Quaternion.Euler(0f, 177f, 0f);
                Animation anim = transModel.GetComponent<Animation>();
                transModel.position = this.m_goddessPos;

				if (anim != null)
				{
					anim.Play("idle");
					anim["idle"].wrapMode = UnityEngine.WrapMode.Loop;
				}
			}
			else
			{
				UniScene.GameAssetsLoader.Unload(ref objHandler);
			}
		});
	}

	/// <summary>
	/// Releases what the model loaders created; called from OnPreDestroy.
	/// </summary>
	void LoadLocalPlayerUninit()
	{
		if (this.roleSkinUi != null)
		{
			this.roleSkinUi.Destroy();
			this.roleSkinUi = null;
		}
        if (transModel != null)
		{
            UniScene.GameAssetsLoader.Unload(ref transModel);
		}
	}

	/// <summary>
	/// Turns both models with horizontal drag, each in its own way: the skin through its own drag
	/// handler, the goddess by rotating about Y by minus the x delta.
	/// </summary>
	void OnDrag_whirl( GameObject go, Vector2 m )
	{
		if( roleSkinUi!=null ) roleSkinUi.OnDrag_Role(null, m);
		if (transModel != null)
			transModel.transform.Rotate(0, -m.x, 0);
	}

	/// <summary>
	/// Entry point for the result message. It reads the assist flag and map config, fills the
	/// labels, stamps curTime, loads the models 0.5s later, seeds the exp bar and checks whether
	/// "once again" is allowed.
	/// </summary>
	public void SetCopyResult( GS2U_CopyMapResult result  )
	{
		if (result == null)
			return;

        isAssit = result.m_isAssist;

        Database.Cfgmapsetting config_map = Database.Cfgmapsetting.Get(result.m_copyMapID);
		curMapId = result.m_copyMapID;
		if( config_map != null )
			leaveTime = config_map.finish_time;

		SetResultInfo( result );
		// The old list is emptied before the field is pointed at the message's list; the drop
		// coroutine reads the new list later.
		m_dropItems.Clear();
		m_dropItems = result.m_dropItems ;
		// Announces the result to other listeners with the map config, which may be null when the
		// map id has no config.
		Game.Sig.scene.emit_CopyMapResult.Invoke(config_map);
		curTime = Time.time;
		Root.PostCall( delegate{
			LoadLocalPlayerModel();
			LoadPlayerGoddess();
		} , 0.5f);
		SetExp(result.m_expReward);

		UpdateOnceMoreBtn();
	}

    /// <summary>
    /// root, scale and layer travel through the loader as arrObj and are read back by index. A
    /// layer of 0 selects UITop and anything else UI. The effect is parented to root, centred, and
    /// scaled uniformly.
    /// </summary>
    void LoadVFX(Transform root,string path,float scale,int layer=0)
    {
        Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>(path, true, (vfx_halo, arrObj) =>
            {
                if (vfx_halo == null)
                    return;

                if (arrObj == null)
                {
                    Singleton<UniScene.VFXManager>.Instance.Unload(vfx_halo);
                    return;
                }
                int vfxLayer = ((int)arrObj[2] == 0) ? UniScene.LayerUtils.UITop : UniScene.LayerUtils.UI;
                
                Common.UnityUtils.SetLayerRecursively(vfx_halo.transform, vfxLayer);
                vfx_halo.transform.SetParent((Transform)arrObj[0]);
                vfx_halo.transform.localPosition = new Vector3(0f, 0f, 0f);
                vfx_halo.transform.localScale = (float)arrObj[1] * Vector3.one;
            }, new object[] { root, scale ,layer});
    }

    /// <summary>
    /// Kept so OnPreDestroy can unload it. LoadPointVFX stores the loaded effect here hidden
    /// instead of leaving it visible.
    /// </summary>
    VFXffect pointVFX;
    void LoadPointVFX(Transform root, string path, float scale, int layer = 0)
    {
        Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>(path, true, (vfx_halo, arrObj) =>
        {
            if (vfx_halo == null)
                return;

            if (arrObj == null)
            {
                Singleton<UniScene.VFXManager>.Instance.Unload(vfx_halo);
                return;
            }
            int vfxLayer = ((int)arrObj[2] == 0) ? UniScene.LayerUtils.UITop : UniScene.LayerUtils.UI;

            Common.UnityUtils.SetLayerRecursively(vfx_halo.transform, vfxLayer);
            vfx_halo.transform.SetParent((Transform)arrObj[0]);
            vfx_halo.transform.localPosition = new Vector3(0f, 0f, 0f);
            vfx_halo.transform.localScale = (float)arrObj[1] * Vector3.one;
            pointVFX = vfx_halo;
            pointVFX.gameObject.SetActive(false);
        }, new object[] { root, scale, layer });

    }

	/// <summary>
	/// Puts the bar at the pre-reward exp. For example, current exp 800 with a reward of 300 gives
	/// oldExp 500, and the bar shows the CalculateRatio of 500 against fullNum. addExpValue is
	/// stored even when properties are missing.
	/// </summary>
	void SetExp(uint expReward)
	{
		addExpValue = expReward;

		if (PelnoTra.LPersistentData.props == null)
			return;
		PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;

		int cur = props.GetBaseProp<int>(RolebaseAttribute.Exp);
        fullNum = props.GetBaseProp<int>(RolebaseAttribute.MaxExp);
		oldExp = cur - (int)addExpValue;
		float ratio = MathLib.CalculateRatio(oldExp, fullNum);
		expBar.value = ratio;

		int lvl = props.GetBaseProp<int>(RolebaseAttribute.Level);

		addExp.text = "+" + expReward;

		showLvl.text = "LV." + lvl;
	}

	/// <summary>
	/// Adds speed*deltaTime per frame; for example, speed 60 at 0.02s per frame adds 1.2. When
	/// addCount reaches the reward, the bar snaps to the exact final ratio, isStart clears and
	/// addCount resets. A zero reward goes straight to the final ratio on the first frame.
	/// </summary>
	void UpdateExpBar(float timeDelta)
	{
		if(isStart)
		{
			float expStep = speed * timeDelta;

			if(addCount < addExpValue)
			{
				addCount += expStep;
				float ratio = MathLib.CalculateRatio(oldExp + (int)addCount,fullNum);
				expBar.value = ratio;
			}
			else
			{
				float ratio = MathLib.CalculateRatio(oldExp + (int)addExpValue,fullNum);
				expBar.value = ratio;
				isStart = false;
				addCount = 0;
			}
		}
	}

	#region animtion
	/// <summary>
	/// Slides six elements in from 500 units to the side over 0.3s. When the first slide ends, the
	/// score, which starts at 2.5x scale with transparent sprites, fades in and shrinks to normal
	/// size.
	/// </summary>
	void StartAnimtion()
	{
		float timeCtrl = 0.3f;
		float offsetPos = 500;
		Transform totalHurtTrans = rootTransform.FindChild("Anchor/Offset/TotalHurt");
		Transform itemsTrans = rootTransform.FindChild("Anchor/Offset/Items");
		Transform titleTrans = rootTransform.FindChild("Anchor/Offset/Title");
		Transform timeTrans = rootTransform.FindChild("Anchor/Offset/Past/TimeRoot/Time");
		Transform expTrans = rootTransform.FindChild("Anchor/Offset/Past/Exp");
		Transform goldTrans = rootTransform.FindChild("Anchor/Offset/Past/Gold");
		Transform score = rootTransform.FindChild("Anchor/Offset/Past/ScoreRoot/Score");

		Transform[] nowTrsArray = new Transform[6] { totalHurtTrans, itemsTrans, titleTrans, timeTrans, expTrans, goldTrans };
		// TotalHurt enters from the left (negative offset); the other five enter from the right.
		float[] offsetArray = new float[6] { -offsetPos, offsetPos, offsetPos, offsetPos, offsetPos, offsetPos };

		for(int i = 0;i < nowTrsArray.Length;i++)
		{
			Vector3 targetPos = nowTrsArray[i].localPosition;
			Vector3 dis = targetPos;
			dis.x += offsetArray[i];
			nowTrsArray[i].localPosition = dis;
			TweenPosition tp = TweenPosition.Begin(nowTrsArray[i].gameObject,timeCtrl,targetPos);
			tp.PlayForward();

			if(i == 0 && score != null)
			{
				score.localScale = new Vector3(2.5f,2.5f,1f);
				UISprite[] sprs = score.GetComponentsInChildren<UISprite>(true);
				for(var j = 0;j < sprs.Length;j++)
					sprs[j].alpha = 0;
				tp.onFinished.Add(new EventDelegate(() =>
					{
						for(var j= 0;j < sprs.Length;j++)
							TweenAlpha.Begin(sprs[j].gameObject,timeCtrl,1);
						TweenScale.Begin(score.gameObject,timeCtrl,Vector3.one);
					}));
			}
		}
	}
	#endregion

    /// <summary>
    /// Keeps the message's list only when the message, its list and the local properties all exist;
    /// otherwise the list stays empty. The sort puts higher totals first: a player with 200 comes
    /// before one with 100+50=150.
    /// </summary>
    public void SetPlayerHurt(Network.Messages.GS2U_CopyMapStatHurtList info)
    {
        teamIconList.Clear();
        hurtList.Clear();

        var props = PelnoTra.LPersistentData.props;
        if (info != null && info.m_statList != null && props != null)
        {
            hurtList = info.m_statList;
        }

        hurtList.Sort( ( CopyMapStatHurt a, CopyMapStatHurt b) => {
            uint aHurt = a.m_playerHurt + a.m_petHurt;
            uint bHurt = b.m_playerHurt + b.m_petHurt;
            return bHurt.CompareTo(aHurt);
        } );
    }

	/// <summary>
	/// Turns on one grid child per entry (named "0", "1", ...) and picks the layout from the count.
	/// It fills each row, then tweens the grid into place; that tween starts the exp fill.
	/// </summary>
	void ShowPlayerHurt()
	{
		if(hurtList.Count > 0)
		{
			UIGrid grid = hurtParentTrs.FindChild("List/Grid").GetComponent<UIGrid>();

			for(int i = 0;i < hurtList.Count;i++)
			{
				SetHurtItemActive(i);
			}

			grid.Reposition();
			Vector3 gridPos;

			if(hurtList.Count == 1)
			{
				gridPos = hurtGridPosForOne;
			}
			else
			{
				gridPos = hurtGridPosForMore;
			}

			if(hurtList.Count <= 2)
			{
				itemRoot.transform.localPosition = itemPosForOneRow;

				expBar.transform.localPosition = expPosForOneRow;
			}
			else
			{
				itemRoot.transform.localPosition = itemPosForTwoRow;
				expBar.transform.localPosition = expPosForTwoRow;
			}

			for (int i = 0; i < hurtList.Count; i++)
			{
				var hurtStat = hurtList[i];
				TeamMemberInfo data = Singleton<NewTeamManager>.Instance.GetMemberInfo(hurtStat.m_roleID);

				// Rows for the local player, and rows with no team info, are labelled with the
				// local player's name and also set the large myHurt digit display.
				if (data == null || hurtStat.m_roleID == PelnoTra.LPersistentData.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID))
				{
					uint totalHurt = hurtStat.m_petHurt + hurtStat.m_playerHurt;
					// After the loop the format is "0.00", so scaled values show two decimal
					// places.
					string decimalFormat = "0.";

					for(int j = 0;j < 2;j++)
					{
						decimalFormat += "0";
					}

					string scaledText = "";

					// Scales by the largest power of ten reached and splits on the decimal point.
					// For example, 2,345,678 becomes 2.35, giving "2" and "35", plus a suffix
					// character chosen per magnitude. InvariantCulture keeps '.' as the separator
					// so Split('.') always finds it.
					if(totalHurt >= Mathf.Pow(10,9))
					{
						scaledText = (totalHurt / Mathf.Pow(10,9)).ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture);
						string[] tmpArr = scaledText.Split('.');
						UIArrayTexture.StrAndChar[] arr = new UIArrayTexture.StrAndChar[0];
						arr = new UIArrayTexture.StrAndChar[4] {
							new UIArrayTexture.StrAndChar(tmpArr[0],'1'),
							new UIArrayTexture.StrAndChar(':'.ToString()),
							new UIArrayTexture.StrAndChar(tmpArr[1],'1'),
							new UIArrayTexture.StrAndChar('='.ToString())
						};
						myHurt.SetStrContent(Color.white, arr);
					}
					else if(totalHurt >= Mathf.Pow(10,6))
					{
						scaledText = (totalHurt / Mathf.Pow(10,6)).ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture);
						string[] tmpArr = scaledText.Split('.');
						UIArrayTexture.StrAndChar[] arr = new UIArrayTexture.StrAndChar[0];
						arr = new UIArrayTexture.StrAndChar[4] {
							new UIArrayTexture.StrAndChar(tmpArr[0],'1'),
							new UIArrayTexture.StrAndChar(':'.ToString()),
							new UIArrayTexture.StrAndChar(tmpArr[1],'1'),
							new UIArrayTexture.StrAndChar('<'.ToString())
						};
						myHurt.SetStrContent(Color.white, arr);
					}
					else if(totalHurt >= Mathf.Pow(10,3))
					{
						scaledText = (totalHurt / Mathf.Pow(10,3)).ToString(decimalFormat, System.Globalization.CultureInfo.InvariantCulture);
						string[] tmpArr = scaledText.Split('.');
						UIArrayTexture.StrAndChar[] arr = new UIArrayTexture.StrAndChar[0];
						arr = new UIArrayTexture.StrAndChar[4] {
							new UIArrayTexture.StrAndChar(tmpArr[0],'1'),
							new UIArrayTexture.StrAndChar(':'.ToString()),
							new UIArrayTexture.StrAndChar(tmpArr[1],'1'),
							new UIArrayTexture.StrAndChar(';'.ToString())
						};
						myHurt.SetStrContent(Color.white, arr);
					}
					else
					{
						// Values below 1000 are shown as plain digits in a single part.
						scaledText = totalHurt.ToString();
						myHurt.SetStrContent(Color.white, new UIArrayTexture.StrAndChar[] { new UIArrayTexture.StrAndChar(scaledText, '!') });
					}
					SetHurtInfo(PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name),hurtStat.m_playerHurt, totalHurt, i);
				}
				else if(data != null)
				{
					uint totalHurt = hurtStat.m_petHurt + hurtStat.m_playerHurt;
					SetHurtInfo(data.m_playerName, hurtStat.m_playerHurt, totalHurt, i, data);
				}
			}

			// When the grid finishes moving, the exp bar is shown at full scale and isStart lets
			// UpdateExpBar begin.
			TweenPosition tpp = TweenPosition.Begin(grid.gameObject,0.4f,gridPos);

			tpp.onFinished.Add(new EventDelegate(()=>
				{
					expBar.transform.localScale = Vector3.one;
					isStart = true;
				}));

			tpp.PlayForward();
		}
	}

	/// <summary>
	/// Grid children are named by their index, so entry i uses "List/Grid/i".
	/// </summary>
	void SetHurtItemActive(int index)
	{
        Transform tt = hurtParentTrs.FindChild(string.Format("List/Grid/" + index));
        tt.gameObject.SetActive(true);
	}

	/// <summary>
	/// Fills one damage row. The shown value is the combined total passed as beHurt, formatted with
	/// UIData.FormatNum. Teammates get their head icon, are registered for avatar downloads, and
	/// show an add-friend button unless already friends. The local player's row uses their own icon
	/// and hides the avatar texture and the button.
	/// </summary>
	void SetHurtInfo(string playerName,ulong hurt,uint beHurt,int index ,TeamMemberInfo player = null)
	{
		Transform fatherTrs = hurtParentTrs.FindChild(string.Format("List/Grid/" + index));
		fatherTrs.gameObject.SetActive(true);

		if(fatherTrs != null)
		{
			fatherTrs.FindChild("playerName").GetComponent<UILabel>().text = playerName;
            fatherTrs.FindChild("Hurt/Value").GetComponent<UILabel>().text = UIData.FormatNum(beHurt, 2);
			UITexture head = fatherTrs.FindChild("playerHead/iconTexture").GetComponent<UITexture>();
			UISprite headBg = fatherTrs.FindChild("playerHead/icon").GetComponent<UISprite>();
			GameObject addFriend = fatherTrs.FindChild("AddFriend").gameObject;
            if (player != null)
			{
				PlayerCareer.SetHeadIcon( player.m_race,  player.m_sex,  (int)player.m_career,player.m_head, headBg );

				var info = new NewFriendChatPanel.ChatInfoTrans(player.m_playerID,head.transform);
            if (!teamIconList.Contains(info))
            {
            teamIconList.Add(info);
            }

                OnPicDownloadHandler(player.m_playerID);

				addFriend.SetActive( !FriendsManager.Instance.IsMyFriendByRoleId( player.m_playerID ) );
				// Assigned with = rather than +=, so showing the row again replaces the handler.
				// Clicking sends a friend request and greys the button.
				UIEventListener.Get( addFriend ).onClick = delegate(GameObject _go) {
					FriendsManager.Instance.RequestAddFriend(player.m_playerID);
					addFriend.GetComponent<UISprite>().color = Color.gray;
				};

			}
			else
			{
						PelnoTra.RolePropertyComponent props = PelnoTra.LPersistentData.props;
						int race = props.GetBaseProp<int>(RolebaseAttribute.Race);
						int golesm = props.GetBaseProp<int>(RolebaseAttribute.Sex);
						int career = props.GetBaseProp<int>(RolebaseAttribute.Career);
						int HeadID = props.GetBaseProp<int>(RolebaseAttribute.BaseHeadID);
                    PlayerCareer.SetHeadIcon(race, golesm, career, HeadID, headBg);

                    if (head.gameObject.activeSelf)
                    {
                        head.gameObject.SetActive(false);
                    }
                if (addFriend.activeSelf)
                {
                    addFriend.SetActive(false);
                }
			}
		}
	}

	/// <summary>
	/// Remaining seconds are truncated; for example, curTime 100, leaveTime 10 and now 104.7 give
	/// 5. At zero or below it leaves the map as if the prompt had been clicked.
	/// </summary>
	void LeaveTime(float time)
	{
		int timer = (int)(curTime + leaveTime - time);
		if(timer <= 0)
		{
			LeaveCopyMap(null);
		}
		else
		m_leavePrompt.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.common_leave), timer.ToString());
	}

	/// <summary>
	/// Equal and opposite Z rotation each frame makes the two sun sprites counter-rotate.
	/// </summary>
	void ChangeSun(float time)
	{
		m_sunOne.transform.localEulerAngles += new Vector3(0,0,time * sunSpeed);
		m_sunTwo.transform.localEulerAngles -= new Vector3(0,0,time * sunSpeed);
	}

	/// <summary>
	/// Fills time, gold and exp. Element-type maps show a point count instead of a rank and return
	/// early. Other maps get a rank from the challenge time thresholds; for example, with time_1=60
	/// and time_2=90, 75 seconds gives rank_2. Ranks 1 to 3 use the gold frame and 4 to 5 the
	/// silver frame.
	/// </summary>
	void SetResultInfo( GS2U_CopyMapResult result)
	{
		m_time.text = GetFormatTimeStr(result.m_second);

		m_gold.text = result.m_goldReward.ToString();

		m_exp.text = result.m_expReward.ToString();

        Cfgdungeonschallenge  config_challenge = Cfgdungeonschallenge.Get(result.m_copyMapID);
        Cfgmapsetting config_map =  Cfgmapsetting.Get ( (int)result.m_copyMapID);
        if (config_map != null)
        { 
            if(config_map.subtype==(int)MapSubType.Elements)
            {
                m_Score1.gameObject.SetActive(true);
                m_scorePic.gameObject.SetActive(false);
                if (Daily.PalacePanel.m_pointNum != 0)
                {
                    if (Daily.PalacePanel.GetgoddessHP() > 0)
                    {
                        // The label's current text is used as the format string, and the point
                        // count is put in its placeholder. One point less is shown when the
                        // goddess HP is 0 or below.
                        m_Score1.text = string.Format(m_Score1.text, Daily.PalacePanel.m_pointNum);
                    }
                    else
                    {
                        m_Score1.text = string.Format(m_Score1.text, Daily.PalacePanel.m_pointNum - 1);
                    }
                }
                return;
            }
                    if(config_challenge != null)
            {
                m_Score1.gameObject.SetActive(false);
                    m_scorePic.gameObject.SetActive(true);
                string score = null;
                string scoreBG = null;
            
                    if (result.m_second <= config_challenge.time_1)
                    {
                        score = "rank_1";
                        scoreBG = "BaseFrame_RankGold";
                        
                   
                    }
                    else if (result.m_second <= config_challenge.time_2)
                    {
                        score = "rank_2";
                        scoreBG = "BaseFrame_RankGold";
                    }
                    else if (result.m_second <= config_challenge.time_3)
                    {
                        score = "rank_3";
                        scoreBG = "BaseFrame_RankGold";
                    }
                    else if (result.m_second <= config_challenge.time_4)
                    {
                        score = "rank_4";
                        scoreBG = "BaseFrame_RankSilver";
                    } 
                    else
                    {
                        score = "rank_5";
                        scoreBG = "BaseFrame_RankSilver";
                    }
            
                m_scorePic.spriteName = score;
                m_scoreBG.spriteName = scoreBG;
            }
        }
	}

	/// <summary>
	/// Whole minutes plus the leftover seconds, with localized unit words; for example, 125 gives 2
	/// minutes 5 seconds, and 45 gives 45 seconds alone.
	/// </summary>
	string GetFormatTimeStr(int time)
	{
		string min = Locale.TextManager.GetText_S(Locale.TextDef.minute);
		string sec = Locale.TextManager.GetText_S(Locale.TextDef.B_4);

		if(time / 60 != 0)
		{
			return (time / 60).ToString() + min + (time % 60).ToString() + sec;
		}

		return time.ToString() + sec;
	}

	/// <summary>
	/// Clones the template once per drop, waiting 0.2s before each and spacing them 103 units
	/// apart. Each clone is filled as an item, falling back to SetEquip when SetItem returns null.
	/// Because dropItem is declared inside the loop, each click handler opens tips for its own
	/// item.
	/// </summary>
	IEnumerator SetDropItemIEnumerator(List<CopyMapDropItem> dropItems)
	{
        
        GameObject grid = offsetTrs.FindChild("Items/DropItem").gameObject;
        
        int count = dropItems == null ? 0 : dropItems.Count;
        GameObject clone = offsetTrs.FindChild("Items/DropItem/Clone").gameObject;
       m_items = new GameObject[count];

		var waitForSeconds = new WaitForSeconds(0.2f);

        for (int i = 0; i < count; i++)
        {
			yield return waitForSeconds;
            m_items[i] = NGUITools.AddChild(grid,clone);

            if (m_items[i] != null)
            {
                m_items[i].transform.localPosition = new Vector3(i * 103, 0, 0);
                
                if (!m_items[i].gameObject.activeSelf)
                    m_items[i].gameObject.SetActive(true);

            }
			
			if(dropItems != null && i < dropItems.Count)
			{
			    var dropItem = dropItems[i];

			    if (dropItem != null)
			    {
			        if (null == ItemSet.SetItem(m_items[i], dropItem.m_itemID, (uint)dropItem.m_number, dropItem.m_isBind))
			        {
			            ItemSet.SetEquip(m_items[i], dropItem.m_itemID, false, dropItem.m_isBind, dropItem.m_quality);
			        }

			        UIEventListener.Get(m_items[i].gameObject).onClick +=(oj)=>
                            {
			            Singleton<UICommon.BaseTips>.Instance.TipsPanelShow(dropItem.m_itemID, oj, false, null, null, null, true);
			        };
			    }
			}
        }
        
		yield return waitForSeconds;
	}

	/// <summary>
	/// Closes this scene first, then tells the server to leave. The countdown reuses it with a null
	/// sender.
	/// </summary>
	void LeaveCopyMap(GameObject go)
	{
		ClosePanel();
        U2GS_LeaveCopyMap leaveCopyMap = new U2GS_LeaveCopyMap();

        Network.Networker.Instance.SendMessage(leaveCopyMap);
    }

	/// <summary>
	/// Asks the server to run the same map again when entries remain; otherwise it shows a
	/// low-priority system prompt.
	/// </summary>
	void OnceAgain(GameObject go)
	{
        if (canContinue)
        {
            U2GS_GoonCopyMap copyMap = new U2GS_GoonCopyMap();
            copyMap.m_mapID = curMapId;
            Network.Networker.Instance.SendMessage(copyMap);
        }
        else
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(TextDef.team_string_15),
                null, null, 0, MsgPriority.Low, true, true);
        }
	}

	/// <summary>
	/// Any map change closes the panel, whatever the target map.
	/// </summary>
	void MapChanged( Database.Cfgmapsetting mapInfo)
	{
		ClosePanel();
	}

    void ClosePanel()
    {
        UIManager.Instance.CloseScene(this);
    }

    /// <summary>
    /// Resets the button colour, then works out whether another entry remains. A daily_entercount
    /// of 9999 skips the count check. Otherwise remaining = daily_entercount + bought - used; for
    /// example, 3 + 1 - 4 = 0 greys the button and blocks continuing. With no map config,
    /// canContinue keeps its previous value.
    /// </summary>
    void UpdateOnceMoreBtn()
    {
        continueBG.color = Color.white;
        var map = Database.Cfgmapsetting.Get(curMapId);
        if (map == null)
            return;

        if (map.daily_entercount == 9999)
        {
            canContinue = true;
            return;
        }

        int playerTimes = global::Daily.DailyManager.Instance.GetMapEnterCount(curMapId);
        int buyTimes = global::Daily.DailyManager.Instance.GetBuyMapEnterTimesCount(curMapId, (ushort)Database.EnterTimesType.WILLRESULT);
        int maxEnterTimes = map.daily_entercount + buyTimes;
        int mapTimes = maxEnterTimes - playerTimes;

        if (mapTimes > 0)
        {
            canContinue = true;
        }
        else
        {
            canContinue = false;
            continueBG.color = Color.gray;
        }
    }
}
