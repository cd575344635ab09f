/*
 * Supplies the head-up display with per-unit data: where a unit's overhead marker sits on the UI
 * plane, which relationship flags a character gets, and the text and colour of names, titles and
 * combat numbers. Initialize caches the UI and scene cameras, reads the kill-value threshold and
 * subscribes to map changes so both cameras are re-read after each switch; Uninitialize must run
 * to drop that subscription. RefrashHUDPos depends on the cached cameras and falls back to a
 * far-off sentinel position whenever one is missing or the point is behind the view. The
 * classification, name and combat-text helpers read character properties, the local player and
 * configuration tables, and keep no state besides the threshold.
 */
namespace HUDSys
{
    using System;
    using UnityEngine;
    using System.Collections.Generic;
    using Database;
    using PelnoTra;
    using Common;
    using Game;
    using Network.Messages;

    //内部类
    //主要负责具体数据的实现，配置存储，渲染资源的管理

    //HUDBase主要工作
    /*1.采集系统资源，数据库资源存储
     * 2.采集系统数据，场景数据，头顶单位（角色，NPC，怪物）的数据。
     * 3.保持与输入，输出轮询通信，数据更新。
     * 4.摄像机缓存。
     */
    class HUDBase : Singleton<HUDBase>
    {
        /// <summary>
        /// Default kill-value threshold; Initialize overwrites it from the "evil_threshold" setup
        /// entry when that entry parses as an integer, and otherwise keeps this default.
        /// </summary>
        int mPlayerkillvalue = 1000;//配置杀气值
        public bool mIsTriggerCheckFT = false;

        /// <summary>
        /// Projection source for RefrashHUDPos; replaced on every map change or through
        /// HUDSceneCamera.
        /// </summary>
        Camera mMainCamera;//主摄像机
        Camera mUiCamera;//UI摄像机
        /// <summary>
        /// Located with FindObjectOfType in Initialize, so it stays null when no UGameConfig exists
        /// in the loaded scene.
        /// </summary>
        UGameConfig mGameConfig;//渲染配置，采集

        //初始化HUDBase
        public override void Initialize()
        {
            // WorldState.activeScene is read without a null check here, so Initialize must only
            // run once a scene is active.
            mUiCamera = UIManager.Instance.camera;
            mMainCamera = WorldState.activeScene.camera;
            // Paired with the removal in Uninitialize; without it the cached cameras would stay
            // stale after a map switch.
            Sig.scene.slot_ChangeMap += Scene_slot_ChangeMap;

            mGameConfig = GameObject.FindObjectOfType<UGameConfig>();

            // A missing entry or a setpara that is not an integer keeps the default of 1000;
            // setpara "800" makes any player at 800 or more kill value show as Killer.
            Cfgglobalsetup cfg = Cfgglobalsetup.Get("evil_threshold");
            if (cfg != null)
            {
                int killValue;
                if (int.TryParse(cfg.setpara, out killValue))
                {
                    mPlayerkillvalue = killValue;
                }
            }
        }
        public override void Uninitialize()
        {
            // Must mirror the subscription in Initialize, or the singleton keeps receiving
            // map-change events.
            Sig.scene.slot_ChangeMap -= Scene_slot_ChangeMap;
        }

        /// <summary>
        /// The map argument is not used; the event only signals that both cameras must be re-read.
        /// </summary>
        void Scene_slot_ChangeMap(Cfgmapsetting map)
        {
            //摄像机要求在切换场景后实时更新
            mUiCamera = UIManager.Instance.camera;
            // A full map load has no scene until its level arrives; the main camera stays the same.
            mMainCamera = WorldState.activeScene != null ? WorldState.activeScene.camera : Camera.main;
        }

