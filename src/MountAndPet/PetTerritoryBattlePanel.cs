/*
 * Overlay shown during a pet territory battle. It lists each side's pets with their health and
 * runs the countdowns that the server sends in tick messages. Open keeps the latest tick in a
 * static field so that a panel whose resources are still loading can apply it in OnUIResLoaded.
 * UpdateCountDown then handles the tick states: pre-fight countdown, fight countdown and result.
 * While the panel is up, UIMask.forceHide is set and the HUD of the local player and their pet is
 * hidden. Each pet row is named after its monster's code, so UpdatePet can find the row again.
 */
using UnityEngine;
using PelnoTra;
using Network;
using System.Collections.Generic;
using Database;

namespace MountAndPet
{
    public class PetTerritoryBattlePanel : UIScene
    {
        /// <summary>
        /// Last tick passed to Open, kept so a freshly loading panel can show the current
        /// countdown.
        /// </summary>
        private static Network.Messages.GS2U_TerritoryBattle_Tick_Sync tickInfo = null;

        private static Transform mTran;

        private MAndPManager mgr;
        private GameObject otherTmp;
        private GameObject selfTmp;
        private UIGrid otherGrid;
        private UIGrid selfGrid;
        private GameObject levelBtn;
        private UISprite beginCountDown; 
        private UILabel fightCountDown;
        private GameObject goLabel;

        private PetTerritoryResultPanel resultPanel;

        private bool isBeginCount;

        private int timeOutID;

        protected override void OnUIResLoaded()
        {
            // Set when the panel loads and cleared in OnPreDestroy.
            UIMask.forceHide = true;

            mgr = Singleton<MAndPManager>.Instance;
            mTran = rootTransform;
            otherTmp = mTran.Find("otherTmp").gameObject;
            selfTmp = mTran.Find("selfTmp").gameObject;
            otherGrid = mTran.Find("other/grid").GetComponent<UIGrid>();
            selfGrid = mTran.Find("self/grid").GetComponent<UIGrid>();
            levelBtn = mTran.Find("leave/LeaveCopyMap").gameObject;
            // The leave button asks for confirmation first. Only the confirm button sends
            // U2GS_LeaveCopyMap.
            UIEventListener.Get(levelBtn).onClick = delegate(GameObject o) {
                ButtonInformation botton1 = new ButtonInformation();
				ButtonInformation botton2 = new ButtonInformation();
				botton1.buttonName = Locale.TextManager.Instance.GetText(Locale.TextDef.C_4);
				botton2.buttonName = Locale.TextManager.Instance.GetTextCancel();
				botton1.buttonDelegate = delegate(GameObject o2) {
					Network.Messages.U2GS_LeaveCopyMap netMsg = new Network.Messages.U2GS_LeaveCopyMap();
					Network.Networker.Instance.SendMessage(netMsg);
				};
				string msg = Locale.TextManager.GetText_S(Locale.TextDef.pet_territory_text_away);
				Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, (msg), botton1, botton2, 0);

            };
            beginCountDown = mTran.Find("countDown").GetComponent<UISprite>();
            goLabel = mTran.Find("countDown/go").gameObject;
            fightCountDown = mTran.Find("leave/fightCountDown").GetComponent<UILabel>();
            if (tickInfo != null) {
                UpdateCountDown(tickInfo);
            }
            Init();
        }

        /// <summary>
        /// Reads m_state: 2 shows the pre-fight number sprite, 3 shows the fight timer, and 4 hides
        /// this panel and passes the time on to the result panel. Any other state is ignored.
        /// </summary>
        public void UpdateCountDown(Network.Messages.GS2U_TerritoryBattle_Tick_Sync msg) {
            if (msg == null) {
                return;
            }
            if (msg.m_state == 2 && beginCountDown != null) {
                if (!beginCountDown.gameObject.activeSelf) {
                    beginCountDown.gameObject.SetActive(true);
                }
                // The sprite name is built from the time. For example, a time of 3 gives "G_3".
                beginCountDown.spriteName = "G_" + msg.m_time;
                isBeginCount = true;
            }
            else if (msg.m_state == 3 && fightCountDown != null) {
                // The first fight tick after the pre-fight countdown shows the "go" label and
                // clears the sprite. Later fight ticks hide the countdown object.
                if (isBeginCount) {
                    isBeginCount = false;
                    goLabel.SetActive(true);
                    beginCountDown.spriteName = "";
                }
                else if (beginCountDown.gameObject.activeSelf) {
                    beginCountDown.gameObject.SetActive(false);
                }
                if (!fightCountDown.gameObject.activeSelf) {
                    fightCountDown.gameObject.SetActive(true);
                }
                fightCountDown.text = PetTerritoryPanel.TransTimeFormat(msg.m_time);

            }
            else if(msg.m_state == 4) {
                // The panel is shrunk to zero scale instead of being deactivated, so it stays in
                // place for further ticks.
                transform.localScale = Vector3.zero;
                resultPanel = UIManager.Instance.FindUISceneByType<PetTerritoryResultPanel>();
                if (resultPanel) {
                    resultPanel.UpdateTime(msg.m_time);
                }
            }
        }

