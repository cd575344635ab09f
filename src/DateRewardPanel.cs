/*
 * Shows the reward screen at the end of a date link game and counts down to leaving the copy map.
 * Open reuses or opens the scene, stores the end-of-game message and calls InitPanel. InitPanel
 * fills the name, picks a reward row for the player's level, rebuilds the reward icons from the
 * score and loads two frame textures. Update passes the frame time to LeaveTime every frame. When
 * the countdown runs out, or the out button is clicked, LeaveCopyMap closes the panel and sends
 * the leave message.
 */
using UnityEngine;
using System;
using Common;
using Database;
using PelnoTra;
using Network.Messages;
using Locale;

public class DateRewardPanel : UIScene
{
    UILabel m_txtTitle;
    UILabel m_txtName;
    UILabel m_outLabel;
    Transform m_tfRewards;

    /// <summary>
    /// End-of-game message; InitPanel reads the appointment id, the countdown length and the score
    /// from it.
    /// </summary>
    GS2U_DateLink_GameEnd_Sync m_msg;

    /// <summary>
    /// Countdown length in seconds; InitPanel replaces this default with the message's m_time.
    /// </summary>
    int leaveTime = 5;
    float curTime;
    
    public static DateRewardPanel Open(GS2U_DateLink_GameEnd_Sync msg)
    {
        // A panel that is already open is reactivated and refilled with the new message rather
        // than opened a second time.
        DateRewardPanel session = UIManager.Instance.FindUISceneByType<DateRewardPanel>();
        if (session == null)
        {
            session = UIManager.Instance.OpenScene<DateRewardPanel>("UI/Panel/DateUndergroundCity/DateRewardPanel");


        }
        else
        {
            session.gameObject.SetActive(true);
        }




        // The message must be stored before InitPanel runs, because InitPanel returns early when
        // it is null.
        session.m_msg = msg;
        session.InitPanel();



        return session;
    }

    protected override void OnUIResLoaded()
    {
        Transform panel = rootGameObject.transform.Find("Anchor/Offset");
        m_txtTitle = panel.Find("txtTitle").GetComponent<UILabel>();
        m_txtName = panel.Find("txtName").GetComponent<UILabel>();

        m_tfRewards = panel.Find("tfRewards");

        m_outLabel = panel.Find("outBtn/Label").GetComponent<UILabel>();

        UIEventListener.Get(panel.Find("outBtn").gameObject).onClick += OnClose;

        // The countdown starts when the UI resources load and starts again each time InitPanel
        // runs for a new message.
        curTime = Time.time;

    }

    void Update()
    {
        LeaveTime(Time.time);
    }

