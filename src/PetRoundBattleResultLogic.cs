/*
 * Holds the latest pet battle result from a PVE or PVP server message and decides when the result
 * panel opens. A single PetRoundBattleResult instance is reused, and its IsDelete flag marks it as
 * consumed: both setters clear the flag, while Delete and the result getter set it.
 * ShowResultPanel is hooked to the battle-over signal between EnterGameCreateMsg and
 * QuitGameDestoryMsg. If no live result has arrived yet, it sets m_waitMsg, and the next OnRecv
 * call then opens the panel, so the signal and the message may arrive in either order.
 */
using System.Collections.Generic;
using Network.Messages;
using PelnoTra;
using MountAndPet;

public class PetRoundBattleResult
{
	public sbyte m_res;
	public int m_coin;
	public int m_exp;
	public sbyte m_score;
	public List<PveItem> m_itemList;   //奖励

	public bool isPVE = false; // 默认认为是PVP类型
	public bool IsDelete
	{
		get { return m_isDelete; }
	}
	private bool m_isDelete = false;

	public void Delete()
	{
		m_isDelete = true;
	}

	public void SetPetRoundBattleResult(GS2U_PVEBattleResult msg)
	{
		m_res = msg.m_res;
		m_coin = msg.m_coin;
		m_exp = msg.m_exp;
		m_score = msg.m_score;
		m_itemList = msg.m_itemList;
		isPVE = true;
		m_isDelete = false;
	}
	public void SetPetRoundBattleResult(GS2U_PvpBattleResult msg)
	{
		m_res = msg.m_res;
		m_coin = msg.m_coin;
		m_exp = msg.m_exp;
		m_score = 3;                  //PVP没有评价变量，暂时默认为3
		isPVE = false;
		m_isDelete = false;
	}
}

public class PetRoundBattleResultLogic
	: Singleton<PetRoundBattleResultLogic>
{
	private PetRoundBattleResult m_result = new PetRoundBattleResult();

	public PetRoundBattleResult result
	{
		get
		{
			// Returns the same object it marks deleted: the caller can still read the fields, but
			// a later ShowResultPanel treats the result as used.
			var curResult = m_result;
			m_result.Delete();
			return curResult;
		}
	}

	private bool m_waitMsg = false;

	public void EnterToLoginInitData()
	{
		m_result.Delete();
		m_waitMsg = false;
	}

	public void BackToLoginClearData()
	{
		m_result.Delete();
		m_waitMsg = false;
	}

	public void EnterGameCreateMsg()
	{
		Game.Sig.PetRoundBattle.slot_PetBattleOver += ShowResultPanel;
	}

	public void QuitGameDestoryMsg()
	{
		Game.Sig.PetRoundBattle.slot_PetBattleOver -= ShowResultPanel;
	}

	public void OnRecv_PVEReslut(GS2U_PVEBattleResult result)
	{
		m_result.SetPetRoundBattleResult(result);
		if (m_waitMsg)
		{
			m_waitMsg = false;
			ShowResultPanel();
		}
	}

	public void OnRecv_PVPResult(GS2U_PvpBattleResult result)
	{
		m_result.SetPetRoundBattleResult(result);
		var scene = WorldState.activeScene;
		// While the scene's turn-based controller is not initialized, a PVP result opens the panel
		// at once instead of waiting for the battle-over signal.
		if (scene != null && !scene.turnbasedMultiController.initialized)
		{
			ShowResultPanel();
			return;
		}
		if (m_waitMsg)
		{
			m_waitMsg = false;
			ShowResultPanel();
		}
	}

	/// <summary>
	/// 显示战斗结果面板
	/// </summary>
	private void ShowResultPanel()
	{
		if (m_result.IsDelete)
		{
			m_waitMsg = true;
			return;
		}
		// The panel opens only when the result kind matches BattleType: 0 with PVE, 1 with PVP. A
		// result that does not match is marked deleted.
		if ((m_result.isPVE && PetActivityManager.Instance.BattleType == 0)
			|| (!m_result.isPVE && PetActivityManager.Instance.BattleType == 1))
		{
			var panel = Singleton<SinglePanelMgr>.Instance.GetPetRoundBattleResultPanel();
			if (panel != null)
			{
				panel.SetTexture();
			}
		}
		else
		{
			m_result.Delete();
		}
	}
}
