/*
 * Shows the player's own guild as a window: its emblem, name, funds, liveness, member count,
 * notice and level, plus buttons that open guild sub-panels or send guild requests. Open and Close
 * find, reuse or load the single panel through the UI manager. Once the prefab loads,
 * OnUIResLoaded binds every label and button, fills the labels from the GuildManager singleton and
 * starts a one-second recruit cooldown tick. It also registers for four red-point types so the
 * button hints follow them. OnPreDestroy stops that tick and unregisters those same four types.
 */
using System;
using UnityEngine;

namespace Guild
{
	public class MyGuildPanel : UIScene
	{
		private ulong currGuildId;

		private UISprite spIcon;

		private UILabel lblName;

		private UILabel lblMoney;

		private UILabel lblLiveness;

		private UILabel lblNum;

		private UILabel lblDesc;

		private GameObject goBtnJTSJ;

		private UILabel lblLv;

		private UILabel guildBattleTips;

		/// <summary>
		/// Guild manager cached by UpdateUI; CountDown reads it, so UpdateUI must run before the
		/// repeating tick starts.
		/// </summary>
		private GuildManager mgr;

		private Transform godBlessRedpoint;

		private Transform goBtnRYGLHint;

		private Transform goBtnQYHint;

		/// <summary>
		/// Effect loaded by AddVFX; a newer load unloads and replaces it.
		/// </summary>
		private VFXBase VFX;

		/// <summary>
		/// Handle of the level-up effect from ShowImproveVfx; zero means none is playing.
		/// </summary>
		private uint vfxID;

		public static MyGuildPanel Open()
		{
			// Flags the four guild red-point types as changed before the panel is shown or reused.
			Singleton<RedPointManager>.Instance.MarkRedPointChange(new RedPointType[]
			{
				RedPointType.GuildGodBless,
				RedPointType.Guild,
				RedPointType.GuildUpgrade,
				RedPointType.GuildPray
			});
			// An existing instance is reactivated instead of loading the prefab a second time.
			MyGuildPanel myGuildPanel = Common.UIManager.Instance.FindUISceneByType<MyGuildPanel>(true);
			if (myGuildPanel == null)
			{
				myGuildPanel = Common.UIManager.Instance.OpenScene<MyGuildPanel>("UI/Panel/Guild/MyGuildPanel", true, true);
			}
			else
			{
				myGuildPanel.gameObject.SetActive(true);
			}
			return myGuildPanel;
		}

		public static void Close()
		{
			MyGuildPanel myGuildPanel = Common.UIManager.Instance.FindUISceneByType<MyGuildPanel>(false);
			if (myGuildPanel != null)
			{
				Common.UIManager.Instance.CloseScene(myGuildPanel, true);
			}
		}

		public override UISceneType sceneType
		{
			get
			{
				return UISceneType.USC_Window;
			}
		}

