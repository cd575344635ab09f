/*
 * Shows an item tooltip. OnUIResLoaded caches the prefab's widgets and wires the close, quantity
 * and drag handlers, then SetInfo lays the panel out from top to bottom. SetMes, SetMoneyNum and
 * SetButton run in that order because they share the running y offset. That offset starts just
 * under the Line widget and moves downward (more negative) as each block is placed, and
 * SetBackground then sizes the background to cover everything above the final y. The quantity
 * picked with the add, minus, max and drag controls lives in the static curNum, kept between 1 and
 * maxNum, and OnUpdate repeats steps while a button is held.
 */
using Locale;
using Common;
using Goods;
using Database;
using Liveness;
using Stage;
using Guild;

public class ItemTips : UIScene
{
	[UnityEngine.HideInInspector]
	private const float space = 10f;
	/// <summary>
	/// Static, so the value is shared by every ItemTips instance; it is reset to 1 when the UI
	/// loads, when an item is shown and when the scene is destroyed.
	/// </summary>
	public static int curNum = 1;
	/// <summary>
	/// Upper bound for curNum, set in SetMoneyNum to the smaller of the item's useMaxCount and the
	/// held itemNum, e.g. 99 and 7 gives 7.
	/// </summary>
	private int maxNum;
	/// <summary>
	/// Config item whose icon is used as the price icon for items of type 28.
	/// </summary>
	private int petCoinItemID = 2002;
	/// <summary>
	/// Running vertical layout cursor in Offset space; it starts below Line and decreases as blocks
	/// are stacked, so it is negative once layout is done.
	/// </summary>
	private float y;
	/// <summary>
	/// Time.time of the latest press on either add or minus; both buttons share it for tap and hold
	/// timing.
	/// </summary>
	private float curTime;
	/// <summary>
	/// Time.time of the last repeated step made by ChangeBuyNum, used to space hold repeats.
	/// </summary>
	private float chanegTime;
	/// <summary>
	/// Held flags set by the press handlers and polled on each OnUpdate.
	/// </summary>
	private bool addIsPress;
	private bool minusIsPress;
	private UnityEngine.Transform m_offset;
	private UnityEngine.Transform topTrans;
	private UnityEngine.GameObject m_item;
	private UnityEngine.GameObject m_picture;
	private UILabel m_name;
	private UILabel m_type;
	private UILabel m_level;
	private UILabel m_timeDesc;
	private UnityEngine.Transform m_useNum;
	private UnityEngine.GameObject m_addBtn;
	private UnityEngine.GameObject m_minusBtn;
	private UnityEngine.GameObject m_numObj;
	private UILabel m_numLabel;
	private UnityEngine.GameObject m_maxBtn;
	private UnityEngine.Transform m_money;
	private UISprite m_background;
	private UISprite m_picBackground;
	private UnityEngine.GameObject m_baseAttribute;
	private UILabel m_baseText;
	private UnityEngine.Transform m_buttonOne;
	private UILabel m_buttonOneText;
	private UnityEngine.Transform m_buttonTwo;
	private UILabel m_buttonTwoText;
	private UnityEngine.Transform m_buttonThree;
	private UILabel m_buttonThreeText;
	private UnityEngine.Transform m_line;
	private UIButton m_closeBtn;
	private UnityEngine.Transform lineAttribute;
	private ItemTipsModel itm;
	public ItemTipsModel Itm
	{
		get { return itm; }
	}

	public ItemTips()
	{
	}

