/*
 * Builds one friend-list entry. It loads a prefab synchronously, clones it, and shows the friend's
 * name on the clone. It hooks the given click handler to the clone's button, then places the clone
 * under the grid.
 */
using Res;
using UIWidgets;
using Network.Messages;
using UnityEngine;
/// <summary>
/// 玩家好友列表中的好友自适应Item
/// </summary>
class FriendItemComponent : MonoBehaviour
{
    public GameObject CreatFriendItem(string prefabPath, Friend2InfoFormal info, UIGrid parent, UIEventListener.VoidDelegate OnClick_FrindItem)
    {
        GameObject friend = ResManager.Instance.SyncLoadUIAsset<GameObject>(prefabPath, null);
        // Returns null when the prefab fails to load, so callers must check the result.
        if (friend != null)
        {
            GameObject ui = GameObject.Instantiate(friend) as GameObject;
            UILabel label = ui.transform.Find("Label").GetComponent<UILabel>();
            UIButton btn = ui.GetComponentInChildren<UIButton>();
            // Without a label component or a button, the name and click handler are skipped, but
            // the object is still named, parented and returned.
            if (label != null && btn != null)
            {
                label.text = info.m_base.m_simple.m_name;
                UIEventListener.Get(btn.gameObject).onClick += OnClick_FrindItem;
            }
            ui.name = info.m_base.m_simple.m_name;
            ui.transform.parent = parent.gameObject.transform;
            // Position and scale are reset after parenting, so they are relative to the grid.
            ui.transform.localPosition = new Vector3(0, 0, 0);
            ui.transform.localScale = new Vector3(1f, 1f, 1f);
            return ui;
        }
        return null;
    }


}
