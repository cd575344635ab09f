/*
 * A single-instance popup that shows a name and a block of property text. Open reuses an already
 * registered panel by reactivating its root, or otherwise opens the prefab, and then fills both
 * labels through SetData. The close button and the background both close it.
 */
using UnityEngine;

public class ViewPropertiesPanel : UIScene
{
    public static ViewPropertiesPanel Open(string name, string properties)
    {
        ViewPropertiesPanel ps = Common.UIManager.Instance.FindUISceneByType<ViewPropertiesPanel>();
        if (ps == null)
        {
            ps = Common.UIManager.Instance.OpenScene<ViewPropertiesPanel>("UI/Panel/ViewPropertiesPanel/ViewPropertiesPanel");
        }
        else
        {
            ps.rootGameObject.SetActive(true);
        }

        ps.SetData(name, properties);

        return  ps;
    }

    protected override void OnUIResLoaded()
    {
        // Assigning onClick replaces any handler already on these nodes, so repeated loads never
        // add duplicate close calls.
        var tform = base.rootTransform.FindChild("Anchor/Close");
        UIEventListener ue = NGUITools.AddMissingComponent<UIEventListener>(tform.gameObject);
        ue.onClick = OnClose;

        tform = base.rootTransform.FindChild("Anchor/BG");
        ue = NGUITools.AddMissingComponent<UIEventListener>(tform.gameObject);
        ue.onClick = OnClose;
    }

    /// <summary>
    /// Static helper that closes the panel if one is open and does nothing otherwise.
    /// </summary>
    public static void Close()
    {
        ViewPropertiesPanel ps = Common.UIManager.Instance.FindUISceneByType<ViewPropertiesPanel>();
        if (ps != null)
        {
            ps.OnClose(null);
        }
    }

    public void SetData(string name, string properties)
    {
        UILabel lb = base.rootTransform.FindChild("Anchor/Name").GetComponent<UILabel>();
        // Each label is written only when its component is present.
        if (lb)
        {
            lb.text = name;
        }
        
        lb = base.rootTransform.FindChild("Anchor/TxtPanel/Txt").GetComponent<UILabel>();
        if (lb)
        {
            lb.text = properties;
        }

        // Resets the scroll view so that new text starts from its initial position.
        base.rootTransform.FindChild("Anchor/TxtPanel").GetComponent<UIScrollView>().ResetPosition();
    }

    void OnClose(GameObject go)
    {
        Common.UIManager.Instance.CloseScene(this, true);
    }
}
