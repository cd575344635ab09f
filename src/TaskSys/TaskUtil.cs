/*
 * Finds which map holds a task target and plans walking routes between maps. TaskUtil is a lazily
 * created singleton that owns one EntityMappingTable. At construction the table reads the minimap
 * data files and records each map's transfer triggers and the maps that contain each NPC, monster,
 * collection point and usable object. It then runs Floyd–Warshall over the map graph. TaskUtil
 * uses the table to name the map holding an entity and to turn a shortest map sequence into the
 * trigger positions to walk through, one per map crossing.
 */
using System;
using System.Collections.Generic;
using Common;
using Database;
using Game;
using Goods;
using PelnoTra;
using MapElement;
using UnityEngine;
using PlayerBT = PelnoTra.PlayerBT;

namespace TaskSys
{
    class TaskUtil
    {
        EntityMappingTable mEntityMappingTable;
        
        /// <summary>
        /// Private, so Instance is the only way to get one. Building it reads all map data, so the
        /// first access to Instance bears that cost and later accesses reuse the same table.
        /// </summary>
        private TaskUtil()
        {
            mEntityMappingTable = new EntityMappingTable();
        }
        public MapElement.MapInfoData.MapBody GetBriefMapInfo(int id, eTaskItemType itemType)
        {
            string mapName = "";
            switch (itemType)
            {
                case eTaskItemType.Npc:
                    mapName = mEntityMappingTable.GetMapNameOfNpc(id);
                    break;
                case eTaskItemType.Monster:
                    mapName = mEntityMappingTable.GetMapNameOfMonster(id);
                    break;
                case eTaskItemType.Collection:
                    mapName = mEntityMappingTable.GetMapNameOfCollection(id);
                    break;
                case eTaskItemType.UseableObj:
                    mapName = mEntityMappingTable.GetMapNameOfUseableObj(id);
                    break;
            }
            // Passes the entity's map name to MapInfoData.LoadSceneMsg; an item type outside the
            // four cases passes an empty name.
            return MapInfoData.LoadSceneMsg(mapName, null, true);
        }

        public string GetMapName(int id, eTaskItemType itemType)
        {
            // Same lookup as GetBriefMapInfo without the scene load; unknown ids and unhandled
            // types give an empty string.
            string mapName = "";
            switch (itemType)
            {
                case eTaskItemType.Npc:
                    mapName = mEntityMappingTable.GetMapNameOfNpc(id);
                    break;
                case eTaskItemType.Monster:
                    mapName = mEntityMappingTable.GetMapNameOfMonster(id);
                    break;
                case eTaskItemType.Collection:
                    mapName = mEntityMappingTable.GetMapNameOfCollection(id);
                    break;
                case eTaskItemType.UseableObj:
                    mapName = mEntityMappingTable.GetMapNameOfUseableObj(id);
                    break;
            }
            return mapName;
        }

        public List<Vector3> GetMapTriggerPathToTargetMap(string from, string dest)
        {
            List<Vector3> path = new List<Vector3>();
            Cfgmapsetting fromMap = Cfgmapsetting.Get(from);
            Cfgmapsetting destMap = Cfgmapsetting.Get(dest);
            if (fromMap == null || destMap == null)
                return path;
            // The lookup uses each config's name field, which has to match the map names taken
            // from the minimap file names.
            List<int> lstShortPathByMapIndex = mEntityMappingTable.GetShortPathIndex(fromMap.name, destMap.name);
            if (lstShortPathByMapIndex == null)
                return path;
            // Null covers unknown maps, unreachable maps, and a start map equal to the
            // destination.
            if (lstShortPathByMapIndex.Count < 2)
                return path;

            // GetShortPathIndex lists maps from the destination back to the start, and reversing
            // gives travel order. With A→B→C, [C, B, A] becomes [A, B, C], and the loop adds A's
            // trigger to B and B's trigger to C.
            lstShortPathByMapIndex.Reverse();

            for (int i = 0; i < lstShortPathByMapIndex.Count - 1; i++)
            {
                EntityMappingTable.MapInfo mapInfo = mEntityMappingTable.GetMapInfo(lstShortPathByMapIndex[i]);
                EntityMappingTable.MapInfo nextMapInfo = mEntityMappingTable.GetMapInfo(lstShortPathByMapIndex[i + 1]);

                // A map with no triggers, or none leading to the next map, ends the loop, so the
                // result can be a partial route that stops short of the target.
                if (mapInfo.m_lstTriggers.Count == 0)
                    break;
                EntityMappingTable.MapInfo.TriggerInfo trigger =
                    mapInfo.m_lstTriggers.Find(item => (item.m_destinationMapName == nextMapInfo.m_mapName));
                if (trigger == null)
                    break;
                path.Add(trigger.m_triggerPosition);
            }
            return path;
        }
        public void ClearAllState()
        {
            PlayerBT.Blackboard blackboard = LPersistentData.backboard;
            if (blackboard != null)
            {
                // Erases all entries of the blackboard held in LPersistentData.backboard, when
                // there is one.
                blackboard.EraseAll();
            }
        }

