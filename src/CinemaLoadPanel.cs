/*
 * Loading panel shown while a cutscene's resources are prepared; CinemaManager opens it, feeds
 * Process with preparation progress and closes it once loading ends.
 */
using UnityEngine;
using Common;
using Game;

public class CinemaLoadPanel : UIScene {

    private UIProgressBar progressBar;

    public static CinemaLoadPanel Open()
    {
        CinemaLoadPanel panel = UIManager.Instance.FindUISceneByType<CinemaLoadPanel>();
        // Reuses an instance UIManager already knows and reactivates it instead of opening a
        // second copy.
        if (panel == null)
            panel = UIManager.Instance.OpenScene<CinemaLoadPanel>("UI/Panel/Others/PrepareResPanel", true, true);
        else
            panel.gameObject.SetActive(true);
        return panel;
    }

    public static void Close()
    {
        CinemaLoadPanel panel = UIManager.Instance.FindUISceneByType<CinemaLoadPanel>();
        if (panel != null)
            UIManager.Instance.CloseScene(panel);
    }


    protected override void OnUIResLoaded()
    {
        base.OnUIResLoaded();

        progressBar = rootTransform.FindChild("ProgressBar").GetComponent<UIProgressBar>();
        progressBar.value = 0;
    }

    /// <summary>
    /// Requires OnUIResLoaded to have run, since progressBar is only assigned there.
    /// </summary>
    public void Process(float process)
    {
        progressBar.value = process;
    }


}
