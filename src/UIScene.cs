using System.Collections.Generic;
using Common;
using UnityEngine;

/// <summary>
/// Base of every UI screen. UIManager.OpenScene loads the screen's view (prefab), adds the scene
/// component to the view's root object (rootTransform, the same as transform) and then calls
/// OnUIResLoaded. Update forwards to OnUpdate once the view is loaded. CloseScene calls
/// OnPreDestroy, unloads the textures listed in m_dynaUsedTextures and destroys the holder.
/// The screen starts (OnStart) before the parts of its view (their toggles' first onChange), as
/// the screen's component is made before its view is loaded.
/// </summary>
[DefaultExecutionOrder(-1)]
public partial class UIScene : MonoBehaviour
{
    /// <summary>
    /// Bundles of the shared atlases/fonts and of the UI skins, loaded at login when UI assets come
    /// from bundles; null when the UI loads from Resources.
    /// </summary>
    public static AssetBundle atlasAndFontBundle = null;
    public static AssetBundle uiSkin = null;

    /// <summary>
    /// Root of the loaded view (the same object as this scene's); null until loaded.
    /// </summary>
    public Transform _rootTransform;
    public GameObject _rootGameObject;

    /// <summary>
    /// Textures loaded at run time for this screen; they are unloaded when it closes. Screens
    /// read them back as Texture2D; other kinds given to AddDynaUsedTextures go to
    /// m_otherDynaUsedTextures.
    /// </summary>
    protected List<Texture2D> m_dynaUsedTextures = new List<Texture2D>();
    private List<Texture> m_otherDynaUsedTextures = new List<Texture>();

    private string m_resPath;
    private bool m_hasLoaded;
    private bool m_hasClosed;
    private bool m_hasHide;
    private bool m_isMonopolize;
    private bool m_isOverlay;
    private bool m_started;

    public Transform rootTransform
    {
        get { return _rootTransform; }
    }

    public GameObject rootGameObject
    {
        get { return _rootGameObject; }
    }

    /// <summary>
    /// Resource path the view was loaded from.
    /// </summary>
    public string resPath
    {
        get { return m_resPath; }
    }

    public bool hasLoaded
    {
        get { return m_hasLoaded; }
    }

    public bool hasClosed
    {
        get { return m_hasClosed; }
    }

    /// <summary>
    /// True while UIManager.HideAllExclude keeps this screen hidden.
    /// </summary>
    public bool hasHide
    {
        get { return m_hasHide; }
    }

    /// <summary>
    /// A monopolizing screen shows the UI mask behind itself.
    /// </summary>
    public bool isMonopolize
    {
        get { return m_isMonopolize; }
    }

    public bool isOverlay
    {
        get { return m_isOverlay; }
    }

    public virtual UISceneType sceneType
    {
        get { return UISceneType.Normal; }
    }

    /// <summary>
    /// The screen's type name, as used by UIPanelName and the exclusion table.
    /// </summary>
    public string sceneName
    {
        get { return GetType().Name; }
    }

    internal void SetOpenFlags(string path, bool monopolize, bool overlay)
    {
        m_resPath = path;
        m_isMonopolize = monopolize;
        m_isOverlay = overlay;
    }

    internal void SetHide(bool hide)
    {
        m_hasHide = hide;
    }

    /// <summary>
    /// True while UIManager keeps the screen hidden under a newer full-screen screen.
    /// </summary>
    internal bool coveredByMaximize;

    /// <summary>
    /// Called by UIManager once the view is instantiated and carries this component: marks it
    /// loaded and runs OnUIResLoaded.
    /// </summary>
    internal void AttachView(Transform view)
    {
        if (m_hasClosed || view == null)
        {
            return;
        }
        _rootTransform = view;
        _rootGameObject = view.gameObject;
        m_hasLoaded = true;
        OnUIResLoaded();
        if (m_started)
        {
            OnStart();
        }
    }

    internal void DoClose()
    {
        if (m_hasClosed)
        {
            return;
        }
        m_hasClosed = true;
        if (m_hasLoaded)
        {
            OnPreDestroy();
        }
        for (int i = 0; i < m_dynaUsedTextures.Count; i++)
        {
            if (m_dynaUsedTextures[i] != null)
            {
                TextureLoader.UnloadTexture(m_dynaUsedTextures[i]);
            }
        }
        m_dynaUsedTextures.Clear();
        for (int i = 0; i < m_otherDynaUsedTextures.Count; i++)
        {
            if (m_otherDynaUsedTextures[i] != null)
            {
                TextureLoader.UnloadTexture(m_otherDynaUsedTextures[i]);
            }
        }
        m_otherDynaUsedTextures.Clear();
    }

    void Start()
    {
        m_started = true;
        // A screen part added onto an open screen's view (RequireComponent on one of its
        // children) is not opened through UIManager: its view is the object it sits on.
        if (!m_hasLoaded && !m_hasClosed)
        {
            AttachView(transform);
            return;
        }
        if (m_hasLoaded && !m_hasClosed)
        {
            OnStart();
        }
    }

    void Update()
    {
        if (m_hasLoaded && !m_hasClosed)
        {
            OnUpdate();
        }
    }

    /// <summary>
    /// A screen destroyed without CloseScene (a screen part, destroyed with the screen it sits on)
    /// closes too: its OnPreDestroy drops what it hooked.
    /// </summary>
    void OnDestroy()
    {
        DoClose();
    }

    /// <summary>
    /// Finds a component on the child at path under the view root; null if the child is missing.
    /// </summary>
    public T GetChildComponent<T>(string path) where T : Component
    {
        if (_rootTransform == null)
        {
            return null;
        }
        Transform child = string.IsNullOrEmpty(path) ? _rootTransform : _rootTransform.Find(path);
        if (child == null)
        {
            return null;
        }
        return child.GetComponent<T>();
    }

    /// <summary>
    /// Turns the BoxColliders of the view on or off (the full-screen blocker of a panel).
    /// </summary>
    public void SetPanelBoxCollider(bool enable)
    {
        if (_rootTransform == null)
        {
            return;
        }
        BoxCollider[] colliders = _rootTransform.GetComponents<BoxCollider>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = enable;
        }
    }

    /// <summary>
    /// Closes this screen through UIManager.
    /// </summary>
    public void CloseSelf(bool playAnime = true)
    {
        UIManager.Instance.CloseScene(this, playAnime);
    }

    protected virtual void OnUIResLoaded()
    {
    }

    protected virtual void OnStart()
    {
    }

    public virtual void OnUpdate()
    {
    }

    protected virtual void OnPreDestroy()
    {
    }

    /// <summary>
    /// Called when UIManager puts a full-screen scene on top of its list (it becomes the shown one).
    /// </summary>
    public virtual void OnInsertToList()
    {
    }

    /// <summary>
    /// Called when the scene leaves the top of UIManager's full-screen list.
    /// </summary>
    public virtual void OnRemoveFormList()
    {
    }
}
