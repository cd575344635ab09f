/*
 * Popup that lets the player choose among the 2D, 3D and 3D+ camera views and stores the choice in
 * PlayerPrefs. On load it reads the saved view, starts three preview texture loads and wires the
 * view buttons, which only record the choice. OnClickSure saves the choice, writes default
 * sensitivity and distance values for the 3D modes from the camera config, and asks the camera
 * control to reset its view settings. A TweenScale drives both the opening pop and the closing
 * shrink, and Close runs the callback passed to Open.
 */
using System;
using UnityEngine ;

using PelnoTra;

public class SetViewPanel : UIScene
{
    /// <summary>
    /// Open returns null while this count is above zero, and each successful Open increments it.
    /// </summary>
    public static uint OpenCount = 0;

    /// <summary>
    /// Overwritten in OnUIResLoaded from the saved ViewType, which defaults to VIEW_3D_PLUS.
    /// </summary>
    ViewType m_CurrentView = ViewType.VIEW_3D;

    Transform offect;
    Transform m_ViewGrid;

    GameObject m_SureBtn;

    Transform m_View2D;
    UITexture m_View2DTex;

    Transform m_View3D;
    UITexture m_View3DTex;

    Transform m_View3DX;
    UITexture m_View3DXTex;
    TweenScale m_TweenScale;
    /// <summary>
    /// Tells the forward-finish handler whether the second, settling stage of the opening tween has
    /// already run.
    /// </summary>
    bool isplayed = false;

    /// <summary>
    /// Static so Open can store it before a panel instance exists; Close runs it and then clears
    /// it.
    /// </summary>
    static Action m_CloseAction;



    /// <summary>
    /// Reactivates a cached instance or opens a new one. The given action replaces any earlier
    /// stored one, including with null.
    /// </summary>
    public static SetViewPanel Open(Action action = null)
    {
        if (OpenCount > 0) return null;

        m_CloseAction = action;
        
        var panel = UIManager.Instance.FindUISceneByType<SetViewPanel>(true);
        if (panel != null)
        {
            panel._rootGameObject.SetActive(true);
        }
        else
        {
            panel = UIManager.Instance.OpenScene<SetViewPanel>("UI/Panel/SetViewPanel/SetViewPanel", true);
        }

        OpenCount++;
        return panel;
    }

    /// <summary>
    /// Closes through UIManager, then runs the callback. The callback runs even when no panel
    /// instance is found.
    /// </summary>
    void Close()
    {
        var panel = UIManager.Instance.FindUISceneByType<SetViewPanel>();
        if (panel != null)
            UIManager.Instance.CloseScene(panel);
        if (m_CloseAction != null)
        {
            m_CloseAction();
        }
        m_CloseAction = null;
    }

    public override UISceneType sceneType
    {
        get{
            return UISceneType.Type_PopupWindow;
        }
    }

    protected override void OnUIResLoaded()
    {
        // The stored int is cast straight to ViewType.
        m_CurrentView = (ViewType)PlayerPrefs.GetInt("ViewType", (int)ViewType.VIEW_3D_PLUS);

        offect = _rootTransform.FindChild("Anchor/Offect");
        m_TweenScale = offect.GetComponent<TweenScale>();

        m_ViewGrid = offect.FindChild("ViewGrid");

        m_SureBtn = offect.FindChild("SureBtn").gameObject;

        m_View2D = m_ViewGrid.Find("View_0");
        m_View2DTex = m_View2D.FindChild("Texture").GetComponent<UITexture>();

        m_View3D = m_ViewGrid.Find("View_1");
        m_View3DTex = m_View3D.FindChild("Texture").GetComponent<UITexture>();

        m_View3DX = m_ViewGrid.Find("View_2");
        m_View3DXTex = m_View3DX.FindChild("Texture").GetComponent<UITexture>();

        // The loads finish later; LoadTexture checks the panel again when each one completes.
        LoadTexture(m_View2DTex, "Textures/UI/Base_Bg_72");
        LoadTexture(m_View3DTex, "Textures/UI/Base_Bg_73");
        LoadTexture(m_View3DXTex, "Textures/UI/Base_Bg_74");

        InitEvent();

    }

