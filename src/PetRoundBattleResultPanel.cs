/*
 * Builds the win or lose screen for a pet round battle when UI resources load, from the result it
 * takes out of PetRoundBattleResultLogic. Reading that result marks it as consumed. A win shows
 * the title, lit or dark stars, exp, coins and PVE item rewards, and a loss shows fail texts. Each
 * sets a light that OnUpdate turns every frame. Stars fade in and play their "Star" clip one after
 * another, because OnUpdate calls PlayEffectStar again whenever the current star's animation
 * stops. SetTexture loads the title texture asynchronously and gives it to whichever panel
 * instance exists when the texture arrives.
 */
using UnityEngine;
using System.Linq;
using PelnoTra;
using Common;
using System.Collections.Generic;
using UICommon;
using Network.Messages;
using Network.Protocol;
using MountAndPet;

public class PetRoundBattleResultPanel : UIScene
{
	private const float m_starTweenTime = 0.3f;
	private const float m_starTweenScale = 3f;
	private const string m_starAnimName = "Star";
	private const float m_lightSpeed = 20f;
	private const string m_texturePath = "Textures/UI/Result_panel";
	/// <summary>
	/// 1-based number of the next star to animate. It is 0 until SetStar lights at least one star.
	/// </summary>
	private int m_animationIndex = 0; //动画顺序播放 Index
	private int m_maxAnimationNum = 0; //动画播放次数
	/// <summary>
	/// Animation of the star now playing. While it is null, OnUpdate starts no further stars.
	/// </summary>
	private Animation animtion = null;
	private bool m_isSucc = false;

	protected override void OnUIResLoaded()
	{
		m_isSucc = false;
		var result = Singleton<PetRoundBattleResultLogic>.Instance.result;
		if (result != null)
		{
			var winPoint = rootTransform.Find("Anchor/Offset/Point/WinPoint");
			var failPoint = rootTransform.Find("Anchor/Offset/Point/FailPoint");
			var againBtn = rootTransform.Find("Anchor/Offset/Point/BtnPoint/Again_Button");
			var quitBtn = rootTransform.Find("Anchor/Offset/Point/BtnPoint/Quit_Button");
			quitBtn.Find("Describel").GetComponent<UILabel>().text =
				Locale.TextManager.GetText_S(Locale.TextDef.map_leave_copy);

			if (result.m_res == 0)   //胜利
			{
				m_isSucc = true;
				winPoint.gameObject.SetActive(true);
				failPoint.gameObject.SetActive(false);
				Success(result, winPoint);

				againBtn.Find("Describel").GetComponent<UILabel>().text =
					Locale.TextManager.GetText_S(Locale.TextDef.common_next_stage);
			}
			else                                                      //失败
			{
				m_isSucc = false;
				winPoint.gameObject.SetActive(false);
				failPoint.gameObject.SetActive(true);
				Fail(failPoint);

				againBtn.Find("Describel").GetComponent<UILabel>().text =
					Locale.TextManager.GetText_S(Locale.TextDef.common_PetBattle_ChallengeAgain);
			}
            // PVP has no retry, so the retry button is hidden and the quit button is moved to the
            // centre.
            if (!result.isPVE)          //PVP
			{
				againBtn.gameObject.SetActive(false);
				quitBtn.localPosition = Vector3.zero;
			}
			UIEventListener.Get(againBtn.gameObject).onClick += OnClick_AgainBattle;
			UIEventListener.Get(quitBtn.gameObject).onClick += OnClick_Quite;
		}

		// Runs even when there is no result, so the PVP battle panel is always closed once this
		// panel loads.
		var petPVPBattlePanel =
			Common.UIManager.Instance.FindUISceneByType<MountAndPet.PetPVPBattlePanel>(false);
		if (petPVPBattlePanel != null)
		{
			Common.UIManager.Instance.CloseScene(petPVPBattlePanel, true);
		}
	}

	#region ButtonEvent

