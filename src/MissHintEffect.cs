/*
 * Places the Offset child, found once resources load, at a target's world position after
 * reparenting and resetting the root beside it; Close destroys the root.
 */
using Common;
using UnityEngine;

public class MissHintEffect : UIScene
{
    private Transform m_offset;

    protected override void OnUIResLoaded()
    {
        m_offset = rootTransform.FindChild("Offset");
    }

    public void Close()
    {
        Object.Destroy(rootGameObject);
    }

    public void SetPosition(Transform trs)
    {
        rootGameObject.transform.parent = trs.parent;
        UnityUtils.Reset(rootTransform);
        m_offset.position = trs.position;
    }
}
