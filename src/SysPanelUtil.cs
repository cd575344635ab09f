using System;
using UnityEngine;
using Common;

/// <summary>
/// Opening, finding and closing of the single-instance system screens: a screen opens from its
/// view path the first time, is shown again if it was hidden, and closes through UIManager.
/// </summary>
public static class SysPanelUtil
{
    public static T Open<T>(string path) where T : UIScene
    {
        T panel = UIManager.Instance.FindUISceneByType<T>(true);
        if (panel == null || panel.hasClosed)
        {
            panel = UIManager.Instance.OpenScene<T>(path);
        }
        else if (panel.rootGameObject != null)
        {
            panel.rootGameObject.SetActive(true);
        }
        return panel;
    }

    public static T Find<T>() where T : UIScene
    {
        T panel = UIManager.Instance.FindUISceneByType<T>(false);
        return panel == null || panel.hasClosed ? null : panel;
    }

    public static void Close<T>() where T : UIScene
    {
        T panel = UIManager.Instance.FindUISceneByType<T>(true);
        if (panel != null)
        {
            UIManager.Instance.CloseScene(panel);
        }
    }

    /// <summary>The component at a child path of the screen, or null when the view lacks it.</summary>
    public static T Child<T>(UIScene scene, string path) where T : Component
    {
        Transform t = scene.rootTransform == null ? null : scene.rootTransform.Find(path);
        return t == null ? null : t.GetComponent<T>();
    }

    /// <summary>Calls action when the child at path is clicked (nothing when the view lacks it).</summary>
    public static void OnClick(UIScene scene, string path, Action action)
    {
        Transform t = scene.rootTransform == null ? null : scene.rootTransform.Find(path);
        if (t != null)
        {
            UIEventListener.Get(t.gameObject).onClick = delegate (GameObject go) { action(); };
        }
    }

    public static void SetText(UIScene scene, string path, string text)
    {
        UILabel label = Child<UILabel>(scene, path);
        if (label != null)
        {
            label.text = text;
        }
    }
}
