/*
 * Shows a duel countdown number and then the duel's outcome, each with a sound.
 * ChangeCountDownShow reads the number to show from the CountDownPanelLogic singleton and hides
 * any result. ShowResult replaces the number with win, loss or draw text. Both labels are looked
 * up in OnUIResLoaded, so the show methods depend on that having run. When the panel is destroyed
 * on a map of the Planes type, it asks the MainPanel to show its plane tips.
 */
using UICommon;
using Res;
using Locale;
using Common;
using Database;
using UnityEngine;

public class CountDownPanel : UIScene
{
    UILabel m_numLabel;
    UILabel m_resultLabel;

    protected override void OnUIResLoaded()
    {
        Transform content = rootTransform.Find("Anchor/Offset");
        // If "Anchor/Offset" is missing, both labels stay null.
        if (content != null)
        {
            m_numLabel = content.Find("Num").GetComponent<UILabel>();
            m_resultLabel = content.Find("Result").GetComponent<UILabel>();
        }
    }

    /// <summary>
    /// A value of 0 keeps the previous text. Values 1–5 play Countdown_5 offset by 5 - shownNumber, so 5
    /// plays Countdown_5 itself, and each lower number steps one event further along.
    /// </summary>
    public void ChangeCountDownShow()
    {
        m_numLabel.gameObject.SetActive(true);
        int shownNumber = Singleton<CountDownPanelLogic>.Instance.CountDownNumShow;
        if (shownNumber != 0)
            m_numLabel.text = shownNumber.ToString();
        // A result left over from an earlier round is hidden whenever a new number is shown.
        HiddenResult();
        // 0 and any number above 5 play no sound. For example, 3 plays the event two places after
        // Countdown_5.
        if (shownNumber > 0 && shownNumber <= 5)
        {
            EventSound.play((EventSound.TEvent)((int)EventSound.TEvent.Countdown_5 + 5 - shownNumber), false);
        }
    }

    public void HiddenCountDownShow()
    {
        m_numLabel.gameObject.SetActive(false);
    }

    public void ShowResult(int result)
    {
        //PK的结算声音
        if (result == 0)
        {
            // 0 is a loss, 1 a win, and 2 a draw, which uses the time-over sound. Any other value
            // changes neither the text nor the sound.
            m_resultLabel.text = TextManager.GetText_S(TextDef.duel_fail);
            EventSound.play(EventSound.TEvent.CombatLose, false);
        }
        else if (result == 1)
        {
            m_resultLabel.text = TextManager.GetText_S(TextDef.duel_success);
            EventSound.play(EventSound.TEvent.CombatSccess, false);
        }
        else if (result == 2)
        {
            m_resultLabel.text = TextManager.GetText_S(TextDef.duel_draw);
            EventSound.play(EventSound.TEvent.CombatTimeIsOver, false);
        }
        // The label is shown even for an unknown result, keeping whatever text it last had.
        m_resultLabel.gameObject.SetActive(true);
        HiddenCountDownShow();
    }

    public void HiddenResult()
    {
        m_resultLabel.gameObject.SetActive(false);
    }

    protected override void OnPreDestroy()
    {
        base.OnPreDestroy();
        // The tips are passed whether the map's subtype is 4.
        if (WorldState.activeScene != null)
        {
            var cfg = Cfgmapsetting.Get(WorldState.activeScene.mapId);
            if (cfg != null && cfg.GetMapType() == TMapType.Planes)
            {
                MainPanel main = UIManager.Instance.FindUISceneByType<MainPanel>();
                main.ShowPlanesTips(cfg.subtype == 4);
            }
        }
    }
}