	protected override void OnUIResLoaded()
	{
		// Every lookup assumes this prefab hierarchy; a missing child yields null and the next
		// member access on it throws.
		m_offset = _rootTransform.FindChild("Anchor/Offset");
		this.topTrans = this.m_offset.FindChild("Top");
		m_picture = topTrans.FindChild("ItemPic").gameObject;
		m_name = topTrans.FindChild("Name").GetComponent<UILabel>();
		m_type = topTrans.FindChild("Type").GetComponent<UILabel>();
		m_level = topTrans.FindChild("Level").GetComponent<UILabel>();
		m_timeDesc = topTrans.FindChild("Time").GetComponent<UILabel>();
		m_money = m_offset.FindChild("Money");
		m_useNum = m_offset.FindChild("UseNum");
		m_addBtn = m_useNum.FindChild("AddButton").gameObject;
		m_minusBtn = m_useNum.FindChild("MinusButton").gameObject;
		m_numObj = m_useNum.FindChild("Num").gameObject;
		m_numLabel = m_numObj.GetComponent<UILabel>();
		m_maxBtn = m_useNum.FindChild("MaxButton").gameObject;
		m_background = m_offset.FindChild("Background").GetComponent<UISprite>();
		this.m_picBackground = this.m_background.transform.FindChild("PicBack").GetComponent<UISprite>();
		m_baseAttribute = m_offset.FindChild("BaseAttribute").gameObject;
		m_baseText = m_baseAttribute.transform.FindChild("Text").GetComponent<UILabel>();
		m_buttonOne = m_offset.FindChild("btns/ButtonOne");
		m_buttonOneText = m_buttonOne.FindChild("Text").GetComponent<UILabel>();
		m_buttonTwo = m_offset.FindChild("btns/ButtonTwo");
		m_buttonTwoText = m_buttonTwo.FindChild("Text").GetComponent<UILabel>();
		m_buttonThree = m_offset.FindChild("btns/ButtonThree");
		m_buttonThreeText = m_buttonThree.FindChild("Text").GetComponent<UILabel>();
		m_closeBtn = m_offset.FindChild("ButtonClose").GetComponent<UIButton>();
		m_line = m_offset.FindChild("Line");
		this.lineAttribute = this.m_offset.FindChild("LineBaseAttribute");
		EventDelegate.Add(m_closeBtn.onClick, OnClick_Close);
		UIEventListener.Get(m_addBtn).onPress += OnClick_Add;
		UIEventListener.Get(m_minusBtn).onPress += OnClick_Minus;
		UIEventListener.Get(m_maxBtn).onClick += OnClick_Max;
		UIEventListener.Get(m_numObj).onDrag += OnDrag_Num;

		// Reset here so a value left by a previous tooltip does not carry over into the new
		// quantity row.
		ItemTips.curNum = 1;
        // Clicking the tooltip's root object closes it and hides the selection frame of the
        // clicked item, the same steps as OnClick_Close; assigning with = replaces any earlier
        // click handler on the root.
        UIEventListener.Get(gameObject).onClick = delegate (UnityEngine.GameObject _go)
        {
            UIManager.Instance.CloseScene(this, true);
            if (ItemManagement.clickObj != null)
            {
                UnityEngine.GameObject goSelectFrame = ItemManagement.GetSelectObj(ItemManagement.clickObj.transform);
                goSelectFrame.SetActive(false);
            }
        };
	}

	protected override void OnPreDestroy()
	{
		ItemTips.curNum = 1;
	}

	/// <summary>
	/// Each call may step curNum for the held add or minus button; see ChangeBuyNum for the timing.
	/// </summary>
	public override void OnUpdate()
	{
		ChangeBuyNum(addIsPress, true);
		ChangeBuyNum(minusIsPress, false);
	}

	private void SetName()
	{
		UILabel typeName = this.topTrans.FindChild("Type/Name").GetComponent<UILabel>();
		typeName.text = TextManager.GetText_S(TextDef.tips_type);
		UILabel levelName = this.topTrans.FindChild("Level/Name").GetComponent<UILabel>();
		levelName.text = TextManager.GetText_S(TextDef.A_11);
		UILabel priceName = this.m_offset.FindChild("Money/Name").GetComponent<UILabel>();
		priceName.text = TextManager.GetText_S(TextDef.tips_price);
	}

