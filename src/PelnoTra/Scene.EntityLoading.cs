using System;
using System.Collections.Generic;
using System.IO;
using static PelnoTra.RoleLoader;
using Network;
using Network.Messages;
using Messages = Network.Messages;
using MapElement;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Goods;
using Daily;
using Guild;
using Welfare;
using UniScene;
using ActionSequence;
using PelnoTra.PFSM;

namespace PelnoTra
{
    public partial class Scene : BaseScene
    {
        #region 实体读取&注册
        #region 读关卡

        /// <summary>
        /// 缓存死亡信息
        /// </summary>
        public void RemoveCachedDeadlyMsg(ulong code, int lifeIndex)
        {
            if (m_deadlyMsgCaches.Count == 0)
                return;


            LinkedListNode<Scene.CacheDeadlyMsg> node = m_deadlyMsgCaches.First;
            LinkedListNode<Scene.CacheDeadlyMsg> next;
            while (node != null)
            {
                next = node.Next;
                if (node.Value.m_deadCode == code && node.Value.m_lifeIndex == lifeIndex)
                {
                    m_deadlyMsgCaches.Remove(node);
                }
                node = next;
            }
        }

        public void InsertCachedDeadlyMsg(CacheDeadlyMsg msg, int lifeIndex)
        {
            LinkedListNode<CacheDeadlyMsg> node = m_deadlyMsgCaches.First;
            bool canInsert = true;
            msg.m_lifeIndex = lifeIndex;
            while (node != null)
            {
                if (node.Value.m_deadCode == msg.m_deadCode && node.Value.m_msg == msg.m_msg)
                {
                    canInsert = false;
                    break;
                }
                node = node.Next;
            }

            if (canInsert)
            {
                m_deadlyMsgCaches.AddLast(msg);
                m_deadCurrentTime = 2.0f;
            }
        }

        public void MarkCachedDeadlyMsgInvalid(uint code, int lifeIndex)
        {
            if (m_deadlyMsgCaches.Count == 0)
                return;

            LinkedListNode<Scene.CacheDeadlyMsg> node = m_deadlyMsgCaches.First;
            LinkedListNode<Scene.CacheDeadlyMsg> next;
            while (node != null)
            {
                next = node.Next;
                if (node.Value.m_deadCode == code && node.Value.m_lifeIndex == lifeIndex)
                {
                    node.Value.MakeDelete();
                }
                node = next;
            }
        }

        public void ReplaceModelWithPlaceholder()
        {
#if UNITY_EDITOR
            foreach (Entity ent in entities)
            {
                RoleLoader.Util.ReplaceModelWithPlaceholder(ent.gameObject);
            }
#endif
        }
        /// <summary>
        /// 根据映射文件和设计师配置中需要加载资源的Id，将所有的资源路径整合出来并返回
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public static List<ModelPathInfo> GetModelInfoFromFile(string fileName)
        {
            List<ModelPathInfo> result = new List<ModelPathInfo>();
            List<string> list = GetEntitiesPathFromFile(fileName);
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    if (!string.IsNullOrEmpty(list[i]))
                    {
                        string[] info = list[i].Split(',');
                        if (info.Length >= 2)
                        {
                            int count = 0;
                            int.TryParse(info[1], out count);
                            result.Add(new ModelPathInfo(info[0], count));
                        }
                    }
                }
            }

