/*
 * Shows the king war result in two timed stages: first the winner's model, name, days count and
 * kill or damage total, then a damage ranking list with the local player's own row. Open relies on
 * KingWarWorldPanelLogic having stored the GS2U_KingBattleResult beforehand, because InitData
 * reads it once resources load and closes the panel when it is missing. OnUpdate counts down each
 * stage, moves from the model view to the ranking, and then closes the panel. Ranking rows arrive
 * later through InitHurtStatistics and InitSeleHurt, which the logic singleton calls when the
 * server replies to RequestHurt.
 */
using Common;
using Locale;
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class KingWarResultPanel : UIScene
{
    /// <summary>
    /// Stages run in declaration order: ModelShow lasts ModelShow_Time seconds, then ShowHurt
    /// switches to HurtStatistics for HurtStatistics_Time seconds before the panel closes.
    /// </summary>
    private enum ShowStage
    {
        ModelShow,
        HurtStatistics,
    }

    private const float ModelShow_Time = 8;
    private const float HurtStatistics_Time = 20;

    private ShowStage m_curStage = ShowStage.ModelShow;

    private Transform m_modelShow;
    private Transform m_hurtStatistics;

    private UILabel m_days;
    private UIArrayTexture m_daysNum;
    private UILabel m_name;
    private UILabel m_hurt;
    private UIArrayTexture m_hurtValue;
    private GameObject m_myHurt;
    private UISprite m_newDefender;
    private PlayerSkinUI m_playerModel;
    private Transform m_model;


    private UILabel m_selfRank;
    private UILabel m_selfName;
    private UILabel m_selfHurt;
    private UILabel m_closeText;

    private GameObject m_itemClone;
    private Transform m_list;
    /// <summary>
    /// Set once the ranking list has been filled, so ShowHurt does not ask the server for the
    /// ranking again.
    /// </summary>
    private bool initHurtList = false;

    private bool m_defenderIsSelf;
    /// <summary>
    /// Seconds left in the current stage. It starts at the model-show length to match m_curStage's
    /// initial value, and ShowHurt resets it.
    /// </summary>
    private float m_stageTime = ModelShow_Time;

    /// <summary>
    /// Rank badge sprite names: indexes 0 to 2 are for ranks 1 to 3, and index 3 is for every other
    /// rank and for the unranked self row.
    /// </summary>
    private string[] m_rankIconName = new string[]
        {
            "Rank_0_0",
            "Rank_0_1",
            "Rank_0_2",
            "",
        };

    /// <summary>
    /// Reactivates an instance that is already open; otherwise loads the panel from its resource
    /// path.
    /// </summary>
    public static KingWarResultPanel Open()
    {
        KingWarResultPanel p = UIManager.Instance.FindUISceneByType<KingWarResultPanel>();

        if (null == p)
        {
            p = UIManager.Instance.OpenScene<KingWarResultPanel>("UI/Panel/KingWarWorld/KingWarResultPanel", true, true);
        }
        else
        {
            p.gameObject.SetActive(true);
        }

        return p;
    }

    public static void Close()
    {
        KingWarResultPanel p = UIManager.Instance.FindUISceneByType<KingWarResultPanel>();
        if (null != p)
        {
            UIManager.Instance.CloseScene(p, true);
        }
    }

    /// <summary>
    /// Runs once the panel's resources are loaded. Auto-fight is turned off for the local player,
    /// and every node is looked up before InitEvent and InitData use them.
    /// </summary>
    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        var scene = WorldState.activeScene;
        if (scene != null)
        {
            var lp = scene.GetLocalPlayer();
            if (lp != null && lp.IsAutoFightOn())
            {
                lp.SetAutoFight(false);
            }
        }

        m_modelShow = rootTransform.Find("ModelShow");
        m_days = m_modelShow.Find("Top/Days/Value").GetComponent<UILabel>();
        m_daysNum = m_modelShow.Find("Bottom/Offset/BG1/days").GetComponent<UIArrayTexture>();
        m_name = m_modelShow.Find("Bottom/Offset/Name").GetComponent<UILabel>();
        m_hurt = m_modelShow.Find("Bottom/Offset/Hurt").GetComponent<UILabel>();
        m_hurtValue = m_modelShow.Find("Bottom/Offset/Value").GetComponent<UIArrayTexture>();
        m_myHurt = m_modelShow.Find("Bottom/Offset/myHurt").gameObject;
        m_newDefender = m_modelShow.Find("Bottom/Offset/BG1/Type").GetComponent<UISprite>();
        m_model = m_modelShow.Find("Center/Model");


        m_hurtStatistics = rootTransform.Find("HurtStatistics");
        m_list = m_hurtStatistics.Find("Center/List");
        m_itemClone = m_hurtStatistics.Find("Center/Clone").gameObject;
        m_selfRank = m_hurtStatistics.Find("Center/SelfHurt/Rank").GetComponent<UILabel>();
        m_selfName = m_hurtStatistics.Find("Center/SelfHurt/Name").GetComponent<UILabel>();
        m_selfHurt = m_hurtStatistics.Find("Center/SelfHurt/Hurt").GetComponent<UILabel>();
        m_closeText = m_hurtStatistics.Find("Center/Close/Text").GetComponent<UILabel>();

        // InitData must follow the lookups above because it writes into those nodes. It may also
        // close the panel at once when no result was stored.
        InitEvent();
        InitData();
        LoadBgTextrue();

        // The ranking is requested right away so the list can be filled while the model stage is
        // still showing.
        RequestHurt();

        // The Argument camera opened here is closed again in OnPreDestroy.
        UIManager.Instance.OpenCamera(CameraType.Argument);
    }
    /// <summary>
    /// Loads the title background asynchronously. The callback can run after the panel has been
    /// closed, so it keeps the texture in m_dynaUsedTextures only while the panel and its root
    /// still exist; otherwise it unloads the texture straight away.
    /// </summary>
    void LoadBgTextrue()
    {
        string path = "Textures/UI/Base_Bg_35";
        TextureLoader.AsyncLoadTexture(path, delegate (UnityEngine.Object retObject)
        {
            Texture2D texture = retObject as Texture2D;
            if (texture != null)
            {
                if (m_dynaUsedTextures != null
                    && this != null && rootTransform != null)
                {
                    m_dynaUsedTextures.Add(texture);
                    Transform tf	=	m_hurtStatistics.Find("Center/Title/bgTexture");
                    if (tf != null)
                    {
                        UITexture mImage	=	tf.GetComponent<UITexture>();
                        if ( mImage != null )
                        {
                            mImage.mainTexture	=	texture;
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref texture);
                }
            }
        }
        , 0);
    }

    /// <summary>
    /// Ticks the stage timer each frame. At zero, the model stage hands over to ShowHurt, and the
    /// ranking stage closes the panel without the leave-map message that OnClick_Close sends.
    /// During the ranking stage the close label shows the rounded remaining seconds, so 19.6
    /// appears as (20).
    /// </summary>
    public override void OnUpdate()
    {
        base.OnUpdate();

        m_stageTime -= Time.deltaTime;
        if (m_stageTime <= 0)
        {
            if (m_curStage == ShowStage.ModelShow)
            {
                ShowHurt();
            }
            else if (m_curStage == ShowStage.HurtStatistics)
            {
                Close();
            }
        }
        else
        {
            if (m_curStage == ShowStage.HurtStatistics)
            {
                m_closeText.text = TextManager.GetText_S(TextDef.map_leave_battleField) + "(" + m_stageTime.ToString("0") + ")";
            }
        }

        // The player model is a plain object created with new, so the panel drives its update each
        // frame.
        if (m_playerModel != null)
        {
            m_playerModel.Update();
        }
    }

    /// <summary>
    /// Releases what the panel set up: the player model, the Argument camera and the stored battle
    /// result, so a later result panel cannot show a stale result.
    /// </summary>
    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();

        if (m_playerModel != null)
        {
            m_playerModel.Destroy();
        }

        if (UIManager.Instance != null)
        {
            UIManager.Instance.CloseCamera(CameraType.Argument);
        }

        if (KingWarWorldPanelLogic.Instance != null)
        {
            KingWarWorldPanelLogic.Instance.m_kingBattleResult = null;
        }
    }

    private void InitEvent()
    {
        UIEventListener.Get(m_hurtStatistics.Find("Center/Close").gameObject).onClick += OnClick_Close;
    }

    /// <summary>
    /// Fills the model stage from the stored GS2U_KingBattleResult. If none is stored, the panel
    /// closes itself and nothing else is set up, including the player model.
    /// </summary>
    private void InitData()
    {
        Network.Messages.GS2U_KingBattleResult msg = KingWarWorldPanelLogic.Instance.m_kingBattleResult;
        if (msg == null)
        {
            Close();
            return;
        }
        m_defenderIsSelf = (msg.m_roleID == PelnoTra.LPersistentData.props.GetBaseProp<UInt64>(RolebaseAttribute.RoleID));

        m_name.text = msg.m_name;

        //是否新城主
        string s = "";
        // The label prefix and the badge beside the number depend on whether the king is new:
        // total damage for a new king, kill count otherwise.
        if (msg.m_isNewKing)
        {
            s = TextManager.GetText_S(TextDef.attribute_totelHurt_show) + "：";
            m_newDefender.spriteName = "World_Lab_3";
            m_myHurt.GetComponent<UISprite>().spriteName = "Lab_Hurt";
        }
        else
        {
            s = TextManager.GetText_S(TextDef.fightall_MykillNum);
            m_newDefender.spriteName = "World_Lab_3";
            m_myHurt.GetComponent<UISprite>().spriteName = "Lab_Killed";
        }

        m_daysNum.SetStrContent(msg.m_days.ToString(), Color.white, (char)(12));
        m_hurt.text = s + msg.m_killNumOrHurt;

        UISpriteData data = m_newDefender.GetAtlasSprite();
        if (data != null)
        {
            m_newDefender.width = data.width;
            m_newDefender.height = data.height;
        }

        // The number is drawn as image pieces, shortened to millions or thousands with two
        // decimals. For example, 2,345,678 becomes 2.35 and is split into 2 and 35, with a comma
        // piece between them and a trailing '/' piece. 12,345 becomes 12.35 with a trailing '.'
        // piece, and 999 is drawn as is. The bounds are strict, so exactly 1,000,000 falls into
        // the thousands case as 1000.00.
        var killOrHart = msg.m_killNumOrHurt;
        //单位百万
        if (killOrHart > 1000000)
        {
            // ToString("0.00") uses the invariant culture, so the decimal separator is always '.'.
            var bigNum = killOrHart / 1000000d;
            string numStr = bigNum.ToString("0.00", CultureInfo.InvariantCulture);
            string[] numStrs = numStr.Split(new char[1] { '.' });
            m_hurtValue.SetStrContent(Color.white, new UIArrayTexture.StrAndChar[]
                {
                    new UIArrayTexture.StrAndChar(numStrs[0], '!'),
                    new UIArrayTexture.StrAndChar(',' + ""),
                    new UIArrayTexture.StrAndChar(numStrs[1], '!'),
                    new UIArrayTexture.StrAndChar('/' + ""),
                });
        }
        //单位千
        else if (killOrHart > 1000)
        {
            var bigNum = killOrHart / 1000d;
            string numStr = bigNum.ToString("0.00", CultureInfo.InvariantCulture);
            string[] numStrs = numStr.Split(new char[1] { '.' });
            m_hurtValue.SetStrContent(Color.white, new UIArrayTexture.StrAndChar[]
                {
                    new UIArrayTexture.StrAndChar(numStrs[0], '!'),
                    new UIArrayTexture.StrAndChar(',' + ""),
                    new UIArrayTexture.StrAndChar(numStrs[1], '!'),
                    new UIArrayTexture.StrAndChar('.' + ""),
                });

        }
        else
        {
            m_hurtValue.SetStrContent(Color.white, new UIArrayTexture.StrAndChar[]
                {
                    new UIArrayTexture.StrAndChar(killOrHart.ToString(), '!'),
                });
        }

        // Only the weapon and breastplate IDs are kept for the model. If the list holds several of
        // one type, the last one wins; when none is present, 0 is left.
        int weaponID = 0;
        int armorID = 0;
        if(msg.m_equipIDList != null)
        {
            for (var i = 0; i < msg.m_equipIDList.Count; i++)
            {
                var item = Database.Cfgequipment.GetFromDict(msg.m_equipIDList[i].m_equipID);

                switch ((EquipmentDefine.EquipmentType)item.Type)
                {
                    case EquipmentDefine.EquipmentType.Weapon:
                        {
                            weaponID = item.ID;
                        }
                        break;
                    case EquipmentDefine.EquipmentType.Breastplate:
                        {
                            armorID = item.ID;
                        }
                        break;
                }
            }
        }

        m_playerModel = new PlayerSkinUI(msg.m_race, msg.m_sex, msg.m_career, msg.m_head, weaponID, armorID, msg.m_wingLevel, UniScene.LayerUtils.UIRole, "victory");

        m_playerModel.SetFashion(msg.m_fashionIDs);

        if (m_playerModel != null)
        {
            m_playerModel.SetModelParent(m_model.gameObject, m_model.gameObject, new Vector3(0.0f, 180.0f, 0.0f), 500);
        }



        // The self row starts as unranked, with the local player's name and zero damage, until
        // InitSeleHurt receives the player's ranking.
        m_selfRank.text = "--";
        UISprite rankicon = m_selfRank.transform.Find("BG").GetComponent<UISprite>();
        rankicon.spriteName = m_rankIconName[3];
        m_selfName.text = PelnoTra.LPersistentData.props.GetBaseProp<string>(RolebaseAttribute.Name);
        m_selfHurt.text = "0";
    }

    /// <summary>
    /// Fills the ranking list from the server rows. Data that arrives before the resources have
    /// loaded, or an empty list, is dropped; initHurtList then stays false, so ShowHurt asks again.
    /// </summary>
    public void InitHurtStatistics(Network.Messages.GS2U_ActivityMapRankData msg)
    {
        if (!this.hasLoaded || msg == null || msg.m_data == null || msg.m_data.Count == 0)
        {
            return;
        }
        List<Network.Messages.ActivityMapRankData> m_data = msg.m_data;
        // Sorts by m_value in descending order in place. This reorders the message's own list, so
        // later readers of the same message see it sorted.
        m_data.Sort((Network.Messages.ActivityMapRankData a, Network.Messages.ActivityMapRankData b) =>
        {
            if (a.m_value == b.m_value) return 0;
            else return a.m_value < b.m_value ? 1 : -1;
        });

        GameObject item = null;
        // Existing row objects are reused in order, and the clone template is instantiated only
        // for rows beyond the current child count. For example, 3 children and 5 rows reuse 3 and
        // create 2; 5 children and 3 rows leave the last 2 to be hidden by the loop below.
        for (int i = 0; i < m_data.Count; i++)
        {
            if (i < m_list.childCount)
            {
                item = m_list.GetChild(i).gameObject;
                item.SetActive(true);
            }
            else
            {
                item = GameObject.Instantiate(m_itemClone);
                item.transform.parent = m_list;

                UnityUtils.Reset(item.transform);
            }

            UILabel rank = item.transform.Find("Rank").GetComponent<UILabel>();
            rank.text = (i + 1).ToString();
            UISprite icon = rank.transform.Find("BG").GetComponent<UISprite>();
            if (i < 3)
            {
                icon.spriteName = m_rankIconName[i];
            }
            else
            {
                icon.spriteName = m_rankIconName[3];
            }

            UILabel name = item.transform.Find("Name").GetComponent<UILabel>();
            name.text = m_data[i].m_name;

            UILabel hurt = item.transform.Find("Hurt").GetComponent<UILabel>();
            hurt.text = UIData.FormatNum(m_data[i].m_value);
        }

        for (int i = m_data.Count; i < m_list.childCount; i++)
        {
            m_list.GetChild(i).gameObject.SetActive(false);
        }

        // The grid and scroll view are laid out again after rows are shown or hidden, so the
        // visible rows close up and the scroll position is reset.
        UIGrid grid = m_list.GetComponent<UIGrid>();
        grid.Reposition();
        m_list.GetComponent<UIScrollView>().ResetPosition();
        initHurtList = true;
    }

    /// <summary>
    /// Updates the self row only for a positive ranking; a ranking of 0 keeps the "--" default.
    /// Ranks 1 to 3 use badges 0 to 2 (rank 2 uses index 1), and any higher rank uses index 3.
    /// </summary>
    public void InitSeleHurt(Network.Messages.GS2U_MyRankingAndDamage msg)
    {
        if (hasLoaded && msg != null && msg.m_ranking > 0)
        {
            m_selfRank.text = msg.m_ranking.ToString();
            UISprite icon = m_selfRank.transform.Find("BG").GetComponent<UISprite>();
            if (msg.m_ranking <= 3)
            {
                icon.spriteName = m_rankIconName[msg.m_ranking - 1];
            }
            else
            {
                icon.spriteName = m_rankIconName[3];
            }
            m_selfHurt.text = UIData.FormatNum(msg.m_damage);
        }
    }

    /// <summary>
    /// Switches to the ranking stage and restarts the timer with that stage's length. The
    /// statistics group is brought into view by moving it to its parent's origin rather than by
    /// activating it.
    /// </summary>
    private void ShowHurt()
    {
        m_curStage = ShowStage.HurtStatistics;
        m_stageTime = HurtStatistics_Time;
        m_modelShow.gameObject.SetActive(false);

        m_hurtStatistics.localPosition = Vector3.zero;

        if (!initHurtList)
        {
            RequestHurt();
        }
    }

    /// <summary>
    /// Closes the panel and also tells the server the player is leaving the copy map, which the
    /// timed close in OnUpdate does not do.
    /// </summary>
    void OnClick_Close(GameObject go)
    {
        Close();
        Network.Messages.U2GS_LeaveCopyMap req = new Network.Messages.U2GS_LeaveCopyMap();
        Network.Networker.Instance.SendMessage(req);
    }

    /// <summary>
    /// Each call sends a new ranking request. The replies reach this panel through
    /// KingWarWorldPanelLogic's handlers, not through a return value.
    /// </summary>
    void RequestHurt()
    {
        Network.Messages.U2GS_RequestActivityMapRank req = new Network.Messages.U2GS_RequestActivityMapRank();
        req.m_type = 5;
        Network.Networker.Instance.SendMessage(req);
    }
}