	/// <summary>
	/// Stores the model, then either shows an empty icon when there is no config item or runs the
	/// full layout; in both cases TipsSet.SetPos places the panel against the clicked object. A
	/// null model only clears itm.
	/// </summary>
	public void SetInfo(ItemTipsModel m, ButtonInformation buttonOne, ButtonInformation buttonTwo, ButtonInformation buttonThree)
	{
		this.itm = m;
		if (m == null)
		{
			return;
		}
		if (m.item == null)
		{
			if (this.m_item != null)
			{
				UnityEngine.Object.DestroyImmediate(this.m_item);
			}
            // The icon slot is rebuilt with no item, keeping only the bind flag, and no layout or
            // button setup happens in this branch.
            this.m_item = ItemSet.SetItem(this.m_picture, null, 0u, m.isBind, false, true, false);
			TipsSet.SetPos(m.clickObj, this.m_offset, this.m_background, null);
		}
		else
		{
			ItemTips.curNum = 1;
			// Layout begins 5 units below the Line widget.
			this.y = this.m_line.localPosition.y - 5f;
			// Moves a lone second button into the first slot, so with (null, B) the first slot
			// shows B and the second is hidden.
			if (buttonOne == null && buttonTwo != null)
			{
				ButtonInformation temp = buttonOne;
				buttonOne = buttonTwo;
				buttonTwo = temp;
			}
			// Order matters: each step reads and lowers y, and SetBackground sizes from the final
			// y.
			this.SetMes(m);
			this.SetMoneyNum(m.item, m.itemNum, buttonOne, buttonTwo);
			this.SetButton(buttonOne, buttonTwo, buttonThree);
			this.SetBackground();
			TipsSet.SetPos(m.clickObj, this.m_offset, this.m_background, null);
		}
	}

	/// <summary>
	/// Fills the header from the config item: the name is colored by quality, the icon is rebuilt
	/// after the previous icon object is destroyed, the type turns red when CheckItemCareer fails
	/// and the level turns red when CheckLevel fails, then the description block is placed.
	/// </summary>
	private void SetMes(ItemTipsModel m)
	{
		Cfgitem item = m.item;
		if (this.m_item != null)
		{
			UnityEngine.Object.DestroyImmediate(this.m_item);
		}
		this.m_name.text = item.name;
		UnityEngine.Color tipsNameColor = GoodsValue.GetTipsNameColor(item.quality);
		this.m_name.color = tipsNameColor;
        this.m_item = ItemSet.SetItem(this.m_picture, item, 0u, m.isBind, false, true, false);
		this.m_type.text = GoodsValue.GetItemType(item.itemType);
		if (!ItemCheck.CheckItemCareer(item.usePlayerClass))
		{
			this.m_type.color = UnityEngine.Color.red;
		}
		this.m_level.text = item.level.ToString();
		m_timeDesc.text = m.timeDesc;
		if (!ItemCheck.CheckLevel(item.level))
		{
			this.m_level.color = UnityEngine.Color.red;
		}
		string str = item.desc;
		// For item type 58 a use-count line is appended: the configured Cfgride maxTimes when the
		// model has no itemInfo (0 if no ride entry exists), otherwise the count GuildManager
		// reports for that item's uid and id.
		if (item.itemType == 58)
		{
			int maxUses = 0;
			if (m.itemInfo == null && item != null)
			{
				Cfgride rideid = Cfgride.Get(item.id);
				if (rideid != null)
				{
					maxUses = rideid.maxTimes;
				}
			}
			str = str + "\n" + string.Format(TextManager.GetText_S(TextDef.using_number), (m.itemInfo == null) ? maxUses : GuildManager.Instance.GetRideItemLeftTime(m.itemInfo.m_uid, (int)m.itemInfo.m_id));
		}
		SetAttribute(str, this.m_baseText, this.m_baseAttribute);
	}

