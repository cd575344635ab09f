/*
 * Shows and hides UI panels through static Open and Close helpers that first look up a live
 * instance by type and only open the resource path when none is found, so each panel exists at
 * most once through these helpers. Panel state lives in static fields, so callers can set it
 * before the panel's resources load; OnUIResLoaded then fetches child widgets and calls Refresh to
 * show whatever the statics hold. The mounting bar is the one timed flow: Open resets the clock,
 * the instance's OnUpdate advances it each frame, and a caller polls IsEnd to learn when it
 * finished or was cancelled. The non-panel classes only record the last schedule or message they
 * were given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Common;
using Network;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>
    /// The mounting progress bar: runs for a given time; IsEnd tells whether it finished and
    /// whether it was cancelled (closed early).
    /// </summary>
    public class MountUpProcess : UIScene
    {
        public const string ResPath = "UI/Panel/Mount/MountUpProcess";

        /// <summary>
        /// These statics are shared by the static API and the live instance. s_elapsed grows only
        /// while an instance runs OnUpdate, so the bar's time does not pass until the panel is
        /// open.
        /// </summary>
        static float s_time;
        static float s_elapsed;
        static bool s_running;
        static bool s_cancelled;

        UISlider mBar;

        public static MountUpProcess Open(float time)
        {
            s_time = time;
            s_elapsed = 0f;
            s_running = true;
            s_cancelled = false;
            // A bar that is already open is reused, but the timer above has already been reset, so
            // a second Open restarts the count.
            MountUpProcess p = UIManager.Instance.FindUISceneByType<MountUpProcess>(true);
            return p != null ? p : UIManager.Instance.OpenScene<MountUpProcess>(ResPath);
        }

        /// <summary>Stops the bar; `cancel` marks the mounting as cancelled.</summary>
        public static void Close(bool cancel = true)
        {
            // The cancel flag is only written while the bar runs, so calling Close after the bar
            // has ended leaves the earlier outcome in place.
            if (s_running)
                s_cancelled = cancel;
            s_running = false;
            MountUpProcess p = UIManager.Instance.FindUISceneByType<MountUpProcess>(true);
            if (p != null)
                UIManager.Instance.CloseScene(p);
        }

        /// <summary>True once the bar is no longer running; `cancelled` tells whether it was stopped early.</summary>
        public static bool IsEnd(out bool cancelled)
        {
            // IsEnd is the only place a finished bar stops; if nobody polls it, the bar stays open
            // and full. Example: with time 2 and elapsed 2.01, it stops and closes the panel, then
            // returns true with cancelled false.
            if (s_running && s_elapsed >= s_time)
            {
                // s_running is cleared before Close(false), so Close skips its cancel assignment
                // and s_cancelled keeps the false that Open set.
                s_running = false;
                Close(false);
            }
            cancelled = s_cancelled;
            // Before any Open, s_running is false, so this returns true with cancelled false.
            return !s_running;
        }

        protected override void OnUIResLoaded()
        {
            mBar = GetChildComponent<UISlider>("Anchor/Progress");
        }

        public override void OnUpdate()
        {
            if (!s_running) return;
            s_elapsed += Time.deltaTime;
            // The s_time > 0 check avoids a division by zero. With a time of 0 the bar never
            // fills, but IsEnd ends it on its first call because elapsed 0 >= 0.
            if (mBar != null && s_time > 0)
                mBar.value = Mathf.Clamp01(s_elapsed / s_time);
        }
    }

    /// <summary>Offers to buy a buff in the world guard map.</summary>
    public class BuyBuffPanel : UIScene
    {
        public const string ResPath = "UI/Panel/Copy/BuyBuffPanel";

        public static BuyBuffPanel Open()
        {
            BuyBuffPanel p = UIManager.Instance.FindUISceneByType<BuyBuffPanel>(true);
            return p != null ? p : UIManager.Instance.OpenScene<BuyBuffPanel>(ResPath);
        }

        public static void Close()
        {
            BuyBuffPanel p = UIManager.Instance.FindUISceneByType<BuyBuffPanel>(true);
            if (p != null) UIManager.Instance.CloseScene(p);
        }
    }

    /// <summary>Tells the player which plane (rift) they are in.</summary>
    public class RiftPromptPanel : UIScene
    {
        public const string ResPath = "UI/Panel/Copy/RiftPromptPanel";
        static int s_planeId;
        UILabel mLabel;

        public static int planeId { get { return s_planeId; } }

        public static RiftPromptPanel Open(int planeId)
        {
            // The id is stored before the panel opens, so a panel that loads later still shows it
            // through the Refresh in OnUIResLoaded.
            s_planeId = planeId;
            RiftPromptPanel p = UIManager.Instance.FindUISceneByType<RiftPromptPanel>(true);
            // A new panel shows the id once its resources load; an already open panel is refreshed
            // at once.
            if (p == null)
                p = UIManager.Instance.OpenScene<RiftPromptPanel>(ResPath);
            else
                p.Refresh();
            return p;
        }

        public static void Close()
        {
            // Closing resets the id to 0, so planeId reads 0 while no rift is shown.
            s_planeId = 0;
            RiftPromptPanel p = UIManager.Instance.FindUISceneByType<RiftPromptPanel>(true);
            if (p != null) UIManager.Instance.CloseScene(p);
        }

        protected override void OnUIResLoaded()
        {
            mLabel = GetChildComponent<UILabel>("Anchor/Label");
            Refresh();
        }

        void Refresh()
        {
            if (mLabel != null)
                mLabel.text = s_planeId.ToString();
        }
    }

    /// <summary>The arena fight screen: count down before the fight, and the end of the fight.</summary>
    public class ArenaChallengingPanel : UIScene
    {
        public const string ResPath = "UI/Panel/Arena/ArenaChallengingPanel";

        static int s_countDown;
        static bool s_started;
        UILabel mCountDown;
        GameObject mEndPanel;

        public static int countDown { get { return s_countDown; } }
        public static bool started { get { return s_started; } }

        public static void SetArenaChallengingPanelCountDown(int seconds)
        {
            // The count is stored even when the panel is not yet loaded. A new call clears
            // s_started, so the number shows again.
            s_countDown = seconds;
            s_started = false;
            ArenaChallengingPanel p = UIManager.Instance.FindUISceneByType<ArenaChallengingPanel>(true);
            if (p == null)
                UIManager.Instance.OpenScene<ArenaChallengingPanel>(ResPath);
            else
                p.Refresh();
        }

        /// <summary>
        /// This only refreshes a panel that is already open. It never opens one, unlike
        /// SetArenaChallengingPanelCountDown.
        /// </summary>
        public static void ForceToStartBattle(int seconds)
        {
            s_countDown = seconds;
            s_started = true;
            ArenaChallengingPanel p = UIManager.Instance.FindUISceneByType<ArenaChallengingPanel>(true);
            if (p != null) p.Refresh();
        }

        /// <summary>Forgets the fight state (the fight is over).</summary>
        public static void InitDelegate()
        {
            s_countDown = 0;
            s_started = false;
        }

        protected override void OnUIResLoaded()
        {
            mCountDown = GetChildComponent<UILabel>("Anchor/CountDown");
            Transform end = rootTransform.Find("Anchor/BattleEnd");
            mEndPanel = end != null ? end.gameObject : null;
            // The end screen starts hidden each time the panel loads, and only
            // SetSubPanelBattleEndPanelShow reveals it.
            if (mEndPanel != null) mEndPanel.SetActive(false);
            Refresh();
        }

        void Refresh()
        {
            // Once the fight has started, the label is emptied instead of showing a count.
            if (mCountDown != null)
                mCountDown.text = s_started ? string.Empty : s_countDown.ToString();
        }

        /// <summary>Shows (or hides) the fight's end; its button leaves the arena map.</summary>
        public void SetSubPanelBattleEndPanelShow(bool show, GS2U_Ladder1v1BattleEnd msg)
        {
            if (mEndPanel == null) return;
            mEndPanel.SetActive(show);
            Transform btn = mEndPanel.transform.Find("BtnLeave");
            // The click handler is assigned, not added, so showing the end screen several times
            // leaves a single handler on the button.
            if (show && btn != null)
            {
                UIEventListener.Get(btn.gameObject).onClick = go =>
                {
                    // The fight state is cleared before the leave request, so a later arena panel
                    // starts with a count of 0 and started false.
                    InitDelegate();
                    Networker.Instance.SendMessage(new U2GS_LeaveCopyMap());
                };
            }
        }
    }

    /// <summary>The goddess copy's result; leaving it leaves the copy map.</summary>
    public class GoddessCopyResultPanel : UIScene
    {
        public const string ResPath = "UI/Panel/Copy/GoddessCopyResultPanel";

        public static GoddessCopyResultPanel Open()
        {
            GoddessCopyResultPanel p = UIManager.Instance.FindUISceneByType<GoddessCopyResultPanel>(true);
            return p != null ? p : UIManager.Instance.OpenScene<GoddessCopyResultPanel>(ResPath);
        }

        protected override void OnUIResLoaded()
        {
            Transform btn = rootTransform.Find("Anchor/BtnQuit");
            if (btn != null)
                UIEventListener.Get(btn.gameObject).onClick = QuitGoddessCFCopy;
        }

        public void QuitGoddessCFCopy(GameObject go)
        {
            Networker.Instance.SendMessage(new U2GS_LeaveCopyMap());
            // The leave request is sent first, then this panel closes itself.
            UIManager.Instance.CloseScene(this);
        }
    }

    /// <summary>Copy map stage shows: the first kind follows the stage number.</summary>
    public class CopyShowOnePanel
    {
        static CopyShowOnePanel s_instance;
        public static CopyShowOnePanel Instance { get { return s_instance ?? (s_instance = new CopyShowOnePanel()); } }

        /// <summary>
        /// Open only records the stage number here; nothing else in this class reads or shows it.
        /// </summary>
        public int curSchedule;

        public void Open(int schedule)
        {
            curSchedule = schedule;
        }
    }

    /// <summary>Copy map stage shows: the second kind follows the whole process message.</summary>
    public class CopyShowTwoPanel
    {
        static CopyShowTwoPanel s_instance;
        public static CopyShowTwoPanel Instance { get { return s_instance ?? (s_instance = new CopyShowTwoPanel()); } }

        /// <summary>
        /// Each Open replaces the stored message, so only the latest process message is kept.
        /// </summary>
        public GS2U_CopyMapProcess lastProcess;

        public void Open(GS2U_CopyMapProcess msg)
        {
            lastProcess = msg;
        }
    }
}

/// <summary>A full screen mask shown while a portal moves the player.</summary>
public class TransferTriggerMaskPanel : UIScene
{
    public const string ResPath = "UI/Panel/Common/TransferTriggerMaskPanel";

    public static TransferTriggerMaskPanel Open()
    {
        // Uses the same find-or-open rule as the other panels, so repeated Open calls return the
        // one mask that is already shown.
        TransferTriggerMaskPanel p = Common.UIManager.Instance.FindUISceneByType<TransferTriggerMaskPanel>(true);
        return p != null ? p : Common.UIManager.Instance.OpenScene<TransferTriggerMaskPanel>(ResPath);
    }

    public static void Close()
    {
        TransferTriggerMaskPanel p = Common.UIManager.Instance.FindUISceneByType<TransferTriggerMaskPanel>(true);
        if (p != null) Common.UIManager.Instance.CloseScene(p);
    }
}

/// <summary>Shows two npcs talking (story); the guide pauses it while it points at something.</summary>
public class NpcShowTwoPanel : UIScene
{
    /// <summary>
    /// This is a static flag, so it is one value shared by every instance.
    /// </summary>
    public static bool Paused;
}

/// <summary>The partner (companion) screen's data: the equipment a ranked player's partner wears.</summary>
public class PartnerPanelLogic : Singleton<PartnerPanelLogic>
{
    /// <summary>
    /// Each partner equipment message replaces the previous one, so this always holds the latest
    /// message received.
    /// </summary>
    public GS2U_SendPropList lastPartnerEquip;

    public void OnRecv_PartnerEquip(GS2U_SendPropList msg)
    {
        lastPartnerEquip = msg;
    }
}