        //无角色的头顶单位Object设置初始化位置
        public Vector3 GetEntityHeadPos(UniScene.Entity entity)
        {
            // Starts at the sentinel position, which is what a null entity or an entity without a
            // transform returns.
            Vector3 unitPos = HUDConstVariable.HUDObjectExcetionLocation;

            if (entity != null)
            {
                if (entity.transform != null)
                {
                    unitPos = entity.transform.position;

                    if (entity.body != null)
                    {
                        // Adds the height, or the radius when the diameter exceeds the height,
                        // then scales by local Y scale: radius 0.5, height 2, scale 1.5 gives 2 ×
                        // 1.5 = 3; radius 1.5, height 2 gives 1.5 × 1.5 = 2.25.
                        unitPos.y += (entity.body.radius * 2 > entity.body.height ? entity.body.radius : entity.body.height) * entity.transform.localScale.y;
                    }
                    else
                    {
                        // Entities without a body are lifted a fixed 4 units, ignoring their
                        // scale.
                        unitPos.y += 4;
                    }
                }
            }
            return unitPos;
        }

        //根据场景的相机位置更新
        public Vector3 RefrashHUDPos(Vector3 worldPos)
        {

            // Every failure path returns this same far-off point, whether a camera is missing or
            // the point is behind the view.
            Vector3 exceptionPos = HUDConstVariable.HUDObjectExcetionLocation;
            // The cameras are refreshed so a later call can succeed, but this call returns the
            // sentinel even when the refresh found a camera.
            if (mMainCamera == null)
            {
                //untiy 在搬运大型多人场景时可能会导致主摄像机空值
                mUiCamera = UIManager.Instance.camera;
                if (WorldState.activeScene != null)
                {
                    mMainCamera = WorldState.activeScene.camera;
                }
                return exceptionPos;
            }
            // Covers a missing UI camera, which the first branch does not check.
            if (mUiCamera == null || mMainCamera == null)
            {
                return exceptionPos;
            }

            //当前角色世界坐标转屏幕坐标
            Vector3 screenPos = mMainCamera.WorldToScreenPoint(worldPos);
            //当摄像机的Z不属于正值时，证明Object不在视锥中，需要返回Exception范围
            if (screenPos.z < 0)
            {
                return exceptionPos;
            }

            //HUD部分取消Z轴的错位,主要是给到摄像机实际距离，交给摄像机自己调节呈现给到用户的前后关系
            screenPos.z = 0;

            //取得UI平面的世界坐标
            Vector3 loadPos = mUiCamera.ScreenToWorldPoint(screenPos);

            //记录当前位置并返回位置
            exceptionPos = loadPos;

            return exceptionPos;
        }