	/// <summary>
	/// Places a text block at the current y, word-wraps the text into the label and sets the
	/// block's background to the label height plus twice the label's downward offset; e.g. a
	/// 40-high label at local y -10 gives height 60, and y then drops by 60 + 10. A null text hides
	/// the block and leaves y unchanged.
	/// </summary>
	private void SetAttribute(string str, UILabel label, UnityEngine.GameObject spriteObj)
	{
		UISprite bgSprite = spriteObj.transform.GetComponent<UISprite>();
		if (str == null)
		{
			spriteObj.SetActive(false);
			return;
		}
		spriteObj.transform.localPosition = new UnityEngine.Vector3(0f, this.y, 0f);
		WordwrapUtil.WrappedUILabel(label, str);
		bgSprite.height = (label.height - 2 * (int)label.transform.localPosition.y);
		this.y -= bgSprite.height + 10f;
	}

	/// <summary>
	/// Shows the price row and, when it applies, the quantity row, moving y down past each.
	/// </summary>
	private void SetMoneyNum(Cfgitem item, int itemNum, ButtonInformation buttonOne, ButtonInformation buttonTwo)
	{
		UISprite moneyIcon = m_money.FindChild("Icon").GetComponent<UISprite>();
        Database.Cfgitem tableItem;
        // Type 28 items are priced in the currency of config item petCoinItemID, with the amount
        // taken from the pet exchange shop entry; every other type uses the gold icon and
        // item.price.
        if (28 == item.itemType)
        {
            tableItem = Database.Cfgitem.Get(this.petCoinItemID);
            if (tableItem != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, moneyIcon, tableItem.iconPath.ToString());
            }
            else
            {
                UIResourPath.SetAllIcon(ResourceType.Item, moneyIcon, "");
            }
        }
        else
        {
            this.SetMoneyIcon(WealthType.Gold, moneyIcon);
        }
		float height = m_money.FindChild("Bg").GetComponent<UISprite>().height;
		float buttonHeight = this.m_addBtn.GetComponent<UISprite>().height;
		// The row is centered half its height below y; y then drops by height + space +
		// height/1.5, e.g. 30 + 10 + 20 = 60 for a 30-high row.
		this.m_money.localPosition = new UnityEngine.Vector3(0f, this.y - height / 2f, 0f);
		this.y -= height + 10f + height / 1.5f;
        if (28 == item.itemType)
        {
            Cfgsourceshop tableShop = Cfgsourceshop.GetPetExchangeSourceshop(item.id);
            m_money.FindChild("Value").GetComponent<UILabel>().text = tableShop.itemNumber.ToString();
        }
        else
        {
            m_money.FindChild("Value").GetComponent<UILabel>().text = item.price.ToString();
        }
        this.maxNum = ((item.useMaxCount <= itemNum) ? item.useMaxCount : itemNum);
		// Visibility follows item.price only, type 28 included; a hidden row gives back height +
		// height/1.5 so just the 10-unit gap remains, e.g. 50 of the 60 in the example above.
		this.m_money.gameObject.SetActive(item.price > 0);
		this.y += ((item.price <= 0) ? (height + height / 1.5f) : 0f);
		// The quantity row is skipped when fewer than 2 can be used, when neither of the first two
		// buttons exists (a lone third button does not count) or for item type 22, so curNum stays
		// 1 in those cases.
		if ((this.maxNum <= 1 || (buttonOne == null && buttonTwo == null)) || 22 == item.itemType)
		{
			this.m_useNum.gameObject.SetActive(false);
			return;
		}
		// A shown row starts at 1, matching curNum as reset in SetInfo.
		this.m_useNum.localPosition = new UnityEngine.Vector3(10f, this.y + buttonHeight / 4f - 15f, 0f);
		this.m_numLabel.text = "1";
		this.m_useNum.gameObject.SetActive(true);
		this.y -= buttonHeight + 10f;
	}

	/// <summary>
	/// WealthType values not listed leave the sprite name as it was.
	/// </summary>
	private void SetMoneyIcon(WealthType type, UISprite sprite)
	{
		switch (type)
		{
		case WealthType.Gold:
			sprite.spriteName = "Gold";
			break;
		case WealthType.BindGold:
			sprite.spriteName = "GoldLock";
			break;
		case WealthType.Diamond:
			sprite.spriteName = "Diamond";
			break;
		case WealthType.BindDiamond:
			sprite.spriteName = "Diamond_lock";
			break;
		}
	}

	/// <summary>
	/// Each non-null button shows its name and gets buttonDelegate on its event listener, then
	/// buttonFunc followed by OnClick_Close on its UIButton, so its action runs before the tooltip
	/// closes; null buttons are hidden.
	/// </summary>
	private void SetButton(ButtonInformation buttonOne, ButtonInformation buttonTwo, ButtonInformation buttonThree)
	{
		if (buttonOne == null && buttonTwo == null && buttonThree == null)
		{
			this.m_buttonOne.gameObject.SetActive(false);
			this.m_buttonTwo.gameObject.SetActive(false);
			this.m_buttonThree.gameObject.SetActive(false);
			return;
		}
		if (buttonOne != null)
		{
			this.m_buttonOne.gameObject.SetActive(true);
			this.m_buttonOneText.text = buttonOne.buttonName;
			UIEventListener.Get(this.m_buttonOne.gameObject).onClick += buttonOne.buttonDelegate;
			EventDelegate.Add(this.m_buttonOne.GetComponent<UIButton>().onClick, buttonOne.buttonFunc);
			EventDelegate.Add(this.m_buttonOne.GetComponent<UIButton>().onClick, OnClick_Close);
		}
		else
		{
			this.m_buttonOne.gameObject.SetActive(false);
		}
		if (buttonTwo != null)
		{
			this.m_buttonTwo.gameObject.SetActive(true);
			this.m_buttonTwoText.text = buttonTwo.buttonName;
			UIEventListener.Get(this.m_buttonTwo.gameObject).onClick += buttonTwo.buttonDelegate;
			EventDelegate.Add(this.m_buttonTwo.GetComponent<UIButton>().onClick, buttonTwo.buttonFunc);
			EventDelegate.Add(this.m_buttonTwo.GetComponent<UIButton>().onClick, OnClick_Close);
		}
		else
		{
			this.m_buttonTwo.gameObject.SetActive(false);
		}
		if (buttonThree != null)
		{
			this.m_buttonThree.gameObject.SetActive(true);
			this.m_buttonThreeText.text = buttonThree.buttonName;
			UIEventListener.Get(this.m_buttonThree.gameObject).onClick += buttonThree.buttonDelegate;
			EventDelegate.Add(this.m_buttonThree.GetComponent<UIButton>().onClick, buttonThree.buttonFunc);
			EventDelegate.Add(this.m_buttonThree.GetComponent<UIButton>().onClick, OnClick_Close);
		}
		else
		{
			this.m_buttonThree.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sizes the background and picture back to -y, so y must be negative here, and centers the
	/// collider halfway down; e.g. y = -300 gives height 300 and center y -150, spanning from the
	/// top edge to the bottom.
	/// </summary>
	private void SetBackground()
	{
		this.m_background.height = -(int)this.y;
		this.m_picBackground.height = -(int)this.y;
		UnityEngine.BoxCollider bgCollider = this.m_picBackground.transform.GetComponent<UnityEngine.BoxCollider>();
		bgCollider.center = new UnityEngine.Vector3(0f, this.y / 2f, 0f);
		bgCollider.size = new UnityEngine.Vector3((float)this.m_picBackground.width, (float)this.m_picBackground.height, 0f);
	}

	/// <summary>
	/// curTime is stamped on press, so a release within 0.5 s counts as a tap and adds one.
	/// Holding is handled separately by ChangeBuyNum.
	/// </summary>
	private void OnClick_Add(UnityEngine.GameObject go, bool isPressed)
	{
		if (isPressed) this.curTime = UnityEngine.Time.time;
		this.addIsPress = isPressed;
		if (!isPressed && UnityEngine.Time.time - this.curTime <= 0.5f)
		{
			ItemTips.curNum++;
			if (ItemTips.curNum > this.maxNum)
			{
				ItemTips.curNum = this.maxNum;
			}
			this.ShowMoneyNum();
		}
	}

	/// <summary>
	/// Tap handling mirrors OnClick_Add, decrementing with a floor of 1.
	/// </summary>
	private void OnClick_Minus(UnityEngine.GameObject go, bool isPressed)
	{
		if (isPressed) this.curTime = UnityEngine.Time.time;
		this.minusIsPress = isPressed;
		if (!isPressed && UnityEngine.Time.time - this.curTime <= 0.5f)
		{
			ItemTips.curNum--;
			if (ItemTips.curNum < 1)
			{
				ItemTips.curNum = 1;
			}
			this.ShowMoneyNum();
		}
	}

	/// <summary>
	/// Reachable only while the quantity row is shown, which needs maxNum of at least 2.
	/// </summary>
	private void OnClick_Max(UnityEngine.GameObject go)
	{
		ItemTips.curNum = this.maxNum;
		this.ShowMoneyNum();
	}

	/// <summary>
	/// A horizontal drag adds the truncated x delta, e.g. 3.7 adds 3 and -0.9 adds nothing, then
	/// the result is clamped into 1..maxNum.
	/// </summary>
	private void OnDrag_Num(UnityEngine.GameObject go, UnityEngine.Vector2 delta)
	{
		ItemTips.curNum += (int)delta.x;
		if (ItemTips.curNum > this.maxNum)
		{
			ItemTips.curNum = this.maxNum;
		}
		if (ItemTips.curNum < 1)
		{
			ItemTips.curNum = 1;
		}
		this.ShowMoneyNum();
	}

	/// <summary>
	/// Only the label is updated; no price total is recomputed.
	/// </summary>
	private void ShowMoneyNum()
	{
		this.m_numLabel.text = System.Convert.ToString(ItemTips.curNum);
	}

	/// <summary>
	/// Hold repeat: from 0.5 s to 1.5 s after the press it steps at most once per 0.1 s, and after
	/// 1.5 s at most once per 0.01 s, clamped to 1..maxNum. A release later than 0.5 s makes no tap
	/// step in the press handlers, so a hold yields only these repeats.
	/// </summary>
	private void ChangeBuyNum(bool isPress, bool isAdd)
	{
		if (isPress && UnityEngine.Time.time - this.curTime > 0.5f && UnityEngine.Time.time - this.curTime <= 1.5f && UnityEngine.Time.time - this.chanegTime > 0.1f)
		{
			if (isAdd)
			{
				ItemTips.curNum++;
				if (ItemTips.curNum > this.maxNum)
				{
					ItemTips.curNum = this.maxNum;
				}
			}
			else
			{
				ItemTips.curNum--;
				if (ItemTips.curNum < 1)
				{
					ItemTips.curNum = 1;
				}
			}
			this.ShowMoneyNum();
			this.chanegTime = UnityEngine.Time.time;
		}
		if (isPress && UnityEngine.Time.time - this.curTime > 1.5f && UnityEngine.Time.time - this.chanegTime > 0.01f)
		{
			if (isAdd)
			{
				ItemTips.curNum++;
				if (ItemTips.curNum > this.maxNum)
				{
					ItemTips.curNum = this.maxNum;
				}
			}
			else
			{
				ItemTips.curNum--;
				if (ItemTips.curNum < 1)
				{
					ItemTips.curNum = 1;
				}
			}
			this.ShowMoneyNum();
			this.chanegTime = UnityEngine.Time.time;
		}
	}

	/// <summary>
	/// Used as the close button handler and appended to every action button; it also hides the
	/// selection frame of ItemManagement.clickObj when one is set.
	/// </summary>
	public void OnClick_Close()
	{
		UIManager.Instance.CloseScene(this, true);
		if (ItemManagement.clickObj != null)
		{
			UnityEngine.GameObject goSelectFrame = ItemManagement.GetSelectObj(ItemManagement.clickObj.transform);
			goSelectFrame.SetActive(false);
		}
	}
}