        /// <summary>
        /// Stores the tick, then reuses an open panel or opens a new one. An existing panel does
        /// not get this tick through here, so the caller has to pass it to UpdateCountDown.
        /// </summary>
        public static PetTerritoryBattlePanel Open(Network.Messages.GS2U_TerritoryBattle_Tick_Sync msg) {
            tickInfo = msg;
            PetTerritoryBattlePanel panel = UIManager.Instance.FindUISceneByType<PetTerritoryBattlePanel>();
            if (panel == null) {
                panel = UIManager.Instance.OpenScene<PetTerritoryBattlePanel>("UI/Panel/MountAndPet/PetTerritoryBattlePanel", true, true);
            }
            else {
                panel.gameObject.SetActive(true);
            }
            return panel;
        }

        public void Close() {
            UIManager.Instance.CloseScene(this);
        }

        /// <summary>
        /// Hides the HUD of the local player and their system pet, then builds one row per monster
        /// in the scene.
        /// </summary>
        private void Init() {
            if(WorldState.activeScene == null) {
                return;
            }
            PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
            if (player != null) {
                HUDSys.HUDManager.Instance.HideHUD(player, true);
                PelnoTra.Pet pet = player.FindSystemPet();
                if(pet != null) {
                    HUDSys.HUDManager.Instance.HideHUD(pet, true);
                }
            }
            // The same hiding runs again 0.2 seconds later. The id is kept so OnPreDestroy can
            // cancel the call if the panel goes first.
            timeOutID = TimerUtil.SetTimeOut(0.2f, delegate() {
			
				if(WorldState.activeScene == null) {
					return;
				}
			
				PelnoTra.LocalPlayer player_time_out = WorldState.activeScene.GetLocalPlayer();
				if (player_time_out != null) {
					HUDSys.HUDManager.Instance.HideHUD(player_time_out, true);
					PelnoTra.Pet pet = player_time_out.FindSystemPet();
					if(pet != null) {
						HUDSys.HUDManager.Instance.HideHUD(pet, true);
					}				
				}			
			});

            List<Monster> monsters = WorldState.activeScene.entities.listMonster;
            if (monsters == null) {
                return;
            }
            Monster monster = null;
            GameObject tmp = null;
            UIGrid grid = null;
            Transform tran = null;
            Cfgpet petInfo = null;
            for (int i = 0; i < monsters.Count; i++) {
                monster = monsters[i];
                monster.DisplayRebornRing();
                tmp = null;
                grid = null;
                petInfo = null;
                // Camp 5 monsters go to the "other" grid and all the rest go to the "self" grid.
                // UpdatePet uses the same test to find the row again.
                if(monster.props.GetBaseProp<int>(RolebaseAttribute.Camp) == 5) {
                    tmp = otherTmp;
                    grid = otherGrid;
                }
                else {
                    tmp = selfTmp;
                    grid = selfGrid;
                }
                tran = NGUITools.AddChild(grid.gameObject, tmp).transform;
                tran.gameObject.SetActive(true);
                // Naming the row after the monster's code is what lets UpdatePet find it.
                tran.name = monster.code.ToString();
                petInfo = Cfgpet.GetPetByMonsterID(monster.id);
                if(petInfo != null) {
                    UIResourPath.SetAllIcon(ResourceType.Item, tran.Find("Head").GetComponent<UISprite>(), petInfo.PetHeadIco.ToString());
                }
                // HpPerecnt is treated as a percentage. For example, 75 sets the bar to 0.75.
                tran.Find("BloodChange").GetComponent<UIProgressBar>().value = monster.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt) / 100f;
            }
            otherGrid.repositionNow = true;
            selfGrid.repositionNow = true;
        }

        /// <summary>
        /// Looks up the row by the monster's code in the grid for its camp. It does nothing if
        /// either the monster or the row is missing.
        /// </summary>
        public void UpdatePet(ulong code, bool isDead) {
            Transform tran = null;
            Monster monster = WorldState.activeScene.entities.Find(code) as Monster;
            if(monster == null) {
                return;
            }
            if(monster.props.GetBaseProp<int>(RolebaseAttribute.Camp) == 5) {
                tran = otherGrid.transform.Find(code.ToString());
            }else {
                tran = selfGrid.transform.Find(code.ToString());
            }
            if(tran == null) {
                return;
            }
            if (!isDead) {
                tran.Find("BloodChange").GetComponent<UIProgressBar>().value = monster.props.GetBaseProp<int>(RolebaseAttribute.HpPerecnt) / 100f;
            }
            else {
                tran.Find("Head").GetComponent<UISprite>().color = Color.grey;
                tran.Find("BG").GetComponent<UISprite>().color = Color.grey;
                tran.Find("BloodChange").GetComponent<UIProgressBar>().value = 0f;
            }
        }


        /// <summary>
        /// Restores the mask and cancels the delayed HUD hiding.
        /// </summary>
        protected override void OnPreDestroy()
        {
            UIMask.forceHide = false;
            TimerUtil.RemoveTimeOut(timeOutID);
        }

    }
}
