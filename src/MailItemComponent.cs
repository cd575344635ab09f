/*
 * Creates one mail list row from a prefab path and parents it under the given transform with zero
 * position and unit scale. It fills the sender and title labels, shows the attachment and read
 * markers and hides the checkmark. It also attaches the caller's click handler and stores the
 * MailInfoEx on the row through UICustomDataHolder. Returns null when the prefab does not load.
 */
using UnityEngine;

class MailItemComponent : MonoBehaviour
{
    public GameObject CreatMailItem(string prefabPath, MailInfoEx mailInfoEx, int i, Transform parent, UIEventListener.VoidDelegate OnClick_MailItem)
    {

        UnityEngine.Object prefab = Res.ResManager.Instance.SyncLoadUIAsset<UnityEngine.Object>(prefabPath);
        if (prefab != null)
        {
            GameObject Windows = UnityEngine.GameObject.Instantiate(prefab) as GameObject;
            // The row is named after the caller's index i.
            Windows.name = i.ToString();
            Windows.transform.parent = parent.gameObject.transform;
            Windows.transform.localPosition = new Vector3(0, 0, 0);
            Windows.transform.localScale = new Vector3(1, 1, 1);
            UILabel nameUI = Windows.transform.Find("Name").GetComponent<UILabel>();
            UILabel themeUI = Windows.transform.Find("Them").GetComponent<UILabel>();
            // The labels are filled and the click handler attached only when both labels are
            // found.
            if (nameUI != null && themeUI != null)
            {
                WriteTitle(Windows, nameUI, themeUI, mailInfoEx);
                UIEventListener.Get(Windows.gameObject).onClick += OnClick_MailItem;
            }
            if (mailInfoEx.m_mailInfo.m_ishaveAttach == true)
            {
                Windows.transform.Find("ishaveAttach").gameObject.SetActive(true);
            }
            else if (mailInfoEx.m_mailInfo.m_ishaveAttach == false)
            {
                Windows.transform.Find("ishaveAttach").gameObject.SetActive(false);
            }
            // A read time of 0 is treated as unread, which hides the IsRead marker; any other
            // value shows it.
            if (mailInfoEx.m_mailInfo.m_mailReadTime == 0)
            {
                Windows.transform.Find("IsRead").gameObject.SetActive(false);
            }
            else if (mailInfoEx.m_mailInfo.m_mailReadTime != 0)
            {
                Windows.transform.Find("IsRead").gameObject.SetActive(true);
            }
            Windows.transform.Find("Checkmark").gameObject.SetActive(false);
            return Windows;
        }
        return null;
    }

    void WriteTitle(GameObject go, UILabel namelabel, UILabel themelabel, MailInfoEx mailInfoEx)
    {
        // An empty sender name is shown as a localized system sender label.
        if (mailInfoEx.m_mailInfo.m_senderName == "")
        {
            namelabel.text = Locale.TextManager.GetText_S(Locale.TextDef.CnTextLuckyCoinSystem);
        }
        else
        {
            namelabel.text = mailInfoEx.m_mailInfo.m_senderName;
        }
        themelabel.text = null;
        themelabel.text = mailInfoEx.m_mailInfo.m_mailTitle;
        // Attaches the mail record to the row object itself, so code holding only the clicked
        // GameObject can retrieve it.
        Common.UICustomDataHolder.Get(go).data = mailInfoEx;
    }
    public void DeleteMailItem()
    {
       
    }
}
