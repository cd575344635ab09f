/*
 * Shows a scrollable list of pets with the player's fragment progress toward each, and lets the
 * player ask the guild for fragments. UpdateUI fills rows from the pet config, skipping pets with
 * no resource info, and stores each pet's config on its row. ClickPet reads that config back to
 * build a confirm dialog whose confirm button sends the request through GuildManager. Closing only
 * hides the panel and resets the scroll position.
 */
using UnityEngine;
using Locale;
using Guild;

public class GuildWishItemPanel:UIScene
{
    GameObject tmp;
    UILabel tips;
    UIScrollView scrol;
    UIGrid grid;
    GameObject close;
    GuildManager mgr;

    protected override void OnUIResLoaded()
    {
        mgr = GuildManager.Instance;
        tmp = rootTransform.Find("tmp").gameObject;
        close = rootTransform.Find("mask").gameObject;
        tips = rootTransform.Find("tips").GetComponent<UILabel>();
        tips.text = TextManager.GetText_S(TextDef.guild_wishstrings_5);
        scrol = rootTransform.Find("panel").GetComponent<UIScrollView>();
        grid = rootTransform.Find("panel/grid").GetComponent<UIGrid>();

        UIEventListener.Get(close).onClick = ClosePanel;

        UpdateUI();
    }

    protected override void OnPreDestroy()
    {
    }

    /// <summary>
    /// Hides the panel instead of destroying it, so the rows built by UpdateUI stay for the next
    /// time it is shown.
    /// </summary>
    public void ClosePanel(GameObject obj)
    {
        scrol.ResetPosition();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Rows are named by config index and found again by that name, so repeated calls reuse
    /// existing rows instead of adding new ones.
    /// </summary>
    public void UpdateUI()
    {
        Transform trans = null;
        Transform parent = grid.transform;
        Database.Cfgpet[] petInfos = Database.Cfgpet.GetAll();
        Database.Cfgpet petInfo = null;
        MountAndPet.MAPNode petResInfo = null;
        for (int i = 0; i < petInfos.Length; i++)
        {
            petInfo = petInfos[i];
            petResInfo = MountAndPet.MAndPManager.Instance.GetInfoByID((ushort)petInfo.PetID);
            if (petResInfo == null)
                continue;
            trans = parent.Find(i.ToString());
            if (trans == null)
            {
                trans = NGUITools.AddChild(parent.gameObject, tmp).transform;
                trans.name = i.ToString();
            }
            trans.gameObject.SetActive(true);

            
            // need_fragment holds the fragment item in slot 0 and the required count in slot 1.
            // Example: 3 owned of 10 needed shows 3/10 and a progress value of 0.3.
            int numMax = petInfo.need_fragment[1];
            int ownedCount = Goods.BackpackInfoManager.Instance.GetItemCountInBag(petInfo.need_fragment[0]);
            trans.Find("text").GetComponent<UILabel>().text = ownedCount + "/" + numMax;
            trans.Find("progress").GetComponent<UIProgressBar>().value = (float)ownedCount / numMax;
            UIResourPath.SetAllIcon(ResourceType.Item, trans.Find("Item/Icon").GetComponent<UISprite>(), petResInfo.Icon.ToString());
            trans.Find("Item/qulality").GetComponent<UISprite>().spriteName = "PetFrame" + petInfo.Petquality;

            Common.UICustomDataHolder.Get(trans.gameObject).data = petInfo;
            UIEventListener.Get(trans.gameObject).onClick = ClickPet;
        }

        grid.Reposition();
    }

    /// <summary>
    /// Plays the row's button sound if it has a UIButtonDefine, then asks for confirmation; the
    /// request is sent only from the dialog's left button, with the fragment item from slot 0.
    /// </summary>
    private void ClickPet(GameObject row)
    {
        UIButtonDefine butn = row.GetComponent<UIButtonDefine>();
        if (null != butn)
        {
            EventSound.play((int)butn.type);
        }

        Database.Cfgpet cfg = Common.UICustomDataHolder.Get(row).data as Database.Cfgpet;
        if (cfg == null) return;
        ButtonInformation leftBtn = new ButtonInformation();
        ButtonInformation rightBtn = new ButtonInformation();
        leftBtn.buttonName = TextManager.Instance.GetText(TextDef.C_4);
        rightBtn.buttonName = TextManager.Instance.GetTextCancel();
        leftBtn.buttonDelegate = delegate (GameObject o) { mgr.RequestGuildSupplicate((ushort)cfg.need_fragment[0]); };
        // The wish value shown in the prompt depends on the pet's quality.
        int guildWish = mgr.GetGuildWishValueN(cfg.Petquality);
        string tipsStr = string.Format(TextManager.GetText_S(TextDef.guild_wishstrings_4), guildWish, cfg.PetName);
        SinglePanelMgr.Instance.MessagePanel(MsgType.SystemMsg, tipsStr, leftBtn, rightBtn);
    }
}