    void InitPanel()
    {
        Scene scene = WorldState.activeScene;
        // Nothing is filled without an active scene or a message, since the local player lookup
        // and the reward choice depend on both.
        if(scene == null || m_msg == null)
        {
            return;
        }
        Cfgappointment appointment = Cfgappointment.Get(m_msg.m_id);
        if(appointment != null)
        {
            m_txtName.text = appointment.name;
        }
        leaveTime = m_msg.m_time;
        curTime = Time.time;

        LocalPlayer player = scene.GetLocalPlayer();

        int level = player.GetProp_Level();


        Cfgappointment_reward[] rewards =  Cfgappointment_reward.GetAll();
        Cfgappointment_reward reward = null;

        // Among rows with id 1, the last one in table order whose level is at or below the
        // player's level wins; if none qualifies, no reward icons are added.
        for(int i =0; i<rewards.Length; i++)
        {
            if(rewards[i].id == 1)
            {
                if(level >= rewards[i].level)
                {
                    reward = rewards[i];
                }
                
            }
        }
        // Removing children from the last index down keeps the remaining indices valid however the
        // objects are destroyed.
        for (int c = m_tfRewards.childCount - 1; c >= 0; c--)
        {
            NGUITools.Destroy(m_tfRewards.GetChild(c).gameObject);
        }
        if (reward != null)
        {
            for(int i = 0; i < reward.reward.Length; i++)
            {
                
                
                // Each reward row is a score threshold and an item id. A score below row 1's
                // threshold shows only row 0's item and stops. Otherwise every row with a nonzero
                // threshold at or below the score adds its item. Example with rows [0,a], [100,b],
                // [200,c]: a score of 50 shows a; a score of 150 skips row 0, shows b and skips c.
                if(m_msg.m_score < reward.reward[1][0])
                {
                    showRewardItemList(m_tfRewards, reward.reward[0][1]);
                    break;
                }

                if(reward.reward[i][0] != 0 && m_msg.m_score >= reward.reward[i][0])
                {
                    showRewardItemList(m_tfRewards, reward.reward[i][1]);
                }
            }
            m_tfRewards.GetComponent<UIGrid>().repositionNow = true;
        }
        
        string texture = "Textures/UI/BaseFrame_Date";
        // The same frame texture is loaded for both the right-hand and the left-hand piece. It is
        // kept in m_dynaUsedTextures and shown only while the panel still exists, where this !=
        // null is Unity's destroyed-object check; otherwise it is unloaded at once.
        TextureLoader.AsyncLoadTexture(texture, (UnityEngine.Object retObject) =>
        {
            UnityEngine.Texture2D loadedTexture = retObject as UnityEngine.Texture2D;
            if (loadedTexture != null)
            {
                if (m_dynaUsedTextures != null && this != null && base.rootTransform != null)
                {
                    m_dynaUsedTextures.Add(loadedTexture);

                    Transform tran = base.rootTransform.Find("Anchor/Offset/Sprite/spBackground/TextureR");
                    if (tran != null)
                    {
                        UITexture textur = tran.GetComponent<UITexture>();
                        if (textur != null)
                        {
                            textur.mainTexture = loadedTexture;
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref loadedTexture);
                }
            }
        }
        );
        string textureBG = "Textures/UI/BaseFrame_Date";
        TextureLoader.AsyncLoadTexture(textureBG, (UnityEngine.Object retObject) =>
        {
            UnityEngine.Texture2D loadedTexture = retObject as UnityEngine.Texture2D;
            if (loadedTexture != null)
            {
                if (m_dynaUsedTextures != null && this != null && base.rootTransform != null)
                {
                    m_dynaUsedTextures.Add(loadedTexture);

                    Transform tran = base.rootTransform.Find("Anchor/Offset/Sprite/spBackground/TextureL");
                    if (tran != null)
                    {
                        UITexture textur = tran.GetComponent<UITexture>();
                        if (textur != null)
                        {
                            textur.mainTexture = loadedTexture;
                        }
                    }
                }
                else
                {
                    TextureLoader.UnloadTexture(ref loadedTexture);
                }
            }
        }
        );
    }

    void LeaveTime(float time)
    {
        // The cast truncates, so the panel leaves once less than one second remains. Example with
        // start 10.0 and length 5: at 12.3 the label shows 2, and at 14.2 t is 0, so LeaveCopyMap
        // runs.
        int t = (int)(curTime + leaveTime - time);

        if (t <= 0)
        {
            LeaveCopyMap(null);
            return;
        }
        m_outLabel.text = string.Format(TextManager.GetText_S(TextDef.common_leave), t.ToString());
    }

    private void showRewardItemList(Transform parent, int itemID)
    {
        Cfgitem item = null;
        GoodGrid node = null;
        // Only ids below 30000 are looked up in the item table; other ids, and ids with no item,
        // add nothing.
        bool isItemId = itemID < 30000;
        if (isItemId)
        {
            item = Cfgitem.GetFromDict(itemID);
        }
        if (isItemId && item != null)
        {
            node = GoodGrid.Create(item, 0);
        }
        if (item == null)
        {
            return;
        }

        node.transform.parent = parent;
        node.gameObject.name = itemID.ToString();
        node.transform.localScale = Vector3.one;

        // The icon gets depth 22 so it draws above the quality frame, the count and the
        // background, which are at 21.
        node.transform.Find("Icon").GetComponent<UISprite>().depth = 22;
        node.transform.Find("QualityBG").GetComponent<UISprite>().depth = 21;
        node.transform.Find("Bind").gameObject.SetActive(true);
        node.transform.Find("Num").GetComponent<UILabel>().depth = 21;
        Transform bg = node.transform.Find("BG");
        bg.GetComponent<UISprite>().depth = 21;
    }

    void OnClose(GameObject go)
    {
        LeaveCopyMap(go);
    }

    /// <summary>
    /// go is not used, and the timer passes null. The panel closes before the leave request is
    /// sent.
    /// </summary>
    void LeaveCopyMap(UnityEngine.GameObject go)
    {
        ClosePanel();
        U2GS_LeaveCopyMap msg = new U2GS_LeaveCopyMap();
        Network.Networker.Instance.SendMessage(msg);
    }

    public void ClosePanel()
    {
        UIManager.Instance.CloseScene(this);
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
    }
}
