/*
 * Drives the on-screen controls for using home furniture: a use button for the furniture the
 * player clicked, an end button while the local player uses one, an invite button, and a progress
 * bar for the double state. It reacts to two FurnitureDataManager events, subscribed in OnStart
 * and removed in OnPreDestroy. FurnitureOnClick picks the candidate furniture and
 * GetSelfInteractionResult reports starts and stops. m_curInteractionFurn is the clicked
 * candidate, and m_curEndFurn is the furniture that the end button and progress bar track. While
 * the double state runs, OnUpdate advances the bar every five seconds.
 */
using UnityEngine;
using Furniture;
using Common;
using Network;

public class FurnitureInteractionPanel : UIScene
{
    private FurnitureDataManager m_dataManager = FurnitureDataManager.Instance;

    private Transform m_generalBtn;    
    private Transform m_endBtn;    
    private Transform m_inviteBtn;
    private Transform m_effectPoint;

    private UIProgressBar m_progressBar;
    private UILabel m_progressInfo;
    private FurnitureInteraction m_curInteractionFurn;
    private FurnitureBase m_curEndFurn;
    /// <summary>
    /// A panel that already exists is shown again through its root object rather than opened a
    /// second time.
    /// </summary>
    public static FurnitureInteractionPanel Open()
    {
        FurnitureInteractionPanel panel = UIManager.Instance.FindUISceneByType<FurnitureInteractionPanel>(false);
        if (panel == null)
        {
            panel = UIManager.Instance.OpenScene<FurnitureInteractionPanel>("UI/Panel/Home/FurnitureInteractionPanel",false,true);
        }
        else 
        {
            panel.rootGameObject.SetActive(true);
        }
        return panel;
    }
    /// <summary>
    /// Closes the panel only if one exists; with none open it does nothing.
    /// </summary>
    public static void Close()
    {
        FurnitureInteractionPanel panel = UIManager.Instance.FindUISceneByType<FurnitureInteractionPanel>(false);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    public override UISceneType sceneType
    {
        get
        {
            return UISceneType.CommonScene;
        }
    }

    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();
        m_generalBtn = _rootTransform.FindChild("Anchor/GeneralBtn");
        m_endBtn = _rootTransform.FindChild("Anchor/EndBtn");
        m_inviteBtn = _rootTransform.FindChild("Anchor/InviteBtn");
        m_progressBar = _rootTransform.FindChild("Anchor/Bar").GetComponent<UIProgressBar>();
        m_progressInfo = _rootTransform.FindChild("Anchor/Bar/Label").GetComponent<UILabel>();
        m_effectPoint = _rootTransform.FindChild("Anchor/Bar/Icon");

        // Preloads the same effect path that PlayEffect loads on each progress update.
        Singleton<UniScene.VFXManager>.Instance.PreloadPrefab("ui/vfx_25_222");
    }
    protected override void OnStart()
    {
        base.OnStart();
        // Handlers are attached here and must be removed in OnPreDestroy with the same delegates,
        // or the singleton data manager keeps calling a destroyed panel.
        m_dataManager.FurnitureOnClick += SceneFurnitureOnClick;
        m_dataManager.GetSelfInteractionResult += OnInteractionResult;
        UIEventListener.Get(m_generalBtn.gameObject).onClick += OnClick_General;        
        UIEventListener.Get(m_endBtn.gameObject).onClick += OnClick_End;        
        UIEventListener.Get(m_inviteBtn.gameObject).onClick += OnClick_Invite;
    }

    /// <summary>
    /// m_startDouble, m_timer and m_fakeTime form the progress clock; m_fakeTime starts from the
    /// daily counter and grows by 5 on each tick.
    /// </summary>
    bool m_startDouble=false;
    float m_timer=0;
    int m_fakeTime = 0;

    VFXffect m_effect;
    bool m_isFull;
    public override void OnUpdate()
    {
        base.OnUpdate();
        if (m_startDouble)
        {
            m_timer += Time.deltaTime;
            // The timer resets to 0 instead of subtracting 5, so any overshoot past 5 seconds
            // within one frame is dropped.
            if (m_timer >= 5)
            {
                m_timer = 0;
                UpdateProgressBar();
            }
        }
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        m_dataManager.FurnitureOnClick -= SceneFurnitureOnClick;
        m_dataManager.GetSelfInteractionResult -= OnInteractionResult;
        UIEventListener.Get(m_generalBtn.gameObject).onClick -= OnClick_General;
        UIEventListener.Get(m_endBtn.gameObject).onClick -= OnClick_End;
        UIEventListener.Get(m_inviteBtn.gameObject).onClick -= OnClick_Invite;
    }

