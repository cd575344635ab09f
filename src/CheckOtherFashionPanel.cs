/*
 * Shows the collected fashion sets of another player whose data was fetched earlier. On resource
 * load it reads the role reply and the fashion reply cached on CheckOtherManager and finds its
 * child nodes. It then loads the background, builds a rotatable character model and builds the
 * fashion lists. Every fashion config row becomes a FashionData with its owned time taken from the
 * reply. The rows are sorted, filtered by race and sex and grouped into SuitFashion sets, and sets
 * with owned pieces get one list row each, created on a timer. A progress bar shows owned pieces
 * over all pieces, and the model skin is updated each frame and destroyed with the timer before
 * the scene goes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Common;
using EquipmentDefine;
using Fashion;
using Network.Messages;

public class CheckOtherFashionPanel : UIScene
{
    /// <summary>
    /// One fashion set: at most one head and one cloth piece, any number of weapon pieces, and the
    /// list row Transform it was drawn into, which InitSuitItem reuses when it is already set.
    /// </summary>
    public class SuitFashion
    {
        public FashionData m_headFashion;
        public FashionData m_clothFashion;
        public List<FashionData> m_weapionFashionList;

        public Transform Obj;
        public SuitFashion()
        {
            this.m_headFashion = null;
            this.m_clothFashion = null;
            this.m_weapionFashionList = new List<FashionData>();
            this.Obj = null;
        }
    }

    /// <summary>
    /// Holds at most one piece per slot; m_haveDressFashion is true when any of the three slots is
    /// filled, and ClearAllFashion empties all three.
    /// </summary>
    public class BuyFashion
    {
        public FashionData m_headFashion;
        public FashionData m_clothFashion;
        public FashionData m_weapionFashion;

        public bool m_haveDressFashion
        {
            get
            {
                bool haveDress = false;
                if (this.m_headFashion != null || this.m_clothFashion != null || this.m_weapionFashion != null)
                    haveDress = true;
                return haveDress;
            }
        }
        public void ClearAllFashion()
        {
            this.m_headFashion = null;
            this.m_clothFashion = null;
            this.m_weapionFashion = null;
        }
    }

    /// <summary>
    /// Passed to SetModelParent as the model scale in InitModel.
    /// </summary>
    int m_modelScale = 330;
    /// <summary>
    /// Vertical spacing of list rows: row n sits at y = -145 * n, so row 2 is placed at -290.
    /// </summary>
    int m_itemHeight = 145;
    int m_clothInfoitemPosX = 130;
    Vector3 m_modelPos = Vector3.zero;

    Transform mtrans;
    GameObject single;
    GameObject newItemTmp;
    UITexture bgTexture;
    Transform single_clothGrid;
    Transform m_noneFashion;
    PlayerSkinUI m_roleSkinUi;
    Transform m_roleMode;
    Transform m_rolePos;
    GameObject m_playerWhirl;
    GameObject player;

    List<SuitFashion> m_storeFashionList;
    List<SuitFashion> m_gainFashionList;

    UILabel processLabel;
    UIProgressBar process;

    GS2U_LookRPInfo_Fashion fashionInfo;
    GS2U_LookRPInfo_Result roleInfo;

    int timeID;
    /// <summary>
    /// The cached replies are read first because InitFashionList and InitModel use roleInfo and
    /// fashionInfo, and every child node must be found before Inite runs, since all three init
    /// steps use them.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        roleInfo = CheckOtherManager.Instance.roleInfo;
        fashionInfo = CheckOtherManager.Instance.fashionInfo;

        mtrans = transform;
        single = mtrans.Find("single").gameObject;
        newItemTmp = mtrans.Find("newTmp").gameObject;

        player = mtrans.Find("Player").gameObject;

        m_roleMode = mtrans.Find("Player/Role");
        m_rolePos = mtrans.Find("Player/RolePos");
        m_playerWhirl = mtrans.Find("Player/Whirl").gameObject;
        single_clothGrid = mtrans.Find("single/items/cloth/panel/grid");

        bgTexture = mtrans.Find("Player/BG").GetComponent<UITexture>();

        m_noneFashion = mtrans.Find("single/items/cloth/none");


        // Both lists must exist before Inite, because InitFashionList appends to them through
        // AddList.
        m_storeFashionList = new List<SuitFashion>();
        m_gainFashionList = new List<SuitFashion>();

        processLabel = mtrans.Find("process/value").GetComponent<UILabel>();
        process = mtrans.Find("process").GetComponent<UIProgressBar>();

        // Dragging on the Whirl object is forwarded to the model skin to turn the character.
        UIEventListener.Get(m_playerWhirl).onDrag = OnDrag_whirl;

        Inite();
    }

    /// <summary>
    /// The model does not depend on the fashion lists; InitFashion builds the lists and then draws
    /// them.
    /// </summary>
    void Inite()
    {
        InitBgPic();
        InitModel();
        InitFashion();
    }

    /// <summary>
    /// InitClothPanel and InitFashionProcess both read the lists that InitFashionList fills, so it
    /// must run first.
    /// </summary>
    void InitFashion()
    {
        InitFashionList();

        InitClothPanel();

        InitFashionProcess();
    }

    //初始化时装收集进度
    void InitFashionProcess()
    {
        // allNum counts every head, cloth and weapon piece across all sets. haveNum counts every
        // piece the player holds across all sets.
        int ownedNum = 0;
        int allNum = 0;

        if (m_storeFashionList != null)
        {
            for (int i = 0; i < m_storeFashionList.Count; i++)
            {
                if (m_storeFashionList[i].m_headFashion != null) allNum += 1;
                if (m_storeFashionList[i].m_clothFashion != null) allNum += 1;
                if (m_storeFashionList[i].m_weapionFashionList != null)
                {
                    for (int j = 0; j < m_storeFashionList[i].m_weapionFashionList.Count;j++ )
                    {
                        if (m_storeFashionList[i].m_weapionFashionList[j] != null) allNum += 1;
                    } 
                }
            }
        }

        int haveNum = 0;

        SuitFashion suitfashion = null;

        if (m_storeFashionList != null)
        {
            for (int i = 0; i < m_storeFashionList.Count; i++)
            {
                suitfashion = m_storeFashionList[i];

                // A piece counts as held when its Time is positive; Time is filled from the
                // fashion reply in InitFashionList.
                if (suitfashion.m_clothFashion != null && suitfashion.m_clothFashion.Time > 0) haveNum += 1;
                if (suitfashion.m_headFashion != null && suitfashion.m_headFashion.Time > 0) haveNum += 1;

                if (suitfashion.m_weapionFashionList != null)
                {
                    for (int j = 0; j < suitfashion.m_weapionFashionList.Count; j++)
                    {
                        if (suitfashion.m_weapionFashionList[j] != null && suitfashion.m_weapionFashionList[j].Time > 0)
                        {
                            haveNum += 1;
                        }
                    }  
                }

            }
        }

        // For example, 3 held out of 12 shows "3/12" and sets the bar to 0.25; the float cast
        // keeps the integer division from truncating the fraction to 0.
        processLabel.text = haveNum + "/" + allNum;
        process.value = (float)haveNum / allNum;
    }

    //构建时装列表
    void InitFashionList()
    {
        // Builds one FashionData for each fashion config row, whatever its race or sex, before
        // filtering.
        List<FashionData> allFashionList = new List<FashionData>();
        // The career is reduced to its base career so the icon choice below can compare it against
        // Warrior, Magician and Bravo.
        Career career = (Career)Database.Cfgplayer_desc.GetBaseCareer(roleInfo.m_career);
        foreach (var config in Database.Cfgfashion.GetAll())
        {
            FashionData fashion = new FashionData();
            fashion.ID = config.Id;
            fashion.FashionType = (FashionType)config.SubType;
            fashion.WeaponType = (WeaponType)config.fieldtype;
            fashion.Quality = config.Quality;
            fashion.OriginDes = config.DescriptionGain;
            fashion.gain = config.type;
            fashion.cost = config.cost;
            fashion.limitTime = config.limitTime;
            fashion.sortNum = config.sort;
            fashion.exchangeResID = config.sourceshop_id;
            fashion.battlePower = config.Battlepower2;
            fashion.limitDays = config.GetLimitDays();
            fashion.fashionName = config.name;
            fashion.race = config.race;

            // Linear scan of the reply for an entry with this ID; the first match gives the owned
            // Time, and with no match Time keeps the value set at construction.
            if (fashionInfo.m_datas != null)
            {
                for (int i = 0; i < fashionInfo.m_datas.Count; i++)
                {
                    if (fashion.ID == fashionInfo.m_datas[i].m_fashionID)
                    {
                        fashion.Time = fashionInfo.m_datas[i].m_time;
                        break;
                    }
                }
            }


            // Icon holds one entry per base career; the inspected player's career picks its own,
            // and any other career keeps Icon[0].
            fashion.careerDate.Add(Career.Warrior, new FashionData.CareerData());
            if (config.Icon.Length >= 1) fashion.Icon = config.Icon[0];
            fashion.careerDate.Add(Career.Magician, new FashionData.CareerData());
            if (config.Icon.Length >= 2 && career == Career.Magician) fashion.Icon = config.Icon[1];
            fashion.careerDate.Add(Career.Bravo, new FashionData.CareerData());
            if (config.Icon.Length >= 3 && career == Career.Bravo) fashion.Icon = config.Icon[2];


            allFashionList.Add(fashion);
        }

        List<FashionData> fashionList = new List<FashionData>();

        // Sorting comes before grouping because grouping only merges neighbouring rows with the
        // same set. SortFashion orders rows by quality, then set, then type, so the pieces of a
        // set stay adjacent when they share a quality.
        allFashionList.Sort(SortFashion);

        int myRace = (int)roleInfo.m_race;
        int mySex = (int)roleInfo.m_sex;
        for (int i = 0; i < allFashionList.Count; i++)
        {
            // Keeps only pieces valid for the inspected player's sex and race; the Contains check
            // skips an entry already added.
            if (FashionManager.Instance.IsValidRace(allFashionList[i], mySex, myRace) && !fashionList.Contains(allFashionList[i]))
            {
                fashionList.Add(allFashionList[i]);
            }
        }

        // A set value of 0 means no previous row yet, so the first row always joins the current
        // suit.
        int set = 0;
        SuitFashion tFashion = new SuitFashion();

        // Walks the sorted rows; when a row's set differs from the previous one, the pending suit
        // is flushed into m_storeFashionList and a new one is started, and the last row flushes
        // whatever is pending. For example, sets 5, 5, 7 give one suit of set 5, and the third row
        // flushes it, starts set 7 and, being last, flushes that too.
        for (int i = 0; i < fashionList.Count; ++i)
        {
            FashionData tFashionData = fashionList[i];
            Database.Cfgfashion tConfig = Database.Cfgfashion.Get(tFashionData.ID);
            //将相同套装的归类到一个对象
            if (set == 0 || set == tConfig.set)
            {
                switch (tFashionData.FashionType)
                {
                    case FashionType.ClothesType:
                        // Within one suit a later head or cloth piece replaces an earlier one,
                        // while weapon pieces accumulate.
                        tFashion.m_clothFashion = tFashionData;
                        break;
                    case FashionType.HeadType:
                        tFashion.m_headFashion = tFashionData;
                        break;
                    case FashionType.WeaponType:
                        tFashion.m_weapionFashionList.Add(tFashionData);
                        break;
                    default:
                        break;
                }

                if (i == fashionList.Count - 1)
                {
                    AddList(tFashion, m_storeFashionList);
                    tFashion = new SuitFashion();
                }
            }
            else
            {
                AddList(tFashion, m_storeFashionList);
                tFashion = new SuitFashion();

                switch (tFashionData.FashionType)
                {
                    case FashionType.ClothesType:
                        tFashion.m_clothFashion = tFashionData;
                        break;
                    case FashionType.HeadType:
                        tFashion.m_headFashion = tFashionData;
                        break;
                    case FashionType.WeaponType:
                        tFashion.m_weapionFashionList.Add(tFashionData);
                        break;
                    default:
                        break;
                }

                if (i == fashionList.Count - 1)
                {
                    AddList(tFashion, m_storeFashionList);
                    tFashion = new SuitFashion();
                }
            }
            // Remembers this row's set for the next comparison; a config row whose set is 0 makes
            // the following row join the current suit regardless.
            set = tConfig.set;
        }

        for (int i = 0; i < m_storeFashionList.Count; i++)
        {
            SuitFashion suitfashion = m_storeFashionList[i];

            // A set is listed as owned when its head or its cloth is held and, if it has weapons,
            // its first weapon too. Both pieces are read here without a null check.
            if (suitfashion.m_headFashion.Time > 0 || suitfashion.m_clothFashion.Time > 0)
            {
                SuitFashion gain = new SuitFashion();
                gain.m_clothFashion = suitfashion.m_clothFashion;
                gain.m_headFashion = suitfashion.m_headFashion;
                gain.m_weapionFashionList = suitfashion.m_weapionFashionList;
                gain.Obj = null;

                // Only the first weapon is checked for ownership; the gained suit shares the store
                // suit's weapon list rather than a new one.
                if (suitfashion.m_weapionFashionList == null || suitfashion.m_weapionFashionList.Count == 0)
                {
                    AddList(gain, m_gainFashionList);
                }
                else if (suitfashion.m_weapionFashionList.Count > 0 && suitfashion.m_weapionFashionList[0].Time > 0)
                {
                    AddList(gain, m_gainFashionList);
                }
                    
            }
        }
    }

    /// <summary>
    /// Merges by the pair of cloth and head IDs: any entry with the same pair has its pieces
    /// replaced by those of the given suit, and only when no entry matches is the suit appended.
    /// Two suits with the same head and cloth therefore end up as one entry carrying the later
    /// suit's weapons.
    /// </summary>
    void AddList(SuitFashion suitfashion, List<SuitFashion> list)
    {
        bool isExist = false;

        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].m_clothFashion.ID == suitfashion.m_clothFashion.ID && list[i].m_headFashion.ID == suitfashion.m_headFashion.ID)
            {
                list[i].m_clothFashion = suitfashion.m_clothFashion;
                list[i].m_headFashion = suitfashion.m_headFashion;
                list[i].m_weapionFashionList = suitfashion.m_weapionFashionList; 
                
                isExist = true;
            }
        }
        if (!isExist)
        {
            list.Add(suitfashion);
        }
    }

    //加载背景图片
    void InitBgPic()
    {
        // The texture loads asynchronously, so the callback can arrive after the panel is
        // destroyed; Unity's overloaded equality makes this != null false then, and the texture is
        // unloaded instead of being added to m_dynaUsedTextures.
        TextureLoader.AsyncLoadTexture("Textures/UI/playerback", delegate(UnityEngine.Object retObject)
        {
            Texture2D uTexture = retObject as Texture2D;
            if (this != null)
            {
                if (uTexture != null)
                    bgTexture.mainTexture = uTexture;
                m_dynaUsedTextures.Add(uTexture);
            }
            else
            {
                TextureLoader.UnloadTexture(ref uTexture);
            }
        }, 0);
    }

    /// <summary>
    /// Creates or refreshes one row per timer tick, every 0.05 seconds, with the gained-set count
    /// passed as the last argument. The captured index keeps its value across ticks and advances
    /// once per drawn row, and the early returns stop work once the panel is destroyed or closed,
    /// the list is gone, every row is drawn or the parent is missing.
    /// </summary>
    void InitSuitItem(GameObject parent)
    {
        int index = 0;
        timeID = TimerUtil.SetTimeOut(0.05f, delegate()
        {
            if (this == null) return;
            if (hasClosed) return;
            if (m_gainFashionList == null) return;
            if (index >= this.m_gainFashionList.Count) return;
            if (parent == null) return;
            GameObject item = null;

            // Reuses the row already stored for this set, otherwise clones the hidden template.
            if (this.m_gainFashionList[index].Obj == null)
            {
                item = Instantiate(newItemTmp) as GameObject;
            }
            else
            {
                item = this.m_gainFashionList[index].Obj.gameObject;
            }
            Transform itemTrans = item.transform;
            itemTrans.parent = parent.transform;
            itemTrans.localScale = Vector3.one;
            item.SetActive(true);

            item.name = index.ToString();
            // The row's list index is stored on the row object, and the row name is set to the
            // same index.
            UICustomDataHolder.Get(itemTrans.gameObject).data = index;
            itemTrans.localPosition = new Vector3(0, -m_itemHeight * index, 0);
            UpdateSuitItem(this.m_gainFashionList[index], item.transform);
            this.m_gainFashionList[index].Obj = item.transform;
            this.m_gainFashionList[index].Obj.localPosition = new Vector3(0, -m_itemHeight * index, 0);
            ++index;

        }, m_gainFashionList.Count);
    }

    /// <summary>
    /// An empty gained list shows the "none" node and draws no rows.
    /// </summary>
    void InitClothPanel()
    {
        if (m_gainFashionList.Count == 0)
        {
            m_noneFashion.gameObject.SetActive(true);
            return;
        }
        else
        {
            m_noneFashion.gameObject.SetActive(false);
        }
        InitSuitItem(single_clothGrid.gameObject);

    }

    /// <summary>
    /// The row title uses the head piece's name; the weapon slot shows only the first weapon piece
    /// and is hidden when the set has none.
    /// </summary>
    void UpdateSuitItem(SuitFashion suitFashion, Transform tran)
    {
        Transform headItem = null;
        Transform clothItem = null;
        Transform weaponItem = null;
        UILabel label = tran.FindChild("Label").GetComponent<UILabel>();
        label.text = suitFashion.m_headFashion.fashionName;

        headItem = tran.FindChild("Grid/head");
        UpdateItem(suitFashion.m_headFashion, headItem);

        clothItem = tran.FindChild("Grid/cloth");
        UpdateItem(suitFashion.m_clothFashion, clothItem);

        weaponItem = tran.FindChild("Grid/weapon");
        if (suitFashion.m_weapionFashionList.Count > 0)
        {
            UpdateItem(suitFashion.m_weapionFashionList[0], weaponItem);
        }
        else
        {
            weaponItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// A null piece hides its slot. Otherwise the slot gets the piece's icon, name and quality
    /// frame, and the piece is stored on both the slot and its BG.
    /// </summary>
    void UpdateItem(FashionData fashion, Transform trans)
    {
        if (fashion == null)
        {
            trans.gameObject.SetActive(false);
            return;
        }
        GameObject bg = trans.FindChild("BG").gameObject;
        UICustomDataHolder.Get(bg).data = fashion;
        UICustomDataHolder.Get(trans.gameObject).data = fashion;

        UISprite icon = trans.FindChild("BG/Icon").GetComponent<UISprite>();
        GameObject mask = bg.transform.FindChild("mask").gameObject;
        GameObject equiped = trans.FindChild("Dress").gameObject;
        UILabel nameLabel = trans.FindChild("name").GetComponent<UILabel>();

        UIResourPath.SetAllIcon(ResourceType.Item, icon, fashion.Icon.ToString());

        nameLabel.text = fashion.fashionName;

        // The frame sprite name is built from the quality, so quality 3 gives "fashion_quality_3".
        bg.GetComponent<UISprite>().spriteName = "fashion_quality_" + fashion.Quality;

        // The worn fashion IDs come from the role reply, one lookup per part; each is 0 when that
        // part has no worn fashion.
        int weaponFashion = CheckOtherManager.Instance.GetFashionByPart(FashionEquipType.Weapon, roleInfo.m_fashionList);
        int clothFashion = CheckOtherManager.Instance.GetFashionByPart(FashionEquipType.Body, roleInfo.m_fashionList);
        int headFashion = CheckOtherManager.Instance.GetFashionByPart(FashionEquipType.Head, roleInfo.m_fashionList);
        // Visibility is set through scale rather than SetActive. An owned piece hides the mask and
        // shows the "Dress" marker only when its ID is one of the worn IDs; a piece not owned
        // shows the mask, and its marker's scale is left as it was.
        if (fashion.Time > 0)
        {
            mask.transform.localScale = Vector3.zero;
            if (weaponFashion == fashion.ID || clothFashion == fashion.ID || headFashion == fashion.ID)
            {
                equiped.transform.localScale = Vector3.one;
            }
            else
            {
                equiped.transform.localScale = Vector3.zero;
            }
        }
        else
        {
            mask.transform.localScale = Vector3.one;
        }
    }
    /// <summary>
    /// The model skin has no update of its own here, so the panel drives it once per frame.
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_roleSkinUi != null)
        {
            m_roleSkinUi.Update();
        }
    }

    /// <summary>
    /// Destroys the skin and cancels the row timer so no tick runs on a destroyed panel.
    /// </summary>
    protected override void OnPreDestroy()
    {
        if (m_roleSkinUi != null)
        {
            m_roleSkinUi.Destroy();
            m_roleSkinUi = null;
        }

        TimerUtil.RemoveTimeOut(timeID);
    }

    /// <summary>
    /// Builds the model from the role reply's career, race, sex, head, weapon and breastplate
    /// equipment IDs (0 when a part has none) and wing level. The model is attached under RolePos
    /// and dressed in the worn fashions only when a skin was actually created.
    /// </summary>
    void InitModel()
    {
        m_roleMode.localScale = Vector3.one * 140f;

        // Stores the RolePos position converted from the UI camera to the 3D camera.
        m_modelPos = CommonHelper.UIHelps.GetPositionFromUICameraTo3DCamera(m_rolePos.position);

        int career = (int)roleInfo.m_career;
        int race = (int)roleInfo.m_race;
        int sex = (int)roleInfo.m_sex;
        int head = (int)roleInfo.m_head;

        int weapon = CheckOtherManager.Instance.GetEquipIDByPart(EquipmentType.Weapon, roleInfo.m_equips);
        int armor = CheckOtherManager.Instance.GetEquipIDByPart(EquipmentType.Breastplate, roleInfo.m_equips);

        int wing = (int)roleInfo.m_wingLevel;

        m_roleSkinUi = new PlayerSkinUI(race, sex, career, head, weapon, armor, wing, 15, "");
        if (m_roleSkinUi.skin != null)
        {
            m_roleSkinUi.SetModelParent(m_rolePos.gameObject, m_playerWhirl, new Vector3(10, 180, 0), m_modelScale);
            m_roleSkinUi.SetFashion(roleInfo.m_fashionList);
        }
    }

    void OnDrag_whirl(GameObject go, Vector2 m)
    {
        // Drags only when a skin with a root was created.
        if (m_roleSkinUi != null && m_roleSkinUi.skin != null && m_roleSkinUi.skin.root != null)
        {
            m_roleSkinUi.OnDrag_Role(null, m);
        }
    }

    /// <summary>
    /// 时装排序--品质--套装--类型
    /// </summary>
    private int SortFashion(FashionData data1, FashionData data2)
    {
        Database.Cfgfashion tConfig1 = Database.Cfgfashion.Get(data1.ID);
        Database.Cfgfashion tConfig2 = Database.Cfgfashion.Get(data2.ID);
        // Example: quality 2 sorts before quality 3; at equal quality, set 4 sorts before set 6;
        // at equal quality and set, the order follows the FashionType enum values.
        if (data1.Quality == data2.Quality)
        {
            if (tConfig1.set == tConfig2.set)
                return data1.FashionType.CompareTo(data2.FashionType);

            return tConfig1.set.CompareTo(tConfig2.set);
        }
        else
            return data1.Quality.CompareTo(data2.Quality);
    }
}