        //根据要求获取到需要的HUD头冒泡
        public eHUDDataType GetHUDDataType(Character character)
        {
            const int MONTYPE_CALL = 6; //召唤兽都是配置里面的6类

            // Flags are OR-ed in: one role flag from the runtime type, then at most one
            // relationship flag, so results suit IsContain tests.
            eHUDDataType data = eHUDDataType.Undefine;

            if (character == null)
            {
                return data;
            }

            // LocalPlayer is tested later inside the Player branch, so here the local player
            // simply counts as a Player; a character of none of these four types gets no role
            // flag.
            RoleType CharType = RoleType.None;

            if (character is PelnoTra.Player)
                CharType = RoleType.Player;
            else if (character is PelnoTra.Npc)
                CharType = RoleType.Npc;
            else if (character is PelnoTra.Monster)
                CharType = RoleType.Monster;
            else if (character is PelnoTra.Pet)
                CharType = RoleType.Pet;

            switch (CharType)
            {
                case RoleType.Player:
                    data |= eHUDDataType.Player;
                    break;
                case RoleType.Monster:
                    PelnoTra.Monster itemMon = character as PelnoTra.Monster;
                    // The config row is dereferenced without a check, so every monster id must
                    // exist in the monster table.
                    var mon = Cfgmonster.Get(itemMon.id);
                    // Bosses and monster type 6 share the boss name plate; every other monster
                    // uses the ordinary monster name.
                    data |= (mon.IsBoss() || mon.MonsterType == MONTYPE_CALL) ? eHUDDataType.BossName : eHUDDataType.MonsterName;
                    break;
                case RoleType.Npc:
                    data |= eHUDDataType.NPC;
                    break;
                case RoleType.Pet:
                    data |= eHUDDataType.Pet;
                    break;
                default:
                    break;
            }

            // The character's camp feeds the camp switch at the end; playerCmp stays 0 without a
            // local player, which sends players down the ordinary-map path.
            var camp = (Camp)(character.props.GetBaseProp<Int32>(RolebaseAttribute.Camp));
            var playerCmp = 0;
            LocalPlayer local = null;
            local = GameUtil.GetLocalPlayer();
            if (local != null)
            {
                playerCmp = local.props.GetBaseProp<int>(RolebaseAttribute.DarknessCamp);
            }

            // Holds only when the first switch set the Player flag alone; the checks below run in
            // priority order and each returns once a relationship is decided.
            if (data == eHUDDataType.Player)
            {
                var player = character as PelnoTra.Player;

                // Kill value is checked before anything else, so even the local player shows as
                // Killer at or above the threshold.
                if (character.props.GetBaseProp<Int32>(RolebaseAttribute.PubProb_PlayerKillValue) >= mPlayerkillvalue)
                {
                    data |= eHUDDataType.Killer;
                    return data;
                }

                if (character is PelnoTra.LocalPlayer)
                {
                    //自己的部分
                    data |= eHUDDataType.Self;
                    return data;
                }

                // Players in the red or blue battle camps skip this block and are settled by the
                // camp switch.
                if (camp != Camp.CampBlueBattle && camp != Camp.CampRedBattle)
                {
                    // A local darkness camp of 0 keeps the ordinary relationship rules; any other
                    // value switches to the darkness-camp comparison in the else branch.
                    if (playerCmp == 0)//9号地图和其他
                    {
                        // Guild membership is matched only when the local player has a non-zero
                        // guild ID, so two guildless players are not members; friends are matched
                        // by display name rather than role ID.
                        bool isGuildMember = false;
                        if (local != null)
                        {
                            // A target on the local hate list is marked Hatelist before guild,
                            // friend, GvG or team checks.
                            if (local.props.hatelistProp != null && local.props.hatelistProp.Contains(character.code))
                            {
                                data |= eHUDDataType.Hatelist;
                                return data;
                            }

                            //仇恨列表优先
                            //帮派检测部分
                            UInt64 guildID = local.props.GetBaseProp<UInt64>(RolebaseAttribute.GuildID);
                            if (guildID != 0)
                            {
                                isGuildMember = character.props.GetBaseProp<UInt64>(RolebaseAttribute.GuildID) == guildID;
                            }

                        }

                        //好友检测部分
                        var friend = FriendsManager.Instance.allFriends.Find(item => item.m_name == character.props.GetBaseProp<string>(RolebaseAttribute.Name));

                        //gvgmap配置
                        bool isGvG = false;
                        var curScene = WorldState.activeScene;
                        if (curScene != null)
                        {
                            var mapTemp = Cfgmapsetting.Get(curScene.mapId);
                            // Guild-battle status comes from the current map's settings; with no
                            // active scene the map counts as non-GvG.
                            isGvG |= Daily.DailyManager.Instance.IsGuildBattle(mapTemp);
                        }

                        //GVG宣战状态
                        if (isGvG)
                        {
                            // On a guild-battle map every player outside the local guild is an
                            // Enemy, and friend or team ties are ignored.
                            data |= isGuildMember ? eHUDDataType.Friend : eHUDDataType.Enemy;
                            return data;
                        }
                        //内外其他关系
                        if (friend != null || NewTeamManager.Instance.IsTeamMember(player.props.GetBaseProp<ulong>(RolebaseAttribute.RoleID)) || (isGuildMember && camp != Camp.CampRedBattle && !isGvG))
                        {
                            // A friend, a team member found by role ID, or a guild member each
                            // becomes Friend; anyone else falls through to the camp switch.
                            data |= eHUDDataType.Friend;
                            return data;
                        }
                    }
                    else
                    {
                        //特殊地图最高优先级,走的是暗夜阵营
                        int charCamp = character.props.GetBaseProp<Int32>(RolebaseAttribute.DarknessCamp);
                        // Same darkness camp is Friend, any other value Enemy, and the result
                        // returns without the camp switch.
                        if (charCamp != playerCmp)
                        {
                            data |= eHUDDataType.Enemy;
                        }
                        else
                        {
                            data |= eHUDDataType.Friend;
                        }

                        return data;
                    }
                }
            }
            else
            {
                // NPCs never get a relationship flag.
                if (data == eHUDDataType.NPC)
                {
                    return data;
                }
                if (data == eHUDDataType.Pet)
                {
                    //从实体上已经取出主人
                    PelnoTra.Pet petItem = character as PelnoTra.Pet;
                    // A pet owned by the local player is marked Self; other pets continue to the
                    // camp switch.
                    if (petItem != null && petItem.hostEntity == local)
                    {
                        data |= eHUDDataType.Self;
                        return data;
                    }
                }
            }

            //阵营分析
            switch (camp)
            {
                // Player-camp characters become Self, Lover when their code equals the marriage
                // partner's id, or Stranger.
                case Camp.CampPlayer:
                {
                    if (character.IsLocalPlayer())
                    {
                        data |= eHUDDataType.Self;
                    }
                    else
                    {
                        GS2U_MarriageBaseInfo_Sync friendInfo = NewMarriageManager.Instance.marrigaeInfo;
                        if (friendInfo != null && friendInfo.m_id == character.code)
                        {
                            data |= eHUDDataType.Lover;
                        }
                        else
                        {
                            data |= eHUDDataType.Stranger;
                        }
                    }
                    break;
                }
                case Camp.CampMonsterFriendly:
                    data |= eHUDDataType.Friend;
                    break;
                case Camp.CampMonsterEnemies:
                    data |= eHUDDataType.Enemy;
                    break;
                case Camp.CampRedBattle:
                case Camp.CampBlueBattle:

                    // Without a local player the comparison uses CampPlayer, so every red or blue
                    // battle unit then shows as Enemy.
                    Camp playerCamp = Camp.CampPlayer;
                    if (local != null && local.props != null)
                    {
                        playerCamp = (Camp)local.props.GetBaseProp<Int32>(RolebaseAttribute.Camp);
                    }

                    //友方阵营判定
                    if (camp == playerCamp)
                    {
                        data |= eHUDDataType.Friend;
                    }
                    else
                    {
                        data |= eHUDDataType.Enemy;
                    }
                    break;
                default:
                    break;
            }

            return data;
        }