            return result;
        }
        //得到物件路径集合
        public static List<string> GetEntitiesPathFromFile(string fileName)
        {
            List<string> list = null;

            FileInfo file = new FileInfo(fileName);
            if (!file.Exists)
            {
                return null;
            }

            using (Stream fstream = new FileStream(file.FullName, FileMode.Open, FileAccess.Read))
            {
                if (fstream.Length > 0)
                {
                    using (StreamReader fread = new StreamReader(fstream, System.Text.Encoding.UTF8))
                    {
                        if (fread != null)
                        {
                            string info = null;
                            while ((info = fread.ReadLine()) != null)
                            {
                                if (!string.IsNullOrEmpty(info))
                                {
                                    if (list == null)
                                        list = new List<string>();

                                    list.Add(info);
                                }
                            }
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 得到地图所有资源路径（中心点、范围不传则返回地图所有东西）
        /// </summary>
        /// <param name="mapSetting"></param>
        /// <param name="centerPos"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static List<string> GetEntitiesPathOfMap(Database.Cfgmapsetting mapSetting, Vector3? centerPos = null, float distance = float.MaxValue)
        {
            if (WorldState.activeScene == null)
                return null;

            MapInfoData.MapBody mapInfo = WorldState.activeScene.GetMapBody((int)(mapSetting.id));
            if (mapInfo != null)
            {
                List<string> entPathLists = new List<string>();
                GetMonsterResoursePathOfMap(mapSetting, mapInfo, entPathLists, centerPos, distance);
                GetNpcResoursePathOfMap(mapInfo, entPathLists, centerPos, distance);
                GetCollectionResoursePathOfMap(mapInfo, entPathLists, centerPos, distance);
                GetUseableObjResoursePathOfMap(mapSetting, mapInfo, entPathLists, centerPos, distance);


                return entPathLists;
            }
            return null;
        }



        /// <summary>
        /// 获取指定地图下的Monster资源(指定位置+半径)
        /// </summary>
        /// <param name="mapInfo"></param>
        /// <param name="centerPos"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static void GetMonsterResoursePathOfMap(Database.Cfgmapsetting mapSetting, MapInfoData.MapBody mapInfo, List<string> result, Vector3? centerPos, float distance = float.MaxValue)
        {
            if (mapInfo != null)
            {
                List<int> incIDs = new List<int>();

                var monsterList = mapInfo.mapMonsterStubs;
                for (int i = 0; i < monsterList.Count; i++)
                {
                    //判断仅包含一次
                    if (!incIDs.Exists(m => m == monsterList[i].m_id))
                    {
                        if (centerPos != null && Vector3.Distance(centerPos.Value, monsterList[i].m_pos) < distance)
                        {
                            incIDs.Add(monsterList[i].m_id);
                        }
                        else if (centerPos == null)
                        {
                            incIDs.Add(monsterList[i].m_id);
                        }
                    }
                }

                //附加怪物
                var additonalMonsters = mapSetting.GetAdditionalMonsterIds();
                for (int i = 0; i < additonalMonsters.Count; i++)
                {
                    if (!incIDs.Contains(additonalMonsters[i]))
                    {
                        incIDs.Add(additonalMonsters[i]);
                    }
                }

                //生成怪物路径
                for (int i = 0; i < incIDs.Count; i++)
                {
                    Database.Cfgmonster monster = Database.Cfgmonster.GetFromDict((int)incIDs[i]);
                    if (monster != null)
                    {
                        string path = RoleLoader.EntityInfo.GetResourcePath(monster);
                        if (!result.Exists(m => m == path))
                            result.Add(RoleLoader.EntityInfo.GetResourcePath(monster));
                    }
                }
            }
        }
        /// <summary>
        /// 获取指定地图下的NPC资源(指定位置+半径)
        /// </summary>
        /// <param name="mapInfo"></param>
        /// <param name="centerPos"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static void GetNpcResoursePathOfMap(MapInfoData.MapBody mapInfo, List<string> result, Vector3? centerPos, float distance = float.MaxValue)
        {
            if (mapInfo != null)
            {
                List<int> incIDs = new List<int>();

                var npcList = mapInfo.mapNpcStubs;
                for (int i = 0; i < npcList.Count; i++)
                {
                    //判断仅包含一次
                    if (!incIDs.Exists(m => m == npcList[i].m_id))
                    {
                        if (centerPos != null && Vector3.Distance(centerPos.Value, npcList[i].m_pos) < distance)
                        {
                            incIDs.Add(npcList[i].m_id);
                        }
                        else if (centerPos == null)
                        {
                            incIDs.Add(npcList[i].m_id);
                        }
                    }
                }

                for (int i = 0; i < incIDs.Count; i++)
                {
                    Database.Cfgnpc npc = Database.Cfgnpc.Get((int)incIDs[i]);
                    if (npc != null)
                    {
                        string path = RoleLoader.EntityInfo.GetResourcePath(npc);
                        if (!result.Exists(m => m == path))
                            result.Add(RoleLoader.EntityInfo.GetResourcePath(npc));
                    }
                }
            }
        }

        /// <summary>
        /// 获取指定地图下的采集资源(指定位置+半径)
        /// </summary>
        /// <param name="mapInfo"></param>
        /// <param name="centerPos"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static void GetCollectionResoursePathOfMap(MapInfoData.MapBody mapInfo, List<string> result, Vector3? centerPos, float distance = float.MaxValue)
        {
            if (mapInfo != null)
            {
                List<int> incIDs = new List<int>();

                var collectionList = mapInfo.mapCollections;
                for (int i = 0; i < collectionList.Count; i++)
                {
                    //判断仅包含一次
                    if (!incIDs.Exists(m => m == collectionList[i].m_id))
                    {
                        if (centerPos != null && Vector3.Distance(centerPos.Value, collectionList[i].m_pos) < distance)
                        {
                            incIDs.Add(collectionList[i].m_id);
                        }
                        else if (centerPos == null)
                        {
                            incIDs.Add(collectionList[i].m_id);
                        }
                    }
                }

                for (int i = 0; i < incIDs.Count; i++)
                {
                    Database.Cfgobject collection = Database.Cfgobject.Get((int)incIDs[i]);
                    if (collection != null)
                    {
                        string path = RoleLoader.EntityInfo.GetResourcePath(collection);
                        if (!result.Contains(path))
                            result.Add(path);
                    }
                }
            }
        }

        /// <summary>
        /// 获取指定地图下的可使用物体资源(指定位置+半径)
        /// </summary>
        /// <param name="mapInfo"></param>
        /// <param name="centerPos"></param>
        /// <param name="distance"></param>
        /// <returns></returns>
        public static void GetUseableObjResoursePathOfMap(Database.Cfgmapsetting mapSetting, MapInfoData.MapBody mapInfo, List<string> result, Vector3? centerPos, float distance = float.MaxValue)
        {
            if (mapInfo != null)
            {
                List<int> incIDs = new List<int>();

                var useableObjList = mapInfo.mapUseableObjs;
                for (int i = 0; i < useableObjList.Count; i++)
                {
                    //判断仅包含一次
                    if (!incIDs.Exists(m => m == useableObjList[i].m_id))
                    {
                        if (centerPos != null && Vector3.Distance(centerPos.Value, useableObjList[i].m_pos) < distance)
                        {
                            incIDs.Add(useableObjList[i].m_id);
                        }
                        else if (centerPos == null)
                        {
                            incIDs.Add(useableObjList[i].m_id);
                        }
                    }
                }

                //附加物件
                var additonalObjs = mapSetting.GetAdditionalObjIds();
                for (int i = 0; i < additonalObjs.Count; i++)
                {
                    if (!incIDs.Contains(additonalObjs[i]))
                    {
                        incIDs.Add(additonalObjs[i]);
                    }
                }

                for (int i = 0; i < incIDs.Count; i++)
                {
                    Database.Cfgobject useableObj = Database.Cfgobject.Get((int)incIDs[i]);
                    if (useableObj != null)
                    {
                        string path = RoleLoader.EntityInfo.GetResourcePath(useableObj);
                        if (!result.Contains(path))
                            result.Add(path);
                    }
                }
            }
        }

        //设置灯光贴图
        public static void ApplyLightMap(List<Texture2D> tex, LightProbes c)
        {
            if (tex == null || tex.Count == 0)
                return;

            //灯光贴图
            List<Texture2D> texList = new List<Texture2D>(tex.Count);

            for (int i = 0; i < tex.Count; i++)
            {
                if (tex[i] != null)
                    texList.Add(tex[i]);
            }

            if (texList.Count > 0)
            {
                var lightMaps = new List<LightmapData>(texList.Count);

                for (int i = 0; i < texList.Count; i++)
                {
                    LightmapData data = new LightmapData();
                    data.lightmapLight = texList[i];
                    lightMaps.Add(data);
                }

                LightmapSettings.lightmaps = lightMaps.ToArray();
            }

            //灯光探针贴图
            if (c != null)
                LightmapSettings.lightProbes = c;
        }
        public static void Transfer2Pos(uint mapid, float x,float y)
        {
            string mapName = string.Empty;
            Database.Cfgmapsetting record = Database.Cfgmapsetting.Get((int)mapid);
            if(record!=null)
            {
                mapName = record.name;
            }
            if((WorldState.activeScene.mapId != mapid) )
            {
                ActionSequenceMaster.Instance.AddAction("Transfer2PosAction", new AUDFlyToTreasureMap(mapid));
            }

            ActionSequenceMaster.Instance.AddAction("Transfer2PosAction", new AUMoveToPosition(new Vector3(x, 0, y), 5.0f));
        }
        public static bool CheckMapCanTransfer(int mapid)
        {
            Database.Cfgmapsetting mapsetting = Database.Cfgmapsetting.Get((int)mapid);
            if (mapsetting != null && mapsetting.type == (int)EMapType.Normal)
                return true;
            return false;
        }

        /// <summary>
        /// 请求传送到指定地图，指定位置
        /// </summary>
        /// <param name="mapid">地图ID</param>
        /// <param name="x">横坐标</param>
        /// <param name="y">纵坐标</param>
        public static void Transfer2PosByFly(uint mapid, float x, float y)
        {
            Database.Cfgmapsetting record = Database.Cfgmapsetting.Get((int)mapid);
            if (record != null && ResourcePatch.CheckSceneAssetFile(record.id,record.GetLevelName()))
            {
                Network.Messages.U2GS_Transfer2NewPos msg = new Network.Messages.U2GS_Transfer2NewPos();
                msg.m_mapID = mapid;
                msg.m_x = x;
                msg.m_y = y;
                Network.Networker.Instance.SendMessage(msg);
            }
        }
        /// <summary>
        /// 进入指定地图
        /// </summary>
        /// <param name="mapid">地图ID</param>
        public static void EnterCopyMap(int mapid)
        {
            Database.Cfgmapsetting record = Database.Cfgmapsetting.Get(mapid);
            if (record != null && ResourcePatch.CheckSceneAssetFile(record.id,record.GetLevelName()))
            {
                Network.Messages.U2GS_EnterCopyMap msg = new Network.Messages.U2GS_EnterCopyMap();
                msg.m_copyMapID = (ushort)mapid;

                Network.Networker.Instance.SendMessage(msg);
            }

        }

        #endregion

        private void RegisterGameEventHandler()
        {
            Game.Sig.goods.slot_GoodsUpdateOne += OnGoodsUpdateOne;
            Game.Sig.mission.slot_EnterPlanesInstance += OnEnterPlanesInstance;
        }
        private void UnregisterGameEventHandler()
        {
            Game.Sig.goods.slot_GoodsUpdateOne -= OnGoodsUpdateOne;
            Game.Sig.mission.slot_EnterPlanesInstance -= OnEnterPlanesInstance;

        }

        private void OnEnterPlanesInstance()
        {
            this.FreezeLocalPlayer(0.5f);
        }

        private void OnGoodsUpdateOne(byte bagType, byte sortId)
        {
            LocalPlayer lp = GetLocalPlayer();
            if (lp != null && null != lp.props)
            {
                if (bagType == (byte)Goods.ContainerType.item_equip && Character.CheckNeedEquipType(sortId))
                {
                    Goods.GoodsInfoBase goods = Singleton<BackpackInfoManager>.Instance.GetGoodsByIndex((Goods.ContainerType)bagType, sortId);
                    if (goods == null)
                    {
                        lp.UnEquip((EquipmentDefine.EquipmentType)sortId);
                    }
                    else
                    {
                        Goods.EquipInfo equipinfo = goods as Goods.EquipInfo;
                        if (null != equipinfo)
                        {
                            lp.Equip((EquipmentDefine.EquipmentType)(int)sortId, (int)goods.m_id);
                        }
                    }
                }

                if (bagType == (byte)Goods.ContainerType.item_equip)
                {
                    Singleton<RedPointManager>.Instance.MarkRedPointChange(RedPointType.EquipRefining, RedPointType.EquipUpStar, RedPointType.EquipInlay, RedPointType.EquipSmelt, RedPointType.EquipRecast);
                }
            }


        }

        #region 加载实体
        /// <summary>
        /// 加载任意实体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="baseInfo"></param>
        /// <param name="userLod"></param>
        /// <param name="postLoadCallback">初始化完成后的回调，需要在回调中执行一些操作时指定，例如部分动作依赖与配置，需要在配置加载完成后使用的时候,
        ///                               如果你使用回调返回的指针，你需要自行保证回调被调用时，该指针还是未释放的有效指针</param>
        /// <returns></returns>
        public T LoadEntity<T>(RoleLoader.EntityInfo baseInfo, ModelLODLevel userLod = ModelLODLevel.Default, Action<T> postLoadCallback = null) where T : Entity, new()
        {
            bool rigisted = false;
            T newEntity = null;
            if (!entities.Contains(baseInfo.m_code))
            {
                newEntity = new T();
                try
                {
                    if (newEntity.Initialize(this, baseInfo))
                    {
                        if (entities.Add<T>(newEntity, !(newEntity is LocalPlayer)))
                        {
                            UniScene.BaseScene.SetEntityLODColddown(baseInfo.m_code);

                            if (null != postLoadCallback)
                            {
                                try { postLoadCallback(newEntity); }
                                catch (Exception) { }
                            }

                            rigisted = true;
                        }
                    }
                }
                finally
                {
                    if (!rigisted)
                    {
                        if (newEntity != null)
                        {
                            newEntity.Uninitialize();
                            newEntity = null;
                        }
                    }
                }
            }

            return newEntity;
        }

        public bool LoadNpc(RoleLoader.NpcInitInfo baseInfo)
        {
            return LoadEntity<Npc>(baseInfo, ModelLODLevel.Default, e =>
            {
                Game.Sig.npc.emit_NPCEntityInited(e);
                e.SyncInfo(baseInfo);
            }) != null;
        }

        public bool LoadMonster(RoleLoader.MonsterInitInfo baseInfo)
        {
            return LoadEntity<Monster>(baseInfo, ModelLODLevel.Default, e =>
            {
                Game.Sig.monster.emit_MonsterEntityInited(e);
            }) != null;
        }

        public bool LoadCarrier(RoleLoader.CarrierInitInfo baseInfo)
        {
            return LoadEntity<Carrier>(baseInfo) != null;
        }

        public Pet LoadPet(RoleLoader.PetInitInfo baseInfo)
        {
            // 没有主宠 不加载被动跟随宠物
            if (baseInfo.m_host == 0)
                return null;

            return LoadEntity<Pet>(baseInfo, ModelLODLevel.Default, e => { });
        }

        public bool LoadLocalPlayer(RoleLoader.LocalPlayerInitInfo baseInfo)
        {
            LocalPlayer lp = GetLocalPlayer();

            if (lp != null)
            {
                
                Singleton<BattleRoyaleManager>.Instance.ResetEquip(lp);
            }

            if (lp != null)
            {
                lp.props.SetBaseProp(RolebaseAttribute.CrossFlaging, (lp.props.GetBaseProp<int>(RolebaseAttribute.CrossFlaging) == baseInfo.m_crossFlag) ? 0 : 1);

                if (lp.code != baseInfo.m_code)
                {
                    entities.Remove(lp.code);
                }
                else
                {
                    lp.SyncInfo(baseInfo);
                }

                
            }
            
            LocalPlayer newLP = LoadEntity<LocalPlayer>(baseInfo, ModelLODLevel.Default, e =>
            {
                LocalPlayerRoot.BindInstance(e.gameObject.transform);

                entities.SetLocalPlayer(e);

                SetLocalPlayer(entities.localPlayer as LocalPlayer);
            });

            return newLP != null;
        }

        public bool LoadRemotePlayer(RoleLoader.PlayerInitInfo baseInfo)
        {
            RemotePlayer newRP = LoadEntity<RemotePlayer>(baseInfo, ModelLODLevel.Default, e => { });

            return newRP != null;
        }
        #endregion

        #region 更换场景，重新加载宠物、玩家
        public void ReLoadPets()
        {
            LocalPlayer lp = entities.localPlayer as LocalPlayer;
            if (lp != null)
            {
                float x = lp.props.GetBaseProp<float>(RolebaseAttribute.M_x);
                float y = lp.props.GetBaseProp<float>(RolebaseAttribute.M_y);

                ReLoadPets(x, y);
            }
        }
        public bool ReLoadPets(float x, float z)
        {
            PetsData petsData = LPersistentData.petsData;

            if (petsData != null)
            {
                for (int i = 0; i < petsData.Count; i++)
                {
                    PetData petData = petsData[i];

                    // 存储的数据有问题
                    if (petData.code == 0 || petData.trans == null || petData.data == null || petData.data.Count != (int)PetObjectDef.POD_COUNT)
                    {
                        // 加载出错，数据有问题，不应该进入到这里，万一进入了做下处理
                        // 模型资源不删除

                        if (petData.trans != null)
                            GameObject.DestroyImmediate(petData.trans.gameObject);

                        if (petData.data != null)
                        {
                            for (int j = 0; j < petData.data.Count; j++)
                                petData.data[j] = null;

                            petData.data.Clear();
                            petData.data = null;
                        }
                    }
                    else
                    {
                        if (!entities.Contains(petData.code))
                        {
                            RoleLoader.PetInitInfo baseInfo = new RoleLoader.PetInitInfo();
                            baseInfo.m_code = petData.code;
                            baseInfo.m_x = x;
                            baseInfo.m_z = z;

                            Pet newEntity = new Pet();

                            Vector2 wp = new Vector2(baseInfo.m_x, baseInfo.m_z);

                            if (newEntity.ReInitialize(petData.trans.gameObject, petData.skin, this, wp, petData.code))
                            {
                                newEntity.ReLoadCachedObject(petData);

                                entities.Add<Pet>(newEntity, true);
                            }
                            else
                            {
                                newEntity.Uninitialize();
                            }
                        }
                    }
                }
            }

            //没有petDatas下也要释放缓存
            if (LPersistentData.petsData != null)
                LPersistentData.petsData.Clear();

            return true;
        }
        public bool ReloadPlayer(float x, float z)
        {
            if (LocalPlayerRoot.player != null)
            {
                LocalPlayer newLocalPlayer = new LocalPlayer();
                if (newLocalPlayer != null)
                {
                    if (newLocalPlayer.ReInitialize(LocalPlayerRoot.player.gameObject, LPersistentData.playerModel, this, new Vector2(x, z), LPersistentData.playerCode))
                    {
                        newLocalPlayer.doubleMounted = LPersistentData.doubleMount;

                        if (entities.Add<LocalPlayer>(newLocalPlayer, false))
                        {
                            entities.SetLocalPlayer(newLocalPlayer);
                            TryRunPerSceneScript();
                        }
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion
        #endregion

        #region 对网络消息的响应
        private void OnNetMessage(Network.Messages.GS2U_PlayerBaseInfo msg)
        {
            if (LoadLocalPlayer(new RoleLoader.LocalPlayerInitInfo(msg.m_baseInfo)))
            {
                // 角色创建后设置相机目标
                this.SetCameraTarget(entities.localPlayer);
                LocalPlayer localPlayer = GetLocalPlayer();
                if(localPlayer != null && localPlayer.scene != null)
                {
                    var setting = Database.Cfgmapsetting.Get(localPlayer.scene.mapId);
                    if (setting != null)
                        localPlayer.ResetDirection(setting.role_direction);
                }
                
                if (localPlayer != null)
                    PlatformInterface.getOrderList(Singleton<LoginLogic>.Instance.loginInfo.selectedLSInfo.serverid, localPlayer.GetProp_RoleID());

                RechargeData.dealPayCallback = true;
            }
            Singleton<WelfareManager>.Instance.RefreshOperatorAct();

            ///切换Loading到World
            SceneLoadingState.ChangeStateFromLoadingToWorld();

            TryRunPerSceneScript();

            //清空外挂检测缓存
            ItemCheck.UnInitialize();

            //清除登录特殊情况标识
            Singleton<LoginLogic>.Instance.ClearSpecialLoginMark();
        }

        //网络消息响应
        void OnNetMessage(Network.Messages.GS2U_LookInfoPlayer msg)
        {
            if (entities != null)
            {
                msg.m_servername = Database.Cfgserverstrings.ParseNotice(msg.m_servername);

                this.m_defferRemoveCache.Remove(msg.m_code);

                RemotePlayer player = this.Find<RemotePlayer>(msg.m_code);


                RoleLoader.PlayerInitInfo baseInfo = new RoleLoader.PlayerInitInfo(msg);
                if (player == null)
                {
                    LoadRemotePlayer(baseInfo);
                }
                else
                {
                    player.SyncInfo(baseInfo);
                }
            }
        }

        //网络消息响应
        void OnNetMessage(Network.Messages.GS2U_MonsterList msg)
        {
            if (msg.m_monster_list != null)
            {
                for (int i = 0; i < msg.m_monster_list.Count; ++i)
                {
                    LookInfoMonster monster = msg.m_monster_list[i];

                    Database.Cfgmonster cfg = Database.Cfgmonster.GetFromDict((int)monster.m_id);
                    if (cfg != null)
                        monster.m_name = cfg.ShowName;
                    this.m_defferRemoveCache.Remove(monster.m_code);
                    if (monster.m_type == 0)
                    {
                        MonsterInitInfo baseInfo = new MonsterInitInfo(monster);
                        Monster mon = this.Find<Monster>(baseInfo.m_code);

                        //女神下魔
                        if (mon == null)
                        {
                            Player player = this.Find<Player>(monster.m_usercode);
                            if (player != null)
                            {
                                Vector3 targetPos = GetTerrainPosition(monster.m_x, monster.m_y);

                                StateBuffGoddess state = null;
                                if (cfg != null && cfg.MonsterType == (int)EntityDefine.MonsterType.name_goddess)
                                {
                                    state = player.pfsm.FindById((uint)StateMashineState.player_buff_goddess) as StateBuffGoddess;
  
                                    if (state != null)
                                    {
                                        state.GoToGoddessCreateWorldPos(targetPos);
                                    }
                                    else
                                    {
                                        player.pfsm.TryTransTo((uint)StateMashineState.player_buff_goddess);
                                        state = player.pfsm.FindById((uint)StateMashineState.player_buff_goddess) as StateBuffGoddess;
                                        state.GoToGoddessCreateWorldPos(targetPos);
                                    }
                                }
                            }

                            LoadMonster(baseInfo);
                        }
                        else
                        {
                            mon.SyncInfo(baseInfo);
                        }

                        Monster mt = this.Find<Monster>(baseInfo.m_code);
                        if (mt != null)
                        {
                            mt.m_usercode = monster.m_usercode;
                        }

                        Singleton<DailyManager>.Instance.IsWildBossBelongto((int)monster.m_id, monster.m_code, true);
                    }
                    else if (monster.m_type == 1)
                    {
                        CarrierInitInfo baseInfo = new CarrierInitInfo(monster);
                        Carrier ca = this.Find<Carrier>(baseInfo.m_code);
                        if (ca == null)
                        {
                            LoadCarrier(baseInfo);
                        }
                        else
                        {
                            ca.SyncInfo(baseInfo);
                        }
                    }
                }
            }
        }

        //网络消息响应
        void OnNetMessage(Network.Messages.GS2U_TaskUseItemList msg)
        {
            if (null != msg.m_useItemlist)
            {
                for (int i = 0; i < msg.m_useItemlist.Count; ++i)
                {
                    UseableObjInfo baseInfo = new UseableObjInfo(msg.m_useItemlist[i]);

                    this.m_defferRemoveCache.Remove(baseInfo.m_code);
                    UseableObject ent = this.Find<UseableObject>(baseInfo.m_code);
                    if (ent == null)
                    {
                        UseableObject newEntity = new UseableObject();
                        newEntity.Initialize(this, baseInfo);
                        this.entities.Add<UseableObject>(newEntity, true);
                    }
                    else
                    {
                        ent.SyncInfo(baseInfo);
                    }
                }
            }
        }

        //网络消息响应
        void OnNetMessage(Network.Messages.GS2U_MissionObjectList msg)
        {
            if (null != msg.m_missionObj_list)
            {
                for (int i = 0; i < msg.m_missionObj_list.Count; ++i)
                {
                    CollectionInfo baseInfo = new CollectionInfo(msg.m_missionObj_list[i]);

                    this.m_defferRemoveCache.Remove(baseInfo.m_code);
                    MissionObject ent = this.Find<MissionObject>(baseInfo.m_code);
                    if (ent == null)
                    {
                        Collection newEntity = new Collection();
                        newEntity.Initialize(this, baseInfo);
                        this.entities.Add(newEntity, true);
                    }
                    else
                    {
                        ent.SyncInfo(baseInfo);
                    }
                }
            }
        }

        #region  创建Npc
        internal void InitNpc()
        {
            if (tempNpcList != null && WorldState.activeScene != null)
            {
                Database.Cfgmapsetting mapSetting = Database.Cfgmapsetting.Get(WorldState.activeScene.mapId);
                bool guildSnowman = (mapSetting != null && Singleton<DailyManager>.Instance.IsGuildSnowmanMap(mapSetting));
                bool guildFacility = (mapSetting != null && Singleton<DailyManager>.Instance.IsGuildFacilitiesMap(mapSetting));
                bool IsGuildBattle = (mapSetting != null && Singleton<DailyManager>.Instance.IsGuildBattle(mapSetting));

                for (int i = 0; i < tempNpcList.Count; ++i)
                {
                    if (tempNpcList[i].m_id == 5400u && !Singleton<GameSettingData>.Instance.TryGetEnumIndexedServerDataFromDict_Bool(1673602u))
                        continue;

                    Database.Cfgnpc cfg = Database.Cfgnpc.Get((int)tempNpcList[i].m_id);

                    if (cfg != null)
                    {
                        bool IsNpcSet = Singleton<GuildManager>.Instance.NpcIsSet(cfg.id);
                        tempNpcList[i].m_name = IsNpcSet ? (tempNpcList[i].m_name == "_" ? cfg.refname : (tempNpcList[i].m_name + cfg.name)) : cfg.name;

                        RoleLoader.NpcInitInfo baseInfo = new RoleLoader.NpcInitInfo(tempNpcList[i]);

                        this.m_defferRemoveCache.Remove(baseInfo.m_code);
                        Npc nt = this.Find<Npc>(baseInfo.m_code);
                        if (nt != null)
                        {
                            nt.SyncInfo(baseInfo);
                        }
                        else
                        {
                            LoadNpc(baseInfo);
                        }

                        if(guildSnowman)
                        {
                            Singleton<GuildManager>.Instance.SetSnowModel(tempNpcList[i]);
                        }

                        if(IsNpcSet)
                        {
                            Singleton<GuildManager>.Instance.SetSetNpcs(tempNpcList[i], cfg);
                        }

                        Database.Cfgride_system systemCfg = null;
                        if (Database.Cfgride_system.IsSystemNPCSet(cfg.id, out systemCfg) && systemCfg != null)
                            Singleton<GuildManager>.Instance.SetSystemNPCSet(tempNpcList[i].m_code, systemCfg);
                        
                        //模型设置
                        if (IsGuildBattle)
                        {
                            Singleton<GuildManager>.Instance.SetOwnerBaseNpc(tempNpcList[i]);
                        }
                    }
                }

                tempNpcList = null;
            }
        }
        void OnNetMessage(Network.Messages.GS2U_NpcList msg)
        {
            tempNpcList = msg.m_npc_list;
            InitNpc();
        }
        #endregion

        #region 修改Npc称号
        void OnNetMessage(GS2U_NpcTitleChange msg)
        {
            if (msg.m_npclists != null)
            {
                for (int i = 0; i < msg.m_npclists.Count; i++)
                {
                    NpcTitle info = msg.m_npclists[i];
                    Npc mon = this.Find<Npc>(info.m_npccode);
                    if (mon != null && null != mon.props)
                    {
                        mon.props.SetBaseProp(RolebaseAttribute.GuildName, msg.m_npclists[i].m_new_title);
                    }
                }
            }
        }
        #endregion

        void OnNetMessage(Network.Messages.GS2U_PetList msg)
        {
            if (entities != null)
            {
                if(msg.m_pet_list != null)
                {
                    for (int i = 0; i < msg.m_pet_list.Count; ++i)
                    {
                        Database.Cfgpet cfg = Database.Cfgpet.Get((int)msg.m_pet_list[i].m_id);

                        LookInfoPet pet = msg.m_pet_list[i];

                        RoleLoader.PetInitInfo baseInfo = new RoleLoader.PetInitInfo(pet);
                        
                        this.m_defferRemoveCache.Remove(baseInfo.m_code);
                        Pet pt = this.Find<Pet>(baseInfo.m_code);
                        if (pt != null)
                        {
                            pt.SyncInfo(baseInfo);
                        }
                        else
                        {
                            pt = LoadPet(baseInfo);
                        }


                        //仅测试
                        MainPanel mainPanel = Common.UIManager.Instance.FindUISceneByType<MainPanel>(false);
                        if (mainPanel != null)
                        {
                            RolePetHead rolePetHead = mainPanel.m_rolePet;
                            rolePetHead.SyncInfoPetInfo(pt);
                        }

                    }
                }
              
            }
        }
        #endregion
    }
}
