/*
 * Shows one pet territory: its reward items, and, while it is being exploited, countdowns for the
 * exploit time and the protection time. The owner has to assign ItemTmp and TerritoryData before
 * the UI resources load, because OnUIResLoaded reads data straight away. The reward cells are
 * built from MAndPManager's reward list, and their counts come from the territory info.
 * UpdateTerritory swaps in new data and redraws. A one-second repeating CountDown moves both
 * timers down and asks the manager for fresh territory info at set moments.
 */
using UnityEngine;
using PelnoTra;
using Network;
using Network.Messages;
using Common;
using System;

namespace MountAndPet {
    public class PetTerritory : UIScene {
        private string bgTexPath = "Textures/UI/PetSign_Bg";
        private Transform mTran;
        private UITexture bgTex;
        private GameObject exploitCountDown;
        private GameObject protectCountDown;
        private UIGrid itemGrid;
        private GameObject itemTmp;
        private UILabel exploitValue;
        private UILabel protectValue;
        private PetTerritoryData data;
        private GameObject exploitBtn;

        private MAndPManager mgr;

        private uint expoitTime;
        private uint safeTime;

        /// <summary>
        /// Template that is cloned for each reward cell under the grid.
        /// </summary>
        public GameObject ItemTmp {
            set { itemTmp = value; }
        }

        public PetTerritoryData TerritoryData {
            set { data = value; }
        }

        protected override void OnUIResLoaded()
        {
            mgr = Singleton<MAndPManager>.Instance;
            mTran = rootTransform;
            bgTex = mTran.Find("bgTex").GetComponent<UITexture>();
            exploitCountDown = mTran.Find("exploitCountDown").gameObject;
            protectCountDown = mTran.Find("protectCountDown").gameObject;
            itemGrid = mTran.Find("items/grid").GetComponent<UIGrid>();
            exploitValue = mTran.Find("exploitCountDown/value").GetComponent<UILabel>();
            protectValue = mTran.Find("protectCountDown/value").GetComponent<UILabel>();
            exploitBtn = mTran.Find("exploitBtn").gameObject;
            UIEventListener.Get(exploitBtn).onClick += ClickExploit;
            // The exploit button only shows for a territory that is not being exploited yet.
            exploitBtn.SetActive(!data.isExploit);
            Init();
            InitBgPic();
        }

        /// <summary>
        /// Loads the background texture asynchronously. The callback checks whether this scene
        /// still exists, because it can arrive after the scene is gone.
        /// </summary>
        private void InitBgPic() {
            PetTerritory that = this;
            TextureLoader.AsyncLoadTexture(bgTexPath, delegate(UnityEngine.Object retObject) {
                Texture2D texture2D = retObject as Texture2D;
                // Unity's overloaded != returns false for a destroyed component. In that case the
                // loaded texture is unloaded instead of being kept.
                if (that != null) {
                    if (bgTex != null && texture2D != null) {
                        bgTex.mainTexture = texture2D;
                    }
                    // Kept in m_dynaUsedTextures along with the scene's other dynamically loaded
                    // textures.
                    m_dynaUsedTextures.Add(texture2D);
                }
                else {
                    TextureLoader.UnloadTexture(ref texture2D);
                }
                that = null;
            }, 0);
        }

        private void Init() {
            UpdateItem();
        }

        /// <summary>
        /// Rebuilds the reward cells and resets the timers from the current data.
        /// </summary>
        private void UpdateItem() {
            int[][] rewards = mgr.GetTerritotyRewardByLevel();
            // Item ids come from the first column of each reward row.
            int[] itemIds = new int[rewards.Length];
            for (int i = 0; i < itemIds.Length; i++) {
                itemIds[i] = rewards[i][0];
            }
            uint[] counts = new uint[itemIds.Length];

            // Only the first two reward cells get counts, from m_rewardCount1 and m_rewardCount2.
            // Any further cells show 0.
            if (data.isExploit) {
                counts[0] = data.info.m_rewardCount1;
                counts[1] = data.info.m_rewardCount2;
                // This is unsigned arithmetic, so an end time already in the past gives zero
                // instead of going negative.
                expoitTime = data.info.m_timeEnd > (uint)GameTime.GetCurTime ? data.info.m_timeEnd - (uint)GameTime.GetCurTime : 0;
                safeTime = data.info.m_timeSafe > (uint)GameTime.GetCurTime ? (data.info.m_timeSafe - (uint)GameTime.GetCurTime) : 0;
                // The guard stops a second repeating timer from starting when UpdateTerritory runs
                // again while the countdown is active.
                if (!IsInvoking("CountDown")) {
                    InvokeRepeating("CountDown", 0, 1f);
                }
            }
            else {
                counts[0] = 0;
                counts[1] = 0;
                expoitTime = 0;
                safeTime = 0;
                exploitCountDown.SetActive(false);
                protectCountDown.SetActive(false);
            }
            Transform tran = null;
            Goods.ItemInfo item = null;
            Database.Cfgitem itemData = null;
            for (int i = 0; i < counts.Length; i++) {
                item = new Goods.ItemInfo();
                item.m_id = (uint)itemIds[i];
                item.m_count = counts[i];
                // Cells are named by their index and reused when found, so calling this again does
                // not pile up duplicates.
                tran = itemGrid.transform.Find(i.ToString());
                if (tran == null) {
                    tran = NGUITools.AddChild(itemGrid.gameObject, itemTmp).transform;
                    tran.name = i.ToString();
                }
                tran.gameObject.SetActive(true);
                itemData = Database.Cfgitem.Get((int)item.m_id);
                UISprite icon = tran.Find("Icon").GetComponent<UISprite>();
                UIResourPath.SetAllIcon(ResourceType.Item, icon, itemData.iconPath.ToString());
                UIResourPath.SetQualityBgGrid(tran.Find("QualityBg").GetComponent<UISprite>(), itemData.quality);
                tran.Find("Num").GetComponent<UILabel>().text = item.m_count.ToString();
                // The item is stored on the cell so that ClickItem can show its tip.
                UICustomDataHolder.Get(tran.gameObject).data = item;
                UIEventListener.Get(tran.gameObject).onClick = ClickItem;
            }
            itemGrid.repositionNow = true;
        }