        //只用于Object移除时判定是否要移除任务阻挡等功能，所以此处只处理monster种类，如果修改可能会影响AI的移除。
        [System.Obsolete( "Entity版本的GetHUDDataType不健全不能正常使用" )]
        public eHUDDataType GetHUDDataType(UniScene.Entity entity)
        {
            eHUDDataType data = eHUDDataType.Undefine;

            if (entity == null)
            {
                return data;
            }

            // Only the role encoded in the entity code matters: Collection sets the Player flag,
            // Carrier the NPC flag, and every other role returns no flag.
            switch ( RoleDefine.GetRoleTypeByCode( entity.code ) )
            {
                //处理采集
                case RoleType.Collection:
                    data |= eHUDDataType.Player;
                    break;

                case RoleType.Carrier:
                    data |= eHUDDataType.NPC;
                    break;
                default:
                    break;
            }

            return data;
        }

        //判定关系
        public eHUDCombatMsgType JudgeRelationship(Character character)
        {
            // A null character gets the same neutral result as an unknown camp.
            if (character == null)
                return eHUDCombatMsgType.CombatOnSelfOrFriend;

            // The local player is dereferenced without a check, so this must only be called while
            // one exists.
            Player itemLocal = GameUtil.GetLocalPlayer();

            Camp localCamp = (Camp)itemLocal.props.GetBaseProp<Int32>(RolebaseAttribute.Camp);
            Camp selfCamp = (Camp)character.props.GetBaseProp<Int32>(RolebaseAttribute.Camp);

            // The hate list overrides camp, so even a player-camp character on it counts as an
            // enemy.
            if (itemLocal.props.hatelistProp != null && itemLocal.props.hatelistProp.Contains(character.code))
            {
                return eHUDCombatMsgType.CombatOnEnemy;
            }

            switch (selfCamp)
            {
                case Camp.CampPlayer:
                case Camp.CampMonsterFriendly:
                    return eHUDCombatMsgType.CombatOnSelfOrFriend;
                case Camp.CampMonsterEnemies:
                    return eHUDCombatMsgType.CombatOnEnemy;
                case Camp.CampRedBattle:
                case Camp.CampBlueBattle:
                    {
                        // Red and blue battle units are enemies only when their camp differs from
                        // the local player's.
                        if (selfCamp != localCamp)
                        {
                            return eHUDCombatMsgType.CombatOnEnemy;
                        }
                        return eHUDCombatMsgType.CombatOnSelfOrFriend;
                    }
                default: return eHUDCombatMsgType.CombatOnSelfOrFriend;
            }
        }

