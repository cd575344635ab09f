/*
 * Confirmation dialog for buying spirit. Init, called on each Open, works out the remaining daily
 * purchases and whether the player holds enough of the configured currency, and caches both
 * results. OnClick_Buy decides only from those cached values. directBuy switches the title and
 * body text. The OK and Cancel handlers are assigned in OnStart, and both paths end by closing the
 * dialog.
 */
using UnityEngine;
using Common;
using Common.CommonHelper;

public class LifeSkillBuySpiritPanel : UIScene
{
	//title 
	UILabel m_title;
	
	UILabel m_staticText;
	
	UILabel m_residueText;
	
	UISprite m_costIcon;
	
	UILabel m_costValue;
	
	GameObject m_okBtn;
	
	GameObject m_cancelBtn; 

	Transform m_offset;

	/// <summary>
	/// This is the configured limit minus today's counter. It is zero or negative once the counter
	/// reaches the limit, and any value &lt;= 0 blocks buying.
	/// </summary>
	int m_residueTimes;

	/// <summary>
	/// Set once in Init and not rechecked on click, so it reflects the wallet at the moment the
	/// dialog opened.
	/// </summary>
	bool m_isEnough;

	public static LifeSkillBuySpiritPanel Open(bool directBuy = false)
	{
		LifeSkillBuySpiritPanel ret = UIManager.Instance.FindUISceneByType<LifeSkillBuySpiritPanel>();
		if( ret == null )
			ret = UIManager.Instance.OpenScene<LifeSkillBuySpiritPanel>("UI/Panel/LifeSkill/LifeSkillBuySpiritPanel");
		else ret.gameObject.SetActive(true);
		ret.Init(directBuy);
		return ret;
	}
	
	public static void Close()
	{
		LifeSkillBuySpiritPanel ret = UIManager.Instance.FindUISceneByType<LifeSkillBuySpiritPanel>();
		if (ret != null)
        {
			UIManager.Instance.CloseScene(ret);
		}
	}

	protected override void OnUIResLoaded()
	{
		base.OnUIResLoaded();
		m_offset = _rootTransform.FindChild("Anchor/Offset");
		m_title = m_offset.Find("Title").GetComponent<UILabel>();
		m_staticText = m_offset.Find("StaticText").GetComponent<UILabel>();
		m_residueText = m_offset.Find("ResidueText").GetComponent<UILabel>();
		m_costIcon = m_offset.Find("CostIcon").GetComponent<UISprite>();
		m_costValue = m_offset.Find("CostValue").GetComponent<UILabel>();
		m_okBtn = m_offset.Find("OK").gameObject;
		m_cancelBtn = m_offset.Find("Cancel").gameObject;
	}
	
	protected override void OnStart()
	{
		base.OnStart();
		// Handlers are assigned with =, which replaces any handler already on these buttons.
		UIEventListener.Get(m_okBtn).onClick = OnClick_Buy;
		UIEventListener.Get(m_cancelBtn).onClick = OnClick_Close;
	}
	
	public override void OnUpdate()
	{
		base.OnUpdate();
	}
	
	protected override void OnPreDestroy()
	{
		base.OnPreDestroy();
	}

	private void Init( bool directBuy )
	{
		int hasBuyTimes = Daily.DailyManager.Instance.GetDailyCounter(Daily.TDailyCounter.DailyType_SpiritValue);
		int allLimitTimes = Database.Cfgglobalsetup.GetInt("energy_buytimes");
		// Example: energy_buytimes 5 with 3 purchases today gives 2, which the residue label then
		// shows.
		m_residueTimes = allLimitTimes - hasBuyTimes;
		m_title.text = directBuy ? Locale.TextManager.GetText_S(Locale.TextDef.energy_tittle2) : Locale.TextManager.GetText_S(Locale.TextDef.energy_tittle1);
		// In direct-buy mode the body text is formatted with Energy_limit2 from the growth row for
		// the player's current level. Otherwise it shows a fixed text.
		m_staticText.text = directBuy ? string.Format(Locale.TextManager.GetText_S(Locale.TextDef.energy_buy),Database.CfgIndexGrowth.Get(PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Level)).Energy_limit2) : Locale.TextManager.GetText_S(Locale.TextDef.energy_less);
		m_residueText.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.energy_buytimes), m_residueTimes);
		// cost[0] is a use type mapped to a WealthType for the icon and balance lookup, and
		// cost[1] is the price. The >= below means an exact balance counts as enough.
		int[] cost = Database.Cfgglobalsetup.GetIntArray("energy_buy");
		WealthType wt = RoleDefine.GetWealthTypeOfUseType(cost[0]);
		UIResourPath.SetMoneyIcon(wt, m_costIcon);
		m_isEnough = Goods.BackpackInfoManager.GetItemNum(1,(int)wt, true) >= cost[1];
		m_costValue.text = cost[1].ToString();
	}

	private void OnClick_Close(GameObject go){ 
		Close();
	}

	private void OnClick_Buy(GameObject go){
		// The daily limit is checked before funds, so at most one prompt is shown even when both
		// fail.
		if( m_residueTimes <= 0)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.energy_buylimit),null,null,0,MsgPriority.Low,true,true);
			EventSound.play(22);
		}
		else if(!m_isEnough)
		{
			Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.mallsourcelack),null,null,0,MsgPriority.Low,true,true);
			EventSound.play(22);
		}else {
			EventSound.play(10);
			LifeSkillManager.Instance.BuySpirit();
		}
		// Closes on every branch, including the two refusals.
		Close();
	}
}