        /// <summary>
        /// Entry point for new territory data. It toggles the exploit button and redraws the cells
        /// and timers.
        /// </summary>
        public void UpdateTerritory(PetTerritoryData _data) {
            data = _data;
            exploitBtn.SetActive(!data.isExploit);
            UpdateItem();
        }

        void ClickItem(GameObject obj) {
            Goods.GoodsInfoBase goodsInfo = UICustomDataHolder.Get(obj).data as Goods.GoodsInfoBase;
            if (goodsInfo != null) {
                Singleton<UICommon.BaseTips>.Instance.TipsPanelShow((int)goodsInfo.m_id, obj, true);
            }
        }

        /// <summary>
        /// Hands the territory id to the parent PetTerritoryPanel so it can open its selection
        /// panel. It does nothing if that panel is not open.
        /// </summary>
        void ClickExploit(GameObject obj) {
            PetTerritoryPanel parentPanel = UIManager.Instance.FindUISceneByType<PetTerritoryPanel>();
            if(parentPanel) {
                parentPanel.OpenSelectPanel(data.info.m_territoryID);
            }
        }

        /// <summary>
        /// Runs once a second. The exploit label is written inside NeedRequestTerritoryInfo, and
        /// the protection label is written here.
        /// </summary>
        void CountDown() {
            if (expoitTime > 0) {
                if (!exploitCountDown.activeSelf) {
                    exploitCountDown.SetActive(true);
                }
                if (NeedRequestTerritoryInfo(expoitTime)) {
                    mgr.RequestQueryTerritoryInfo();
                }
                expoitTime--;
            }
            else {
                // When the exploit time runs out, the repeating call stops and one more territory
                // query is sent.
                CancelInvoke("CountDown");
				mgr.RequestQueryTerritoryInfo();
                if (exploitCountDown.activeSelf) {
                    exploitCountDown.SetActive(false);
                }
            }
            if (safeTime > 0) {
                if (!protectCountDown.activeSelf) {
                    protectCountDown.SetActive(true);
                }
                protectValue.text = PetTerritoryPanel.TransTimeFormat(safeTime);
                safeTime--;
            }
            else {
                if (protectCountDown.activeSelf) {
                    protectCountDown.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Writes the remaining exploit time to exploitValue as zero-padded h:m:s, so h=1, m=2, s=5
        /// shows "01:02:05". It returns true only when the minutes are 59 and the seconds 50, which
        /// triggers a refresh once per hour of remaining time.
        /// </summary>
        private bool NeedRequestTerritoryInfo(uint time) {
            bool needRequest = false;
            int h = 0;
            int m = 0;
            int s = 0;
            GameTime.TransSecondsToTime((int)time, out h, out m, out s);
            string str = "";
            str += h >= 10 ? h + ":" : "0" + h + ":";
            str += m >= 10 ? m + ":" : "0" + m + ":";
            str += s >= 10 ? s + "" : "0" + s;
            exploitValue.text = str;
            if (m == 59 && s == 50) {
                needRequest = true;
            }
            return needRequest;
        }

        /// <summary>
        /// Stops the repeating call before the scene is torn down.
        /// </summary>
        protected override void OnPreDestroy()
        {
            CancelInvoke("CountDown");
        }
    }

    /// <summary>
    /// Input for PetTerritory: whether the territory is being exploited, and the server's info
    /// about it.
    /// </summary>
    public class PetTerritoryData
    {
        public bool isExploit;
        public TerritoryInfo info;
    }
}