        public bool JudgeIsLeft(UniScene.Entity user, UniScene.Entity target)
        {
            // With either entity missing the result defaults to left.
            if (user == null || target == null)
            {
                return true;
            }
            // Both positions go through RefrashHUDPos, so a failed projection puts the sentinel's
            // x of 0 into the comparison.
            Vector3 selfLocalPos = RefrashHUDPos(user.transform.localPosition);
            Vector3 targetPos = RefrashHUDPos(target.transform.localPosition);
            return selfLocalPos.x > targetPos.x;//x轴坐标偏大为left
        }

        //名字颜色
        public Color GetNameColor(Character character)
        {
            // Only NPCs get a distinct name colour; players, monsters and pets all return white.
            if (character is Npc)
            {
                return HUDConstVariable.HUDUnitColorLib[eHUDUnitColor.NpcNameColor];
            }
            return HUDConstVariable.HUDUnitColorLib[eHUDUnitColor.White];
        }

        //拼接名字，到时候美术做UI的时候 NPC可以展示称号，怪物可以展示是否有称号，宠物要展示主人，任务道具要能分辨是什么物品
        public string GetNameStr(Character character)
        {
            // The character must be non-null; its properties are read directly.
            string name = character.props.GetBaseProp<string>(RolebaseAttribute.Name);
            if (character is PelnoTra.Pet)
            {
                Pet pet = character as PelnoTra.Pet;
                // A pet without a host keeps its own name even in the dark land, because the
                // dark-land branch is only the alternative to the pet check.
                if (pet.hostEntity != null)
                {
                    //在暗夜战场中宠物名字设置为空
                    if (Singleton<DarkLandLogic>.Instance.IsInDarkLand)
                    {
                        name = "";
                    }
                    else
                    {
                        string owerName = pet.hostEntity.props.GetBaseProp<string>(RolebaseAttribute.Name);
                        // Owner "A" and pet "B" give "<A>" on one line and "B" on the next.
                        name = string.Format("<{0}>\n{1}", owerName, name);
                    }
                }
            }
            //在暗夜战场中玩家名字并且显示阵营
            else if (Singleton<DarkLandLogic>.Instance.IsInDarkLand)
            {
                // Non-pet characters in the dark land show their camp name instead of their own.
                name = DarkLandLogic.GetCampName(character);
            }
            return name;
        }