    /// <summary>
    /// Hides all three buttons and the bar and forgets both tracked pieces of furniture; the clock
    /// is left as it is.
    /// </summary>
    public void ResetPanel()
    {
        m_generalBtn.gameObject.SetActive(false);
        m_endBtn.gameObject.SetActive(false);
        m_inviteBtn.gameObject.SetActive(false);
        m_progressBar.gameObject.SetActive(false);
        m_curInteractionFurn = null;
        m_curEndFurn = null;
    }

    void UpdateProgressBar(bool isInit=false)
    {
        // Nothing is shown until a use has started through the general button or a start result.
        if(m_curEndFurn==null)
        {
            return;
        }
        Database.Cfghome_sleep cfgSleep = Database.Cfghome_sleep.Get(m_curEndFurn.m_id);
        if (cfgSleep != null)
        {
            // On init the value is reloaded from the daily sleep counter; later calls add 5 to
            // match the five-second tick in OnUpdate.
            m_fakeTime = isInit ? Singleton<Daily.DailyManager>.Instance.GetDailyCounter(Daily.TDailyCounter.DailyType_HomeSleep_AllTime) : m_fakeTime + 5;
            // Example: maxmin 60 and rate 2 give maxNum 120; with m_fakeTime 30, currNum is 60,
            // the bar reads 0.5 and the label formats 60 and 120.
            int maxNum = cfgSleep.maxmin * cfgSleep.rate;
            int currNum = m_fakeTime * cfgSleep.rate;
            float value = ((float)currNum) / maxNum;
            if (currNum < maxNum)
            {
                m_progressBar.value = value;
                m_progressInfo.text = string.Format(Locale.TextManager.GetText_S(Locale.TextDef.sleep_closenessget), currNum, maxNum);
            }
            else
            {
                // Once currNum reaches maxNum, the bar is pinned at 1, the max text replaces the
                // counts and the clock stops; a maxNum of 0 also lands here, since 0 < 0 is false.
                m_progressBar.value = 1;
                m_progressInfo.text = Locale.TextManager.GetText_S(Locale.TextDef.sleep_getmax);
                m_startDouble = false;
            }

            PlayEffect();
        }
    }

    private void PlayEffect()
    {
        // Loads the effect asynchronously; the callback parents it under the bar's icon on the
        // UITop layer and keeps the latest instance in m_effect.
        Singleton<UniScene.VFXManager>.Instance.LoadVFX<VFXffect>("ui/vfx_25_222", true, (vfx, go) =>
        {
            if (vfx != null)
            {
                UnityUtils.SetLayerRecursively(vfx.transform, UniScene.LayerUtils.UITop, true);
                vfx.transform.parent = m_effectPoint;
                vfx.transform.localPosition = Vector3.zero;
                vfx.SetScaleSize(120);
                vfx.Play(true, true, true);
                m_effect = vfx;
            }
        });
    }

