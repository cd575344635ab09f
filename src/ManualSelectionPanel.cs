/*
 * Builds a pop-up column of buttons inside a background that resizes to fit them. CreateNewPanel
 * takes the shared panel instance, clears any old buttons and calls CreateBtn. CreateBtn clones a
 * cached button prefab once per button, positions each clone and returns Btn wrappers that callers
 * fill through SetButton. SetSizeOfBG recomputes the background height, the title and close-button
 * positions and the scroll clip region from the visible row count, which is capped at maxBtnCount.
 * Clicking a button runs its stored callback and then closes the panel through timed coroutines;
 * the background and the close button close it directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Locale;

public class ManualSelectionPanel : UIScene
{
	/// <summary>
	/// Wraps one cloned button: its object, its label, an optional selection background and the
	/// callback that a click will run.
	/// </summary>
	public class Btn
	{
		GameObject m_btnObj;
		public UILabel btnLabel;
		public Transform selection_BG;

		UIEventListener.VoidDelegate m_callBackFunc;

		/// <summary>
		/// Assigning an object resets its click handlers to the single close-and-callback handler
		/// and clears its attached data, so a reused object keeps nothing from its last use.
		/// </summary>
		public GameObject btnObj
		{
			get
			{
				return m_btnObj;
			}
			set
			{
				m_btnObj = value;
				if ( m_btnObj != null )
				{
					SetBtnDefaultFunc( m_btnObj );
				}
			}
		}

		/// <summary>
		/// A null callback or null data leaves the earlier value in place, so callers must pass new
		/// values to replace them. The toggle is set only when the button was created with a
		/// selection background. The label is written even when no object is attached.
		/// </summary>
		public void SetButton( string msg, UIEventListener.VoidDelegate callBackFunc = null, object associateData = null, bool selected = false )
		{
			if ( m_btnObj != null )
			{
                // Clearing first stops repeated calls from stacking the same handler.
                UIEventListener.Get(m_btnObj).onClick = null;
				UIEventListener.Get( m_btnObj ).onClick += CloseManualUpdatePanel_Wait;
				if ( callBackFunc != null )
				{
					m_callBackFunc = callBackFunc;
				}
				if ( associateData != null )
				{
					Common.UICustomDataHolder.Get( m_btnObj ).data = associateData;
				}

				if ( selection_BG != null )
				{
					UIToggle selectBtn = m_btnObj.GetComponent<UIToggle>();
					if ( selectBtn != null )
					{
						selectBtn.value = selected;
					}
				}
			}

			if ( btnLabel != null )
			{
				btnLabel.text = msg;
			}
		}

		void SetBtnDefaultFunc( GameObject go )
		{
			if ( m_btnObj != null )
			{
                UIEventListener.Get(m_btnObj).onClick = null;
                UIEventListener.Get(m_btnObj).onClick += CloseManualUpdatePanel_Wait;

				Common.UICustomDataHolder.Get( m_btnObj ).data = null;
			}
		}

		/// <summary>
		/// Uses nested coroutines on the shared runner. The outer call gets no first action and
		/// 0.5. Its follow-up starts an inner call that runs the stored callback with this button's
		/// object and then, with 3, closes the panel.
		/// </summary>
		void CloseManualUpdatePanel_Wait( GameObject go )
		{
			Common.Root.coro.StartCoroutine( Common.CommonHelper.UIHelps.DoFuncAfterFunc(null, 0.5f, () =>
				{
					Common.Root.coro.StartCoroutine( Common.CommonHelper.UIHelps.DoFuncAfterFunc( () =>
						{
							if ( m_callBackFunc != null )
							{
								m_callBackFunc( m_btnObj );
							}
						}, 3, () =>
						{
							ManualSelectionPanel.CloseManualUpdatePanel( go );
						}));
				}));
		}
	}

	private const string msr_btnComponentPath = "UI/Panel/ManualSelectionPanel/Btn_Component";

	private static Vector2 ms_btnSize = new Vector2(160,55);
	private static Vector3 ms_labelLocalPos = new Vector3(0,0,0);
	private const int ms_picSize_x = 60;		//按钮大小
	private const int ms_titleSize = 40;		//标题size
	private const int ms_topOffset = 10;		//背景顶部与第1个按钮距离
	private const int ms_bottomOffset = 20;	//背景底部与最后1个按钮距离

	private const int maxBtnCount = 5;			//最大可显示按钮数
	private List<Btn> m_btns;
	private UIScrollView m_panelScrollView;

	public List<Btn> btns
	{
		get
		{
			return m_btns;
		}
	}
	private UISprite m_BG;
	private Transform m_Anchor_Btn;
	private Transform m_Title;
	private Transform m_CloseBtn;

	/// <summary>
	/// Holds the button prefab that CreateBtn clones from, kept until OnPreDestroy releases it.
	/// </summary>
	private Common.CommonHelper.ContainerUtils.CacheDataByCommand<GameObject> m_cacheBtnComponent;

	#region force override
	protected override void OnUIResLoaded()
	{
		m_BG = Common.CommonHelper.UIHelps.GetComponentInChild<UISprite>( rootTransform, "BG" );
		if ( m_BG != null )
		{
            // Reset before adding, so the background holds exactly one close handler.
            UIEventListener.Get(m_BG.gameObject).onClick = null;
			UIEventListener.Get( m_BG.gameObject ).onClick += CloseManualUpdatePanel;
			Common.CommonHelper.UIHelps.CreateMaskCollider( m_BG.gameObject );
		}

		m_Anchor_Btn = rootTransform.FindChild("Anchor_Btn");
		m_Title = rootTransform.FindChild("Title");
		m_CloseBtn = rootTransform.FindChild("closeBtn");
		if ( m_CloseBtn != null )
		{
			UIEventListener.Get( m_CloseBtn.gameObject ).onClick = btnCloseThisPanelHandler;
		}

		if (  m_Title != null )
		{
			// With no buttons the title sits at the default height of 120.
			m_Title.localPosition = Vector3.up * CaculateTitleLocalPos_Y(0);
		}

		m_panelScrollView = Common.CommonHelper.UIHelps.GetComponentInChild<UIScrollView>( rootGameObject, "Anchor_Btn" );

		//加载按钮组件
		if ( m_cacheBtnComponent == null )
		{
			// Built once per panel life. The first delegate synchronously loads the prefab at
			// msr_btnComponentPath; the second always returns true.
			m_cacheBtnComponent
				= new Common.CommonHelper.ContainerUtils.CacheDataByCommand<GameObject>( () =>
																					{
																						return Res.ResManager.Instance.SyncLoadUIAsset<GameObject>(msr_btnComponentPath, null);
																					}
																					, () =>
																					{
																						return true;
																					}
																				);
		}

		InitPanelFonts();
	}

	public void btnCloseThisPanelHandler(GameObject go)
	{
		Common.CommonHelper.UIHelps.CloseOpenedUIPanel<ManualSelectionPanel>();
	}


	protected override void OnStart()
	{
		base.OnStart();
	}

	protected override void OnPreDestroy()
	{
		if ( m_cacheBtnComponent != null )
		{
			// Nulling the field after release means a later reload rebuilds the cache in
			// OnUIResLoaded.
			m_cacheBtnComponent.Release();
			m_cacheBtnComponent = null;
		}
	}
	#endregion

	void InitPanelFonts()
	{
		SetTitle( TextManager.GetText_S( TextDef.manualupdate_update ) );
	}

	/// <summary>
	/// Destroys every button object but keeps the list itself, now empty, for CreateBtn to reuse.
	/// </summary>
	void ClearBtnObj()
	{
		if ( m_btns != null )
		{
			m_btns.ForEach( delegate(Btn _btn)
			                {
								if ( _btn != null && _btn.btnObj != null )
								{
									Destroy( _btn.btnObj );
								}
			                });

			m_btns.Clear();
		}
	}

	/// <summary>
	/// Unlike ClearBtnObj, this also drops the list and shrinks the background to its empty default
	/// size.
	/// </summary>
	public void ClearBtnNodes()
	{
		if ( m_btns != null )
		{
			ClearBtnObj();
			m_btns = null;
		}

		SetSizeOfBG();
	}

	/// <summary>
	/// Lays out the frame for btnCount visible rows. For 3 rows: the height is 250 and the title
	/// and close button sit at y 95. The clip height is 250-10-20-40 = 180 and clipOffset_y is
	/// 125-90 = 35, so the clip region is centered at y -(50-35) = -15 with width 200. Nothing
	/// changes unless both the background and the title were found.
	/// </summary>
	public void SetSizeOfBG( int btnCount = 0 )
	{
		if ( m_BG != null && m_Title != null )
		{
			m_BG.width = 360;
			m_BG.height = CaculateBGSize( btnCount );
			m_Title.localPosition = Vector3.up * CaculateTitleLocalPos_Y( btnCount );

			Vector3 newPos = Vector3.zero;
			newPos = Vector3.up * CaculateTitleLocalPos_Y( btnCount );
			newPos.x = 145f;
			m_CloseBtn.localPosition = newPos;

			if ( m_panelScrollView != null )
			{
				UIPanel panel = m_panelScrollView.transform.GetComponent<UIPanel>();
				if ( panel != null )
				{
					int clipHeight = m_BG.height - ms_topOffset - ms_bottomOffset - ms_titleSize;
					int clipOffset_y = m_BG.height / 2 - clipHeight / 2;
					panel.baseClipRegion = new Vector4(0,-(50-clipOffset_y),200,clipHeight);
				}
			}
		}
	}

	/// <summary>
	/// 根据按钮数量计算对话框大小
	/// </summary>
	/// <param name="maxCount"></param>
	/// <returns></returns>
	int CaculateBGSize( int maxCount )
	{
		// Each row takes 60 units, plus 70 for margins and title, so 3 rows give 250. A count of
		// zero or less falls back to 300.
		if ( maxCount > 0 )
		{
			return ms_picSize_x * maxCount + ms_topOffset + ms_bottomOffset + ms_titleSize;
		}

		return 300;
	}
	/// <summary>
	/// 根据id默认排序
	/// </summary>
	/// <param name="maxCount"></param>
	/// <param name="index"></param>
	/// <returns></returns>
	float CaculateBtnLocalPos_Y( int maxCount, int index )
	{
		// Row 0 sits 80 below the top edge (10 margin, 30, 40 title), and each following row is 60
		// lower. With 3 rows, halfH is 125, giving y values 45, -15 and -75. An index at or past
		// maxCount, or a count of 0, yields 0.
		if ( maxCount > 0 && maxCount > index )
		{
			int v = CaculateBGSize( maxCount );
			float halfH = v/2f;
			float offset = halfH - ms_topOffset - 30 - ms_titleSize;
			return offset - index * ms_picSize_x;
		}
		return 0;
	}

	/// <summary>
	/// 标题局部坐标
	/// </summary>
	/// <param name="maxCount"></param>
	/// <returns></returns>
	float CaculateTitleLocalPos_Y( int maxCount )
	{
		if ( maxCount > 0 )
		{
			int v = CaculateBGSize( maxCount );
			float halfH = v/2f;
			// With 3 rows the title sits at 125-10-20 = 95, 30 under the top edge.
			return halfH - ms_topOffset - ms_bottomOffset;
		}

		return 120;
	}

	/// <summary>
	/// 创建按钮
	/// </summary>
	/// <param name="btnCount"></param>
	/// <param name="withSelectionMark"></param>
	/// <returns></returns>
	public List<Btn> CreateBtn(int btnCount, bool withSelectionMark = false)
	{
		//创建按钮对象
		if ( btnCount > 0 )
		{
			// A second call reuses the list but destroys the old objects first, so the returned
			// list holds only the new buttons.
			if ( m_btns == null )
			{
				m_btns = new List<Btn>();
			}
			else
			{
				ClearBtnObj();
			}

			if ( m_Anchor_Btn != null && m_cacheBtnComponent != null )
			{
				// If the anchor or the prefab cache is missing, the loop is skipped and the list
				// stays empty.
				for ( int i=0; i<btnCount; ++i )
				{
					GameObject newObj = NGUITools.AddChild( m_Anchor_Btn.gameObject, m_cacheBtnComponent.GetCacheData() );
					if ( newObj != null )
					{
						// Positions use the full button count, while the frame below uses at most
						// maxBtnCount rows. Each button is linked to the scroll view so the column
						// can be dragged.
						newObj.transform.localPosition = Vector3.up * CaculateBtnLocalPos_Y(btnCount, i);
						newObj.name = "Button" + i.ToString();
						Btn newBtn = new Btn();

						UILabel label = Common.CommonHelper.UIHelps.GetComponentInChild<UILabel>( newObj.transform, "msg_Label");
						if ( label != null )
						{
							if ( withSelectionMark )
							{
								label.transform.localPosition = ms_labelLocalPos;
							}
							else
							{
								label.transform.localPosition = Vector3.zero;
							}

							newBtn.btnLabel = label;
						}
						Transform selection_BG = newObj.transform.FindChild( "selection_BG" );
						selection_BG.gameObject.SetActive(false);
						if ( selection_BG != null )
						{
							selection_BG.gameObject.SetActive( withSelectionMark );

							newBtn.selection_BG = selection_BG;
						}

						//mouse scrollview
						UIDragScrollView scroller = newObj.GetComponent<UIDragScrollView>();
						if ( scroller != null )
						{
							scroller.scrollView = m_panelScrollView;
						}

						// Assigned last because the setter installs the default click handler and
						// clears attached data.
						newBtn.btnObj = newObj;
						m_btns.Add( newBtn );
					}
				}
			}

			// For example, 8 buttons size the frame for 5 rows.
			SetSizeOfBG( Mathf.Min( m_btns.Count, maxBtnCount ) );

			return m_btns;
		}

		return m_btns;
	}

	/// <summary>
	/// 设置标题
	/// </summary>
	/// <param name="title"></param>
	public void SetTitle(string title)
	{
		if ( m_Title != null )
		{
			Common.CommonHelper.UIHelps.WriteLabel( rootGameObject, "Title", title );
		}
	}

	/// <summary>
	/// Replaces the background's click handlers: closing always runs, followed by func when one is
	/// given.
	/// </summary>
	public void SetPanelCloseCallBackFunc( UIEventListener.VoidDelegate func = null )
	{
		if ( m_BG != null )
		{
            UIEventListener.Get(m_BG.gameObject).onClick = null;
			UIEventListener.Get( m_BG.gameObject ).onClick += CloseManualUpdatePanel;
			if ( func != null )
			{
				UIEventListener.Get( m_BG.gameObject ).onClick += func;
			}
			Common.CommonHelper.UIHelps.CreateMaskCollider( m_BG.gameObject );
		}
	}

	public static void CloseManualUpdatePanel(GameObject go)
	{
		Common.CommonHelper.UIHelps.CloseOpenedUIPanel<ManualSelectionPanel>();
	}

	/// <summary>
	/// Returns null and leaves getBtns untouched when btnCount is not positive or the shared panel
	/// is unavailable. Otherwise getBtns receives the new button list.
	/// </summary>
	public static ManualSelectionPanel CreateNewPanel( int btnCount, ref List<Btn> getBtns, bool withSelectionMark = false )
	{
		if ( btnCount > 0 )
		{
			ManualSelectionPanel panel = Singleton<SinglePanelMgr>.Instance.manualSelectionPanel;
			if ( panel != null )
			{
				panel.ClearBtnNodes();
				getBtns = panel.CreateBtn( btnCount, withSelectionMark );
				
				return panel;
			}
		}

		return null;
	}
}