    void InitEvent()
    {
        UIEventListener.Get(m_View2D.gameObject).parameter = ViewType.VIEW_2D;
        UIEventListener.Get(m_View2D.gameObject).onClick += OnClickView;
        UIEventListener.Get(m_View3D.gameObject).parameter = ViewType.VIEW_3D;
        UIEventListener.Get(m_View3D.gameObject).onClick += OnClickView;
        UIEventListener.Get(m_View3DX.gameObject).parameter = ViewType.VIEW_3D_PLUS;
        UIEventListener.Get(m_View3DX.gameObject).onClick += OnClickView;
        // Marks the saved mode's toggle to start active; a stored value outside the three cases
        // leaves none marked.
        switch (m_CurrentView)
        { 
            case ViewType.VIEW_2D:
                m_View2D.GetComponent<UIToggle>().startsActive = true;
                break;
            case ViewType.VIEW_3D:
                m_View3D.GetComponent<UIToggle>().startsActive = true;
                break;
            case ViewType.VIEW_3D_PLUS:
                m_View3DX.GetComponent<UIToggle>().startsActive = true;
                break;
        }
        UIEventListener.Get(m_SureBtn).onClick += OnClickSure;
        // onFinished is cleared first, so the two handlers below are the only ones attached.
        m_TweenScale.onFinished.Clear();
        EventDelegate.Add(m_TweenScale.onFinished, delegate()
        {
            if (m_TweenScale.direction == AnimationOrTween.Direction.Reverse)
            {
                Close();
            }
        });
        // Opening runs in two stages. The first forward finish chains a 0.13 s tween from the
        // first stage's end scale to full size and sets isplayed. Later forward finishes only
        // preset a 0.8 to 1 scale over 0.15 s.
        EventDelegate.Add(m_TweenScale.onFinished, delegate()
        {
            if (m_TweenScale.direction == AnimationOrTween.Direction.Forward && isplayed)
            {
                m_TweenScale.from = new Vector3(0.8f, 0.8f, 0.8f);
                m_TweenScale.to = Vector3.one;
                m_TweenScale.duration = 0.15f;
            }
            if(m_TweenScale.direction == AnimationOrTween.Direction.Forward && !isplayed)
            {
                m_TweenScale.from = m_TweenScale.to;
                m_TweenScale.to = Vector3.one;
                m_TweenScale.duration = 0.13f;
                m_TweenScale.ResetToBeginning();
                m_TweenScale.PlayForward();
                isplayed = true;
            }
        });
        m_TweenScale.PlayForward();
    }

    void OnClickView(GameObject go)
    {
        // Only records the choice; nothing is saved until the confirm button is pressed.
        m_CurrentView = (ViewType)UIEventListener.Get(go).parameter;
    }

    void OnClickSure(GameObject go)
    {
        PlayerPrefs.SetInt("ViewType", (int)m_CurrentView);

        // Each 3D mode stores the midpoint of entries 1 and 2 of its config lists, since Lerp at
        // 0.5 averages them: entries 2 and 4 give 3. 3D+ also stores the camera distance and sets
        // VerticalView to 1. 2D writes nothing beyond ViewType.
        switch (m_CurrentView)
        { 
            case ViewType.VIEW_3D:
                var viewcfg = Database.Cfgcamera_setting.Get((int)m_CurrentView);
                var list = viewcfg.operation_sensitivity;
                float value = Mathf.Lerp(list[2], list[1], 0.5f);
                PlayerPrefs.SetFloat("3DTransSensitivity", value);
                list = viewcfg.lens_following_sensitivity;
                value = Mathf.Lerp(list[2], list[1], 0.5f);
                PlayerPrefs.SetFloat("3DFollowSensitivity", value);
                break;
            case ViewType.VIEW_3D_PLUS:
                viewcfg = Database.Cfgcamera_setting.Get((int)m_CurrentView);
                list = viewcfg.operation_sensitivity;
                value = Mathf.Lerp(list[2], list[1], 0.5f);
                PlayerPrefs.SetFloat("3D+TransSensitivity", value);
                list = viewcfg.lens_following_sensitivity;
                value = Mathf.Lerp(list[2], list[1], 0.5f);
                PlayerPrefs.SetFloat("3D+FollowSensitivity", value);
                list = viewcfg.distance;
                value = Mathf.Lerp(list[2], list[1], 0.5f);
                PlayerPrefs.SetFloat("3D+CameraDistance", value);
                PlayerPrefs.SetInt("VerticalView", 1);
                break;
            case ViewType.VIEW_2D:
                break;
        }

        // The camera control, when present, is asked to reset its view settings after the values
        // above are written.
        CameraControl control = PelnoTra.Scene.GetCameraControl();
        if (control != null)
        {
            control.ResetViewSetting(true);
        }

        // Closing reuses the tween: onFinished is replaced by a single handler, and the panel
        // shrinks from full size to half over 0.15 s, then closes when that forward play ends.
        m_TweenScale.from = Vector3.one;
        m_TweenScale.to = new Vector3(0.5f, 0.5f, 0.5f);
        m_TweenScale.duration = 0.15f;
        m_TweenScale.onFinished.Clear();
        EventDelegate.Add(m_TweenScale.onFinished, delegate()
        {
            if (m_TweenScale.direction == AnimationOrTween.Direction.Forward)
            {
                this.Close();
            }
        });
        m_TweenScale.PlayForward();
    }

    private void LoadTexture(UITexture tex, string path)
    {
        // When a load completes and the panel is still non-null, the texture is assigned and
        // registered through AddDynaUsedTextures; otherwise the texture is unloaded instead.
        TextureLoader.AsyncLoadTexture(path, (UnityEngine.Object retObject) =>
        {
            Texture2D _tex = retObject as Texture2D;
            if (this != null)
            {
                UITexture _Utex = tex;
                if (_Utex != null && _tex != null)
                {
                    _Utex.mainTexture = _tex;
                }
                AddDynaUsedTextures(_tex);
            }
            else
            {
                TextureLoader.UnloadTexture(ref _tex);  
            }
        });
    }

}