    /// <summary>
    /// Also called with no argument after the local player leaves furniture; that call takes the
    /// first branch and hides the use button.
    /// </summary>
    public void SceneFurnitureOnClick(FurnitureBase furniture = null)
    {
        m_curInteractionFurn = null;
        // Empty clicks, non-interactive furniture and plants hide the use button; furniture that
        // passes this check but isn't a FurnitureInteraction leaves the button as it was.
        if (furniture == null || !furniture.IsInteractive || furniture.IsPlant)
        {
            m_generalBtn.gameObject.SetActive(false);
            return;
        }
        FurnitureInteraction furn = furniture as FurnitureInteraction;
        if (furn != null)
        {            
            // Furniture with no free seat hides the use button and returns early.
            if(furn.NullSeatCount<1)
            {
                m_generalBtn.gameObject.SetActive(false);
                return;
            }
            m_curInteractionFurn = furn;            

            // In player state 33 the furniture is still recorded as the candidate, but the button
            // is left unchanged.
            if(PelnoTra.LPersistentData.localPlayer.fsm.GetCurrentState().GetId() == 33u)
            {
                return;
            }
            m_generalBtn.gameObject.SetActive(false);
            // Only single and multiplayer interaction types show the use button; any other type
            // keeps it hidden.
            switch (m_curInteractionFurn.m_functionType)
            {
                case FurnitureFunctionType.SingleInteraction:
                case FurnitureFunctionType.MultiplayerInteraction:
                    m_generalBtn.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
        }
    }

    void OnClick_General(GameObject go)
    {
        FurnitureInteraction furn = m_curInteractionFurn;
        int seatId = 0;
        // CanInteraction must pass before the request is sent. The furniture is recorded as
        // m_curEndFurn before the server answers, so the progress bar can follow it once a double
        // result arrives.
        if(furn != null && furn.CanInteraction(out seatId))
        {
            m_curEndFurn = m_curInteractionFurn;
            Singleton<FurnitureDataManager>.Instance.ReqUseFurniture(furn.m_uid, true);
        }
    }

    void OnClick_End(GameObject go)
    {
        FurnitureInteraction furn = m_curEndFurn as FurnitureInteraction;

        int seatId = -1;
        // The end request is sent only if the local player's id is found on the tracked furniture.
        if (furn != null && furn.CheckPlayerOnFurniture(PelnoTra.LPersistentData.localPlayer.props.id,out seatId))
        {
            Singleton<FurnitureDataManager>.Instance.ReqUseFurniture(furn.m_uid,false);
        }
    }

    void OnClick_Invite(GameObject go)
    {
        // The invite target is the furniture that OnInteractionResult stored on the button, not
        // the current selection.
        FurnitureInteraction furn = UIEventListener.Get(m_inviteBtn.gameObject).parameter as FurnitureInteraction;
        if(furn != null)
        {
            NewTeamRecommendPanel.Open(furn.m_uid);
        }
    }

    void OnInteractionResult(FurnitureInteraction furniture,bool isStart,bool isLocalPlayer,bool isDouble)
    {
        if(isLocalPlayer && isStart)
        {
            // A local start applies when it matches the selected furniture or nothing is selected:
            // the use button is swapped for the end button and the furniture becomes the tracked
            // one.
            if(m_curInteractionFurn == furniture || m_curInteractionFurn == null)
            {
                m_generalBtn.gameObject.SetActive(false);
                m_endBtn.gameObject.SetActive(true);
                m_curEndFurn = furniture;
            }
        }
        else if (isLocalPlayer && !isStart && m_curEndFurn==furniture)
        {
            // A local stop only matters for the tracked furniture: the end button hides, the
            // choose effect is cleared and the no-argument click resets the use button.
            m_endBtn.gameObject.SetActive(false);
            FurnitureManager.Instance.ClearChooseEffect();
            SceneFurnitureOnClick();
        }

        // The invite button follows whichever furniture the latest result was for, whether that
        // result was a start or a stop.
        if (furniture.CanInviteOthers)
        {
            UIEventListener.Get(m_inviteBtn.gameObject).parameter = furniture;
            m_inviteBtn.gameObject.SetActive(true);
        }
        else
        {
            m_inviteBtn.gameObject.SetActive(false);
        }

        // Entering the double state restarts the clock from the daily counter, shows the bar,
        // plays the slot effect and closes the team recommendation panel that invite opens.
        if (furniture.IsLocalPlayerIn && isDouble)
        {
            m_startDouble = true;
            m_timer = 0;
            UpdateProgressBar(true);

            m_progressBar.gameObject.SetActive(true);
            furniture.PlayEffectOnSlot("other/vfx_26_150");
            NewTeamRecommendPanel teamPanel = UIManager.Instance.FindUISceneByType<NewTeamRecommendPanel>(false);
            if (teamPanel != null)
            {
                NewTeamRecommendPanel.Close();
            }
        }
        else if(m_curEndFurn == furniture || furniture.IsLocalPlayerIn)
        {
            // Leaving the double state on the tracked furniture, or on furniture the local player
            // is in, stops the clock, hides the bar and clears the furniture's effect.
            if(!isDouble)
            {
                m_startDouble = false;
                m_timer = 0;

                m_progressBar.gameObject.SetActive(false);
                furniture.ClearEffect();
            }
        }
    }
}
