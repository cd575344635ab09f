using UnityEngine;

namespace Common
{
    /// <summary>
    /// The map loading screen: a progress bar that runs smoothly toward the step the loader has
    /// reached, with the percentage written beside it. It closes when the loader says so, or,
    /// after SetClosePanelByEnterWorld, when the world scene is entered.
    /// </summary>
    public class LoadingPanel : UIScene
    {
        /// <summary>
        /// Progress per second the bar moves toward its target.
        /// </summary>
        public const float FillSpeed = 1.5f;

        private UIProgressBar m_progressBar;
        private UILabel m_percent;
        private float m_target;
        private float m_shown;
        private bool m_showBar = true;
        private bool m_autoInfo;
        private bool m_closeOnEnterWorld;

        public float progress
        {
            get { return m_shown; }
        }

        public float targetProgress
        {
            get { return m_target; }
        }

        protected override void OnUIResLoaded()
        {
            m_progressBar = GetChildComponent<UIProgressBar>("Anchor/Progress");
            m_percent = GetChildComponent<UILabel>("Anchor/Progress/Percent");
            ShowProgressBar(m_showBar);
            Refresh();
        }

        protected override void OnPreDestroy()
        {
            if (m_closeOnEnterWorld)
            {
                Game.Sig.scene.slot_EnterScene -= OnEnterScene;
                m_closeOnEnterWorld = false;
            }
        }

        public void ShowProgressBar(bool show)
        {
            m_showBar = show;
            if (m_progressBar != null)
            {
                m_progressBar.gameObject.SetActive(show);
            }
        }

        /// <summary>
        /// From now on the percentage text follows the bar by itself.
        /// </summary>
        public void SetProgressInfoAutoMatically()
        {
            m_autoInfo = true;
            Refresh();
        }

        /// <summary>
        /// Sets the step reached (0 to 1); the bar never moves back.
        /// </summary>
        public void SetProgressStepToPercentage(float percentage)
        {
            m_target = Mathf.Clamp01(Mathf.Max(m_target, percentage));
        }

        /// <summary>
        /// Closes the screen once the world scene has been entered.
        /// </summary>
        public void SetClosePanelByEnterWorld()
        {
            if (!m_closeOnEnterWorld)
            {
                m_closeOnEnterWorld = true;
                Game.Sig.scene.slot_EnterScene += OnEnterScene;
            }
        }

        private void OnEnterScene(int mapId)
        {
            ClosePanelByEnterScene(mapId);
        }

        /// <summary>
        /// The map is entered: the bar is filled and the screen closes.
        /// </summary>
        public void ClosePanelByEnterScene(int mapId)
        {
            m_target = 1f;
            m_shown = 1f;
            Refresh();
            UIManager.Instance.CloseScene(this);
        }

        public override void OnUpdate()
        {
            if (m_shown < m_target)
            {
                m_shown = Mathf.Min(m_target, m_shown + FillSpeed * Time.deltaTime);
                Refresh();
            }
        }

        private void Refresh()
        {
            if (m_progressBar != null)
            {
                m_progressBar.value = m_shown;
            }
            if (m_percent != null && m_autoInfo)
            {
                m_percent.text = Mathf.RoundToInt(m_shown * 100f) + "%";
            }
        }
    }
}