		protected override void OnUIResLoaded()
		{
			this.InitBgPic();
			this.spIcon = base.rootTransform.Find("Top/SpLogo").GetComponent<UISprite>();
			this.lblName = base.rootTransform.Find("Top/LblName").GetComponent<UILabel>();
			this.lblMoney = base.rootTransform.Find("Top/LblMoney").GetComponent<UILabel>();
			this.lblLv = base.rootTransform.Find("Top/LblLV").GetComponent<UILabel>();
			this.lblLiveness = base.rootTransform.Find("Top/LblLiveness").GetComponent<UILabel>();
			this.lblNum = base.rootTransform.Find("Top/LblNum").GetComponent<UILabel>();
			this.lblDesc = base.rootTransform.Find("Top/LblDesc").GetComponent<UILabel>();
			this.goBtnJTSJ = base.rootTransform.Find("BtnJTSJ").gameObject;
			this.goBtnRYGLHint = base.rootTransform.Find("BtnRYGL/Hint");
			this.goBtnQYHint = base.rootTransform.Find("BtnQY/Hint");
			this.guildBattleTips = base.rootTransform.Find("BtnZC/tips").GetComponent<UILabel>();
			this.godBlessRedpoint = base.rootTransform.Find("BtnNSZF/point");
			// Tapping the notice opens the editor only when guildTitle is 9; any other title does
			// nothing.
			UIEventListener.Get(base.rootTransform.Find("Top/LblDesc").gameObject).onClick = delegate(GameObject _go)
			{
				if (Singleton<GuildManager>.Instance.guildTitle != 9)
				{
					return;
				}
				ChangeGuildNoticePanel.Open();
			};
			GameObject enterButton = base.rootTransform.Find("BtnEnter").gameObject;
			// The enter button is hidden while the active map's settings mark it as a guild
			// facilities map.
			if (WorldState.activeScene != null)
			{
				Database.Cfgmapsetting cfgmapsetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
				if (cfgmapsetting != null && Singleton<Daily.DailyManager>.Instance.IsGuildFacilitiesMap(cfgmapsetting))
				{
					enterButton.SetActive(false);
				}
			}
			UIEventListener.Get(enterButton).onClick = delegate(GameObject _go)
			{
				Database.Cfgmapsetting currentMapSetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
				// A map whose type is nonzero first asks for confirmation, and the enter request
				// is sent only from the confirm button; type 0 sends it at once.
				if (currentMapSetting != null && currentMapSetting.type != 0)
				{
					ButtonInformation buttonInformation = new ButtonInformation();
					buttonInformation.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
					buttonInformation.buttonDelegate = delegate(GameObject o2)
					{
						Singleton<GuildManager>.Instance.RequestFairgroundEnter(Singleton<GuildManager>.Instance.guildID);
					};
					ButtonInformation button = new ButtonInformation
					{
						buttonName = Locale.TextManager.GetText_S(Locale.TextDef.D_4)
					};
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, Locale.TextManager.GetText_S(Locale.TextDef.guild_territory_transfer), buttonInformation, button, 0, MsgPriority.Low, true, true);
				}
				else
				{
					Singleton<GuildManager>.Instance.RequestFairgroundEnter(Singleton<GuildManager>.Instance.guildID);
				}
			};
			UIEventListener.Get(base.rootTransform.Find("BtnFB").gameObject).onClick = delegate(GameObject _go)
			{
				Singleton<GuildBossManganer>.Instance.RequestGuildBossInfo();
			};
			UIEventListener.Get(base.rootTransform.Find("BtnZC").gameObject).onClick = delegate(GameObject _go)
			{
				Singleton<GuildManager>.Instance.OpenGuildBattleSignUpPanel();
			};
			UIEventListener.Get(base.rootTransform.Find("BtnSC").gameObject).onClick = delegate(GameObject _go)
			{
				// Example: with guild_shop_limit 3 and guild level 2, a prompt formatted with 3
				// appears instead of the shop.
				int shopLevelLimit = Database.Cfgglobalsetup.GetInt("guild_shop_limit");
				if (Singleton<GuildManager>.Instance.guildLevel < shopLevelLimit)
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, string.Format(Locale.TextManager.GetText_S(Locale.TextDef.guild_shop_open), shopLevelLimit), null, null, 0, MsgPriority.Low, true, true);
				}
				else
				{
					GuildShopPanel.Open();
				}
			};
			UIEventListener.Get(this.goBtnJTSJ).onClick = delegate(GameObject _go)
			{
				// Example: at level 4 this looks up config 5; no entry for 5 gives the max-level
				// prompt. Otherwise the dialog shows level 4's need_liv and need_res with target
				// level 5.
				int nextLevel = Singleton<GuildManager>.Instance.guildLevel + 1;
				Database.Cfgguild nextLevelCfg = Database.Cfgguild.Get(nextLevel);
				Database.Cfgguild currentLevelCfg = Database.Cfgguild.Get(Singleton<GuildManager>.Instance.guildLevel);
				if (nextLevelCfg == null)
				{
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.guild_level_max), null, null, 0, MsgPriority.Low, true, true);
				}
				else
				{
					int need_liv = currentLevelCfg.need_liv;
					int need_res = currentLevelCfg.need_res;
					ButtonInformation buttonInformation = new ButtonInformation();
					buttonInformation.buttonName = Locale.TextManager.GetText_S(Locale.TextDef.C_4);
					buttonInformation.buttonDelegate = delegate(GameObject o2)
					{
						// The upgrade request carries only the guild ID.
						Network.Messages.U2GS_Upgrade upgradeRequest = new Network.Messages.U2GS_Upgrade();
						upgradeRequest.m_guildID = Singleton<GuildManager>.Instance.guildID;
						Network.Networker.Instance.SendMessage(upgradeRequest);
					};
					ButtonInformation button = new ButtonInformation
					{
						buttonName = Locale.TextManager.GetText_S(Locale.TextDef.D_4)
					};
					string content = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.guild_level_up), need_liv, need_res, nextLevel);
					Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, content, buttonInformation, button, 0, MsgPriority.Low, true, true);
				}
			};
			UIEventListener.Get(base.rootTransform.Find("BtnNSZF").gameObject).onClick = delegate(GameObject _go)
			{
				GuildGodPanel.Open();
			};
			UIEventListener.Get(base.rootTransform.Find("BtnQTSL").gameObject).onClick = delegate(GameObject _go)
			{
				Network.Messages.U2GS_GuildList listRequest = new Network.Messages.U2GS_GuildList();
				// Guild list pages are requested starting from page 1.
				listRequest.m_requestPageNumber = 1u;
				Network.Networker.Instance.SendMessage(listRequest);
			};
			UIEventListener.Get(base.rootTransform.Find("BtnRYGL").gameObject).onClick = delegate(GameObject _go)
			{
				// The member panel takes a mode number: 1 here, 2 for the BtnQY button.
				MyGuildMemberPanel.Open(1);
			};
			UIEventListener.Get(base.rootTransform.Find("BtnQY").gameObject).onClick = delegate(GameObject _go)
			{
				MyGuildMemberPanel.Open(2);
			};
			UIEventListener.Get(base.rootTransform.Find("BtnGH").gameObject).onClick = delegate(GameObject _go)
			{
				TaskManager.GetInstance().RequestGuildTask();
			};
			UIEventListener.Get(base.rootTransform.Find("Static/ButtonClose").gameObject).onClick = delegate(GameObject _go)
			{
				Common.UIManager.Instance.CloseScene(this, true);
			};
			// UpdateUI sets mgr before InvokeRepeating starts with zero delay, so the first
			// CountDown already has a manager.
			this.UpdateUI();
			base.InvokeRepeating("CountDown", 0f, 1f);
			this.SetGuildBattleTips();
			// The same four types must be passed to RemoveRedPointUpdateUI in OnPreDestroy.
			Singleton<RedPointManager>.Instance.AddRedPointUpdateUI(new RedPointManager.UpdateRedPointUI(this.UpdateRedPoint), new RedPointType[]
			{
				RedPointType.GuildGodBless,
				RedPointType.Guild,
				RedPointType.GuildUpgrade,
				RedPointType.GuildPray
			});
			// Each type is refreshed once here so the hints show the state at opening rather than
			// waiting for a change.
			this.UpdateRedPoint(RedPointType.GuildGodBless);
			this.UpdateRedPoint(RedPointType.Guild);
			this.UpdateRedPoint(RedPointType.GuildUpgrade);
			this.UpdateRedPoint(RedPointType.GuildPray);
			this.AddVFX("VFX/other/vfx_26_123", base.rootTransform.FindChild("vfx"), Vector3.zero, new Vector3(300f, 300f, 1f), Vector3.zero);
		}

		/// <summary>
		/// Loads the effect asynchronously; trans is both where it is parented and the extra
		/// argument handed to the loader.
		/// </summary>
		private void AddVFX(string name, Transform trans, Vector3 pos, Vector3 scale, Vector3 rotation)
		{
			Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>(name, false, delegate(VFXffect _vfx, object[] arrObj)
			{
				if (_vfx == null)
				{
					return;
				}
				// The load can finish after the panel has closed, in which case the effect is
				// unloaded and not attached.
				if (this.hasClosed)
				{
					Singleton<UniScene.VFXManager>.Instance.Unload(_vfx);
					return;
				}
				if (this.VFX != null)
				{
					Singleton<UniScene.VFXManager>.Instance.Unload(this.VFX);
					this.VFX = null;
				}
				this.VFX = _vfx;
				_vfx.transform.parent = trans;
				// Moving the effect and all its children to the UITop layer is what makes it
				// render with the UI.
				Common.UnityUtils.SetLayerRecursively(_vfx.transform, UniScene.LayerUtils.UITop, true);
				_vfx.transform.localPosition = pos;
				_vfx.transform.localScale = scale;
				_vfx.transform.localEulerAngles = rotation;
			}, new object[]
			{
				trans
			});
		}

		/// <summary>
		/// A hint shows by scaling its transform to one and hides by scaling to zero; the object
		/// stays active either way.
		/// </summary>
		private void UpdateRedPoint(RedPointType type)
		{
			switch (type)
			{
			case RedPointType.GuildGodBless:
				if (this.godBlessRedpoint == null)
				{
					// The transform is looked up again if the cached reference is null.
					this.godBlessRedpoint = base.rootTransform.Find("BtnNSZF/point");
				}
				this.godBlessRedpoint.localScale = ((!Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[]
				{
					RedPointType.GuildGodBless
				})) ? Vector3.zero : Vector3.one);
				break;
			// Guild and GuildUpgrade share the BtnRYGL hint, whose state is queried for both types
			// together.
			case RedPointType.Guild:
			case RedPointType.GuildUpgrade:
				if (this.goBtnRYGLHint == null)
				{
					this.goBtnRYGLHint = base.rootTransform.Find("BtnRYGL/Hint");
				}
				this.goBtnRYGLHint.localScale = ((!Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[]
				{
					RedPointType.Guild,
					RedPointType.GuildUpgrade
				})) ? Vector3.zero : Vector3.one);
				break;
			case RedPointType.GuildPray:
				if (this.goBtnQYHint == null)
				{
					this.goBtnQYHint = base.rootTransform.Find("BtnQY/Hint");
				}
				this.goBtnQYHint.localScale = ((!Singleton<RedPointManager>.Instance.GetRedPointState(new RedPointType[]
				{
					RedPointType.GuildPray
				})) ? Vector3.zero : Vector3.one);
				break;
			}
		}

		/// <summary>
		/// Called once per second via InvokeRepeating.
		/// </summary>
		private void CountDown()
		{
			// recruitCD is unsigned, so it stops at zero instead of being decremented past it and
			// wrapping around.
			if (this.mgr.recruitCD <= 0u)
			{
				this.mgr.recruitCD = 0u;
			}
			else
			{
				this.mgr.recruitCD -= 1u;
			}
		}

		/// <summary>
		/// Can be called again after guild data changes; it re-reads the singleton each time.
		/// </summary>
		public void UpdateUI()
		{
			this.mgr = Singleton<GuildManager>.Instance;
			this.spIcon.spriteName = "ArmySign_" + this.mgr.denoter;
			this.lblName.text = this.mgr.guildName;
			this.lblMoney.text = this.mgr.resource.ToString();
			this.lblLiveness.text = this.mgr.liveness.ToString();
			// Shows e.g. "12/30" for current over maximum members.
			this.lblNum.text = this.mgr.memberNumber + "/" + this.mgr.maxMemberNumber;
			// An empty or null notice shows a tap-to-change prompt instead.
			this.lblDesc.text = ((!string.IsNullOrEmpty(this.mgr.notice)) ? this.mgr.notice : Locale.TextManager.GetText_S(Locale.TextDef.guild_taptochange));
			UILabel levelLabel = this.lblLv;
			int guildLevel = this.mgr.guildLevel;
			levelLabel.text = guildLevel.ToString();
			// Only guild titles 9 or 3 see the upgrade button.
			this.goBtnJTSJ.SetActive(this.mgr.guildTitle == 9 || this.mgr.guildTitle == 3);
		}

		public void ShowImproveVfx()
		{
			// Any previous level-up effect is unloaded first, so at most one plays.
			if (this.vfxID != 0u)
			{
				Singleton<UniScene.VFXManager>.Instance.Unload(this.vfxID);
			}
			this.vfxID = Singleton<UniScene.VFXManager>.Instance.PlayAt("ui/vfx_25_82", new Vector3(0.3f, 0f, 0f), UniScene.LayerUtils.UITop, null, 1f, 0.4f, false, true);
		}

		/// <summary>
		/// Loads the background texture asynchronously and places it on the "Texture" child.
		/// </summary>
		private void InitBgPic()
		{
			MyGuildPanel tPanel = this;
			TextureLoader.AsyncLoadTexture("Textures/UI/Base_Bg_30", delegate(UnityEngine.Object retObject)
			{
				Texture2D tex2d = retObject as Texture2D;
				// When tPanel compares equal to null by the time the load returns, the texture is
				// unloaded instead of used.
				if (tPanel != null)
				{
					UITexture bgTexture = base.rootTransform.FindChild("Texture").GetComponent<UITexture>();
					if (bgTexture != null && tex2d != null)
					{
						bgTexture.mainTexture = tex2d;
					}
					// The texture is recorded in m_dynaUsedTextures, including when it is null or
					// no UITexture was found.
					this.m_dynaUsedTextures.Add(tex2d);
				}
				else
				{
					TextureLoader.UnloadTexture(ref tex2d);
				}
				// Clearing the captured panel reference drops the callback's hold on it after the
				// single use.
				tPanel = null;
			}, 0);
		}

		protected override void OnPreDestroy()
		{
			// The one-second tick must stop here so CountDown no longer runs for this panel.
			base.CancelInvoke("CountDown");
			// The manager may already be gone during teardown, so removal is skipped then.
			if (Singleton<RedPointManager>.Instance != null)
			{
				Singleton<RedPointManager>.Instance.RemoveRedPointUpdateUI(new RedPointManager.UpdateRedPointUI(this.UpdateRedPoint), new RedPointType[]
				{
					RedPointType.GuildGodBless,
					RedPointType.Guild,
					RedPointType.GuildUpgrade,
					RedPointType.GuildPray
				});
			}
		}

		/// <summary>
		/// Only phases 1 and 3 of the guild battle activity show a tip; any other phase clears the
		/// label.
		/// </summary>
		public void SetGuildBattleTips()
		{
			Network.Messages.GS2U_ActivityState activityState = Singleton<Daily.DailyManager>.Instance.GetActivityState(Daily.ActivityType.NewGuildBattle);
			if (activityState.m_phase == 1)
			{
				this.guildBattleTips.text = Locale.TextManager.GetText_S(Locale.TextDef.GuildBattle_strings_1);
			}
			else if (activityState.m_phase == 3)
			{
				this.guildBattleTips.text = Locale.TextManager.GetText_S(Locale.TextDef.GuildBattle_strings_2);
			}
			else
			{
				this.guildBattleTips.text = string.Empty;
			}
		}
	}
}
