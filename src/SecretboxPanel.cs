/*
 * Shows the box-opening screen: bag counts of boxes and keys, three rotatable fashion model
 * previews, and buttons that request opening one box or up to ten. Open finds or creates the scene
 * and then calls InitPanel. InitPanel reads the labels, slot arrays and skin list that
 * OnUIResLoaded fills, so the resources must be loaded before it runs. InitPanel refreshes the
 * counts, rebuilds the previews and sets m_info to the bag's box entry, whose unique ID the open
 * request carries. m_openNum is shared by the open handlers, their confirm callbacks and
 * updateBoxNum, and OnPreDestroy releases the camera and the model skins.
 */
using Network.Messages;
using System;
using System.Collections.Generic;
using UnityEngine;
using UICommon;
using Goods;
using Locale;
using Common;
using Database;

public class SecretboxPanel : UIScene
{
    /// <summary>
    /// Bag item IDs used for the box and key totals, and passed to the item-jump panel by the add
    /// buttons.
    /// </summary>
    private const int m_boxId = 23000;
    private const int m_keyId = 23001;
    private UILabel m_bindDiamond;
    private UILabel m_TxtKeyNum;
    private GameObject m_addBox;
    private GameObject m_addKey;
    private GameObject m_btnOpenOneTime;
    private GameObject m_btnOpenTenTime;
    private GameObject m_btnShowReward;
    /// <summary>
    /// Model previews indexed like m_allWhirl, m_allModel and m_allTips; a slot whose model failed
    /// to load holds null, so every reader checks for null.
    /// </summary>
    private List<PlayerSkinUI> m_allPlayerSkin;

    private GameObject[] m_allWhirl;
    private GameObject m_playerWhirl_0;
    private GameObject m_playerWhirl_1;
    private GameObject m_playerWhirl_2;

    private GameObject[] m_allModel;
    private GameObject m_Mode_0;
    private GameObject m_Mode_1;
    private GameObject m_Mode_2;
    private UILabel[] m_allTips;
    private UILabel m_tips_0;
    private UILabel m_tips_1;
    private UILabel m_tips_2;

    private int m_sex;
    private uint m_boxNum;
    private uint m_keyNum;

    /// <summary>
    /// Number of boxes the latest open click asked for; the confirm callbacks read it when pressed,
    /// and updateBoxNum subtracts it.
    /// </summary>
    private uint m_openNum;

    private GoodsInfoBase m_info;

    /// <summary>
    /// Time.time before which open clicks are ignored; each accepted click moves it m_clickWaitTime
    /// (one second) ahead.
    /// </summary>
    private float m_clickInitTime;
    private float m_clickWaitTime = 1f;

