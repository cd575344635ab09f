/*
 * Drives the pet assist screen, which has a scrollable list of lit pets and a row of six slots:
 * slot 0 shows the battle pet and slots 1 to 5 show assist pets. When the Assist toggle turns on,
 * UpdateInfo reads the level-based slot count from config, seeds the manager's slot map, and then
 * rebuilds the list and the slots. While the toggle stays on, slot_OnUpdateOne triggers a repaint.
 * Clicks on list items, slots or the one-key button do not edit pet data themselves; they send
 * U2GS_PetAssistBattle messages carrying a pet ID, a slot, and 1 to assign or 0 to remove.
 * InitComponent must run before any refresh, because it resolves the list root, the item template
 * and the slot objects that those methods use.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniScene;

namespace MountAndPet
{
    public class MAndPAssistPetPanel : MonoBehaviour
    {
        /// <summary>
        /// Number of assist slots in the layout. The slot list holds one more entry because index 0
        /// is the battle pet slot, so slot loops run from 0 to m_maxAssist inclusive.
        /// </summary>
        int m_maxAssist = 5;
        /// <summary>
        /// Maps a player level threshold to the number of open assist slots. It is rebuilt from the
        /// petMaxAssist config rows on every refresh.
        /// </summary>
        public Dictionary<int, int> assistOpenMap = new Dictionary<int, int>();

        /// <summary>
        /// Starting vertical offset. UpdatePetList resets it to 113 and lowers it by 140 for each
        /// new row of three items.
        /// </summary>
        float curHeight = 113f;
        /// <summary>
        /// Assist slots open at the player's current level. Slots numbered above it display as
        /// locked and reject clicks.
        /// </summary>
        int m_curMaxAssist = 0;
        /// <summary>
        /// How many pets currently have Assist status. UpdateAssistPetList counts them, and
        /// OnItemClick compares this with m_curMaxAssist before adding one more.
        /// </summary>
        int m_curAssist = 0;

        const string m_VFXPath = "ui/vfx_25_87";

        Vector3 pos = new Vector3(0f, 0f, 0f);

        #region 出阵模式

        private Transform petListRoot;
        private UIScrollView petListScroll;
        private GameObject  petListPrefab;

        /// <summary>
        /// Resolves the pet list, its scroll view, the item template and the six slot objects by
        /// fixed child paths, then hooks up the one-key button. The list's first child serves as
        /// the template and is hidden; UpdatePetList later reuses it as the first item.
        /// </summary>
        public void InitComponent()
        {
            petListRoot = transform.Find("Offset/Assist/PetList").gameObject.transform;
            petListScroll = petListRoot.GetComponent<UIScrollView>();

            petListPrefab = (petListRoot != null && petListRoot.childCount > 0) ? petListRoot.GetChild(0).gameObject : null;
            if (petListPrefab != null)
                petListPrefab.SetActive(false);


            #region 助战槽位
            assistListRoot = transform.Find("Offset/Assist/AssistPetList/AssistPet").gameObject.transform;
            if (assistListRoot != null)
            {
                assistList.Clear();
                // Collects m_maxAssist + 1 children, which is six with the default of 5. Child 0
                // is the battle pet slot and children 1 to 5 match assist slot numbers, so
                // assistList[slot] finds a slot's object.
                for (int i = 0; i < m_maxAssist + 1; i++)
                {
                    GameObject go = assistListRoot.GetChild(i).gameObject;
                    assistList.Add(go);
                }
            }
            #endregion

            #region 一键出阵按钮
            oneKeyBtn = transform.Find("Offset/Assist/AssistPetList/OneKeyButton").gameObject;
            UIEventListener.Get(oneKeyBtn).onClick += OneKeyBtn;
            #endregion
        }

        int index = 0;
        int indexX = 0;
        public List<GameObject> assistList = new List<GameObject>();
        /// <summary>
        /// Pets with Assist status as of the last UpdateAssistPetList. OneKeyBtn removes each of
        /// them before reassigning.
        /// </summary>
        List<MAPNode> assist_pets = new List<MAPNode>();

        GameObject oneKeyBtn;
        /// <summary>
        /// Timer id for re-enabling the one-key button's collider; OnDestroy cancels it.
        /// </summary>
        int oneKeyBtnTimer = 0;
        /// <summary>
        /// Refills all open slots with the strongest eligible pets in two phases. First it removes
        /// every current assistant from its slot; 0.2 seconds later it assigns the top-ranked pets
        /// to slots 1 upward. A pet is eligible if it is lit and has status zero or Assist, so
        /// current assistants compete again with resting pets. Example: three open slots and
        /// eligible pets with battle values 900, 700, 500, 400 and 300 put the 900 pet in slot 1,
        /// the 700 pet in slot 2 and the 500 pet in slot 3.
        /// </summary>
        private void OneKeyBtn(GameObject go)
        {
            //防止瞬间点太多次
            oneKeyBtn.GetComponent<BoxCollider>().enabled = false;
            oneKeyBtnTimer = TimerUtil.SetTimeOut(1.0f, () => 
            { 
                if (oneKeyBtn != null) 
                    oneKeyBtn.GetComponent<BoxCollider>().enabled = true; 
                return; 
            });

            List<MAPNode> list = Singleton<MAndPManager>.Instance.MAPetList;            

            //剩余的魔物
            List<MAPNode> rest_pets = new List<MAPNode>();
            if (list == null)
                return;
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Status == 0 || list[i].Status == TState.Assist) //休息or助战
                {
                    if (list[i].IsLight)
                        rest_pets.Add(list[i]);
                }
            }

            rest_pets.Sort(SortPet);

            // Uses assist_pets and m_curAssist from the last UpdateAssistPetList. Each pet is
            // removed from the slot the manager reports for it.
            for (int j = 0; j < m_curAssist; j++)
            {
                SendPetAssistMsg(assist_pets[j].ID, (byte)(Singleton<MAndPManager>.Instance.GetSlotByPetID(assist_pets[j].ID)), 0);
            }

            // The delay lets the removal messages go out first. The lambda captures rest_pets, so
            // the ranking used is the one made at click time.
            timeOutID = TimerUtil.SetTimeOut(0.2f, () =>
            {
                // The number of slots to fill is the smaller of open slots and eligible pets. For
                // example, 3 open slots and 2 eligible pets fill only slots 1 and 2.
                int totalCount = (m_curMaxAssist >= rest_pets.Count) ? rest_pets.Count : m_curMaxAssist;
                for (int i = 1; i <= totalCount; i++)
                {
                    if (i > 0 && i <= m_curMaxAssist && i <= rest_pets.Count)
                    {
                        // Slot numbers are 1-based while rest_pets is 0-based, hence i - 1. The
                        // effect plays over the assistList entry with the same slot number.
                        SendPetAssistMsg(rest_pets[i - 1].ID, (byte)i, 1);

                        //播放特效
                        if (assistList[i] != null)
                            LoadVFX(assistList[i].transform.position, m_VFXPath);
                    }
                }
            });
        }

        //播放恢复特效
        private void LoadVFX(Vector3 pos, string vfxPath)
        {
            // Loads the effect asynchronously and passes the target position through the extra
            // argument array. The callback reads the position back as arrObj[0].
            Singleton<VFXManager>.Instance.LoadVFX<VFXffect>(vfxPath, true, (vfx_halo, arrObj) =>
            {
                if (vfx_halo == null)
                    return;
                // If the RidePetPanel is no longer open when loading finishes, the effect is
                // unloaded instead of shown.
                RidePetPanel rp = Common.UIManager.Instance.FindUISceneByType<RidePetPanel>(false);
                if (rp == null)
                {
                    Singleton<VFXManager>.Instance.Unload(vfx_halo);
                    return;
                }

                if (arrObj == null)
                {
                    Singleton<VFXManager>.Instance.Unload(vfx_halo);
                    return;
                }

                // Moves the effect to the UITop layer so it renders above the panel's UI.
                Common.UnityUtils.SetLayerRecursively(vfx_halo.transform, UniScene.LayerUtils.UITop, true);
                vfx_halo.transform.position = (Vector3)arrObj[0];
                // Each effect unloads itself after one second. vfxTimeOutID keeps only the most
                // recent timer id, and that is the one OnDestroy cancels.
                vfxTimeOutID = TimerUtil.SetTimeOut(1.0f, () =>
                {
                    if (vfx_halo != null)
                        Singleton<VFXManager>.Instance.Unload(vfx_halo);
                });
            }, new object[] { pos });
        }

        //评分高的在前面
        private int SortPet(MAPNode m1, MAPNode m2)
        {
            // Sorts by BattleValue in descending order: comparing m2 to m1 puts a pet worth 500
            // before one worth 300.
            return m2.BattleValue.CompareTo(m1.BattleValue);
        }

        /// <summary>
        /// Wires up the Assist tab toggle found five parents up, so switching the tab calls
        /// OnToggleChange. It also starts loading the background and the empty-slot image for slots
        /// 1 to 5.
        /// </summary>
        void Awake()
        {
            Transform t1 = transform.parent.parent.parent.parent.parent.Find("PublicUI/TogglesOffset/Toggles/Assist");
            UIToggle toggle = t1.GetComponent<UIToggle>();
            toggle.onChange.Add(new EventDelegate(OnToggleChange));

            //背景
            AddTextrue("Textures/UI/Base_Bg_37", new UITexture[] { transform.FindChild("Offset/Static/Texture").GetComponent<UITexture>() });
            // nullBgs[k] belongs to Assist_(k+1), so the array covers slot numbers 1 to 5; slot 0
            // gets no empty-slot image here.
            nullBgs[0] = transform.FindChild("Offset/Assist/AssistPetList/AssistPet/Assist_1/NullBg").GetComponent<UITexture>();
            nullBgs[1] = transform.FindChild("Offset/Assist/AssistPetList/AssistPet/Assist_2/NullBg").GetComponent<UITexture>();
            nullBgs[2] = transform.FindChild("Offset/Assist/AssistPetList/AssistPet/Assist_3/NullBg").GetComponent<UITexture>();
            nullBgs[3] = transform.FindChild("Offset/Assist/AssistPetList/AssistPet/Assist_4/NullBg").GetComponent<UITexture>();
            nullBgs[4] = transform.FindChild("Offset/Assist/AssistPetList/AssistPet/Assist_5/NullBg").GetComponent<UITexture>();
            AddTextrue("Textures/UI/PetSign_24", nullBgs);
        }

        /// <summary>
        /// Unhooks the update signal and cancels the three pending timers by their stored ids.
        /// </summary>
        void OnDestroy()
        {
            Game.Sig.MountAndPet.slot_OnUpdateOne -= OnUpdateOne;
            TimerUtil.RemoveTimeOut(oneKeyBtnTimer);
            TimerUtil.RemoveTimeOut(timeOutID);
            TimerUtil.RemoveTimeOut(vfxTimeOutID);
        }

        int timeOutID = 0;
        int vfxTimeOutID = 0;
        /// <summary>
        /// Loads a texture asynchronously and assigns it to every non-null target. Unity's null
        /// check on this detects a panel destroyed during the load, and in that case the texture is
        /// unloaded instead. A failed load leaves the targets unchanged.
        /// </summary>
        void AddTextrue(string path, UITexture[] trans)
        {
            TextureLoader.AsyncLoadTexture(path, (retObject) =>
            {
                Texture2D tex = retObject as Texture2D;
                if (tex == null)
                {
                    return;
                }
                if (this != null)
                {
                    if (trans != null)
                    {
                        for (int i = 0; i < trans.Length; i++)
                        {
                            UITexture t = trans[i];
                            if (t != null)
                            {
                                t.mainTexture = tex;
                            }
                        }
                    }
                    
                }
                else
                {
                    TextureLoader.UnloadTexture(ref tex);
                }
            });
        }

        /// <summary>
        /// Keeps the panel subscribed to slot_OnUpdateOne only while the Assist tab is on. Each
        /// time the tab turns on, it refreshes everything; turning the tab off unsubscribes.
        /// </summary>
        private void OnToggleChange()
        {
            if (UIToggle.current.value)
            {
                UpdateInfo();
                Game.Sig.MountAndPet.slot_OnUpdateOne += OnUpdateOne;
            }
            else
                Game.Sig.MountAndPet.slot_OnUpdateOne -= OnUpdateOne;

        }

        /// <summary>
        /// Ignores the node it is passed and repaints every list item, active or hidden. For each
        /// item it looks up the pet whose ID SetupPet stored as the listener parameter, then it
        /// rebuilds the slot row. Items without a UIEventListener have never been set up and are
        /// skipped.
        /// </summary>
        private void OnUpdateOne(MAPNode info)
        {
            if (petListRoot)
            {
                for (int i = 0; i < petListRoot.childCount; i++)
                {
                    Transform petItem = petListRoot.GetChild(i);
                    if (petItem)
                    {
                        UIEventListener listener = petItem.GetComponent<UIEventListener>();
                        if (listener != null)
                        {
                            MAPNode pet = Singleton<MAndPManager>.Instance.GetInfoByID((ushort)listener.parameter);
                            SetupPet(petItem, pet);
                        }
                    }
                }
            }

            UpdateAssistPetList();
        }

        //段位：开启人数
        void InitAssistData()
        {
            assistOpenMap.Clear();
            // Each config row is [level, open slot count]. Dictionary.Add throws if two rows share
            // a level.
            int[][] arr2d = Database.Cfgglobalsetup.GetIntArray_2d("petMaxAssist");
            for (int i = 0; i < arr2d.Length; i++)
            {
                assistOpenMap.Add(arr2d[i][0], arr2d[i][1]);
            }

            //根据等级获得出战人数
            m_curMaxAssist = GetAssistOpenNum();

            //添加插槽
            for (int i = 1; i <= m_curMaxAssist; i++)
            {
                if (!Singleton<MAndPManager>.Instance.petAssistInfoMap.ContainsKey(i))
                {
                    Singleton<MAndPManager>.Instance.petAssistInfoMap.Add(i, 0);
                }
            }
        }

        /// <summary>
        /// Returns the open slot count for the player's level, or 0 when there is no local player.
        /// </summary>
        public int GetAssistOpenNum()
        {
            int key = 0;
            int playerLv = 0;
            PelnoTra.LocalPlayer player = WorldState.activeScene.GetLocalPlayer();
            if (player != null)
            {
                playerLv = player.props.GetBaseProp<int>(RolebaseAttribute.Level);
            }
            else
            {
                return 0;
            }
            //找到不超过玩家等级的段位
            foreach (KeyValuePair<int, int> pairs in assistOpenMap)
            {
                if (pairs.Key <= playerLv)
                {
                    key = pairs.Key;
                }
            }

            if (assistOpenMap.ContainsKey(key))
            {
                return assistOpenMap[key];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Reverse lookup used for locked slot labels: returns the level of the first entry whose
        /// count reaches num. With {1:1, 20:2, 40:3}, num 3 gives 40; a count that no row reaches
        /// gives 0.
        /// </summary>
        private int GetAssistOpenLevelByNum(int num)
        {
            int level = 0;
            foreach (KeyValuePair<int, int> pairs in assistOpenMap)
            {
                if (pairs.Value >= num)
                {
                    level = pairs.Key;
                    break;
                }
            }

            return level;
        }

        /// <summary>
        /// InitAssistData must run first, because the other two read m_curMaxAssist and
        /// UpdateAssistPetList indexes petAssistInfoMap for slots up to it.
        /// </summary>
        private void UpdateInfo()
        {
            InitAssistData();
            UpdatePetList();
            UpdateAssistPetList();
        }

        /// <summary>
        /// Shows only lit pets, in the manager's sort order. It reuses existing children by
        /// position, creates new ones from the template when more are needed, hides leftovers, and
        /// then lets the UIGrid lay them out.
        /// </summary>
        private void UpdatePetList()
        {
            List<MAPNode> list = new List<MAPNode>();
            foreach (MAPNode data in Singleton<MAndPManager>.Instance.MAPetList)
            {
                if (data.IsLight)
                    list.Add(data);
            }

            list.Sort(Singleton<MAndPManager>.Instance.SortPet);

            index = 0;
            indexX = 0;
            curHeight = 113f;
            {
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        GameObject item = null;
                        if (index < petListRoot.childCount)
                        {
                            item = petListRoot.GetChild(index).gameObject;
                        }
                        else
                        {
                            item = NGUITools.AddChild(petListRoot.gameObject, petListPrefab);
                            item.name = index.ToString();
                            item.transform.parent = petListRoot;
                        }
                        item.SetActive(true);
                        SetupPet(item.transform, list[i]);
                        index++;
                        // Tracks rows of three. indexX reaches 3 after the third item, so the
                        // fourth item resets it and lowers curHeight from 113 to -27.
                        if (indexX > 2)
                        {
                            indexX = 0;
                            curHeight -= 140f;
                        }
                        indexX++;
                    }
                    {
                        // Children beyond the current count stay in the hierarchy but are hidden,
                        // ready to be reused on the next refresh.
                        for (int i = index; i < petListRoot.childCount; i++)
                        {
                            petListRoot.GetChild(i).gameObject.SetActive(false);
                        }
                        petListScroll.GetComponent<UIGrid>().Reposition();
                        petListScroll.ResetPosition();
                    }
                }
            }
        }

        /// <summary>
        /// Fills a list item from a pet and binds it for clicks. Sprite names come from Quality;
        /// for example, quality 3 gives BaseQuality_3, PetFrame3 and PetFrame3_1. The pet node and
        /// its ID are stored on the item: OnItemClick reads the node and OnUpdateOne reads the ID.
        /// onClick is assigned rather than added, so reusing an item does not stack handlers.
        /// </summary>
        private void SetupPet(Transform item, MAPNode pet)
        {
            UISprite icon = item.Find("Item/Icon").GetComponent<UISprite>();

            item.Find("Item/Quality").GetComponent<UISprite>().spriteName = "BaseQuality_" + pet.Quality.ToString();
            item.Find("Item/bg").GetComponent<UISprite>().spriteName = "PetFrame" + pet.Quality;
            item.Find("Item/BG_right").GetComponent<UISprite>().spriteName = "PetFrame" + pet.Quality + "_1";
            Database.Cfgpet db = Database.Cfgpet.Get(pet.ID);
            if (db != null)
            {
                UIResourPath.SetAllIcon(ResourceType.Item, icon, pet.Icon.ToString());
            }

            icon.color = pet.IsLight ? Color.white : Color.gray;
            // The Battle marker shows for any status at or above NotAssist in enum order. The
            // Select marker shows for a pet that is already assisting.
            item.Find("Battle").gameObject.SetActive(pet.Status >= TState.NotAssist);

            Common.UICustomDataHolder.Get(item.gameObject).data = pet;
            UIEventListener.Get(item.gameObject).parameter = pet.ID;
            UIEventListener.Get(item.gameObject).onClick = OnItemClick;

            Transform t1 = item.transform.Find("Star").gameObject.transform;
            GameObject selectFlag = item.transform.Find("Select").gameObject;

            MAndPInfoPanel.SetStartUpInfo((pet != null ? pet.Star : 0), t1);

            selectFlag.SetActive(pet.Status == TState.Assist);

            item.Find("born").GetComponent<UILabel>().text = string.Format("({0})", MAndPInfoPanel.GetRebornDes((pet.reBorn)));
            
            item.Find("lv").GetComponent<UILabel>().text = pet.level.ToString();
        }

        /// <summary>
        /// Toggles a list pet. An assisting pet is removed from its recorded slot and a battle pet
        /// is refused. A resting lit pet is placed in the manager's idle slot, unless m_curAssist
        /// has already reached m_curMaxAssist. Each branch plays its own sound; other statuses do
        /// nothing.
        /// </summary>
        private void OnItemClick(GameObject go)
        {
            if (go == null)
                return;
            MAPNode pet = Common.UICustomDataHolder.Get(go).data as MAPNode;
            UIEventListener listener = go.GetComponent<UIEventListener>();
            if (pet.Status == TState.Assist)    //当前就是助战
            {//执行取消
                if (pet != null)
                {
                    EventSound.play(14);
                    SendPetAssistMsg(pet.ID, (byte)(Singleton<MAndPManager>.Instance.GetSlotByPetID(pet.ID)), 0);
                }
            }
            else
            {
                if (pet.Status >= TState.NotAssist)//当前是出战,休息之前移除了
                {
                    EventSound.play(22);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_unbattle), null, null);
                    return;
                }

                if (pet.Status == TState.Rest)
                {//休息可以助战
                    if (pet.IsLight)//如果已经有灵媒了
                    {
                        if (m_curAssist >= m_curMaxAssist)
                        {
                            EventSound.play(22);
                            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_full), null, null);
                            return;
                        }

                        if (pet != null)
                        {
                            EventSound.play(31);
                            // The idle slot number also indexes assistList, which holds slot
                            // objects 0 to 5, to position the effect.
                            byte pos = (byte)Singleton<MAndPManager>.Instance.GetIdleSlot();
                            SendPetAssistMsg(pet.ID, pos, 1);

                            LoadVFX(assistList[pos].transform.position, m_VFXPath);
                        }
                    }
                    else
                    {
                        EventSound.play(22);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_none), null, null);
                        return;
                    }
                }
            }
        }
        #endregion

        #region 助战模式

        /// <summary>
        /// Empty-slot images for assist slots 1 to 5, filled in Awake.
        /// </summary>
        UITexture[] nullBgs = new UITexture[5];

        private Transform assistListRoot;

        /// <summary>
        /// Recounts assistants and finds the battle pet in the manager's list, then repaints all
        /// six slots. Slot 0 shows the battle pet. Open slots 1 to m_curMaxAssist show the pet
        /// whose ID petAssistInfoMap holds, or show empty for 0 or an unknown ID. The remaining
        /// slots show as locked; for example, with 3 open slots, slots 4 and 5 are locked.
        /// </summary>
        public void UpdateAssistPetList()
        {
            m_curAssist = 0;
            assist_pets.Clear();

            List<MAPNode> list = Singleton<MAndPManager>.Instance.MAPetList;
            for (int i = 0; i < list.Count; i++)
            {
                // If several pets qualify, the last one wins. If none does, battlePet keeps its
                // value from a previous refresh.
                if (list[i].Status >= TState.NotAssist)
                {
                    battlePet = list[i];
                }
                if (list[i].Status == TState.Assist)
                {
                    assist_pets.Add(list[i]);
                    m_curAssist++;
                }
            }

            //进入时助战魔物要显示在前5个
            //赋值数据
            for (int i = 0; i <= m_maxAssist; i++)
            {
                GameObject item = assistList[i];
                if (i == 0)
                {
                    SetupAssistPet(item.transform, battlePet, i);
                }
                else if (i <= m_curMaxAssist)
                {
                    if (Singleton<MAndPManager>.Instance.petAssistInfoMap[i] != 0)
                    {
                        MAPNode mp = Singleton<MAndPManager>.Instance.GetInfoByID((ushort)Singleton<MAndPManager>.Instance.petAssistInfoMap[i]);
                        if (mp != null)
                        {
                            SetupAssistPet(item.transform, mp, i);
                        }
                        else
                        {
                            SetupAssistPet(item.transform, null, i);
                        }
                    }
                    else
                    {
                        SetupAssistPet(item.transform, null, i);                        
                    }
                }
                else
                {
                    SetupAssistPet(item.transform, null, i);
                }
            }
        }

        /// <summary>
        /// Either fills a slot from a pet or shows it empty. An empty slot numbered above
        /// m_curMaxAssist also shows the lock, labelled with its opening level from
        /// GetAssistOpenLevelByNum. The pet (possibly null) and the slot number are stored for
        /// OnAssistItemClick.
        /// </summary>
        private void SetupAssistPet(Transform item, MAPNode pet, int index)
        {
            Transform lockedBg = item.Find("LockedBg").transform;
            UILabel lockLab = lockedBg.Find("text").GetComponent<UILabel>();
            Transform nullBg = item.Find("NullBg").transform;
            if (pet != null)
            {
                lockedBg.gameObject.SetActive(false);
                nullBg.gameObject.SetActive(false);
                UISprite icon = item.Find("Item/Icon").GetComponent<UISprite>();
                item.Find("Item/Quality").GetComponent<UISprite>().spriteName = "BaseQuality_" + pet.Quality.ToString();
                item.Find("Item/bg").GetComponent<UISprite>().spriteName = "PetFrame" + pet.Quality;
                item.Find("Item/BG_right").GetComponent<UISprite>().spriteName = "PetFrame" + pet.Quality + "_1";
                Database.Cfgpet db = Database.Cfgpet.Get(pet.ID);
                if (db != null)
                {
                    UIResourPath.SetAllIcon(ResourceType.Item, icon, pet.Icon.ToString());
                }

                icon.color = pet.IsLight ? Color.white : Color.gray;
                item.Find("Battle").gameObject.SetActive(pet.Status >= TState.NotAssist);

                Transform t1 = item.transform.Find("Star").gameObject.transform;

                MAndPInfoPanel.SetStartUpInfo((pet != null ? pet.Star : 0), t1);

                item.Find("fight/text").GetComponent<UILabel>().text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_fight), pet.BattleValue);

                item.Find("born").GetComponent<UILabel>().text = string.Format("({0})", MAndPInfoPanel.GetRebornDes((pet.reBorn)));

                UILabel lv = item.Find("lv").GetComponent<UILabel>();
                lv.text = pet.level.ToString();

                lv.gameObject.SetActive(true);
            }
            else
            {
                item.Find("born").GetComponent<UILabel>().text = "";
                item.Find("fight/text").GetComponent<UILabel>().text = "";
                item.Find("lv").gameObject.SetActive(false);
                item.Find("Battle").gameObject.SetActive(false);
                if (index <= m_curMaxAssist)
                {
                    nullBg.gameObject.SetActive(true);
                    lockedBg.gameObject.SetActive(false);
                }
                else
                {
                    nullBg.gameObject.SetActive(true);
                    lockedBg.gameObject.SetActive(true);
                    lockLab.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_open), GetAssistOpenLevelByNum(index));
                }
            }
            Common.UICustomDataHolder.Get(item.gameObject).data = pet;
            // Stored as ushort because OnAssistItemClick unboxes it with a ushort cast.
            UIEventListener.Get(item.gameObject).parameter = (ushort)index;
            UIEventListener.Get(item.gameObject).onClick = OnAssistItemClick;
        }

        /// <summary>
        /// The last pet found with status at or above NotAssist; it is shown in slot 0.
        /// </summary>
        MAPNode battlePet;

        /// <summary>
        /// Handles slot clicks by slot number. An open empty slot shows one prompt and a locked
        /// slot shows another. An occupied slot is toggled unless it holds the battle pet. Slot 0
        /// counts as open, since 0 never exceeds m_curMaxAssist.
        /// </summary>
        private void OnAssistItemClick(GameObject go)
        {
            if (go == null)
                return;
            MAPNode pet = Common.UICustomDataHolder.Get(go).data as MAPNode;
            UIEventListener listener = go.GetComponent<UIEventListener>();
            if (listener != null)
            {
                ushort i = (ushort)listener.parameter;//第几个助战槽位
                if (i <= m_curMaxAssist && pet == null)
                {
                    EventSound.play(14);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_battle), null, null);
                    return;
                }
                else if (i > m_curMaxAssist)
                {
                    EventSound.play(22);
                    Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_unopen), null, null);
                    return;
                }
                else if (i <= m_curMaxAssist && pet != null)//说明都存在了0,取消，1增加
                {
                    if (pet.Status >= TState.NotAssist)//出战的不能取消
                    {
                        EventSound.play(22);
                        Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, Locale.TextManager.GetText_S(Locale.TextDef.pet_assistant_unwear), null, null);
                        return;
                    }
                    EventSound.play(14);
                    // Sends 1 (assign) if the pet is resting and 0 (remove) otherwise, for this
                    // slot number.
                    SendPetAssistMsg(pet.ID, (byte)i, pet.Status == TState.Rest ? (byte)1 : (byte)0);
                }
            }
        }

        /// <summary>
        /// Builds and sends one assist request. No local data changes here, so the display only
        /// updates on the next refresh.
        /// </summary>
        private void SendPetAssistMsg(ushort id, byte slot, byte status)
        {
            Network.Messages.U2GS_PetAssistBattle msg = new Network.Messages.U2GS_PetAssistBattle();
            msg.m_petID = id;
            msg.m_slot = slot;
            msg.m_status = status;
            Network.Networker.Instance.SendMessage(msg);
        }
        #endregion
    }
}
