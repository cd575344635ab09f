using UnityEngine;

/// <summary>The group-buy page of the activity hub: each goods row shows its buyers and the player's purchases left;
/// each score reward row its score and a claim button.</summary>
public class DiscountPanel : MonoBehaviour
{
    /// <summary>The score-reward view (the rewards for the group's total score).</summary>
    public GameObject ScrAwardPanel
    {
        get
        {
            Transform t = transform.Find("ScoreAward");
            return t == null ? gameObject : t.gameObject;
        }
    }

    private void Start()
    {
        UpdatePanel();
    }

    /// <summary>Marks the score reward id as claimed in the score-reward view.</summary>
    public void UpdateScrAwardPanel(int id)
    {
        Transform row = ScrAwardPanel.transform.Find("Grid/" + id);
        if (row != null)
        {
            Transform got = row.Find("Got");
            if (got != null) got.gameObject.SetActive(true);
            Transform btn = row.Find("BtnGet");
            if (btn != null) btn.gameObject.SetActive(false);
        }
        UpdatePanel();
    }

    /// <summary>Shows the red point while a score reward waits to be claimed.</summary>
    public void UpdateAwardRedPoint()
    {
        Transform red = transform.Find("AwardRedPoint");
        if (red == null)
        {
            return;
        }
        bool waiting = false;
        DiscountManager mgr = Singleton<DiscountManager>.Instance;
        if (mgr.scoreAwards != null)
        {
            foreach (DiscountManager.ScoreAward award in mgr.scoreAwards)
            {
                if (award.state == 0) waiting = true;
            }
        }
        red.gameObject.SetActive(waiting);
    }

    /// <summary>Closes the purchase notice of a goods row.</summary>
    public void CloseNoticePanel()
    {
        Transform notice = transform.Find("Notice");
        if (notice != null) notice.gameObject.SetActive(false);
    }

    public void UpdatePanel()
    {
        Transform grid = transform.Find("Grid");
        if (grid == null)
        {
            return;
        }
        var infos = Singleton<DiscountManager>.Instance.groupBuyInfos;
        // A row per goods, cloned from the first (UIScene.CloneItemsForList hides the rest and repositions the grid).
        UIScene.CloneItemsForList(grid, infos == null ? 0 : infos.Count, (row, i) =>
        {
            Database.Cfgitem item = Database.Cfgitem.Get(infos[i].goodsInfo.m_item1_id);
            SetLabel(row, "Name", item == null ? string.Empty : item.name);
            SetLabel(row, "Buyers", infos[i].tottleBuyCount.ToString());
            SetLabel(row, "Left", infos[i].leftBuyCount.ToString());
            // A row's buy button buys one of its goods (DiscountManager.RequestBuy).
            int id = infos[i].id;
            Transform buy = row.Find("BtnBuy");
            if (buy != null)
                UIEventListener.Get(buy.gameObject).onClick = go => Singleton<DiscountManager>.Instance.RequestBuy(id, 1);
        });
        SetLabel(transform, "Score", Singleton<DiscountManager>.Instance.tottalScore.ToString());
        // The score rewards, a row each (named by its id): its score, and the claim button while
        // the player's score reaches it (state 0) or the claimed mark (state 2).
        Transform awards = ScrAwardPanel.transform.Find("Grid");
        var scoreAwards = Singleton<DiscountManager>.Instance.scoreAwards;
        UIScene.CloneItemsForList(awards, scoreAwards == null ? 0 : scoreAwards.Count, (row, i) =>
        {
            int id = scoreAwards[i].id;
            row.name = id.ToString();
            SetLabel(row, "Score", scoreAwards[i].score.ToString());
            row.Find("BtnGet").gameObject.SetActive(scoreAwards[i].state == 0);
            row.Find("Got").gameObject.SetActive(scoreAwards[i].state == 2);
            UIEventListener.Get(row.Find("BtnGet").gameObject).onClick = go => Singleton<DiscountManager>.Instance.RequestGetAward(id);
        });
        UpdateAwardRedPoint();
    }

    private static void SetLabel(Transform parent, string path, string text)
    {
        Transform t = parent.Find(path);
        UILabel label = t == null ? null : t.GetComponent<UILabel>();
        if (label != null) label.text = text;
    }
}
