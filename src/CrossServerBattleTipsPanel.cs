/*
 * Shows the cross-server battle tip popup. Once its resources load, it wires the close button and
 * fills the description from localized text. SetMapInfo then loads the map's minimap texture
 * asynchronously into the map image slot.
 */
using System;
using UI;
using GCGame.Table;
using UnityEngine;
using GCGame;
using Common;
using Database;
public class CrossServerBattleTipsPanel : UIScene
{
    protected override void OnUIResLoaded()
    {
        //关闭按钮
        UIEventListener.Get(rootTransform.Find("Anchor/ButtonClose").gameObject).onClick += OnClose;

        //描述信息
        rootTransform.FindChild("Anchor/DescPanel/Desc").GetComponent<UILabel>().text = Locale.TextManager.GetText_S(Locale.TextDef.battle_serverTipsInfo);
    }

    public void SetMapInfo(int mapId)
    {
        //加载背景
        LoadMapBack(mapId);
    }

    /// <summary>
    /// 加载背景
    /// </summary>
    private void LoadMapBack(int mapId)
    {
        Cfgmapsetting map = Cfgmapsetting.Get(mapId);
        // An unknown map id loads nothing and leaves the current image in place.
        if (map != null)
        {
            // The texture path comes from the map's useminimap column under the Textures/map
            // folder.
            string path = string.Format("Textures/map/{0}", map.useminimap);
            TextureLoader.AsyncLoadTexture(path, delegate(UnityEngine.Object retObject)
            {
                Texture2D tex = retObject as Texture2D;
                // The load may finish after the panel has closed, so the texture is only kept
                // while a panel of this type is still open.
                CrossServerBattleTipsPanel panel = UIManager.Instance.FindUISceneByType<CrossServerBattleTipsPanel>();
                if (panel != null && tex != null)
                {
                    //更新地图图片
                    UITexture tTex = this.rootTransform.FindChild("Anchor/Map/Texture").GetComponent<UITexture>();
                    if (tTex != null)
                    {
                        tTex.mainTexture = tex;
                    }
                    // Recorded so the base scene can release it later.
                    m_dynaUsedTextures.Add(tex);
                }
                else
                {
                    // Unloaded here when the panel is gone or the result was not a texture.
                    TextureLoader.UnloadTexture(ref tex);
                }
            });
        }
    }

    private void OnClose(GameObject go)
    {
        UIManager.Instance.CloseScene(this);
    }
}