	private void OnClick_AgainBattle(GameObject go)
	{
		// 请求下一个阶段
		var isSucc = PetActivityManager.Instance.PVEBattleAgain(m_isSucc);
		// PVEBattleAgain is told whether this battle was won. Only a false return closes the
		// battle field and this panel; on true the panel stays open.
		if (!isSucc)
		{
			if (WorldState.activeScene != null)
			{
				WorldState.activeScene.turnbasedMultiController.CloseBattleFiled();
			}
			CloseSelf();
		}
	}

	private void OnClick_Quite(GameObject go)
	{
		if (WorldState.activeScene != null)
		{
			WorldState.activeScene.turnbasedMultiController.CloseBattleFiled();
		}
		CloseSelf();
		// Emitted after this panel has been closed.
		Game.Sig.PetRoundBattle.emit_PetBattleSceneQuit();
	}

	#endregion

	private void CloseSelf()
	{
		UIManager.Instance.CloseScene(this, true);
	}
	private void Success(PetRoundBattleResult result, Transform winPoint)
	{
		winPoint.Find("WinTitlePoint/WinTitle")
			.GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.common_PetBattle_Win);
		//设置星级
		m_lightTrans = winPoint.Find("WinTitlePoint/Winlight");
		SetStar(result, winPoint);
		//设置奖励
		SetPrize(result, winPoint);
	}

	/// <summary>
	/// 设置胜利贴图
	/// </summary>
	public void SetTexture()
	{
		TextureLoader.AsyncLoadTexture(m_texturePath, (UnityEngine.Object retObject) =>
		{
			// The panel is looked up again because it may have closed during the load. If it is
			// gone, the texture is unloaded; otherwise the panel records it as used, even when the
			// title UITexture is missing.
			PetRoundBattleResultPanel panel = Singleton<SinglePanelMgr>.Instance.TryGetPetRoundBattleResultPanel();
			Texture2D tuxture = retObject as Texture2D;
			if (panel != null)
			{
				UITexture txt = panel.rootTransform.FindChild("Anchor/Offset/Point/WinPoint/WinTitlePoint/Title_Texture").GetComponent<UITexture>();
				if ((txt != null) && (tuxture != null))
				{
					txt.mainTexture = tuxture;
				}
				panel.AddDynaUsedTextures(tuxture);
			}
			else
			{
				TextureLoader.UnloadTexture(ref tuxture);

			}
			panel = null;
		}, 0);

	}
	/// <summary>
	/// 设置星级
	/// </summary>
	private List<UISprite> m_starSprites = new List<UISprite>();
	private void SetStar(PetRoundBattleResult result, Transform winPoint)
	{
		if (result != null && winPoint != null)
		{
			Transform starParent = winPoint.Find("WinTitlePoint/StarPoint");
			string normal_star = "SmallStar";
			string back_star = "SmallStar_bk";
			m_starSprites.Add(starParent.Find("Star1").GetComponent<UISprite>());
			m_starSprites.Add(starParent.Find("Star2").GetComponent<UISprite>());
			m_starSprites.Add(starParent.Find("Star3").GetComponent<UISprite>());

			// PVP results always carry score 3, so every star is lit.
			m_maxAnimationNum = (int)result.m_score;

			for (int i = 0; i < m_starSprites.Count; i++)
			{
				var star = m_starSprites[i];
				// Example: with score 2, Star1 and Star2 get the lit sprite at alpha 0 and Star3
				// gets the dark sprite. At i 0 the first star starts, and the second follows
				// through OnUpdate. With score 0 no star animates.
				if (i < result.m_score)
				{
					star.spriteName = normal_star;
					star.alpha = 0;
					if (i == 0)
					{
						m_animationIndex = 1;
						PlayEffectStar();
					}
				}
				else
				{
					star.spriteName = back_star;
				}
			}
		}
	}
	// 依次播放星级动画
	private void PlayEffectStar()
	{
		// Plays stars 1 through m_maxAnimationNum, capped by the star count. With score 2 it plays
		// indices 1 and 2, then index 3 fails the test and animtion becomes null, which ends the
		// chain.
		if (m_animationIndex <= m_maxAnimationNum && m_animationIndex - 1 < m_starSprites.Count)
		{
			UISprite star = m_starSprites[m_animationIndex - 1];
			TweenAlpha alphaT = star.gameObject.RequireComponent<TweenAlpha>();
			if (alphaT != null)
			{
				alphaT.ResetToBeginning();
				alphaT.from = 0;
				alphaT.to = 1;
				alphaT.duration = m_starTweenTime;
				alphaT.PlayForward();
			}
			// If a star has no Animation component, animtion becomes null and the later stars are
			// never started. If the component exists but has no "Star" clip, isPlaying is false
			// and the next star starts on the next frame.
			animtion = star.transform.GetComponent<Animation>();
			if (null != animtion && null != animtion.GetClip(m_starAnimName))
			{
				animtion.Play(m_starAnimName);
			}
			m_animationIndex += 1;
		}
		else
		{
			animtion = null;
		}

	}

	public override void OnUpdate()
	{
		if (animtion != null)
		{
			if (!animtion.isPlaying)
			{
				PlayEffectStar();
			}
		}
		#region 胜利或者失败转动灯光
		RotateLight();
		#endregion
	}
	private Transform m_lightTrans;
	/// <summary>
	/// 胜利或者失败转动灯光
	/// </summary>
	private void RotateLight()
	{
		if (m_lightTrans != null)
		{
			// Turns 20 degrees per second about the z axis, independent of frame rate.
			m_lightTrans.localEulerAngles += new Vector3(0, 0, Time.deltaTime * m_lightSpeed);
		}
	}

	/// <summary>
	/// 设置道具
	/// </summary>
	private void SetPrize(PetRoundBattleResult result, Transform winPoint)
	{
		if (result != null && winPoint != null)
		{
			// 经验，银币
			winPoint.Find("WinPrize/ExpPoint/Num").GetComponent<UILabel>().text = result.m_exp.ToString();
			winPoint.Find("WinPrize/MoneyPoint/Num").GetComponent<UILabel>().text = UIData.GetStrNum((ulong)result.m_coin, 4);
			Transform itemParent = winPoint.Find("WinPrize/ItemPoint");
			if (result.isPVE)
			{
				if (result.m_itemList!=null)
				{
					//道具
					for (int i = 0; i < result.m_itemList.Count; i++)
					{
						// Rewards beyond the number of slots under ItemPoint are not shown. For
						// example, 5 items and 4 slots show only the first four.
						if (i < itemParent.childCount)
						{
							// 载入item
							var prize = result.m_itemList[i];

							LoadPrizeItem(itemParent.GetChild(i), prize.m_id,prize.m_num);
						}
				
					}
				}



			}
			else
			{
				itemParent.gameObject.SetActive(false);
				//pvp奖励为空
			}
		}
	}

	/// <summary>
	/// 载入奖励item
	/// </summary>
	private void LoadPrizeItem(Transform parentPoint, int itemId,int num)
	{
		var boxGO = ItemSet.SetItem(parentPoint.gameObject, itemId, (uint)num, true, false);
		if (boxGO != null)
		{
			// The 100x100 collider makes the item clickable. The name is set to the item id
			// because the click handler parses the id back from the name.
			boxGO.AddComponent<BoxCollider>().size = new Vector3(100, 100, 0);
			boxGO.RequireComponent<UIDragScrollView>();
			boxGO.transform.localPosition = Vector3.zero;
			boxGO.name = itemId.ToString();

			UIEventListener.Get(boxGO).onClick = (_go) =>
			{
				if (_go != null)
				{
					int itemid = -1;
					if (int.TryParse(_go.name, out itemid))
					{
						Singleton<BaseTips>.Instance.TipsPanelShow(itemid, _go, true);
					}
				}
			};
		}
	}
	/// <summary>
	/// 失败
	/// </summary>
	private void Fail(Transform failPoint)
	{
		failPoint.Find("FailTitle").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.common_PetBattle_Loose);
		failPoint.Find("Describel").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.common_PetBattle_Tips1);
		// Gives RotateLight the fail light to turn, as Success does for the win light.
		m_lightTrans = failPoint.Find("FailTitle/faillight");
	}
	protected override void OnPreDestroy()
	{
	}
}
