using Common;
using UnityEngine;

/// <summary>
/// The dark full-screen blocker drawn behind monopolizing screens. It is shown while any open,
/// visible screen is monopolizing, unless forceHide is set.
/// </summary>
public static class UIMask
{
    /// <summary>
    /// While true the mask stays hidden whatever is open.
    /// </summary>
    public static bool forceHide = false;

    private static GameObject s_mask;
    private static UIScene s_owner;

    public static GameObject maskObject
    {
        get { return s_mask; }
    }

    /// <summary>
    /// The screen the mask currently sits behind, or null.
    /// </summary>
    public static UIScene owner
    {
        get { return s_owner; }
    }

    public static void Initialize()
    {
        if (s_mask != null)
        {
            return;
        }
        s_mask = new GameObject("UIMask");
        s_mask.transform.SetParent(UIManager.Instance.root.transform, false);
        s_mask.AddComponent<BoxCollider>();
        s_mask.SetActive(false);
    }

    /// <summary>
    /// Shows the mask behind scene, or hides it (and then re-evaluates the open screens).
    /// </summary>
    public static void Show(bool show, UIScene scene)
    {
        Initialize();
        if (show && !forceHide && scene != null && !scene.hasClosed)
        {
            s_owner = scene;
            s_mask.SetActive(true);
        }
        else if (show)
        {
            UpdateShow();
        }
        else
        {
            s_owner = null;
            s_mask.SetActive(false);
        }
    }

    /// <summary>
    /// Puts the mask behind the topmost visible monopolizing screen, or hides it if there is none.
    /// </summary>
    public static void UpdateShow()
    {
        Initialize();
        UIScene top = null;
        if (!forceHide)
        {
            var scenes = UIManager.Instance.scenes;
            for (int i = scenes.Count - 1; i >= 0; i--)
            {
                UIScene s = scenes[i];
                if (s != null && !s.hasClosed && s.isMonopolize && s.gameObject.activeSelf)
                {
                    top = s;
                    break;
                }
            }
        }
        s_owner = top;
        s_mask.SetActive(top != null);
    }
}