    public static SecretboxPanel Open(GoodsInfoBase info)
    {
        SecretboxPanel panel = UIManager.Instance.FindUISceneByType<SecretboxPanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<SecretboxPanel>("UI/Panel/Secretbox/SecretboxPanel", true);
        }
        else
        {
            panel.gameObject.SetActive(true);
        }
        // The info set here is replaced inside InitPanel by the box entry found in the bag.
        panel.m_info = info;
        panel.InitPanel();
        return panel;
    }

    public override UISceneType sceneType
    {
        get { return UISceneType.LowLevelWindowPanel; }
    }

    protected override void OnUIResLoaded()
    {
        // The role camera opened here is closed in OnPreDestroy.
        UIManager.Instance.OpenCamera(CameraType.StarMoonRoleCameraType);

        // Sizes the target widget to the full screen in UI-root units; for example, a
        // 1920-pixel-wide screen with a pixelSizeAdjustment of 0.5 gives a width of 960.
        UIWidget target = rootTransform.Find("target").GetComponent<UIWidget>();
        UIRoot root = UIManager.Instance.root.GetComponent<UIRoot>();
        target.width = (int)(ScreenTool.width * root.pixelSizeAdjustment);
        target.height = (int)(ScreenTool.height * root.pixelSizeAdjustment);

        m_bindDiamond = rootTransform.Find("rightTop/count/value").GetComponent<UILabel>();
        m_TxtKeyNum = rootTransform.Find("rightTop/count_0/value").GetComponent<UILabel>();
        m_addBox = rootTransform.Find("rightTop/count/add").gameObject;
        m_addKey = rootTransform.Find("rightTop/count_0/add").gameObject;
        m_btnOpenOneTime = rootTransform.Find("rightBottom/btnGrid/openOnce").gameObject;
        m_btnOpenTenTime = rootTransform.Find("rightBottom/btnGrid/openTens").gameObject;
        m_btnShowReward = rootTransform.Find("rightBottom/btnGrid/showRewardBtn").gameObject;

        m_allPlayerSkin = new List<PlayerSkinUI>();
        m_playerWhirl_0 = rootTransform.FindChild("center/members/0/Whirl").gameObject;
        m_playerWhirl_1 = rootTransform.FindChild("center/members/1/Whirl").gameObject;
        m_playerWhirl_2 = rootTransform.FindChild("center/members/2/Whirl").gameObject;
        m_allWhirl = new GameObject[] { m_playerWhirl_0, m_playerWhirl_1, m_playerWhirl_2 };

        m_Mode_0 = rootTransform.FindChild("center/members/0/Model").gameObject;
        m_Mode_1 = rootTransform.FindChild("center/members/1/Model").gameObject;
        m_Mode_2 = rootTransform.FindChild("center/members/2/Model").gameObject;
        m_allModel = new GameObject[] { m_Mode_0, m_Mode_1, m_Mode_2 };

        m_tips_0 = rootTransform.Find("center/members/0/bg/tips").GetComponent<UILabel>();
        m_tips_1 = rootTransform.Find("center/members/1/bg/tips").GetComponent<UILabel>();
        m_tips_2 = rootTransform.Find("center/members/2/bg/tips").GetComponent<UILabel>();
        m_allTips = new UILabel[] { m_tips_0, m_tips_1, m_tips_2 };

        UIEventListener.Get(m_addBox).onClick = btnClickAddBoxHandler;
        UIEventListener.Get(m_addKey).onClick = btnClickAddKetHandler;
        UIEventListener.Get(m_btnOpenOneTime).onClick = btnClickOpenOnceHandler;
        UIEventListener.Get(m_btnOpenTenTime).onClick = btnOpenTensHandler;
        UIEventListener.Get(m_btnShowReward).onClick = btnShowRewardHandler;
        // Drag handlers are added, not assigned; OnDrag_whirl works out which slot was dragged
        // from the sender.
        UIEventListener.Get(m_playerWhirl_0).onDrag += OnDrag_whirl;
        UIEventListener.Get(m_playerWhirl_1).onDrag += OnDrag_whirl;
        UIEventListener.Get(m_playerWhirl_2).onDrag += OnDrag_whirl;

        Transform bt = rootTransform.FindChild("rightTop/close");
        UIEventListener.Get(bt.gameObject).onClick = delegate(GameObject _go)
        {
            UIManager.Instance.CloseScene(this);
        };
    }

    private void InitPanel()
    {
        LoadTexture();
        m_boxNum = (uint)BackpackInfoManager.Instance.GetItemCountInBag(m_boxId);
        m_keyNum = (uint)BackpackInfoManager.Instance.GetItemCountInBag(m_keyId);
        m_sex = PelnoTra.LPersistentData.props.GetBaseProp<int>(RolebaseAttribute.Sex);
        m_info = BackpackInfoManager.Instance.GetGoodsByID(ContainerType.Item_Location_Bag, m_boxId);
        m_bindDiamond.text = m_boxNum.ToString();
        m_TxtKeyNum.text = m_keyNum.ToString();

        // Each config row holds a fashion pair for sex 0 in columns 0 and 1, a pair for the other
        // sex in columns 2 and 3, and shared fashion IDs from column 4 onward.
        int[][] model = Cfgglobalsetup.GetIntArray_2d("starmoonbox_model");

        // Open can reuse a hidden panel, so skins from an earlier InitPanel are destroyed before
        // the list is rebuilt in slot order.
        for (int k = 0; k < m_allPlayerSkin.Count; k++)
        {
            if (m_allPlayerSkin[k] != null)
            {
                m_allPlayerSkin[k].Destroy();
            }
        }
        m_allPlayerSkin.Clear();

        List<ushort> fashionName = null;

        Cfgfashion fashion = null;
        // Example: with m_sex 1 the start column is 2, so a row contributes columns 2 and 3, then
        // columns 4 to its end, and the tip shows the name of the fashion in column 2.
        int startMalePos = m_sex == 0 ? 0 : 2;
        for (int i = 0; i < 4 && i < model.Length; i++)
        {
            fashionName = new List<ushort>();
            fashionName.Add((ushort)model[i][startMalePos]);
            fashionName.Add((ushort)model[i][startMalePos + 1]);
            for (int j = 4; j < model[i].Length; j++)
            {
                fashionName.Add((ushort)model[i][j]);
            }

            fashion = Cfgfashion.Get(model[i][startMalePos]);
            if (fashion != null)
            {
                // If the fashion config is missing, the slot's tip keeps its previous text.
                m_allTips[i].text = fashion.name;
            }

            DisplayFashionModel(fashionName, m_allPlayerSkin, m_allWhirl[i], m_allModel[i]);
        }
    }

    /// <summary>
    /// Deducts the last requested m_openNum from both counts without re-reading the bag, so it
    /// assumes that many boxes and keys were used.
    /// </summary>
    public void updateBoxNum()
    {
        m_boxNum -= m_openNum;
        m_keyNum -= m_openNum;
        m_bindDiamond.text = m_boxNum.ToString();
        m_TxtKeyNum.text = m_keyNum.ToString();
    }

    /// <summary>
    /// Advances every loaded preview each frame; null slots are skipped.
    /// </summary>
    void Update()
    {
        for (int i = 0; i < m_allPlayerSkin.Count; i++)
        {
            if (m_allPlayerSkin[i] != null)
            {
                m_allPlayerSkin[i].Update();
            }
        }
    }

    //获取角色
    private void DisplayFashionModel(List<ushort> FashionID, List<PlayerSkinUI> playerSkinList, GameObject m_drag, GameObject parent)
    {
        // Builds the preview from the local player's race, sex, career and head, with one
        // white-quality equipment taken from the first equipment property, plus the given fashion
        // IDs; a loaded model loops its idle animation under parent, with m_drag as its drag area.
        PelnoTra.RolePropertyComponent m_model = PelnoTra.LPersistentData.props;

        int equipID = m_model.GetBaseProp<int>(RolebaseAttribute.__EquipmentIDBegin);
        var m_equip = new visibleEquip();
        m_equip.m_equipID = (uint)equipID;
        m_equip.m_quality = (int)QualityType.White;

        var playerSkin = new PlayerSkinUI(m_model.GetBaseProp<int>(RolebaseAttribute.Race), m_model.GetBaseProp<int>(RolebaseAttribute.Sex), m_model.GetBaseProp<int>(RolebaseAttribute.Career), m_model.GetBaseProp<int>(RolebaseAttribute.BaseHeadID), new List<visibleEquip> { m_equip }, FashionID, null, 0, UniScene.LayerUtils.UIRole, "");

        if (playerSkin != null)
        {
            // A skin whose root failed to load is stored as null, so list indices stay equal to
            // slot indices.
            if (playerSkin.skin.root != null)
            {
                playerSkin.Play("idle", WrapMode.Loop);
                playerSkin.SetModelParent(parent, m_drag, new Vector3(10f, 180f, 0f), 330);
                playerSkinList.Add(playerSkin);
            }
            else
            {
                playerSkinList.Add(null);
            }
        }
    }

    private void OnDrag_whirl(GameObject go, Vector2 m)
    {
        // Maps the dragged whirl to its slot index and rotates the skin at that index; the count
        // check covers slots for which no skin was added.
        for (int i = 0; i < m_allWhirl.Length; i++)
        {
            if (m_allWhirl[i] == go)
            {
                if (i < m_allPlayerSkin.Count)
                {
                    if (m_allPlayerSkin[i] != null)
                    {
                        m_allPlayerSkin[i].OnDrag_Role(null, m);
                    }
                }
            }
        }
    }

    private void btnClickOpenOnceHandler(GameObject go)
    {
        // Shared gate with btnOpenTensHandler: a click before m_clickInitTime is ignored, and a
        // missing box or key shows a prompt and returns without starting the cooldown.
        if (m_clickInitTime > Time.time)
        {
            return;
        }
        if (m_boxNum <= 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.starmoon_lackbox), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        if (m_keyNum <= 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.starmoon_lackkey), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        m_openNum = 1;
        if (m_boxNum > 0 && m_keyNum > 0 && m_openNum > 0)
        {
            ButtonInformation sureButton = new ButtonInformation();
            sureButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            // The request carries the bag box's unique ID and reads m_openNum when confirm is
            // pressed, not when the dialog opens.
            sureButton.buttonFunc = delegate()
            {
                U2GS_UseStarMoonBox msg = new U2GS_UseStarMoonBox();
                msg.m_itemUID = m_info.m_uid;
                msg.m_useNum = (ushort)m_openNum;
                Network.Networker.Instance.SendMessage(msg);
            };
            ButtonInformation cancelButton = new ButtonInformation();
            cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            cancelButton.buttonFunc = null;
            string msgString = string.Format(TextManager.GetText_S(TextDef.starmoon_text_openone));
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgString, sureButton, cancelButton, 20, MsgPriority.Low, true, true);
        }
        // Reached only after the count checks pass, so the cooldown follows each confirm dialog.
        m_clickInitTime = Time.time + m_clickWaitTime;
    }

    private void btnOpenTensHandler(GameObject go)
    {
        if (m_clickInitTime > Time.time)
        {
            return;
        }
        if (m_boxNum <= 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.starmoon_lackbox), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        if (m_keyNum <= 0)
        {
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemPrompt, TextManager.GetText_S(TextDef.starmoon_lackkey), null, null, 0, MsgPriority.Low, true, true);
            return;
        }
        // The request count is the smaller of the box and key counts, capped at 10: box 15 and key
        // 7 give 7, box 3 and key 20 give 3, and equal counts of 12 take the else branch and give
        // 10.
        if (m_boxNum > m_keyNum)
        {
            m_openNum = m_keyNum > 10 ? 10 : m_keyNum;
        }
        else
        {
            m_openNum = m_boxNum > 10 ? 10 : m_boxNum;
        }
        if (m_openNum > 0)
        {
            ButtonInformation sureButton = new ButtonInformation();
            sureButton.buttonName = Singleton<TextManager>.Instance.GetTextConfirm();
            sureButton.buttonFunc = delegate()
            {
                U2GS_UseStarMoonBox msg = new U2GS_UseStarMoonBox();
                msg.m_itemUID = m_info.m_uid;
                msg.m_useNum = (ushort)m_openNum;
                Network.Networker.Instance.SendMessage(msg);
            };
            ButtonInformation cancelButton = new ButtonInformation();
            cancelButton.buttonName = Singleton<TextManager>.Instance.GetTextCancel();
            cancelButton.buttonFunc = null;
            // The format string receives the count twice.
            string msgString = string.Format(TextManager.GetText_S(TextDef.starmoon_text_openten), m_openNum, m_openNum);
            Singleton<SinglePanelMgr>.Instance.MessagePanel(MsgType.SystemMsg, msgString, sureButton, cancelButton, 20, MsgPriority.Low, true, true);
        }
        m_clickInitTime = Time.time + m_clickWaitTime;
    }

    private void btnShowRewardHandler(GameObject go)
    {
        SecretboxShowRewardPanel.Open();
    }

    private void btnClickAddBoxHandler(GameObject go)
    {
        ItemJumpPanel.ItemJump_0(m_boxId, UIPanelName.SecretboxPanel);
    }

    private void btnClickAddKetHandler(GameObject go)
    {
        ItemJumpPanel.ItemJump_0(m_keyId, UIPanelName.SecretboxPanel);
    }

    private void LoadTexture()
    {
        string texturePath = "Textures/UI/BaseFrame_StarMoon_Bg";
        // Loads asynchronously, so the callback may run after the panel is gone.
        TextureLoader.AsyncLoadTexture(texturePath, delegate(UnityEngine.Object retObject)
        {
            Texture2D texture2d = retObject as UnityEngine.Texture2D;
            // Unity's overloaded equality makes a destroyed panel compare equal to null; in that
            // case the texture is unloaded instead of being attached and handed to
            // AddDynaUsedTextures.
            if (this != null)
            {
                UITexture background = NGUITools.FindChildComponent<UITexture>(rootTransform, "center/bgTexture");
                if (background != null && texture2d != null)
                {
                    background.mainTexture = texture2d;
                }
                AddDynaUsedTextures(texture2d);
            }
            else
            {
                TextureLoader.UnloadTexture(ref texture2d);
            }
        });
    }

    protected override void OnPreDestroy()
    {
        if (UIManager.Instance != null)
        {
            UIManager.Instance.CloseCamera(CameraType.StarMoonRoleCameraType);
        }
        // Destroys each loaded preview and nulls its slot, so a later pass over the list skips it.
        for (int i = 0; i < m_allPlayerSkin.Count; i++)
        {
            if (m_allPlayerSkin[i] != null)
            {
                m_allPlayerSkin[i].Destroy();
                m_allPlayerSkin[i] = null;
            }
        }
    }
}