        //解析成msg
        public string AnalyzeCombatMsg(int damage, int attackType = -1, bool isMandPAtt = false)
        {
            string msg = "";
            // The default of -1 skips the type prefix; otherwise the first entry of
            // HUDCombatMsgTypeLib whose bits overlap attackType supplies the only prefix, so list
            // order sets precedence.
            if (attackType >= 0)
            {
                for (int i = 0; i < HUDConstVariable.HUDCombatMsgTypeLib.Count; i++)
                {
                    if (((int)HUDConstVariable.HUDCombatMsgTypeLib[i] & attackType) != 0)
                    {
                        msg += HUDConstVariable.HUDCombatMsgTypeResLib[HUDConstVariable.HUDCombatMsgTypeLib[i]];//解析关系
                        break;
                    }
                }

                //本身为宠物攻击
                if (isMandPAtt)
                {
                    // The pet prefix goes in front of any type prefix, and only when attackType
                    // was given.
                    msg = HUDConstVariable.HUDCombatMsgTypeResLib[eHUDCombatMsgType.Pet] + msg;
                }
            }

            if (damage != 0)
            {
                // Positive values gain a plus and negatives lose their sign: 50 becomes "+50",
                // -120 becomes "120" after any prefix.
                msg += damage > 0 ? "+" + damage : Mathf.Abs(damage).ToString();
            }
            else if (msg != HUDConstVariable.HUDCombatMsgTypeResLib[eHUDCombatMsgType.Dodge])
            {
                // Zero damage keeps the message only when it is exactly the dodge prefix; a pet
                // dodge becomes pet prefix plus dodge prefix, no longer matches and is cleared.
                msg = "";
            }
            return msg;
        }

        //用于解析伤害颜色
        public Color AnalyzerCombatMsgColor(int damage, UniScene.Entity user, UniScene.Entity target, bool isMandPAtt, int attackType = -1)
        {
            // Positive values are green; zero or negative is white on the local player and red on
            // anyone else, which requires a non-null target.
            eHUDUnitColor selfOrTargetdamageColor = eHUDUnitColor.White;
            //设置其他的色值
            if (damage > 0)
            {
                selfOrTargetdamageColor = eHUDUnitColor.Green;
            }
            else
            {
                selfOrTargetdamageColor = target.IsLocal() ? eHUDUnitColor.White : eHUDUnitColor.Red;
            }

            if (attackType != -1)
            {
                // Unlike AnalyzeCombatMsg this needs an exact match, so an attackType combining
                // several flags keeps the damage colour.
                switch ((eHUDCombatMsgType)attackType)
                {
                    case eHUDCombatMsgType.Crit:
                        selfOrTargetdamageColor = eHUDUnitColor.Crit;
                        break;
                    case eHUDCombatMsgType.SunderArmor:
                        selfOrTargetdamageColor = eHUDUnitColor.SunderArmor;
                        break;
                    case eHUDCombatMsgType.Dodge:
                        selfOrTargetdamageColor = eHUDUnitColor.Dodge;
                        break;
                }
            }

            // The pet colour is applied last and overrides every other choice.
            if (isMandPAtt)
            {
                selfOrTargetdamageColor = eHUDUnitColor.PetAttack;
            }

            return HUDConstVariable.HUDUnitColorLib[selfOrTargetdamageColor];
        }

        //解析对话框
        public List<string> GetPlizNames(int plizID)
        {
            List<string> names = new List<string>();
            CfgBubbleExpression cfg = CfgBubbleExpression.Get(plizID);
            if (cfg == null)
            {
                return names;
            }
            if (cfg.Expressionlist == null)
            {
                return names;
            }
            // The first and last entries bound an inclusive range of suffixes and entries between
            // them are ignored: name "smile" with [3, 5, 9] yields smile3 through smile9; fewer
            // than two entries, or a first value above the last, yields an empty list.
            if (cfg.Expressionlist.Length <= 1)
            {
                return names;
            }
            int max = cfg.Expressionlist.Length;
            for (int i = cfg.Expressionlist[0]; i <= cfg.Expressionlist[max - 1]; i++)
            {
                names.Add(cfg.name + i);
            }

            return names;
        }

        //根据名字获取到具体配置
        public List<eHUDElement> QueryUnitElement(eHUDUnit unitType)
        {
            // Nothing is cached here; each call asks the HUDWarehouse singleton again.
            return Singleton<HUDWarehouse>.Instance.QueryElementType(unitType);
        }

