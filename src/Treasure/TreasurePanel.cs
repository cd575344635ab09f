/*
 * Shows where a treasure item lies on a world map. SetInfo reads the item config, taking useParam1
 * as the map id and useParam2 and useParam3 as the x and z of the treasure. OnStart relies on that
 * data and on the objects cached in OnUIResLoaded: it fills the labels, starts the async load of
 * the map texture and places the marker. When the texture arrives, ResetMap scales it to fit the
 * border box while keeping its aspect ratio. The code also writes map sizes into WorldMap statics,
 * which other code may read.
 */
using System;
using Common;
using Game;
using UnityEngine;
using Goods;

namespace Treasure
{
    public class TreasurePanel : UIScene
    {
        /// <summary>
        /// The map texture must fit a box of this size; the frame sprite is always drawn
        /// borderMargin larger in each dimension.
        /// </summary>
        const int borderWidth = 566;
        const int borderHeight = 503;
        const int borderMargin = 20;
        //地图容器
        GameObject m_mapSlot;
        //默认比率  
        public static float map_x_size;
        /// <summary>
        /// Static, so these values are shared by every panel and overwritten on each
        /// DrawTreasurePos.
        /// </summary>
        public static float map_z_size;
        //地图中心
        Vector3 camera_domain_center = Vector3.zero;
        float camera_domain_curYaw = 0;        
        //宝物物品
        GameObject m_treasure;
        UISprite m_mapBorder;

        //宝物信息
        GoodsInfoBase m_treasureInfo;
        int m_mapId;
        int m_posX;
        int m_posY;
        Vector3 m_treasurePos;

        protected override void OnUIResLoaded()
        {
            Transform centerAnchor = base.rootTransform.FindChild("CenterAnchor");
            Transform buttonTrans = centerAnchor.FindChild("Button_Offset");

            UIEventListener.Get(buttonTrans.FindChild("Go_Btn").gameObject).onClick += this.MoveToTreasure;
            UIEventListener.Get(buttonTrans.FindChild("Close_Btn").gameObject).onClick += (GameObject _go) =>
                {
                    Common.UIManager.Instance.CloseScene(this, true);
                };

            Transform mapsTrans = centerAnchor.FindChild("Maps_Offset");

            m_mapSlot = mapsTrans.FindChild("CurrentMap").gameObject;
            m_mapBorder = mapsTrans.FindChild("MapFrame").GetComponent<UISprite>();

            m_treasure = m_mapSlot.transform.FindChild("CurrentMap_Mod/Treasure").gameObject;
        }

        protected override void OnStart()
        {
            SetTreasureInfo();
            DrawCurrentMap();
            DrawTreasurePos();
        }

        void SetTreasureInfo()
        {
            Transform textTrans = base.rootTransform.FindChild("CenterAnchor/Text_Offset");

            UILabel treasureQuality = textTrans.FindChild("Quality").GetComponent<UILabel>();
            UILabel treasureLevel = textTrans.FindChild("Level").GetComponent<UILabel>();
            UILabel treasureLocation = textTrans.FindChild("Location").GetComponent<UILabel>();

            var treasure = Database.Cfgitem.GetFromDict((int)m_treasureInfo.m_id);
            if (treasure != null)
            {
                // Shows only the first two characters of the item name as its quality.
                treasureQuality.text = treasure.name.Substring(0,2);
                treasureLevel.text = treasure.level.ToString();

                var mapInfo = Database.Cfgmapsetting.Get(m_mapId);
                if (mapInfo != null)
                {
                    treasureLocation.text = mapInfo.show_name;
                }              
            }
        }

        public void MoveToTreasure(GameObject go)
        {
            var mapInfo = Database.Cfgmapsetting.Get(m_mapId);
            if (mapInfo == null)
            {
                return;
            }

            // Does nothing when the map id has no config entry.
            ResourcePatch.CheckSceneAssetFile(mapInfo.id, mapInfo.GetLevelName());
        }

