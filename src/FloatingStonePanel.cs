/*
 * A modal NGUI panel for browsing floating stones over three pages: a catalog grid of stones, a
 * page for one stone showing its pieces, clues and rewards, and a story page for one piece. Open
 * checks a server flag before creating or reusing the scene. OnUIResLoaded caches child
 * transforms, pulls config lists from FloatingStoneManager, picks the starting stone and loads a
 * book model; a timer then calls SetPage to fill the first page. Every later page change goes
 * through ShowPage, which fades the current page out; the tween handlers from InitEvent then hide
 * it, fade in the page named by m_pageType and fill it through Showpackge. The manager's new-piece
 * and reward events redraw the stone page, and OnPreDestroy detaches them.
 */
using UnityEngine;
using Database;
using Common;
using System.Collections.Generic;
using Locale;
using Goods;
using Network;
using Protocol;
using System;
using TaskSys;
using Story;
using Network.Messages;
using UniScene;

/// <summary>
/// Scene whose three page roots sit under the root transform; m_pageType and the three page indices
/// are the state that the click handlers, tween callbacks and fill methods all share.
/// </summary>
public class FloatingStonePanel : UIScene
{
	/// <summary>
	/// Stones is the catalog of all stones, Piece is the page for one stone and its pieces, and
	/// StoneStory shows the story text of one piece.
	/// </summary>
	private enum PageType
	{
		Stones = 0,
		Piece,
		StoneStory,
	}


	/// <summary>
	/// The panel opens on the single-stone page; SetPage reads this value once the book has loaded.
	/// </summary>
	PageType m_pageType = PageType.Piece;

	/// <summary>
	/// Piece textures and story pictures are loaded from PiecePath followed by the config's
	/// texturepath.
	/// </summary>
	private const string StonePath = "Textures/FloatingStone/";
	private const string PiecePath = "Textures/FloatingStone/";

	/// <summary>
	/// UpdateStones fills two columns of this size, so one catalog page holds 4 * 2 = 8 stones and
	/// page p starts at index p * 8.
	/// </summary>
	private const int m_SingPageStonesCount = 4;

	//全部灵魂碎片
	private List<CfgFloatingPiece> m_CfgAllstones;
	//当前灵魂碎片
	private List<CfgFloatingPiece> m_CfgStonePiece;
	
	//故事数据
	private List<CfgFloatingPiece> m_CfgAllStonePiece;

	/// <summary>
	/// Set in OnUIResLoaded and used by OnClick_NextPage as the upper bound for m_curStonesPage.
	/// </summary>
	private int m_stonePageCount;
	private int m_piecePageCount;

	/// <summary>
	/// Catalog page number, starting at 0.
	/// </summary>
	private int m_curStonesPage;
	/// <summary>
	/// Index into m_CfgAllstones of the stone shown on the Piece page; OnUIResLoaded, OnClick_Stone
	/// and the page buttons change it.
	/// </summary>
	private int m_curPiecePage;
	/// <summary>
	/// Index into m_CfgAllStonePiece of the piece whose story is shown.
	/// </summary>
	private int m_curStoryPage;

	/// <summary>
	/// Root objects of the catalog, stone and story pages, matching PageType.Stones, Piece and
	/// StoneStory.
	/// </summary>
	private GameObject m_allStonePage;
	private GameObject m_stonePage;
	private GameObject m_stonestoryPage;

	/// <summary>
	/// Forward play fades a page in and reverse play fades it out; the onFinished handlers in
	/// InitEvent read the direction to choose between hiding the mask and switching pages.
	/// </summary>
	private TweenAlpha m_allStonePagetween;
	private TweenAlpha m_stonePagetween;
	private TweenAlpha m_stonestoryPagetween;
    /// <summary>
    /// Pooled model loaded in OnUIResLoaded and placed under Static/BgTex.
    /// </summary>
    string m_bookPath = "Prefab/UI/model/book/ui_book";
	// stone
	private Transform m_leftStones;
	private Transform m_rightStones;
	/// <summary>
	/// Template copied into a catalog column when it has fewer children than the stones being
	/// placed.
	/// </summary>
	private GameObject m_stoneClone;

	// stonePiece
	private GameObject pieceClone;
	private UISprite m_stoneSpr;
	private UILabel m_stoneName;
	private UILabel m_stoneDesc;

	//clue 子页面
	private Transform m_pieceList;
	private Transform m_clueList;
	private Transform m_clueClone;

	/// <summary>
	/// Reward area: the unlocked-menu entry, the attribute rows and the item rows, each with its
	/// own list container.
	/// </summary>
	private GameObject m_openMenu;
	private GameObject m_openMenuList;

	private GameObject m_Attribute;
	private GameObject m_AttributeList;

	private GameObject m_Items;
	private GameObject m_ItemsList;

	// CatalogPage 子页面 StoneStory
	private GameObject m_storyPic;
	private UILabel m_storyTitle;
	private UILabel m_storyText;

	
	/// <summary>
	/// The "Bg" button of the selected piece slot; its listener parameter is the selected
	/// CfgFloatingPiece. OnClick_GetReward reads it, and leaving the Piece page clears it.
	/// </summary>
	private GameObject m_currentPieceObj = null;
	// Option
	private GameObject m_CloseBtn;
	private GameObject m_CatalogBtn;
	private GameObject m_PreBtn;
	private GameObject m_NextBtn;
	private GameObject m_ReturnBtn;

	//Get ward
	private Transform m_getRewardBtn;
	private Transform m_geted;

	//Book
	private GameObject m_bookObj;
	private Animation m_bookAnimation;

	/// <summary>
	/// Book clip name: the click handlers set "open_left", "open_right" or "close", and the next
	/// tween callback plays it.
	/// </summary>
	private string playAnimationStr = "open";

	/// <summary>
	/// Active from the start of a page fade-out until the next page finishes fading in.
	/// </summary>
	private GameObject m_mask;

	/// <summary>
	/// Handle of the 1.3 s timer that reveals the options and fills the first page; OnPreDestroy
	/// removes it while it is nonzero.
	/// </summary>
	private int timerIndex = 0;
	
	/// <summary>
	/// Set once a reward request is sent and cleared by UpdateRewardHandle, so repeated clicks send
	/// one request.
	/// </summary>
	private bool isclick =false;
	//直接进入 消息回来 直接刷新灵魂碎片
	private bool m_needwriter = true;
	private bool m_needupdateCur = true;