        //刷新角色称号
        public void RefrashTitle(PelnoTra.Character character, RolebaseAttribute type = RolebaseAttribute.TitleSlot1)
        {
            if (character == null)
            {
                return;
            }

            // Only a change to one of the five title-related slots rebuilds the title; other
            // attributes are ignored.
            if (type == RolebaseAttribute.TitleSlot1
                || type == RolebaseAttribute.TitleSlot2
                || type == RolebaseAttribute.TitleSlot3
                || type == RolebaseAttribute.TitleColorSlot
                || type == RolebaseAttribute.TitleFloorSlot)
            {
                // Titles from slots 1 to 3 are concatenated in order, skipping slots whose ID is 0
                // or less.
                string titleStr = string.Empty;
                //title
                if (character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1) > 0)
                {
                    // A title ID without a usable config entry is logged and skipped, leaving the
                    // other slots intact.
                    try
                    {
                        titleStr += Cfgtitlesystem.Get(character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1)).title;
                    }
                    catch
                    {
                        Debug.LogError("Error title ID = " + character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot1));
                    }
                }

                if (character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2) > 0)
                {
                    try
                    {
                        titleStr += Cfgtitlesystem.Get(character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2)).title;
                    }
                    catch
                    {
                        Debug.LogError("Error title ID = " + character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot2));
                    }
                }
                if (character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3) > 0)
                {
                    try
                    {
                        titleStr += Cfgtitlesystem.Get(character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3)).title;
                    }
                    catch
                    {
                        Debug.LogError("Error title ID = " + character.props.GetBaseProp<int>(RolebaseAttribute.TitleSlot3));
                    }
                }

                //color
                if (character.props.GetBaseProp<int>(RolebaseAttribute.TitleColorSlot) > 0)
                {
                    // The colour slot wraps the whole title in bracket tags built from its config
                    // param; this lookup and the floor lookup below are not guarded like the title
                    // slots.
                    titleStr = "[" + Cfgtitlesystem.Get(character.props.GetBaseProp<int>(RolebaseAttribute.TitleColorSlot)).param + "]" + titleStr + "[-]";
                }

                string titleFloorStr = string.Empty;
                if (character.props.GetBaseProp<int>(RolebaseAttribute.TitleFloorSlot) > 0)
                {
                    titleFloorStr = Cfgtitlesystem.Get(character.props.GetBaseProp<int>(RolebaseAttribute.TitleFloorSlot)).param;
                }

                // The colour argument is always white; any title colour comes from the inline
                // tags.
                HUDManager.GetInstance.SetTitle(character, titleStr, Color.white, titleFloorStr);
            }
        }

        public static Color ConvertColorFromHex(string colorHex)
        {
            // Also called by HUDConstVariable's colour table while its static fields initialise.
            return GameUtil.HexToColor(colorHex, true);
        }

        //数据类型分析
        //判定类型b全位于a中
        public static bool IsContain(eHUDDataType a, eHUDDataType b)
        {
            // True only when every bit of b is set in a; b of Player plus Friend against a of
            // Player alone gives false.
            return (a & b) == b;
        }
        //b,c在a同一类型下，判定有一个满足条件
        public static bool IsOnlyOneHaveTarget(eHUDDataType a, eHUDDataType b, eHUDDataType c)
        {
            // Equality binds tighter than ^, so this is true when exactly one of a and b contains
            // all bits of c, and false when both or neither do.
            return (a & c) == c ^ (b & c) == c;
        }

        /// <summary>
        /// Setting this replaces the camera RefrashHUDPos projects through until the next map
        /// change re-reads it.
        /// </summary>
        public Camera HUDSceneCamera { get { return mMainCamera; } set { mMainCamera = value; } }
        public bool IsTriggerCheckFT { get { return mIsTriggerCheckFT; } set { mIsTriggerCheckFT = value; } }
        /// <summary>
        /// Read-only view of the threshold loaded in Initialize.
        /// </summary>
        public int PlayerKillValueMax { get { return mPlayerkillvalue; } }
    }

}