        public void SetInfo(GoodsInfoBase info)
        {
            m_treasureInfo = info;
            var treasure = Database.Cfgitem.GetFromDict((int)m_treasureInfo.m_id);
            if (treasure != null)
            {
                m_mapId = treasure.useParam1;
                m_posX = treasure.useParam2;
                m_posY = treasure.useParam3;
                // The config's second coordinate becomes z, with y fixed at 0.
                m_treasurePos = new Vector3(m_posX, 0, m_posY);
            }
        }

        void DrawTreasurePos()
        {
            Database.Cfgmapsetting.Get(m_mapId);
            int extraX;
            int extraZ = 0;
            float extraValue = 0f;
            // On success, the yaw is reset and the sizes are copied into WorldMap; on failure, the
            // center and yaw keep their previous values.
            if (WorldMap.GetConfigMapSize(WorldMap.GetMapResName(m_mapId), out map_x_size, out map_z_size, out camera_domain_center, out extraX, out extraZ, out extraValue))
            {
                camera_domain_curYaw = 0.0f;
                WorldMap.map_x_size = map_x_size;
                WorldMap.map_z_size = map_z_size;
            }

            // Turns the world position into a local position on the map image.
            var pos = WorldMap.WorldPosToMapPos(camera_domain_curYaw, camera_domain_center, m_treasurePos);
            m_treasure.transform.localPosition = pos;           
        }

        void DrawCurrentMap()
        {
            if (m_mapSlot != null)
            {
                // ResetMap runs in the callback, so sizing happens only after the texture has
                // loaded.
                CommonHelper.UIHelps.DrawTexture_Async(m_mapSlot, "Textures/map/" + WorldMap.GetMapResName(m_mapId), 1, (UnityEngine.Object _texture) =>
                    {
                        ResetMap(_texture as UITexture);
                    }, true);
            }
        }

        int AddBorderWidth(int num)
        {
            return num + borderMargin;
        }

        void ResetByWidth(UITexture map)
        {
            // Height is scaled before width is overwritten, because it uses the old width; e.g.
            // 1132x503 becomes 566x251.
            map.height = map.height * borderWidth / map.width;
            map.width = borderWidth;

            m_mapBorder.width = AddBorderWidth(map.width);
            m_mapBorder.height = AddBorderWidth(map.height);
        }

        void ResetByHeight(UITexture map)
        {
            // Integer division truncates; e.g. 400x1006 becomes 200x503.
            map.width = borderHeight * map.width / map.height;
            map.height = borderHeight;

            m_mapBorder.width = AddBorderWidth(map.width);
            m_mapBorder.height = AddBorderWidth(map.height);
        }

        /// <summary>
        /// Fits the texture inside 566x503. A texture that already fits is left as it is and only
        /// framed. When both sides are too large, the larger overflow ratio picks the axis; e.g.
        /// 1000x1000 gives 1.77 against 1.99, so it is scaled by height to 503x503.
        /// </summary>
        void ResetMap(UITexture map)
        {
            if (map.width <= borderWidth && map.height <= borderHeight)
            {
                m_mapBorder.width = AddBorderWidth(map.width);
                m_mapBorder.height = AddBorderWidth(map.height);
            }
            else if (map.width > borderWidth && map.height <= borderHeight)
            {
                ResetByWidth(map);
            }
            else if (map.width <= borderWidth && map.height > borderHeight)
            {
                ResetByHeight(map);
            }
            else if (map.width > borderWidth && map.height > borderHeight)
            {
                if (map.width / (float)borderWidth >= map.height / (float)borderHeight)
                {
                    ResetByWidth(map);
                }
                else
                {
                    ResetByHeight(map);
                }
            }

            // Publishes the final drawn size to WorldMap.
            WorldMap.curMap_x_size = map.width;
            WorldMap.curMap_y_size = map.height;
        }
    }
}