	/// <summary>
	/// Returns null without opening when the server flag for the matrix personality story is false,
	/// after showing a system prompt, so callers must handle null.
	/// </summary>
	public static FloatingStonePanel Open()
	{
		var gotData  =Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool((int)EnumIndexedPropInfo.matrixPersonalityStory);
		if(!gotData)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.personality_noPicFunc), null, null, 0, MsgPriority.Low, true, true);
			return null;
		}



		// An existing instance is reactivated rather than opened a second time.
		var ins = UIManager.Instance.FindUISceneByType<FloatingStonePanel>(true);
		if (ins == null)
			ins = UIManager.Instance.OpenScene<FloatingStonePanel>("UI/Panel/FloatingStone/FloatingStonePanel", true);
		else
			ins.gameObject.SetActive(true);
		return ins;              
	}
	
	/// <summary>
	/// Closes the panel only if a scene of this type is found.
	/// </summary>
	public static void Close()
	{
		FloatingStonePanel scene = UIManager.Instance.FindUISceneByType<FloatingStonePanel>();
		if (scene != null)
			UIManager.Instance.CloseScene(scene);
	}

	public override UISceneType sceneType
	{
		get
		{
			return UISceneType.ModalDialog;
		}
	}

	/// <summary>
	/// Order matters here: the transforms must be cached before InitEvent hooks their tweens, and
	/// the config lists must be loaded before the starting stone is picked.
	/// </summary>
	protected override void OnUIResLoaded()
	{
		base.OnUIResLoaded();


		m_allStonePage =  _rootTransform.Find("AllStone").gameObject;
		m_stonePage = _rootTransform.Find("Stone").gameObject;
		m_stonestoryPage = _rootTransform.Find("StoneStory").gameObject;

		m_allStonePagetween = m_allStonePage.GetComponent<TweenAlpha>();
		m_stonePagetween = m_stonePage.GetComponent<TweenAlpha>();
		m_stonestoryPagetween = m_stonestoryPage.GetComponent<TweenAlpha>();


		Transform temp = m_allStonePage.transform;
		m_leftStones = temp.Find("ListLeft");
		m_rightStones = temp.Find("ListRight");
		m_stoneClone = m_leftStones.Find("Clone").gameObject;
        
		// The stone header on the Piece page: icon, name and description of the shown stone.
		temp = m_stonePage.transform.Find("Left/Stone");
		m_stoneSpr   = temp.Find("Sprite").GetComponent<UISprite>();
		m_stoneName = temp.Find("Name").GetComponent<UILabel>();
		m_stoneDesc = temp.Find("Desc").GetComponent<UILabel>();

		//List

		m_pieceList         = m_stonePage.transform.Find("Left/List");
		m_clueList = m_stonePage.transform.Find("Right/Clue/ClueList");
		m_clueClone = m_stonePage.transform.Find("Right/Clue/Clone");
		pieceClone     = m_stonePage.transform.Find("Left/Clone").gameObject;

		// gifts

		temp = m_stonePage.transform.Find("Right/Rewards");
		m_openMenu = temp.Find("OpenMenu").gameObject;
		m_openMenuList = temp.Find("OpenMenu/List").gameObject;
		m_Attribute = temp.Find("Attribute").gameObject;
		m_AttributeList = temp.Find("Attribute/List").gameObject;
		m_Items = temp.Find("Items").gameObject;
		m_ItemsList = temp.Find("Items/List").gameObject;
		m_getRewardBtn = temp.FindChild("GetReward");
		m_geted = temp.FindChild("Geted");

		//Option               
		m_CloseBtn = _rootTransform.Find("Static/Option/Close").gameObject;
		m_CatalogBtn = _rootTransform.Find("Static/Option/Catalog").gameObject;
		m_PreBtn = _rootTransform.Find("Static/Option/Pre").gameObject;
		m_NextBtn = _rootTransform.Find("Static/Option/Next").gameObject;
		m_ReturnBtn = _rootTransform.Find("Static/Option/Retrurn").gameObject;

		//StoneStory
		m_storyPic =  m_stonestoryPage.transform.Find("Right/PieceTexture").gameObject;
		m_storyTitle = m_stonestoryPage.transform.Find("Left/Name").GetComponent<UILabel>();
		m_storyText =  m_stonestoryPage.transform.Find("Left/Condition").GetComponent<UILabel>();
		// Parent for the book model; its layer is copied onto the model.
		Transform BgTex = _rootTransform.Find("Static/BgTex");

		m_mask = _rootTransform.Find("Static/Mask").gameObject;
        //灵魂碎片
        m_CfgAllstones = Singleton<FloatingStoneManager>.Instance.GetStonesData();
        //当前灵魂碎片
		m_CfgStonePiece = Singleton<FloatingStoneManager>.Instance.GetStoneAllPieceData(m_curPiecePage);
        //灵魂碎片故事
		m_CfgAllStonePiece = Singleton<FloatingStoneManager>.Instance.GetAllStoneData();


		// Starting stone is the first one with a claimable reward (CheckStoneReward returns 1) or
		// the current stone. Example: with stones A, B, C, where C is the current stone and B has
		// a claimable reward, the result is index 1, B.
		m_curPiecePage =  m_CfgAllstones.FindIndex((CfgFloatingPiece a) =>
		                                 {   if (Singleton<FloatingStoneManager>.Instance.CheckStoneReward(a.stoneid) == 1) {                     
				return true;
			} else if (a.stoneid == Singleton<FloatingStoneManager>.Instance.curStone) {
				return true;
			}
			return false;
		});
		// Background camera opened here and closed in OnPreDestroy.
		UIManager.Instance.OpenCamera(CameraType.GuildBGCamera);
		// Count / 8 is rounded up by CeilToInt, so a partial last page counts: 7 stones give 1
		// page, 9 to 16 give 2, 17 give 3.
		m_stonePageCount = Mathf.CeilToInt(m_CfgAllstones.Count / 8f);

		// Handlers are attached before the book loads, so the tween callbacks exist before the
		// first SetPage.
		InitEvent();

        Res.ResManager.Instance.LoadAssetsFromPool(m_bookPath, GameObjectPool.rolePool, (book, url, param) =>
        {


            // The load is asynchronous; if the panel closed meanwhile, the pooled model is
            // unloaded instead of being attached.
            if (base.hasClosed)
            {
                if (book != null)
                {
                    GameAssetsLoader.Unload(book);
                }
                return;
            }
            if (book != null)
            {
                m_bookObj = book.gameObject;
                book.parent = BgTex.transform;

                // The child "Object01" takes the background's layer so the model renders with that
                // layer; its local transform is then reset under BgTex.
                Transform ObjTrans= m_bookObj.transform.FindChild("Object01");
                GameObject Obj = ObjTrans.gameObject;
                Obj.layer = BgTex.gameObject.layer;
                UnityUtils.Reset(m_bookObj.transform);
                m_bookAnimation = m_bookObj.GetComponent<Animation>();
                if (m_bookAnimation != null)
                {
                    m_bookAnimation.Play(playAnimationStr);
                }
            }
            // The timers are set whether or not the book loaded: a sound at 1.2 s, then at 1.3 s
            // the option buttons fade in and SetPage fills the first page.
            TimerUtil.SetTimeOut(1.2f, () =>
            {
                EventSound.play("floatingsys_02");
            });

            // The handle is kept so OnPreDestroy can cancel the timer if the panel closes first.
            timerIndex = TimerUtil.SetTimeOut(1.3f, () =>
            {
                var optionTween = _rootTransform.Find("Static/Option").GetComponent<TweenAlpha>();
                optionTween.enabled = true;
                optionTween.PlayForward();

                SetPage();
            });
            
        }, 0);

        // The guide system stays paused during the opening sequence and restarts at 1.8 s, after
        // the first page is filled.
        GuideSys.GuideSysManager.GetInstance().Pause(this);
        TimerUtil.SetTimeOut(1.8f, () =>
        {
            GuideSys.GuideSysManager.GetInstance().ReStart(this);
        });




    }
	//Init Event
	protected void InitEvent()
	{
		UIEventListener.Get(m_CloseBtn).onClick += OnClick_Close;
		UIEventListener.Get(m_PreBtn).onClick += OnClick_PrePage;
		UIEventListener.Get(m_NextBtn).onClick += OnClick_NextPage;
		UIEventListener.Get(m_CatalogBtn).onClick += OnClick_CatalogPage;
        UIEventListener.Get(m_ReturnBtn).onClick += OnClick_Return;

		// A new piece redraws the current page through SetPage; a reward result goes to
		// UpdateRewardHandle. OnPreDestroy removes both.
		Singleton<FloatingStoneManager>.Instance.m_newPieceHandle += SetPage;
        Singleton<FloatingStoneManager>.Instance.m_getRewardStoneHandle += UpdateRewardHandle;
		//tween
		EventDelegate.Add(m_allStonePagetween.onFinished, () =>
		{
			if (m_allStonePagetween.direction == AnimationOrTween.Direction.Reverse)
			{
				if (m_pageType == PageType.Piece)
				{
					m_allStonePage.SetActive(false);
					m_stonePagetween.enabled = true;
					m_stonePagetween.delay = 0.6f;
					m_stonePagetween.PlayForward();

				}
				else if (m_pageType == PageType.StoneStory)
				{
					m_allStonePage.SetActive(false);
					m_stonestoryPagetween.enabled = true;
					m_stonestoryPagetween.delay = 0.6f;
					m_stonestoryPagetween.PlayForward();
				}
				else if (m_pageType == PageType.Stones)
				{
					m_allStonePage.SetActive(true);
					m_allStonePagetween.delay = 0.6f;
					m_allStonePagetween.PlayForward();
				}
				if (m_bookAnimation != null)
				{
					m_bookAnimation.Play(playAnimationStr);
					EventSound.play("floatingsys_01");
				}
				Showpackge();
			}
			else if (m_allStonePagetween.direction == AnimationOrTween.Direction.Forward)
			{
				m_mask.SetActive(false);
			}
		});
		// Same switch for the stone page: a same-page target, such as moving to the next stone,
		// fades the stone page back in after Showpackge redraws it.
		EventDelegate.Add(m_stonePagetween.onFinished, () =>
		{
			if (m_stonePagetween.direction == AnimationOrTween.Direction.Reverse)
			{
				if (m_pageType == PageType.Stones)
				{
					m_stonePage.SetActive(false);
					m_allStonePagetween.enabled = true;
					m_allStonePagetween.delay = 0.6f;
					m_allStonePagetween.PlayForward();

				}
				else if (m_pageType == PageType.StoneStory)
				{
					m_stonePage.SetActive(false);
					m_stonestoryPagetween.enabled = true;
					m_stonestoryPagetween.delay = 0.6f;
					m_stonestoryPagetween.PlayForward();
				}
				else if (m_pageType == PageType.Piece)
				{
					m_stonePage.SetActive(true);
					m_stonePagetween.delay = 0.6f;
					m_stonePagetween.PlayForward();
				}
				if (m_bookAnimation != null)
				{
					m_bookAnimation.Play(playAnimationStr);
					EventSound.play("floatingsys_01");
				}
				Showpackge();
			}
			else if (m_stonePagetween.direction == AnimationOrTween.Direction.Forward)
			{
				m_mask.SetActive(false);
			}

		});
		// Same switch for the story page; turning story pages fades it back in with the new text.
		EventDelegate.Add(m_stonestoryPagetween.onFinished, () =>
		{
			if (m_stonestoryPagetween.direction == AnimationOrTween.Direction.Reverse)
			{
				if (m_pageType == PageType.Piece)
				{
					m_stonestoryPage.SetActive(false);
					m_stonePagetween.enabled = true;
					m_stonePagetween.delay = 0.6f;
					m_stonePagetween.PlayForward();
				}
				else if (m_pageType == PageType.Stones)
				{
					m_stonestoryPage.SetActive(false);
					m_allStonePagetween.enabled = true;
					m_allStonePagetween.delay = 0.6f;
					m_allStonePagetween.PlayForward();
				}
				else if (m_pageType == PageType.StoneStory)
				{
					m_stonestoryPage.SetActive(true);
					m_stonestoryPagetween.delay = 0.6f;
					m_stonestoryPagetween.PlayForward();
				}
				if (m_bookAnimation != null)
				{
					m_bookAnimation.Play(playAnimationStr);
					EventSound.play("floatingsys_01");
				}
				Showpackge();
			}
			else if (m_stonestoryPagetween.direction == AnimationOrTween.Direction.Forward)
			{
				m_mask.SetActive(false);
			}

		});


	}

	public override void OnUpdate()
	{
		base.OnUpdate();
	}

	/// <summary>
	/// Closes the camera and cancels the pending timer, then detaches from the manager events so
	/// they no longer call into this panel, and returns the book to the loader.
	/// </summary>
	protected override void OnPreDestroy()
	{
		UIManager.Instance.CloseCamera(CameraType.GuildBGCamera);
		if (timerIndex != 0) TimerUtil.RemoveTimeOut(timerIndex);
		base.OnPreDestroy();

        if (Singleton<FloatingStoneManager>.Instance != null)
        {
            Singleton<FloatingStoneManager>.Instance.m_newPieceHandle -= SetPage;
            Singleton<FloatingStoneManager>.Instance.m_getRewardStoneHandle -= UpdateRewardHandle;
        }
		if (m_bookObj != null)
		{
			GameAssetsLoader.Unload(m_bookObj.transform);
			m_bookObj = null;
		}
	}

	//for Data

	void SetPage()
	{
		switch (m_pageType)
		{
		case PageType.Piece:
			m_stonePage.SetActive(true);
			m_CloseBtn.SetActive(true);
			m_ReturnBtn.SetActive(false);
			UpdateOneStone(false, true);
			break;
		case PageType.Stones:
			m_allStonePage.SetActive(true);
			m_CloseBtn.SetActive(false);
			m_ReturnBtn.SetActive(true);
			m_currentPieceObj = null;
			UpdateStones();
			break;
		case PageType.StoneStory:
			m_stonestoryPage.SetActive(true);
			m_CloseBtn.SetActive(false);
			m_ReturnBtn.SetActive(true);
			m_currentPieceObj = null;
			UpdateStoneStory();
			break;
		default:
			break;
		}

		// All three page tweens are enabled so that later PlayReverse calls start from an enabled
		// state.
		m_allStonePagetween.enabled = true;
		m_stonePagetween.enabled = true;
		m_stonestoryPagetween.enabled = true;

	}

	/// <summary>
	/// Starts a page change: the current page fades out at once and the mask turns on. The switch
	/// must read the old m_pageType before it is overwritten, because the finished handler of the
	/// old page reads the new value to pick the page that fades in.
	/// </summary>
	void ShowPage(PageType curPageType, bool needwriter = true, bool needupdateCur = true)
	{
        
		switch (m_pageType)
		{
		case PageType.Piece:
			m_stonePagetween.enabled = true;
			m_stonePagetween.delay = 0;
			m_stonePagetween.PlayReverse();
			m_mask.SetActive(true);
			break;
		case PageType.Stones:
			m_allStonePagetween.enabled = true;
			m_allStonePagetween.delay = 0;
			m_allStonePagetween.PlayReverse();
			m_mask.SetActive(true);
			break;
		case PageType.StoneStory:
			m_stonestoryPagetween.enabled = true;
			m_stonestoryPagetween.delay = 0;
			m_stonestoryPagetween.PlayReverse();
			m_mask.SetActive(true);
			break;
		default:
			break;
		}
		m_pageType = curPageType;

	}

	/// <summary>
	/// Called from the tween handlers once the old page has faded out; it matches SetPage except
	/// that it leaves the tweens alone and passes m_needwriter to UpdateOneStone.
	/// </summary>
	void Showpackge()
	{
		switch (m_pageType)
		{
		case PageType.Piece:
			m_stonePage.SetActive(true);
			m_CloseBtn.SetActive(true);
			m_ReturnBtn.SetActive(false);
			UpdateOneStone(m_needwriter, m_needwriter);
			break;
		case PageType.Stones:
			m_allStonePage.SetActive(true);
			m_CloseBtn.SetActive(false);
			m_ReturnBtn.SetActive(true);
			m_currentPieceObj = null;
			UpdateStones();
			break;
		case PageType.StoneStory:
			m_stonestoryPage.SetActive(true);
			m_CloseBtn.SetActive(false);
			m_ReturnBtn.SetActive(true);
			m_currentPieceObj = null;
			UpdateStoneStory();
			break;
		default:
			break;
		}

	}
	//显示灵魂碎片
	void UpdateStones()
	{

		var CfgStones = Singleton<FloatingStoneManager>.Instance.GetStonesData();
		int firstIndex = 0;

		firstIndex = m_curStonesPage * m_SingPageStonesCount * 2;

		// max is capped at 8 stones past firstIndex; slots from an earlier page are hidden first.
		int max = Mathf.Min(CfgStones.Count, firstIndex + 8);
		// Slots left over from an earlier page are hidden before the new stones are placed.
		for (int k = 0; k < m_leftStones.childCount; k++) m_leftStones.GetChild(k).gameObject.SetActive(false);
		for (int k = 0; k < m_rightStones.childCount; k++) m_rightStones.GetChild(k).gameObject.SetActive(false);
		int count = 0;
		int index = 0;
		Transform t = null;
		Transform stone = null;
		// Example: with 11 stones on page 1, firstIndex is 8, max is 11, and three stones fill
		// left slots 0 to 2.
		for (int i = firstIndex; i < max; i++)
		{
			if (count < 4)
			{
				t = m_leftStones;
			}
			else
			{
				t = m_rightStones;
			}
			if (index < t.childCount)
			{
				stone = t.GetChild(index);
			}
			else
			{
				stone = ((GameObject)GameObject.Instantiate(m_stoneClone, t)).transform;

			}
			stone.gameObject.SetActive(true);
			stone.Find("Name").GetComponent<UILabel>().text = CfgStones[i].stonename;
			stone.Find("Sprite").GetComponent<UISprite>().spriteName = CfgStones[i].icon;
			// The red point shows when the stone has a claimable reward.
			stone.Find("redPoint").gameObject.SetActive(Singleton<FloatingStoneManager>.Instance.CheckStoneReward(CfgStones[i].id) == 1);
			var btn = stone.Find("Bg").gameObject;
			// ClearAll drops the handler from a slot's earlier use, so a reused slot calls
			// OnClick_Stone once with the new parameter.
			UIEventListener.Get(btn).ClearAll();
			UIEventListener.Get(btn).parameter = CfgStones[i];
			UIEventListener.Get(btn).onClick += OnClick_Stone;
			count++;
			index++;
			if (index == 4)
			{
				index = 0;
				t.GetComponent<UIGrid>().Reposition();
			}
		}
	}
	//显示一个追加
	void UpdateOneStone(bool needwriter = true, bool needupdateCur = true)
	{
		m_currentPieceObj = null;
        //当前灵魂碎片
		var CfgStones = Singleton<FloatingStoneManager>.Instance.GetStoneAllPieceData(m_CfgAllstones[m_curPiecePage].stoneid);

		m_stoneSpr.spriteName = CfgStones[0].icon;
		m_stoneName.text = CfgStones[0].stonename;
		m_stoneDesc.text = CfgStones[0].desc;

		// The loop runs over the larger of the piece count and the slot count so that slots beyond
		// the piece list are hidden.
		int max = Mathf.Max(CfgStones.Count, m_pieceList.childCount);
		int count = 0;

		// Resets the template so slots cloned from it start ungrayed.
		pieceClone.GetComponent<UITextureEx>().SetNormal();

		Transform pieceSlot = null;
		for (int i = 0; i < max; i++)
		{
			if (i < CfgStones.Count)
			{
				if (i < m_pieceList.childCount)
				{
					pieceSlot = m_pieceList.GetChild(i);
				}
				else
				{
					pieceSlot = ((GameObject)NGUITools.AddChild(m_pieceList.gameObject, pieceClone)).transform;
				}
			}
			else if (i >= CfgStones.Count && i < m_pieceList.childCount)
			{
				pieceSlot = m_pieceList.GetChild(i);
				pieceSlot.gameObject.SetActive(false);
				continue;
			}

      		pieceSlot.gameObject.SetActive(true);
			// Slots are named 1, 2, 3 … in piece order.
			pieceSlot.name = (i + 1).ToString();
            //texture  gray Alpha
			TweenAlpha tweens = Common.UnityUtils.RequireComponent<TweenAlpha>(pieceSlot.gameObject);
			UITextureEx textureEx = pieceSlot.GetComponent<UITextureEx>();
			tweens.from = 0.8f;
			tweens.to = 0.4f;
			tweens.duration = 1;
			tweens.enabled = false;
			textureEx.color = Color.white;
			textureEx.SetNormal();

            //根据服务器碎片显示规则，逐一点亮。
            _LoadTexture(textureEx, PiecePath + CfgStones[i].texturepath, CfgStones[i].id, (_a) =>
            {
			    if (hasClosed) return;
				if (_a == Singleton<FloatingStoneManager>.Instance.curPiece) {
					if(Singleton<FloatingStoneManager>.Instance.getAll ==false){						
					textureEx.SetGray();
					}else{
						tweens.enabled = true;
					}
				} else if (_a > Singleton<FloatingStoneManager>.Instance.curPiece) {
					
					textureEx.SetGray();

					TimerUtil.Callback timerAction = null;
					timerAction = () =>
					{
						// The slot may be destroyed before the 0.1 s timer fires, which this check
						// catches.
						if (textureEx == null) return;
						textureEx.SetBlur();
					};
					TimerUtil.SetTimeOut(0.1f,timerAction);
				}
            });

			pieceSlot.Find("redPoint").gameObject.SetActive(Singleton<FloatingStoneManager>.Instance.CheckReward(CfgStones[i].id) == 1);
			var btn = pieceSlot.Find("Bg").gameObject;
			UIEventListener.Get(btn).ClearAll();

			UIEventListener.Get(btn).parameter = CfgStones[i];
			UIEventListener.Get(btn).onClick += OnClick_StonePiece;
			btn.GetComponent<UIToggle>().value = false;
			// Selection takes the first slot that qualifies: a claimable reward; otherwise, on the
			// current stone, the piece equal to curPiece; otherwise, on any other stone, the first
			// slot, which also starts pulsing. count becomes nonzero only in the reward branch,
			// which stops any further selection.
			if (needupdateCur && count == 0)
			{
				if (Singleton<FloatingStoneManager>.Instance.CheckReward(CfgStones[i].id) == 1)
				{
					UpdateStoneClue(CfgStones[i],needwriter);
					btn.GetComponent<UIToggle>().value = true;
					m_currentPieceObj = btn;
					count = CfgStones[i].id;
				}
				else
				{
					if (CfgStones[i].stoneid == Singleton<FloatingStoneManager>.Instance.curStone)
					{
						if (CfgStones[i].id == Singleton<FloatingStoneManager>.Instance.curPiece)
						{
							UpdateStoneClue(CfgStones[i],needwriter);
							btn.GetComponent<UIToggle>().value = true;
							m_currentPieceObj = btn;
						}
					}
					else
					{
						if (i == 0)
						{
							UpdateStoneClue(CfgStones[i],needwriter);
							btn.GetComponent<UIToggle>().value = true;
							pieceSlot.GetComponent<TweenAlpha>().enabled = true;
							pieceSlot.GetComponent<TweenAlpha>().PlayForward();
							m_currentPieceObj = btn;
						}
					}
				}

			}

		}
		m_pieceList.GetComponent<UIGrid>().Reposition();
	}

	/// <summary>
	/// Rebuilds the clue list for one piece from the manager's condition list: conditions of type 1
	/// go into group "1" and all other types into group "2". Each condition takes the first
	/// inactive line of its group or a new copy of the group's "Clone", then the groups and lines
	/// are stacked vertically and the rewards are refreshed.
	/// </summary>
	void UpdateStoneClue(CfgFloatingPiece cfgStorePiece, bool needwriter = true)
	{
		List<Conditions> getConditions = Singleton<FloatingStoneManager>.Instance.GetStonePieceAllData(cfgStorePiece.id);

		GameObject clueGroup = null;
		Transform child = null;
		Transform cluesTransform = null;
		Transform lastTrans = null;
		// Every group and every line is hidden first, so lines from the previously shown piece do
		// not remain.
		for (int i = 0; i < m_clueList.childCount; i++)
		{
			m_clueList.GetChild(i).gameObject.SetActive(false);
			var pieceChuled = m_clueList.GetChild(i).Find("Condition");
			for(int j=0;j<pieceChuled.childCount;j++){
				if (pieceChuled.GetChild(j).gameObject.activeSelf) {
					pieceChuled.GetChild(j).gameObject.SetActive(false);
				}
			}
		}

		for (int i = 0; i < getConditions.Count; i++)
		{
			var cfgFloatingClue = CfgFloatingClue.Get((int)getConditions[i].m_cluesID);

			var clueTypeName = "1";
			clueTypeName = cfgFloatingClue.type == 1 ? "1" : "2";
			if (m_clueList.FindChild(clueTypeName) != null)
			{  
				clueGroup = m_clueList.FindChild(clueTypeName).gameObject;
			}
            // A group is created from m_clueClone only when no child of that name exists yet.
            if (clueGroup == null)
            {
                clueGroup = NGUITools.AddChild(m_clueList.gameObject, (m_clueClone.gameObject));
            }
			clueGroup.SetActive(true);
			clueGroup.name = clueTypeName;
			clueGroup.transform.FindChild("Name").GetComponent<UILabel>().text = cfgFloatingClue.type == 1 ? TextManager.GetText_S(TextDef.floating_mainclue) : TextManager.GetText_S(TextDef.floating_secondclue);
			child = clueGroup.transform.FindChild("Clone");
			cluesTransform = clueGroup.transform.FindChild("Condition");
			for (int j  = 0; j < cluesTransform.childCount;j++) {
				if (!cluesTransform.GetChild(j).gameObject.activeSelf) {
					lastTrans = cluesTransform.GetChild(j);
					break;
				}
			}
			if (lastTrans == null)
			{
				lastTrans = (NGUITools.AddChild(cluesTransform.gameObject, child.gameObject)).transform;
			}

			lastTrans.GetComponent<TweenAlpha>().from = 1;
			lastTrans.gameObject.SetActive(true);
			lastTrans.name = cfgFloatingClue.condid.ToString();
			// Completed conditions use one color markup and incomplete ones another; the branches
			// below can switch an incomplete line to the completed markup.
			var clueFormat = getConditions[i].m_condComplete ? "[312725]{0}[-]" : ("[808080]{0}[-]");

			// Task-based clues (types 1 and 7): a task in progress gets the completed markup and a
			// fade that starts from 0.5 alpha instead of 1.
			if ((cfgFloatingClue.type == 1) || (cfgFloatingClue.type == 7))
			{
				string name = cfgFloatingClue.desc;

				if (TaskManager.GetInstance().QueryTaskState(cfgFloatingClue.condid) == TaskSys.eTaskState.InProgress)
				{
					lastTrans.GetComponent<TweenAlpha>().from = 0.5f;
					clueFormat = "[312725]{0}[-]";
				}
				else if (TaskManager.GetInstance().QueryTaskState(cfgFloatingClue.condid) == TaskSys.eTaskState.NotInTheQuene)
				{
					string locktext = TextManager.GetText_S(TextDef.floating_cluelocked);

     			}
				lastTrans.GetComponent<UILabel>().text = string.Format(clueFormat, cfgFloatingClue.desc);

			}
			else if (cfgFloatingClue.type == 3)
			{
				string name = cfgFloatingClue.desc;

				Network.Messages.AchieveSchedule getschedule = null;

				Singleton<AchievementManager>.Instance.DicSchedule.TryGetValue(cfgFloatingClue.condid, out getschedule);
				if (getschedule != null)
				{
					float schedule = 0;
					float scheduleNum = 0;
					if (getschedule.m_scheduleRewardID < getschedule.m_scheduleCompleteID)
					{
						schedule = 1;
						scheduleNum = 1;
					}
					else
					{
						var cfgachievement = Database.Cfgachievement.Get(getschedule.m_achieveID);
						schedule = getschedule.m_scheduleCompleteNum / (float)(cfgachievement.GetTargetNum(getschedule.m_scheduleRewardID));
						schedule = schedule >= 0 ? schedule : 1;
						scheduleNum = Mathf.Clamp01(schedule);
					}
					if (scheduleNum <= 0)
					{
						clueFormat = "[808080]{0}[-]";
					}
					else if ((scheduleNum > 0) && (scheduleNum < 1))
					{
						lastTrans.GetComponent<TweenAlpha>().from = 0.5f;
						clueFormat = "[312725]{0}[-]";
					}
					else
					{
						clueFormat = "[312725]{0}[-]";
					}
					lastTrans.GetComponent<UILabel>().text = string.Format(clueFormat, cfgFloatingClue.desc);
				}
				else
				{
					// With no progress entry for this achievement the line keeps its previous text
					// and an error is logged.
					UnityEngine.Debug.LogError("Can't Find ach with Achievement!");
				}
			}
			// Both are reset so the next condition searches its group afresh; otherwise it would
			// reuse this line.
			lastTrans = null;
			clueGroup = null;

		}
		// Groups stack downward: each group is placed at the running height, its active lines at
		// offsets inside the group, each line taking its label height plus 2, and each group adds
		// 10 more. Example: a group with two 20-high lines places them at 0 and -22, and the next
		// group starts at -54.
		int height = 0;
		int tempheight = 0;
		for (int j = 0; j < m_clueList.childCount; j++)
		{
			m_clueList.GetChild(j).localPosition = new Vector3(0, height, 0);
			var cluesTrans = m_clueList.GetChild(j).Find("Condition");

			tempheight = 0;
			for (int n = 0; n < cluesTrans.childCount; n++)
			{
				//不可用全部设置为0
				if(cluesTrans.GetChild(n).gameObject.activeSelf){

				cluesTrans.GetChild(n).localPosition = new Vector3(0, tempheight, 0);
				height -= cluesTrans.GetChild(n).GetComponent<UILabel>().height + 2;
				tempheight -= cluesTrans.GetChild(n).GetComponent<UILabel>().height + 2;
				}
			}
			height -= 10;
		}
		UpdateGetRward(cfgStorePiece);
	}

	/// <summary>
	/// Splits the piece's rewards, each an int array of the form [type, id or key, count or value],
	/// into item rows and attribute rows, then shows the unlocked menu entry. Rows are reused from
	/// the list, copied from its first row when more are needed, and hidden when surplus.
	/// </summary>
	void UpdateGetRward(CfgFloatingPiece cfgStorePiece)
	{
		GameObject rowTemplate = null;
		Transform child = null;

		List<ItemInfo> rewardList = new List<ItemInfo>();
		List<Info> attributeList = new List<Info>();


		if (cfgStorePiece.piecereward != null && cfgStorePiece.piecereward.Length > 0)
		{
			for (int i = 0; i < cfgStorePiece.piecereward.Length; i++)
			{
				if (cfgStorePiece.piecereward[i] != null && cfgStorePiece.piecereward[i].Length > 0)
				{
                    int[] reward = cfgStorePiece.piecereward[i];
                    Info pair;
					switch (reward[0])
					{                           
                        case (int)ERewardType.E_ERT_ITEM:
  					    ItemInfo item = new ItemInfo();
						item.m_id = (uint)reward[1];
						item.m_count = (uint)reward[2];
						rewardList.Add(item);
                        break;
                        case (int)ERewardType.E_ERT_MONEY:  					    
  					    ItemInfo money = new ItemInfo();
						money.m_id = (uint)reward[1];
						money.m_count = (uint)reward[2];
						rewardList.Add(money);
                        break;
                        case (int)ERewardType.E_ERT_PROP:
  					    pair = new Info();
						pair.m_propKey = reward[1];
						// The raw value goes through uint to float before it is stored as the
						// attribute value.
						pair.m_propValue = (float)((uint)reward[2]);
						attributeList.Add(pair);                           
						break;
					default:
						break;
					}
				}
			}
		}

		if (rewardList != null && rewardList.Count > 0)
		{
            m_Items.SetActive(true);
			int max = Mathf.Max(rewardList.Count, m_ItemsList.transform.childCount);
			rowTemplate = m_ItemsList.transform.GetChild(0).gameObject;
			for (int i = 0; i < max; i++)
			{
				if (i < rewardList.Count)
				{
					if (i < m_ItemsList.transform.childCount)
					{
						child = m_ItemsList.transform.GetChild(i);
					}
					else
					{
						child = NGUITools.AddChild(m_ItemsList, rowTemplate).transform;
					}
					
				}
				else if (i >= rewardList.Count && i < m_ItemsList.transform.childCount)
				{
					child = m_ItemsList.transform.GetChild(i).transform;
					child.gameObject.SetActive(false);
					continue;
				}
				else
				{
					break;
				}
				child.gameObject.SetActive(true);

				if (child.childCount > 0) {
					// The row's previous icon is destroyed immediately so the ItemSet call below
					// builds the content once.
					UnityEngine.Object.DestroyImmediate(child.GetChild(0).gameObject);
				}
				// Ids below 30000 are drawn as tip items, larger ids as equipment.
				if (rewardList[i].m_id < 30000) { 					
					ItemSet.SetTipsItem(child.gameObject, (int)rewardList[i].m_id, rewardList[i].m_count, false, true, false);
				} else { 				
					ItemSet.SetEquip(child.gameObject, (int)rewardList[i].m_id, true, false, 0, false);
			}
		}
			m_ItemsList.GetComponent<UIGrid>().Reposition();

			// CheckReward gives 1 for claimable (claim button shown), 0 for claimed (marker shown)
			// and -1 for neither; this update runs only when the piece has item or money rewards.
			int isgeted = Singleton<FloatingStoneManager>.Instance.CheckReward(cfgStorePiece.id);
			switch (isgeted)
			{
				
				case 1:
				m_getRewardBtn.gameObject.SetActive(true);
				m_geted.gameObject.SetActive(false);
				// The handler is removed before being added so it is attached once; isclick keeps
				// a single request per claim.
				UIEventListener.Get(m_getRewardBtn.gameObject).onClick -= OnClick_GetReward;
				UIEventListener.Get(m_getRewardBtn.gameObject).onClick += OnClick_GetReward;
				break;
				
				case 0:
					m_geted.gameObject.SetActive(true);
					m_getRewardBtn.gameObject.SetActive(false);
				break;
				
				case -1:
					m_geted.gameObject.SetActive(false);
					m_getRewardBtn.gameObject.SetActive(false);
					break;
				default:
					break;
			}


		}
		else
		{
			m_Items.SetActive(false);
		}


		if (attributeList != null && attributeList.Count > 0)
		{
            m_Attribute.SetActive(true);
            int max = Mathf.Max(attributeList.Count, m_AttributeList.transform.childCount);
            rowTemplate = m_AttributeList.transform.GetChild(0).gameObject;
            for (int i = 0; i < max; i++)
			{
                if (i < attributeList.Count)
                {
                    if (i < m_AttributeList.transform.childCount)
                    {
                        child = m_AttributeList.transform.GetChild(i);
                    }
                    else
                    {
                        child = NGUITools.AddChild(m_AttributeList, rowTemplate).transform;
                    }
				}
				else  if (i >= attributeList.Count && i < m_AttributeList.transform.childCount)
				{
					child = m_AttributeList.transform.GetChild(i).transform;
					child.gameObject.SetActive(false);
					continue;
				}
				else
				{
					break;
				}
				CfgbattlePropInfo cfgAttr = CfgbattlePropInfo.Get(attributeList[i].m_propKey);
				child.gameObject.SetActive(true);
				child.Find("Name").GetComponent<UILabel>().text = cfgAttr.desc;
				// The attribute value is shown with a leading "+".
				child.Find("Value").GetComponent<UILabel>().text = "+"+attributeList[i].m_propValue.ToString();
			}
			m_AttributeList.GetComponent<UIGrid>().Reposition();

		}
		else
		{
			m_Attribute.SetActive(false);

		}


		// A nonzero openfunction shows the menu entry with the icon and name from CfgmainMenu; it
		// stays hidden when the id is 0 or has no config.
		if (cfgStorePiece.openfunction != 0)
		{
			m_openMenu.SetActive(true);
            var menuEntry = m_openMenuList.transform.GetChild(0).gameObject;
			CfgmainMenu mainData = CfgmainMenu.Get(cfgStorePiece.openfunction);
            if (mainData != null)
            {
				UIResourPath.SetAllIcon(ResourceType.MainMenu,menuEntry.transform.Find("Sprite").GetComponent<UISprite>(), mainData.icon.ToString());
				menuEntry.transform.Find("Label").GetComponent<UILabel>().text = mainData.Name;

            }
            else
		{
				m_openMenu.SetActive(false);
			}
		}
		else
		{
			m_openMenu.SetActive(false);
		}
	}
	/// <summary>
	/// 临时增加测试完成所有条件
	/// </summary>
	/// <param name="type">Type.</param>
	/// <param name="id">Identifier.</param>
	bool CheckCule(int type, int id)
	{
		bool isHave = false;

		switch(type)
		{
		
		case 1:
			var taskLIst = ((ITaskMangerInternal)Singleton<TaskManager>.Instance).TaskHeap;
			var task = taskLIst.Find((TaskSys.Task a) => {
				if(a.ID == id)
				{return true;}
				return false;
			});
			if(task != null)
			{
				//剧情任务 暂时都是True
				isHave = true;
			}
			break;
		case 2:

			break;
		default:
			break;
		}

		return isHave;
	}

	/// <summary>
	/// Shows the story of the piece at m_curStoryPage: picture, a title of the stone name plus "#"
	/// and the 1-based page (index 2 gives "#3"), and the story text.
	/// </summary>
	void UpdateStoneStory()
	{
		var piece = m_CfgAllStonePiece[m_curStoryPage];
		
		if (piece == null)
		{
			return;
		}

		_LoadTexture(m_storyPic.GetComponent<UITextureEx>(), PiecePath + piece.texturepath ,0);
		m_storyTitle.text = piece.stonename + "#" + (m_curStoryPage + 1).ToString();
		m_storyText.text = piece.story;
		GameObject go = m_storyText.gameObject;
		// The TypeWriter is added on first use and reset each time so the text types out from the
		// start.
		if (!go.GetComponent<TypeWriter>()) {			
			go.AddComponent<TypeWriter>();
		}
		go.GetComponent<TypeWriter>().ResetToBeginning();

	}

	/// <summary>
	/// Handles the manager's reward result: clears isclick so another claim can be sent, shows the
	/// claimed marker or the claim button, then redraws the stone page, which also refreshes the
	/// red points.
	/// </summary>
	private	void UpdateRewardHandle(bool geted)
	{
		// If the cached references are missing they are looked up again under m_Items.
		if (m_geted == null || m_getRewardBtn == null)
		{
			UnityEngine.Debug.LogError("m_getRewardBtn  m_geted=null");
			UnityEngine.Debug.LogError(m_Items == null);
			m_getRewardBtn = m_Items.transform.FindChild("GetReward");
			m_geted = m_Items.transform.FindChild("Geted");
		}
		isclick = false;
		m_geted.gameObject.SetActive(geted);
		m_getRewardBtn.gameObject.SetActive(!geted);
		UpdateOneStone(false,true);
	}


    /// <summary>
    /// Loads a texture asynchronously; on success it is assigned, added to m_dynaUsedTextures, and
    /// the action receives index. If the target widget or the texture is missing, the texture is
    /// unloaded and the action is not called.
    /// </summary>
    void _LoadTexture(UITextureEx bgTexture, string path,int index,LoadedTexAction actoin = null)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject) =>
        {
            Texture2D texture = retObject as Texture2D;
            if (bgTexture != null && texture != null)
            {
                bgTexture.mainTexture = texture;
				m_dynaUsedTextures.Add(texture);
				if (actoin != null) {
					actoin(index);
				}
            }
            else
            {
                TextureLoader.UnloadTexture(ref texture);
            }

        });
    }

	#region Option


	/// <summary>
	/// Closes with an animation: the onFinished handlers are cleared first so the reverse fades do
	/// not trigger a page switch. All pages and the options fade out, the book's "close" clip plays
	/// at 0.5 s, and the scene closes at 1.5 s.
	/// </summary>
	private void OnClick_Close(GameObject go)
	{
		m_allStonePagetween.onFinished.Clear();
		m_stonePagetween.onFinished.Clear();
		m_stonestoryPagetween.onFinished.Clear();
		m_allStonePagetween.delay = 0;
		m_stonePagetween.delay = 0;
		m_stonestoryPagetween.delay = 0;
		m_allStonePagetween.PlayReverse();

		m_stonePagetween.PlayReverse();
		m_stonestoryPagetween.PlayReverse();

		playAnimationStr = "close";

		var Statustween = _rootTransform.Find("Static/Option").GetComponent<TweenAlpha>();
		Statustween.enabled = true;
		Statustween.delay = 0;
		Statustween.PlayReverse();

		TimerUtil.SetTimeOut(0.5f, () =>
		{
			if (m_bookAnimation != null)
			{
				m_bookAnimation.Play(playAnimationStr);
			}
		});

		TimerUtil.SetTimeOut(1.5f, () =>
		{
			Close();
		});
     

     
	}

	/// <summary>
	/// Advances within the current page type. A move past the end is clamped back with a prompt. A
	/// locked stone (stoneid above curStone) or locked story (piece id not below curPiece) is
	/// undone with a prompt. Only a valid move sets the clip and calls ShowPage with the same type,
	/// which fades the page out and back in. Example: with 5 stones, index 4 becomes 5, 5 + 1 &gt;
	/// 5, so it returns to 4.
	/// </summary>
	private void OnClick_NextPage(GameObject go)
	{
		switch (m_pageType)
		{
		case PageType.Piece:
			m_curPiecePage++;
			if (m_curPiecePage + 1 > m_CfgAllstones.Count)
			{
				m_curPiecePage = m_CfgAllstones.Count-1;
				//message：已到达最末页
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_noturnright), null, null, 0, MsgPriority.Low, true, true);
				return;
			}
			else
			{
				if (m_CfgAllstones[m_curPiecePage].stoneid > Singleton<FloatingStoneManager>.Instance.curStone)
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_piecelocked), null, null, 0, MsgPriority.Low, true, true);
					m_curPiecePage--;
					return;
				}
			}
			
			playAnimationStr = "open_right";
			break;
		case PageType.Stones:
			m_curStonesPage++;
			// Stones page is clamped to m_stonePageCount - 1, the last page.
			if (m_curStonesPage + 1 > m_stonePageCount)
			{
				m_curStonesPage = m_stonePageCount - 1;
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_noturnright), null, null, 0, MsgPriority.Low, true, true);
				return;
			}
			playAnimationStr = "open_right";
			break;
		case PageType.StoneStory:
			m_curStoryPage++;
			if (m_curStoryPage + 1 > m_CfgAllStonePiece.Count)
			{
				m_curStoryPage = m_CfgAllStonePiece.Count - 1;
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_noturnright), null, null, 0, MsgPriority.Low, true, true);
				return;
			}
			else
			{
				if (m_CfgAllStonePiece[m_curStoryPage].id >= Singleton<FloatingStoneManager>.Instance.curPiece)
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_storylocked), null, null, 0, MsgPriority.Low, true, true);
					m_curStoryPage--;
					return;
				}

			}
			playAnimationStr = "open_right";
			break;
		default:
			break;
		}
		ShowPage(m_pageType, true, true);
	}

	/// <summary>
	/// Mirror of OnClick_NextPage: below 0 clamps to 0 with a prompt, the same lock checks apply,
	/// and valid moves play "open_left".
	/// </summary>
	private void OnClick_PrePage(GameObject go)
	{
		switch (m_pageType)
		{
		case PageType.Piece:
			m_curPiecePage--;
			if (m_curPiecePage < 0)
			{
				m_curPiecePage = 0;
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_noturnleft), null, null, 0, MsgPriority.Low, true, true);
				return;
			}
			else
			{
				if (m_CfgAllstones[m_curPiecePage].stoneid > Singleton<FloatingStoneManager>.Instance.curStone)
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_piecelocked), null, null, 0, MsgPriority.Low, true, true);
					m_curPiecePage++;
					return;
				}
			}
			playAnimationStr = "open_left";
			break;
		case PageType.Stones:
			m_curStonesPage--;
			if (m_curStonesPage < 0)
			{
				m_curStonesPage = 0;
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_noturnleft), null, null, 0, MsgPriority.Low, true, true);
				return;
			}
			playAnimationStr = "open_left";
			break;
		case PageType.StoneStory:
			m_curStoryPage--;
			if (m_curStoryPage < 0)
			{
				m_curStoryPage = 0;
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_noturnleft), null, null, 0, MsgPriority.Low, true, true);
				return;
			}
			else
			{
				if (m_CfgAllStonePiece[m_curStoryPage].id >= Singleton<FloatingStoneManager>.Instance.curPiece)
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_storylocked), null, null, 0, MsgPriority.Low, true, true);
					m_curStoryPage++;
					return;
				}
			}
			playAnimationStr = "open_left";
			break;
		default:
			break;
		}
		ShowPage(m_pageType, true, true);
	}


	/// <summary>
	/// Ignored on the catalog itself. Setting the clip after ShowPage is fine because it is read
	/// only when the fade-out finishes.
	/// </summary>
	private void OnClick_CatalogPage(GameObject go)
	{
		if (m_pageType == PageType.Stones)
		{
			return;
		}
		ShowPage(PageType.Stones, true, true);
		playAnimationStr = "open_right";
	}

	/// <summary>
	/// Return is visible only on the catalog and story pages and always goes back to the stone
	/// page.
	/// </summary>
	private void OnClick_Return(GameObject go)
	{
		ShowPage(PageType.Piece, true, true);
		playAnimationStr = "open_left";
	}

	/// <summary>
	/// Sends one claim request for the piece behind m_currentPieceObj, so a piece must be selected;
	/// isclick blocks further sends until UpdateRewardHandle reports the result.
	/// </summary>
	private void OnClick_GetReward(GameObject go)
	{
		if (isclick ==false) {
			//奖励获得音效
		EventSound.play(30);
		CfgFloatingPiece piece = UIEventListener.Get(m_currentPieceObj).parameter as CfgFloatingPiece;
		U2GS_RequestFloatingAward info = new U2GS_RequestFloatingAward();
		info.m_pieceID = (uint)piece.id;
        Networker.sharedInstance.SendMessage(info);
			isclick = true;
		}

	}
	/// <summary>
	/// Opens the stone page for a clicked catalog stone unless its stoneid is above curStone.
	/// IndexOf finds the stone only if this same parameter object is in m_CfgAllstones.
	/// </summary>
	private void OnClick_Stone(GameObject go)
	{
		EventSound.play(13);
		CfgFloatingPiece stone = UIEventListener.Get(go).parameter as CfgFloatingPiece;
		if (stone == null) return;

		if (stone.stoneid > Singleton<FloatingStoneManager>.Instance.curStone)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_stonelocked), null, null, 0, MsgPriority.Low, true, true);
			return;
		}
		m_curPiecePage = m_CfgAllstones.IndexOf(stone);
		//Update piece

		ShowPage(PageType.Piece, true, true);
		playAnimationStr = "open_right";
	}

	/// <summary>
	/// A first click on a piece shows its clues and rewards; a second click on the selected piece
	/// opens its story. Pieces above curPiece are refused and the previous selection's toggle is
	/// set back on.
	/// </summary>
	private void OnClick_StonePiece(GameObject go)
	{
		EventSound.play(13);
		CfgFloatingPiece piece = UIEventListener.Get(go).parameter as CfgFloatingPiece;
		if (piece == null) return;

		if (piece.id > Singleton<FloatingStoneManager>.Instance.curPiece)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_piecelocked), null, null, 0, MsgPriority.Low, true, true);
			if (m_currentPieceObj != null) m_currentPieceObj.GetComponent<UIToggle>().value = true;
			return;
		}

		// The pulse moves to the clicked slot (the button's parent) for earlier pieces, or for the
		// current piece once getAll is true; in every other case both slots stop pulsing and
		// return to white.
		if (piece.id < Singleton<FloatingStoneManager>.Instance.curPiece && m_currentPieceObj != null && m_currentPieceObj != go)
		{
			m_currentPieceObj.transform.parent.GetComponent<TweenAlpha>().enabled = false;
			m_currentPieceObj.transform.parent.GetComponent<UITexture>().color = UnityEngine.Color.white;
			go.transform.parent.GetComponent<TweenAlpha>().enabled = true;
		}
		else if (piece.id == Singleton<FloatingStoneManager>.Instance.curPiece && Singleton<FloatingStoneManager>.Instance.getAll && m_currentPieceObj != null)
		{
			m_currentPieceObj.transform.parent.GetComponent<TweenAlpha>().enabled = false;
			m_currentPieceObj.transform.parent.GetComponent<UITexture>().color = UnityEngine.Color.white;
			go.transform.parent.GetComponent<TweenAlpha>().enabled = true;
		}
		else if (m_currentPieceObj != null)
		{
			m_currentPieceObj.transform.parent.GetComponent<TweenAlpha>().enabled = false;
			m_currentPieceObj.transform.parent.GetComponent<UITexture>().color = UnityEngine.Color.white;
			go.transform.parent.GetComponent<TweenAlpha>().enabled = false;
			go.transform.parent.GetComponent<UITexture>().color = UnityEngine.Color.white;
		}

		if (m_currentPieceObj == go)
		{
			// The story opens only for pieces below curPiece, or for any piece once getAll is
			// true.
			if ((piece.id >= Singleton<FloatingStoneManager>.Instance.curPiece) && (Singleton<FloatingStoneManager>.Instance.getAll == false))
			{
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.floating_storylocked), null, null, 0, MsgPriority.Low, true, true);
				return;
			}
			m_curStoryPage = m_CfgAllStonePiece.IndexOf(piece);
			//Update piece

			ShowPage(PageType.StoneStory, true, true);
			playAnimationStr = "open_right";
		}
		else
		{
			UpdateStoneClue(piece);
		}


		m_currentPieceObj = go;
	}


	#endregion




	/// <summary>
	/// Called by _LoadTexture with the index it was given; UpdateOneStone passes the piece id.
	/// </summary>
	delegate void LoadedTexAction(int index);
    
}
