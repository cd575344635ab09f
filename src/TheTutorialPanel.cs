/*
 * Shows an appointment record's title, description and picture in a reusable panel. Open finds the
 * existing panel or opens it from its prefab path, stores the record and fills the panel through
 * InitPanel, which writes to the labels bound in OnUIResLoaded. Pictures load asynchronously and
 * are kept in the panel's dynamic texture list only if the panel still exists when they arrive.
 */
using Common;
using UnityEngine;


/// <summary>
/// 约会地下城内，点击头像会触发浏览说明，保存的时候会需要调用这个面板
/// </summary>
public class TheTutorialPanel : UIScene
{

    /// <summary>
    /// 加载那张底图
    /// </summary>
    private UITexture bgTexture;

    private UILabel m_title;

    private UILabel m_txtdescription;

    private Database.Cfgappointment m_data;

	public static TheTutorialPanel Open(Database.Cfgappointment data)
	{
	    TheTutorialPanel panel = UIManager.Instance.FindUISceneByType<TheTutorialPanel>();

	   if (panel == null)
			panel = UIManager.Instance.OpenScene<TheTutorialPanel>("UI/Panel/DateUndergroundCity/TheTutorialPanel");
        else
	    {
	        panel.gameObject.SetActive(true);
	    }


            panel.m_data = data;

            panel.InitPanel();

	    return panel;
	}

    protected override void OnUIResLoaded()
    {
        bgTexture = rootGameObject.transform.Find("bgTexture").GetComponent<UITexture>();

        m_title = rootGameObject.transform.Find("tittle").GetComponent<UILabel>();

        m_txtdescription = rootGameObject.transform.Find("txtdescription").GetComponent<UILabel>();

        // Assigning with = replaces any earlier root click handler, so a click anywhere on the
        // root closes the panel, as does the close button.
        UIEventListener.Get(rootGameObject).onClick = Close;

        UIEventListener.Get(rootGameObject.transform.Find("close").gameObject).onClick += Close;
    }

    public void InitPanel()
    {
        m_title.text = m_data.datetitle;
        m_txtdescription.text = m_data.datetxt;
        string path = m_data.datepicture;

        // The TextureL child is optional; without it only the background is loaded.
        Transform tx = base.rootTransform.Find("TextureL");
        if (tx != null)
        {
            UITexture texture = tx.GetComponent<UITexture>();
            if (texture != null)
            {
                  InitTexture(texture, path);
            }
        }

        //设置背景图片
        InitTexture(bgTexture, "Textures/UI/Base_Bg_54");
    }

    private void InitTexture(UITexture uiTexture, string path)
    {
        TextureLoader.AsyncLoadTexture(path, (retObject)=>
        {
            Texture2D texture = retObject as Texture2D;
            if (texture != null)
            {
                // When the panel is gone before the load finishes, these checks fail and the
                // texture is unloaded instead of attached.
                if(m_dynaUsedTextures != null && this != null && rootTransform != null)
                {
                    m_dynaUsedTextures.Add(texture);
                    if (uiTexture != null)
                    {
                        uiTexture.mainTexture = texture;
                    }
                }else
                {
                    TextureLoader.UnloadTexture(ref texture);
                }
            }
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    void Close(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }
}