        private static TaskUtil mInstance = null;

        public static TaskUtil Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new TaskUtil();
                }
                return mInstance;
            }
        }
    }

    /// <summary>
    /// 每个地图的基础信息，因为加载资源的时候只使用地图文件名所以把这个单独放在这里 供TaskMgr 使用
    /// </summary>
    class EntityMappingTable
    {
        #region MapInfo Class

        /// <summary> 保存地图目前传送门各种信息 </summary>
        public class MapInfo
        {
            public string m_mapName;
            /// <summary> 纪录地图所有传送门位置 node </summary>
            public List<TriggerInfo> m_lstTriggers = new List<TriggerInfo>(); 

            public MapInfo(string mapName)
            {
                this.m_mapName = mapName;
            }

            public class TriggerInfo
            {
                /// <summary> 传送位置 </summary>
                public Vector3 m_triggerPosition;
                /// <summary> 目的地地图名称 </summary>
                public string m_destinationMapName;

                public TriggerInfo(Vector3 triggerPosition, string desMapName)
                {
                    m_triggerPosition = triggerPosition;
                    m_destinationMapName = desMapName;
                }
            };
        }

        #endregion

        #region Entitty Map

        /// <summary>
        /// Marks pairs with no direct link. INF + INF is 1999998, which still fits in an int, so
        /// the Floyd sums cannot overflow or beat a real distance.
        /// </summary>
        private const int INF = 999999;

        // 纪录NPCId 与 NPC 对于的 地图名称信息 
        private Dictionary<int, List<string>> m_npcsfromMap;
        // 记录怪物Id 与 怪物 对于的 地图名称信息 
        private Dictionary<int, List<string>> m_monstersfromMap;
        // 纪录采集ID 与 采集点 对应的地图名称信息
        private Dictionary<int, List<string>> m_collectionsfromMap;
        ////物体ID 与 具体单位，，对应的地图名称信息
        private Dictionary<int, List<string>> m_useableObjsfromMap;

        #endregion

        #region EntityMapping

        /// <summary> 地图的信息 名称 和  对应的传送门 </summary>
        private List<MapInfo> m_mapInfos;
        /// <summary> 地图邻接矩阵 </summary>
        private int[,] m_mapAdjacentMatrix;
        /// <summary> 地图的最短路径返回 从 i 到 j </summary>
        private int[,] m_shortPath;
        /// <summary> 地图之间的最短距离 </summary>
        private int[,] m_dist;

        #endregion

        /// <summary>
        /// The map list comes from the .bytes files in this folder. Without the folder the table is
        /// empty, and every route lookup returns null.
        /// </summary>
        private string miniMapDirPath = FileUtils.GetAssetRoot() + "/MapInfo/Minimap";

        public EntityMappingTable()
        {
            m_npcsfromMap = new Dictionary<int, List<string>>();
            m_monstersfromMap = new Dictionary<int, List<string>>();
            m_collectionsfromMap = new Dictionary<int, List<string>>();
            m_useableObjsfromMap = new Dictionary<int, List<string>>();

            m_mapInfos = new List<MapInfo>();

            if (System.IO.Directory.Exists(miniMapDirPath))
            {
                System.IO.FileInfo[] arrFileList = new System.IO.DirectoryInfo(miniMapDirPath).GetFiles();

                foreach (System.IO.FileInfo fileInfo in arrFileList)
                {
                    if (!fileInfo.Name.EndsWith(".bytes")) continue;
                    // The map name is the file name up to the first underscore, so "name_x.bytes"
                    // gives "name". A file name without an underscore is kept whole, extension
                    // included.
                    string[] mapInfo = fileInfo.Name.Split('_');
                    m_mapInfos.Add(new MapInfo(mapInfo[0]));
                }
            }
            // Each row is filled from that map's scene data; a map whose data fails to load gets a
            // row with no outgoing links.
            m_mapAdjacentMatrix = new int[m_mapInfos.Count, m_mapInfos.Count];

            for (int i = 0; i < m_mapInfos.Count; i++)
            {
                MapElement.MapInfoData.MapBody mapObjs = MapInfoData.LoadSceneMsg(m_mapInfos[i].m_mapName);
                if (null != mapObjs)
                {
                    for (int j = 0; j < m_mapInfos.Count; j++)
                    {
                        // The diagonal is 0, and every other pair stays unlinked until a trigger
                        // below shows a link.
                        if (i == j)
                            m_mapAdjacentMatrix[i, j] = 0;
                        else m_mapAdjacentMatrix[i, j] = INF;
                    }
                    for (int h = 0; h < mapObjs.mapTriggers.Count; h++)
                    {
                        if (mapObjs.mapTriggers[h].m_inArgs != null)
                        {
                            // Every trigger with arguments is kept, with m_inArgs[0] as its
                            // destination map name. Only destinations that are in the map list
                            // become graph edges, each of weight 1.
                            m_mapInfos[i].m_lstTriggers.Add(new MapInfo.TriggerInfo(mapObjs.mapTriggers[h].m_pos, mapObjs.mapTriggers[h].m_inArgs[0]));
                            int index = m_mapInfos.FindIndex(t => (t.m_mapName == mapObjs.mapTriggers[h].m_inArgs[0]));

                            if (index != -1)
                                m_mapAdjacentMatrix[i, index] = 1;
                        }
                    }
                    for (int mo = 0; mo < mapObjs.mapMonsterStubs.Count; mo++)
                    {
                        // Each entity id collects every map it appears on, without repeats.
                        AddIdToDir(mapObjs.mapMonsterStubs[mo].m_id, m_mapInfos[i].m_mapName, m_monstersfromMap);
                    }
                    for (int np = 0; np < mapObjs.mapNpcStubs.Count; np++)
                    {
                        AddIdToDir(mapObjs.mapNpcStubs[np].m_id, m_mapInfos[i].m_mapName, m_npcsfromMap);
                    }
                    for (int pl = 0; pl < mapObjs.mapCollections.Count; pl++)
                    {
                        AddIdToDir(mapObjs.mapCollections[pl].m_id, m_mapInfos[i].m_mapName, m_collectionsfromMap);
                    }
                    for (int us = 0; us < mapObjs.mapUseableObjs.Count; us++)
                    {
                        AddIdToDir(mapObjs.mapUseableObjs[us].m_id, m_mapInfos[i].m_mapName, m_useableObjsfromMap);
                    }
                }
                else
                {
                    for (int j = 0; j < m_mapInfos.Count; j++)
                        m_mapAdjacentMatrix[i, j] = (i == j) ? 0 : INF;
                    ULogFile.sharedInstance.LogError("Mapinfo is null " + i.ToString());
                }
            }
            // Runs after every row is filled, because shortest paths need the whole matrix.
            FloydIni();
        }

        public MapInfo GetMapInfo(int mapIndex)
        {
            return m_mapInfos[mapIndex];
        }

        /// <summary>
        /// Walks the predecessor matrix back from the destination and returns map indices from
        /// destination to start, both ends included. With A=0, B=1, C=2 and links A→B and B→C,
        /// m_shortPath[0,2] is 1 and m_shortPath[0,1] is 0, so the result is [2, 1, 0].
        /// </summary>
        public List<int> GetShortPathIndex(string mapFrom, string mapDestination)
        {
            int formIndex = m_mapInfos.FindIndex(t => (t.m_mapName.Equals(mapFrom)));
            int destinationIndex = m_mapInfos.FindIndex(t => (t.m_mapName.Equals(mapDestination)));

            if (formIndex < 0 || destinationIndex < 0) return null;

            if (m_shortPath == null && formIndex == -1 && destinationIndex == -1 && m_shortPath[formIndex, destinationIndex] == -1)
                return null;

            List<int> lstPath = new List<int>();

            lstPath.Add(destinationIndex);

            // The diagonal of m_shortPath is -1. So a start equal to the destination, like an
            // unreachable pair, adds -1 once and then returns null.
            while (m_shortPath[formIndex, destinationIndex] != formIndex)
            {
                lstPath.Add(m_shortPath[formIndex, destinationIndex]);
                destinationIndex = m_shortPath[formIndex, destinationIndex];
                if (destinationIndex == -1)
                    return null;
            }

            lstPath.Add(formIndex);

            return lstPath;
        }

        /// <summary>
        /// Adds mapName to the id's list unless it is already there; it always returns false.
        /// </summary>
        private bool AddIdToDir(int id, string mapName, Dictionary<int, List<string>> dir)
        {
            List<string> value = null;
            if (!dir.TryGetValue(id, out value))
            {
                List<string> mapNames = new List<string>();
                mapNames.Add(mapName);
                dir.Add(id, mapNames);
            }
            else
            {

                if (!value.Contains(mapName))
                {
                    value.Add(mapName);
                }
            }
            return false;
        }


        /// <summary>
        /// 生成地图最短路径表和地图点之间间隔弧的距离表
        /// </summary>
        private void FloydIni()
        {
            // The buffers are allocated only once, and each call refills them from
            // m_mapAdjacentMatrix.
            int size = m_mapInfos.Count;
            if (m_shortPath == null)
                m_shortPath = new int[size, size];
            if (m_dist == null)
                m_dist = new int[size, size];

            // 初始化
            for (int i = 0; i < size; i++)
            {
                for (int j = 0; j < size; j++)
                {
                    m_dist[i, j] = m_mapAdjacentMatrix[i, j];
                    if (i != j && m_mapAdjacentMatrix[i, j] < INF)
                    {
                        // m_shortPath[i, j] holds the map just before j on the best known route
                        // from i. A direct link makes that i, and -1 means no known route.
                        m_shortPath[i, j] = i;
                    }
                    else
                    {
                        m_shortPath[i, j] = -1;
                    }
                }
            }

            // 每次添加顶点k，并遍历顶点k
            for (int k = 0; k < size; k++)
            {
                for (int i = 0; i < size; i++)
                {
                    for (int j = 0; j < size; j++)
                    {
                        // Relaxes through k. In the A→B→C example, k = B gives dist[A,C] = 1 + 1 =
                        // 2 < INF, and the predecessor of C from A becomes m_shortPath[B,C], which
                        // is B.
                        if (m_dist[i, k] + m_dist[k, j] < m_dist[i, j])
                        {
                            m_dist[i, j] = m_dist[i, k] + m_dist[k, j];
                            m_shortPath[i, j] = m_shortPath[k, j];
                        }
                    }
                }
            }
        }

        #region Public API

        public string GetMapNameOfNpc(int id)
        {
            string nameOfMap;
            // The bool is ignored, so an entity found on several maps still returns its first map,
            // and an unknown id returns an empty string.
            if (!GetMapName(id, m_npcsfromMap, out nameOfMap))
            { }
            return nameOfMap;
        }

        public string GetMapNameOfMonster(int id)
        {
            string nameOfMap;
            if (!GetMapName(id, m_monstersfromMap, out nameOfMap))
            { }
            return nameOfMap;
        }

        public string GetMapNameOfCollection(int id)
        {
            string nameOfMap;
            if (!GetMapName(id, m_collectionsfromMap, out nameOfMap))
            { }
            return nameOfMap;
        }


        public string GetMapNameOfUseableObj(int id)
        {
            string nameOfMap;
            if (!GetMapName(id, m_useableObjsfromMap, out nameOfMap))
            { }
            return nameOfMap;
        }
        /// <summary>
        /// Returns true only when the id is on exactly one map. For an id on several maps, result
        /// is still the first one in load order but the return is false; on a miss, result is
        /// empty.
        /// </summary>
        public bool GetMapName(int id, Dictionary<int, List<string>> dir, out string result)
        {
            List<string> dataValue = null;
            if (dir.TryGetValue(id, out dataValue))
            {
                if (dataValue.Count > 1)
                {
                    result = dataValue[0];
                    return false;
                }
                result = dataValue[0];
                return true;
            }
            result = "";
            return false;
        }
        #endregion;
    }
}
