/*
 * Maps numeric message ids to factory delegates that build a message from a BinaryReader. It also
 * keeps the reverse map from each delegate's declaring class back to its id, and runs a fixed-size
 * pool that holds spent instances of a few listed message kinds so they can be handed out again.
 * Initialize fills both maps through RegisterMessageId; after that, Create dispatches on an id and
 * GetMessageId answers the class-to-id question. The pool works in three steps: RecycleMessage
 * parks an instance and marks its slot new, ClearCacheNewFlag clears every new mark, and only then
 * can ReuseMessage return that instance. All state is static, so every caller in the process
 * shares one registry and one pool.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// Every member below is static, so callers use the class name directly and an instance would
    /// carry no state of its own.
    /// </summary>
    public class MessageFactory
    {
        /// <summary>
        /// Shape every registered factory must have. Create passes its reader through unchanged, so
        /// whatever the delegate reads advances the caller's stream, and the delegate's return
        /// value becomes Create's return value as is.
        /// </summary>
        public delegate BaseMessage CreateFunc(BinaryReader s);

        /// <summary>
        /// Dictionary value type for the id registry. It carries nothing but the factory delegate,
        /// so a successful lookup in Create is followed by a call through item.create.
        /// </summary>
        public class Item
        {
            public CreateFunc create;
        }

        /// <summary>
        /// Id registry keyed by the MessageType value cast to int. Only RegisterMessageId writes to
        /// it, and for any key the first registration that gets in is kept, because later attempts
        /// for that key return false without touching it.
        /// </summary>
        private static Dictionary<int, Item> items = new Dictionary<int, Item>();
        /// <summary>
        /// Reverse registry from the class that declares the registered method to the same int id.
        /// RegisterMessageId refuses a pair if either the id is already in items or the class is
        /// already here, so the two maps always hold the same pairs and each class stands for at
        /// most one id.
        /// </summary>
        private static Dictionary<Type, int> types = new Dictionary<Type, int>();

        /// <summary>
        /// The only message kinds the pool will accept. A kind's position in this array is also its
        /// index into eachTypeCacheNum, so reordering is harmless but every index-based count must
        /// follow the array. With the 9 entries listed, GetCacheTypeIndex returns 0 for BuffInfo
        /// through 8 for PropSync, and each added entry grows the pool by 20 slots.
        /// </summary>
        private static MessageType[] arrNeedCacheId = new MessageType[]
        {
             MessageType.MSG_GS2U_BuffInfo,                  //Buff信息
			 MessageType.MSG_GS2U_AttackResult,              //攻击结果
			 MessageType.MSG_GS2U_UseSkillToObject,          //释放目标技能
			 MessageType.MSG_GS2U_MoveInfo,                  //移动信息
			 MessageType.MSG_GS2U_BuffHurt,                  //Buff的直接伤害
			 MessageType.MSG_GS2U_CarrierUseSkillToObject,   //释放目标技能
			 MessageType.MSG_GS2U_ForceDeadNow,			     //强制死亡
			 MessageType.MSG_GS2U_AchieveSchedule,           //成就进度信息
			 MessageType.MSG_GS2U_PropSync,				     //属性更新信息（服务端下发的属性改变）		 
        };

        /// <summary>
        /// Pool capacity is 20 slots per listed kind: 9 kinds times 20 gives 180 slots. The slots
        /// are shared, not split per kind, so one busy kind may occupy all 180 while the others get
        /// none; the multiplier only sets the total.
        /// </summary>
        private static BaseMessage[] arrCacheMessage = new BaseMessage[arrNeedCacheId.Length * 20];

        /// <summary>
        /// Static field initializers run in the order they are written, so these lengths are read
        /// from arrays already built above. Moving either line above the array it reads would throw
        /// a NullReferenceException inside the type initializer and make every later use of the
        /// class fail.
        /// </summary>
        private static int needCacheTypeLength = arrNeedCacheId.Length;
        private static int cachePoolLength = arrCacheMessage.Length;
        /// <summary>
        /// Parallel to arrCacheMessage, slot for slot. True means the slot was filled since the
        /// last ClearCacheNewFlag and ReuseMessage must skip it. An empty slot keeps false, because
        /// a slot is only emptied by ReuseMessage, which takes it only while the flag is false.
        /// </summary>
        private static bool[] arrCacheNewFlag = new bool[cachePoolLength];
        /// <summary>
        /// Count of occupied slots per listed kind, indexed like arrNeedCacheId. It includes slots
        /// still flagged new, so a non-zero count means an instance exists but not that one can be
        /// reused yet; ReuseMessage uses a zero count to skip its slot scan.
        /// </summary>
        private static int[] eachTypeCacheNum = new int[needCacheTypeLength];
        /// <summary>
        /// Occupied slots across all kinds, from 0 up to cachePoolLength (180). RecycleMessage
        /// stops accepting at 180 and ReuseMessage returns at once on 0; both rely on this staying
        /// equal to the number of non-null slots.
        /// </summary>
        private static int totalCacheNum = 0;

        /// <summary>
        /// A const is copied into the code of whatever reads it when that code is compiled, so
        /// other assemblies that use this value keep the old number until they are rebuilt.
        /// </summary>
        public const int ProtocolVersion = 900;

        /// <summary>
        /// Makes every parked message eligible for ReuseMessage. Without this call, an instance
        /// recycled after the previous call cannot be taken out again, so at least one call always
        /// separates a recycle from the reuse of the same instance. The loop visits all 180 slots,
        /// empty or not; empty slots already hold false, so setting them again changes nothing.
        /// </summary>
        public static void ClearCacheNewFlag()
        {
            // A full pass, not one bounded by totalCacheNum, because occupied slots can sit
            // anywhere in the array after takes and refills leave gaps.
            for (int index = 0; index < cachePoolLength; index++)
            {
                arrCacheNewFlag[index] = false;
            }
        }

        /// <summary>
        /// Parks a spent message for later reuse when there is room and its kind is listed;
        /// otherwise it returns without storing it, so the caller gets no signal either way. A
        /// stored instance is not eligible for reuse until ClearCacheNewFlag has run.
        /// </summary>
        public static void RecycleMessage(BaseMessage msg)
        {
            // A null message is ignored. When all 180 slots are taken, the message is dropped
            // instead of evicting an older one, so a full pool keeps its current contents.
            if (null == msg || totalCacheNum >= cachePoolLength)
            {
                return;
            }

            // Kinds not in arrNeedCacheId give -1 and are dropped. For example, a message whose
            // GetId is MSG_GS2U_AchieveSchedule maps to index 7 and is kept, while
            // MSG_GS2U_AchieveScheduleList maps to -1 and is not.
            int typeIndex = GetCacheTypeIndex(msg.GetId());
            if (typeIndex == -1)
            {
                return;
            }

            // First-fit scan from slot 0. Because the capacity check above passed and
            // totalCacheNum tracks occupied slots, at least one null slot exists, so the loop
            // reaches the store before running out.
            for (int index = 0; index < cachePoolLength; index++)
            {
                if (null == arrCacheMessage[index])
                {
                    // Both counters move together with the store so that totalCacheNum and the
                    // per-kind count keep matching the slots actually filled; ReuseMessage's early
                    // exits trust them.
                    totalCacheNum++;
                    eachTypeCacheNum[typeIndex]++;
                    arrCacheMessage[index] = msg;
                    // Marks the instance as just returned. ReuseMessage skips it until
                    // ClearCacheNewFlag resets the mark, which keeps an instance recycled in the
                    // current round from being handed straight back out.
                    arrCacheNewFlag[index] = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns a parked instance of the requested kind and removes it from the pool. It returns
        /// null when the pool is empty, when the kind is not listed, when no slot holds that kind,
        /// or when every slot of that kind is still flagged new. Callers must build a fresh message
        /// themselves on null. The instance comes back exactly as it was recycled; this method does
        /// nothing to its contents.
        /// </summary>
        public static BaseMessage ReuseMessage(MessageType type)
        {
            // Cheapest exit first: with nothing parked at all, neither the kind lookup nor the
            // slot scan is needed.
            if (0 == totalCacheNum)
            {
                return null;
            }

            // A kind missing from arrNeedCacheId, for example MSG_GS2U_TaskList, gives -1, and
            // such kinds can never be parked, so there is nothing to find.
            int typeIndex = GetCacheTypeIndex(type);
            if (-1 == typeIndex)
            {
                return null;
            }

            // A zero count for this kind means none of the 180 slots holds it, so the linear scan
            // below is skipped.
            if (0 == eachTypeCacheNum[typeIndex])
            {
                return null;
            }

            // Scans from slot 0 and takes the first eligible match, so when several instances of
            // one kind are parked, the one in the lowest slot goes out first, whatever order they
            // came in.
            for (int index = 0; index < cachePoolLength; index++)
            {
                // The GetId comparison is needed because slots are shared by all listed kinds; the
                // flag test skips instances parked since the last ClearCacheNewFlag.
                if (null != arrCacheMessage[index] && !arrCacheNewFlag[index]
                    && arrCacheMessage[index].GetId() == type)
                {
                    // The counters drop together with the slot being cleared, keeping them equal
                    // to the occupied slots. The slot's flag is already false, which is the state
                    // RecycleMessage expects to overwrite when it refills the slot.
                    totalCacheNum--;
                    eachTypeCacheNum[typeIndex]--;
                    BaseMessage msg = arrCacheMessage[index];
                    // Clearing the slot means the pool no longer holds a reference, so the
                    // instance now belongs to the caller only, and RecycleMessage's first-fit scan
                    // can reuse this slot.
                    arrCacheMessage[index] = null;
                    return msg;
                }
            }

            // Reached when the count for this kind is above zero but every such slot is still
            // flagged new, for example when one BuffInfo was recycled and ClearCacheNewFlag has
            // not run since.
            return null;
        }

        /// <summary>
        /// Maps a kind to its position in arrNeedCacheId by linear search over the 9 entries,
        /// returning the first match or -1. Both RecycleMessage and ReuseMessage call it on every
        /// use, so the cost grows with the length of that array.
        /// </summary>
        private static int GetCacheTypeIndex(MessageType type)
        {
            for (int index = 0; index < needCacheTypeLength; index++)
            {
                if (arrNeedCacheId[index] == type)
                {
                    return index;
                }
            }

            return -1;
        }

        /// <summary>
        /// Looks up the exact compile-time type T in the reverse registry. The stored key is the
        /// class that declares the registered method, so T matches only when T itself declares it;
        /// a subclass of a registered class, or any type before Initialize has run, yields
        /// MSG_Undefined instead of an exception.
        /// </summary>
        public static MessageType GetMessageId<T>() where T : BaseMessage
        {
            int id;
            // TryGetValue lets a missing type fall through to the sentinel instead of throwing,
            // which is why callers should compare the result against MSG_Undefined.
            if (!types.TryGetValue(typeof(T), out id))
            {
                return MessageType.MSG_Undefined;
            }
            // The stored int is cast back to the enum; it is always a value that came from a
            // MessageType cast in RegisterMessageId, so the round trip keeps the original value.
            return (MessageType)id;
        }

        /// <summary>
        /// Same lookup as the generic overload for a type known only at run time, such as the
        /// result of GetType on a message instance. Matching is exact, and a null argument makes
        /// Dictionary throw ArgumentNullException rather than returning MSG_Undefined.
        /// </summary>
        public static MessageType GetMessageId(Type type)
        {
            int id;
            if (!types.TryGetValue(type, out id))
            {
                return MessageType.MSG_Undefined;
            }
            return (MessageType)id;
        }

        /// <summary>
        /// Adds one id-to-factory pair and its reverse class-to-id pair, returning true only when
        /// both were new. A clash on either side leaves both maps unchanged and returns false, so
        /// the first registration of an id or of a class wins, and registering the same pair twice
        /// is harmless.
        /// </summary>
        public static bool RegisterMessageId(MessageType _id, CreateFunc func)
        {
            // The registry is keyed by int, so the enum is cast once here and both maps store the
            // same number.
            int id = (int)_id;
            // An id that is already present is refused before the class check, and the
            // dictionaries are left exactly as they were.
            if (false == items.ContainsKey(id))
            {
                // The key is the class that declares the delegate's target method. Two different
                // ids whose factories are declared in the same class cannot both register, because
                // the second would break the one-class-to-one-id reverse map. A null func throws
                // NullReferenceException here, but only when the id was not already taken.
                if (false == types.ContainsKey(func.Method.DeclaringType))
                {
                    Item item = new Item();
                    item.create = func;
                    // Both Add calls follow the two ContainsKey checks, so neither can throw a
                    // duplicate-key exception, and the maps gain their pair together.
                    items.Add(id, item);
                    types.Add(func.Method.DeclaringType, id);
                    return true;
                }
            }
            // Reached on either clash; the caller can tell that nothing was registered but not
            // which side clashed.
            return false;
        }

        /// <summary>
        /// Builds a message by calling the factory registered for the id with the given reader. An
        /// id never registered, for example any id read before Initialize has run, gives null
        /// without reading from the stream, so the caller has to handle both null and whatever the
        /// factory reads. This method itself does not consult the recycle pool.
        /// </summary>
        public static BaseMessage Create(MessageType _id, BinaryReader s)
        {
            // Same int cast as RegisterMessageId, so the lookup key matches the stored one.
            int id = (int)_id;
            Item item;
            if (items != null && items.TryGetValue(id, out item))
            {
                // Any exception thrown by the factory, such as an end-of-stream error from the
                // reader, passes straight out to the caller; nothing here catches it.
                return item.create(s);
            }
            return null;
        }

        /// <summary>
        /// Registers every known message kind in one pass and must run before Create or
        /// GetMessageId can find anything. Nothing guards a second call; it is harmless, because
        /// every RegisterMessageId then returns false and the first mappings stay. The return
        /// values are not checked, so if two lines here share an id or a declaring class, the later
        /// line silently fails and only the earlier one takes effect.
        /// </summary>
        public static void Initialize()
        {
			// Each line pairs an enum value with the static Create of the class carrying the same
			// name. For every line to succeed, each enum value and each declaring class may appear
			// only once in the whole list.
			RegisterMessageId(MessageType.MSG_GS2U_GetRewardUpdateResource, GS2U_GetRewardUpdateResource.Create);
			RegisterMessageId(MessageType.MSG_DeleteRunes, DeleteRunes.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GridPlayerRotw, GS2U_GridPlayerRotw.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NewMountShape, GS2U_NewMountShape.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2Search_Ack, GS2U_Friend2Search_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Mail, GS2U_Mail.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QuickTeamMatchAck, GS2U_QuickTeamMatchAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NpcList, GS2U_NpcList.Create);
			RegisterMessageId(MessageType.MSG_MoveGoods, MoveGoods.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2SimpleList_Ack, GS2U_Friend2SimpleList_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SelfDialInfo, GS2U_SelfDialInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExpeditionGlobalMapInfoList, GS2U_ExpeditionGlobalMapInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerExtenInfo, GS2U_PlayerExtenInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneSuitPropList, GS2U_RuneSuitPropList.Create);
			RegisterMessageId(MessageType.MSG_LS2Web_NormalAck, LS2Web_NormalAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendGuildCopyOpenTime, GS2U_SendGuildCopyOpenTime.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddTagResult, GS2U_AddTagResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GemEmbedAdd, GS2U_GemEmbedAdd.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryTeamListThisLineAck, GS2U_QueryTeamListThisLineAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SyncServerTime, GS2U_SyncServerTime.Create);
			RegisterMessageId(MessageType.MSG_GS2U_WakeInfo, GS2U_WakeInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetSleep, GS2U_PetSleep.Create);
			RegisterMessageId(MessageType.MSG_LS2Web_CryptoAck, LS2Web_CryptoAck.Create);
			RegisterMessageId(MessageType.MSG_Any_PlayerLogout, Any_PlayerLogout.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityPicDownloadData_Sync, GS2U_IdentityPicDownloadData_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ArenaRoleList, GS2U_ArenaRoleList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestForeverLimitIDAck, GS2U_RequestForeverLimitIDAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneCompoundAck, GS2U_RuneCompoundAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MallBuyResult, GS2U_MallBuyResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_BuffAddScore_Sync, GS2U_DateLink_BuffAddScore_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestRechargeHasGiftIDListAck, GS2U_RequestRechargeHasGiftIDListAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveRolePos_Sync, GS2U_AliveRolePos_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UseItemResult, GS2U_UseItemResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_ExchangeAll_Sync, GS2U_Guild_ExchangeAll_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_FastJoin_Get_Ack, GS2U_Guild_FastJoin_Get_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RespChatVoice, GS2U_RespChatVoice.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FreshHomeAreaInfo, GS2U_FreshHomeAreaInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RespChatVoiceError, GS2U_RespChatVoiceError.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReferenceItem, GS2U_ReferenceItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IsGuildCopyOpen, GS2U_IsGuildCopyOpen.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityPicUpload_Ack, GS2U_IdentityPicUpload_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LBS_BesideRole_Ack, GS2U_LBS_BesideRole_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AcceptTask, GS2U_AcceptTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DatePushBox_Succeed_Sync, GS2U_DatePushBox_Succeed_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddPraise, GS2U_AddPraise.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2FormalChatVoice_AckR, GS2U_Friend2FormalChatVoice_AckR.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipRefineLevel, GS2U_EquipRefineLevel.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Goblin_Open_State, GS2U_Goblin_Open_State.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MailInfo, GS2U_MailInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpLoadingPhotoResult, GS2U_UpLoadingPhotoResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RedEnvelopeInfoAck, GS2U_RedEnvelopeInfoAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2BanFromFormal_Ask, GS2U_Friend2BanFromFormal_Ask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerCour, GS2U_PlayerCour.Create);
			RegisterMessageId(MessageType.MSG_GS2U_JoinGuild_Sync, GS2U_JoinGuild_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookRPInfo_Result, GS2U_LookRPInfo_Result.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DeleteGoods, GS2U_DeleteGoods.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2AddFromBlack_Ask, GS2U_Friend2AddFromBlack_Ask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MapBossInfo, GS2U_MapBossInfo.Create);
			// The list variant of AchieveSchedule is registered here but is not in arrNeedCacheId,
			// so its instances are never parked: RecycleMessage maps it to -1 and drops it.
			RegisterMessageId(MessageType.MSG_GS2U_AchieveScheduleList, GS2U_AchieveScheduleList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ObjBrief, GS2U_ObjBrief.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookInfoItemListAtNpcStore, GS2U_LookInfoItemListAtNpcStore.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryGuildInfoByRoleID_Ack, GS2U_QueryGuildInfoByRoleID_Ack.Create);
			// The login result from this sender has its own enum value and its own class, distinct
			// from GS2U_LoginResult registered further down, so neither key clashes and both lines
			// succeed.
			RegisterMessageId(MessageType.MSG_LS2U_LoginResult, LS2U_LoginResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Invitefriendstobed, GS2U_Invitefriendstobed.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BlockStatusChange, GS2U_BlockStatusChange.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SpiritArea_Tick_Sync, GS2U_SpiritArea_Tick_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExpeditionBroadcastPos, GS2U_ExpeditionBroadcastPos.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_Welcome_Sync, GS2U_DateLink_Welcome_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveCancel_Ack, GS2U_AliveCancel_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TowerInfo, GS2U_TowerInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2FormalChatVoice_AckS, GS2U_Friend2FormalChatVoice_AckS.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveEnterSafeArea_Ack, GS2U_AliveEnterSafeArea_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapStatHurtList, GS2U_CopyMapStatHurtList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GetChargeOrUseGiftAck, GS2U_GetChargeOrUseGiftAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TipsString, GS2U_TipsString.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2ApplicantReset_Sync, GS2U_Friend2ApplicantReset_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SevenDayAimState_Sync, GS2U_SevenDayAimState_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipRecastInfo, GS2U_EquipRecastInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InvateEnterCopyMap, GS2U_InvateEnterCopyMap.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SupplicateGive_Ack, GS2U_Guild_SupplicateGive_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DialCostList, GS2U_DialCostList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_WarriorTrialSuccess, GS2U_WarriorTrialSuccess.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GemEmbedMakeResult, GS2U_GemEmbedMakeResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReduceCD, GS2U_ReduceCD.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeammateStartCopymapAck, GS2U_TeammateStartCopymapAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneCastAck, GS2U_RuneCastAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateDailyActiveInfo, GS2U_UpdateDailyActiveInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LifeSkillCanUseCount, GS2U_LifeSkillCanUseCount.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TaskUseItemList, GS2U_TaskUseItemList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Report, GS2U_Report.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestJoinGuild_Ack, GS2U_RequestJoinGuild_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryTrade, GS2U_QueryTrade.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BindPhoneResult, GS2U_BindPhoneResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TaskList, GS2U_TaskList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_Exchange_Ack, GS2U_Guild_Exchange_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KillValueResponse, GS2U_KillValueResponse.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerInitEnd, GS2U_PlayerInitEnd.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateLifeSkill, GS2U_UpdateLifeSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_BuffPower_Sync, GS2U_DateLink_BuffPower_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerAnswer, GS2U_PlayerAnswer.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HomeFarming_Sync, GS2U_HomeFarming_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildLoopTask_MyGet_Sync, GS2U_GuildLoopTask_MyGet_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BroadcastTeamRevive, GS2U_BroadcastTeamRevive.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceApply_Ack, GS2U_RaceApply_Ack.Create);
			// One of the pooled kinds, at index 5 of arrNeedCacheId. Its factory is registered
			// like any other, and parked instances of it count in eachTypeCacheNum[5].
			RegisterMessageId(MessageType.MSG_GS2U_CarrierUseSkillToObject, GS2U_CarrierUseSkillToObject.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AngelInvestmentList, GS2U_AngelInvestmentList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SevenDayAimReward_Ack, GS2U_SevenDayAimReward_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LockMail, GS2U_LockMail.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ShopUpgrade, GS2U_ShopUpgrade.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2BanWithUnbanAndDel_Ask, GS2U_Friend2BanWithUnbanAndDel_Ask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KillRank, GS2U_KillRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LotteryResetTime, GS2U_LotteryResetTime.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReturnKingList, GS2U_ReturnKingList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ResetCopyMap, GS2U_ResetCopyMap.Create);
			RegisterMessageId(MessageType.MSG_GS2U_lsbattlefield_award_list, GS2U_lsbattlefield_award_list.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NoticeDel, GS2U_NoticeDel.Create);
			RegisterMessageId(MessageType.MSG_ArenaTeamMemberPrepare, ArenaTeamMemberPrepare.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UseFurnitrueResult, GS2U_UseFurnitrueResult.Create);
			RegisterMessageId(MessageType.MSG_UpdataGuildHurtToBoss, UpdataGuildHurtToBoss.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExpeditionMapBattleInfoList, GS2U_ExpeditionMapBattleInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopymapFailed, GS2U_CopymapFailed.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendMailAck, GS2U_SendMailAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarrorInfoAck, GS2U_MarrorInfoAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_GodBless_Schedule_Sync, GS2U_Guild_GodBless_Schedule_Sync.Create);
			RegisterMessageId(MessageType.MSG_MountShapeShift, MountShapeShift.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FindTerritoryFailed_Ack, GS2U_FindTerritoryFailed_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AttackOffsetEffect, GS2U_AttackOffsetEffect.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamReset, GS2U_TeamReset.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NewMemberJoin, GS2U_NewMemberJoin.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildBuffRole, GS2U_GuildBuffRole.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipGemInfos, GS2U_EquipGemInfos.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerPhys, GS2U_PlayerPhys.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HisoryForce_Ack, GS2U_HisoryForce_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BossBattleRankResult, GS2U_BossBattleRankResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateNormalItem, GS2U_UpdateNormalItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestGuildBossInfo_Sync, GS2U_RequestGuildBossInfo_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MapLevel, GS2U_MapLevel.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AnswerFirstAndLuckyPlayer, GS2U_AnswerFirstAndLuckyPlayer.Create);
			RegisterMessageId(MessageType.MSG_GS2U_copy_map_destory_time, GS2U_copy_map_destory_time.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildBattleApply, GS2U_GuildBattleApply.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_FastJoin_Set_Ack, GS2U_Guild_FastJoin_Set_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CrosBattleExploits, GS2U_CrosBattleExploits.Create);
			RegisterMessageId(MessageType.MSG_GS2U_WorldLevel, GS2U_WorldLevel.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookRPInfo_Pet, GS2U_LookRPInfo_Pet.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HateInfo, GS2U_HateInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Date_FindTreasure_Sync, GS2U_Date_FindTreasure_Sync.Create);
			RegisterMessageId(MessageType.MSG_GetPlayerOnlineReward, GetPlayerOnlineReward.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2CrossAdd_Sync, GS2U_Friend2CrossAdd_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendAllFurniInfo_Sync, GS2U_SendAllFurniInfo_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneEmbedOnAck, GS2U_RuneEmbedOnAck.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_CopyMapScheduleShow2, U2GS2U_CopyMapScheduleShow2.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamDisbanded, GS2U_TeamDisbanded.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_Link_Sync, GS2U_DateLink_Link_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SignIn, GS2U_SignIn.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BroadcastDisapearFast, GS2U_BroadcastDisapearFast.Create);
			RegisterMessageId(MessageType.MSG_GS2U_WashEquip, GS2U_WashEquip.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildSkill, GS2U_GuildSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PvpBattleReportTip, GS2U_PvpBattleReportTip.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RechargeSuccess, GS2U_RechargeSuccess.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeSkillSlotResult, GS2U_ChangeSkillSlotResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DashTo, GS2U_DashTo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NearTeamInfo, GS2U_NearTeamInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookRPInfo_Marriage, GS2U_LookRPInfo_Marriage.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DeleteMail, GS2U_DeleteMail.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SnowmanCompleteCount_Sync, GS2U_Guild_SnowmanCompleteCount_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChapterInfo, GS2U_ChapterInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DeadToTeam, GS2U_DeadToTeam.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Recruit, GS2U_Recruit.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GiftHistory_Sync, GS2U_GiftHistory_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LevelUpGodWeaponSkillResult, GS2U_LevelUpGodWeaponSkillResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Identity_Ack, GS2U_Identity_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_FastJoin_Ack, GS2U_Guild_FastJoin_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriageBaseInfo_Sync, GS2U_MarriageBaseInfo_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateAcceptTask, GS2U_UpdateAcceptTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SkillInfoList, GS2U_SkillInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PutOutPetFarmingResults_Sync, GS2U_PutOutPetFarmingResults_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2TempReset_Sync, GS2U_Friend2TempReset_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityPicDownloadData_Ack, GS2U_IdentityPicDownloadData_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneCastProp, GS2U_RuneCastProp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OperateExchangeAck, GS2U_OperateExchangeAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceCancel_Ack, GS2U_RaceCancel_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HaveIconAndActionList, GS2U_HaveIconAndActionList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2CrossAll_Sync, GS2U_Friend2CrossAll_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerChangedWealth, GS2U_PlayerChangedWealth.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipRefineResult, GS2U_EquipRefineResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeLineResponse, GS2U_ChangeLineResponse.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterMoveSync, GS2U_MonsterMoveSync.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditBloodType, U2GS2U_IdentityEditBloodType.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapProcessCurrentScheduleStatus, GS2U_CopyMapProcessCurrentScheduleStatus.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerSp, GS2U_PlayerSp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2FormalForMarriage_Sync, GS2U_Friend2FormalForMarriage_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SnowmanExtraRes_Sync, GS2U_Guild_SnowmanExtraRes_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_WarriorFirstKillReward_Ack, GS2U_WarriorFirstKillReward_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OpenSlotList, GS2U_OpenSlotList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddTempPet, GS2U_AddTempPet.Create);
			RegisterMessageId(MessageType.MSG_GS2U_lsbattlefield_rank_list, GS2U_lsbattlefield_rank_list.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BroadcastPlayerRevive, GS2U_BroadcastPlayerRevive.Create);
			// Pooled kind at index 1 of arrNeedCacheId, so GetCacheTypeIndex finds it on the
			// second comparison and parked instances count in eachTypeCacheNum[1].
			RegisterMessageId(MessageType.MSG_GS2U_AttackResult, GS2U_AttackResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeGuardianDeclaration, GS2U_ChangeGuardianDeclaration.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AttackerDefenderQuotaNumberAck, GS2U_AttackerDefenderQuotaNumberAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DatePushBox_Welcome_Sync, GS2U_DatePushBox_Welcome_Sync.Create);
			RegisterMessageId(MessageType.MSG_EveryDaySignIn, EveryDaySignIn.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DeleteAcceptTask, GS2U_DeleteAcceptTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetFairyInfo, GS2U_PetFairyInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DatePoolShooting_Welcome_Sync, GS2U_DatePoolShooting_Welcome_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetPveSweepAck, GS2U_PetPveSweepAck.Create);
			// Separate enum value and separate class from GS2U_MallPriceList below, so both
			// registrations succeed and Create picks the factory by the id read, not by any shared
			// name.
			RegisterMessageId(MessageType.MSG_GS2U_MallPriceList2, GS2U_MallPriceList2.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BattleLearnRequest, GS2U_BattleLearnRequest.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamMemberOnline, GS2U_TeamMemberOnline.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TalentInitAck, GS2U_TalentInitAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RawPetResult, GS2U_RawPetResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapResult, GS2U_CopyMapResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SetGreetingsResult_Sync, GS2U_SetGreetingsResult_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestCompanion, GS2U_RequestCompanion.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TriggerEvent, GS2U_TriggerEvent.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildIDList, GS2U_GuildIDList.Create);
			RegisterMessageId(MessageType.MSG_LS2U_GameLineServerList, LS2U_GameLineServerList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetList, GS2U_PetList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ShowAction, GS2U_ShowAction.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookInfoPlayer, GS2U_LookInfoPlayer.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AttackSpeed, GS2U_AttackSpeed.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlotDialogue, GS2U_PlotDialogue.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetRawLvlChange, GS2U_PetRawLvlChange.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HDBattlePhase, GS2U_HDBattlePhase.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DonateSuccess, GS2U_DonateSuccess.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UserPlayerList, GS2U_UserPlayerList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookInfoItemListAtMall, GS2U_LookInfoItemListAtMall.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SelectDanceID, GS2U_SelectDanceID.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MsgBoxTips, GS2U_MsgBoxTips.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TransformSkillSlotInfoList, GS2U_TransformSkillSlotInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapLeftTime, GS2U_CopyMapLeftTime.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterBookSnap_Ack, GS2U_MonsterBookSnap_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateReel, GS2U_UpdateReel.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerAnswerResult, GS2U_PlayerAnswerResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GetMailItemAll, GS2U_GetMailItemAll.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MoneyTreeAck, GS2U_MoneyTreeAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateTask, GS2U_UpdateTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitWarriorTrialMissionInfo, GS2U_InitWarriorTrialMissionInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2FormalChat_Ack, GS2U_Friend2FormalChat_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_WakeInfoList, GS2U_WakeInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TrunBattleInitList, GS2U_TrunBattleInitList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CrossNewPlayerCode, GS2U_CrossNewPlayerCode.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Date_ResetBox_Sync, GS2U_Date_ResetBox_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MyGuildBossRank, GS2U_MyGuildBossRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BattleStartSec, GS2U_BattleStartSec.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddNewCompleteTask, GS2U_AddNewCompleteTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_returnFriendPos, GS2U_returnFriendPos.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2WantChat_Ack, GS2U_Friend2WantChat_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CallSkill, GS2U_CallSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LotteryForTowerInfo, GS2U_LotteryForTowerInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeCamp, GS2U_ChangeCamp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitRecycle, GS2U_InitRecycle.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddImpressionResult, GS2U_AddImpressionResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TerritoryExploitEnd_Sync, GS2U_TerritoryExploitEnd_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LevelUpGodWeaponResult, GS2U_LevelUpGodWeaponResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RecvInviteFriend, GS2U_RecvInviteFriend.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChatErrorResult, GS2U_ChatErrorResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Report_Ack, GS2U_Report_Ack.Create);
			// The GS2U_ class with this name is distinct from the unprefixed PetReName class
			// registered later, so the reverse map holds two different classes with two different
			// ids.
			RegisterMessageId(MessageType.MSG_GS2U_PetReName, GS2U_PetReName.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetAssistUpdateSlot, GS2U_PetAssistUpdateSlot.Create);
			RegisterMessageId(MessageType.MSG_GS2U_lottery_award_items, GS2U_lottery_award_items.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitSlot, GS2U_InitSlot.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapSchedulePlayCharacter, GS2U_CopyMapSchedulePlayCharacter.Create);
			// Distinct from the LS2U_ login result above; both sit in the registry at once, keyed
			// by their own ids.
			RegisterMessageId(MessageType.MSG_GS2U_LoginResult, GS2U_LoginResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddTitle, GS2U_AddTitle.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KillPlayerNumber, GS2U_KillPlayerNumber.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildBossRank, GS2U_GuildBossRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceMapItem_Sync, GS2U_RaceMapItem_Sync.Create);
			RegisterMessageId(MessageType.MSG_PetSwitch, PetSwitch.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EnterHome, GS2U_EnterHome.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReturnEscortList, GS2U_ReturnEscortList.Create);
			RegisterMessageId(MessageType.MSG_OpenNewBagSlot, OpenNewBagSlot.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TransferNewPos, GS2U_TransferNewPos.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DeletePet, GS2U_DeletePet.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NoticeAdd, GS2U_NoticeAdd.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddEquipItemToBag, GS2U_AddEquipItemToBag.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeDenoter, GS2U_ChangeDenoter.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OperateAct_Exchange, GS2U_OperateAct_Exchange.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangedecorateModelResult, GS2U_ChangedecorateModelResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriagePropose_Ask, GS2U_MarriagePropose_Ask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamMemberExtInfo, GS2U_TeamMemberExtInfo.Create);
			// Counterpart of the numbered price-list registration above; the two use separate ids
			// and classes, so registering both leaves two independent entries.
			RegisterMessageId(MessageType.MSG_GS2U_MallPriceList, GS2U_MallPriceList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdatePower, GS2U_UpdatePower.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryTradeInfo, GS2U_QueryTradeInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2BlackReset_Sync, GS2U_Friend2BlackReset_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GiveLuckyCoinResult, GS2U_GiveLuckyCoinResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateEquipItem, GS2U_UpdateEquipItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Dead, GS2U_Dead.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityCharm_Sync, GS2U_IdentityCharm_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DelTeammateInfo, GS2U_DelTeammateInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ResetPetAck, GS2U_ResetPetAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TerritoryPlunder_Ack, GS2U_TerritoryPlunder_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SupplicateGiveF_Ack, GS2U_Guild_SupplicateGiveF_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AnswerQuestion, GS2U_AnswerQuestion.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriageRingUp_Sync, GS2U_MarriageRingUp_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GetPetFoodResults_Sync, GS2U_GetPetFoodResults_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AckStandSort, GS2U_AckStandSort.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PutPetInFarmingResults_Sync, GS2U_PutPetInFarmingResults_Sync.Create);
			RegisterMessageId(MessageType.MSG_LS2U_LoginQue, LS2U_LoginQue.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerBaseInfo, GS2U_PlayerBaseInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2CrossDel_Ack, GS2U_Friend2CrossDel_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateTeamInfo, GS2U_UpdateTeamInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriagePropose_Ack, GS2U_MarriagePropose_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NpcTitleChange, GS2U_NpcTitleChange.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildLoopTask_WantGive_Ack, GS2U_GuildLoopTask_WantGive_Ack.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditZodiac, U2GS2U_IdentityEditZodiac.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_Select_Ack, GS2U_DateLink_Select_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BattleNotes, GS2U_BattleNotes.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddNormalItemToBag, GS2U_AddNormalItemToBag.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestRiftNpcInfo, GS2U_RequestRiftNpcInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SwitchDance, GS2U_SwitchDance.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SnowmanSettle_Sync, GS2U_Guild_SnowmanSettle_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DarknessRank, GS2U_DarknessRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExchangeResult, GS2U_ExchangeResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Forbidden_Load_Photo, GS2U_Forbidden_Load_Photo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BattleLearnResult, GS2U_BattleLearnResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_GameEnd_Sync, GS2U_DateLink_GameEnd_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2ClosenessChange_Sync, GS2U_Friend2ClosenessChange_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GainPraise, GS2U_GainPraise.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditHometown, U2GS2U_IdentityEditHometown.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestExchangeResourceForeverLimitIDAck, GS2U_RequestExchangeResourceForeverLimitIDAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_action_point_info, GS2U_action_point_info.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FashionList, GS2U_FashionList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OccupyOwnerChange, GS2U_OccupyOwnerChange.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendPlayerDailyCountList, GS2U_SendPlayerDailyCountList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OwnTitleList, GS2U_OwnTitleList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ActiveFashionSuitList, GS2U_ActiveFashionSuitList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterBookNeed_Sync, GS2U_MonsterBookNeed_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TerritoryVigor_Ack, GS2U_TerritoryVigor_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UseItemGainGoodsTips, GS2U_UseItemGainGoodsTips.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateArenaTeamMember, GS2U_UpdateArenaTeamMember.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HDGatherSuccess, GS2U_HDGatherSuccess.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BattlePropList, GS2U_BattlePropList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ToTargetFriendAck, GS2U_ToTargetFriendAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TrunBattleResultList, GS2U_TrunBattleResultList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BeenInviteTeam, GS2U_BeenInviteTeam.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetEquipInfoList, GS2U_PetEquipInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestFightingCapacity, GS2U_RequestFightingCapacity.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GemEmbedDelete, GS2U_GemEmbedDelete.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExpeditionFinalInfo, GS2U_ExpeditionFinalInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapSchedulePlayAnimation, GS2U_CopyMapSchedulePlayAnimation.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildTask, GS2U_GuildTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UseSkillToPos, GS2U_UseSkillToPos.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookRPInfo_Fashion, GS2U_LookRPInfo_Fashion.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SelectCamp, GS2U_SelectCamp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipEnhancedProp, GS2U_EquipEnhancedProp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitWildBossInfo, GS2U_InitWildBossInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_VisitRecord, GS2U_VisitRecord.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BusinessSupperGift_Ack, GS2U_BusinessSupperGift_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestGoddessCodeAck, GS2U_RequestGoddessCodeAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FastTeamSucc, GS2U_FastTeamSucc.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetSkillCastResult, GS2U_PetSkillCastResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneOpenBorad, GS2U_RuneOpenBorad.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MaterialInfo, GS2U_MaterialInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TalkToNpcResult, GS2U_TalkToNpcResult.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_RequestRoleHeadPic, U2GS2U_RequestRoleHeadPic.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SpecificEvent_Sync, GS2U_SpecificEvent_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EveryDayGetPower_Sync, GS2U_EveryDayGetPower_Sync.Create);
			// Last pooled kind, index 8 of arrNeedCacheId, so each GetCacheTypeIndex call for it
			// makes all 9 comparisons before matching.
			RegisterMessageId(MessageType.MSG_GS2U_PropSync, GS2U_PropSync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HeartBeatAck, GS2U_HeartBeatAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SevenMissionDataUpdate, GS2U_SevenMissionDataUpdate.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeCarrer, GS2U_ChangeCarrer.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RefreshRank, GS2U_RefreshRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ResponseChangePKMode, GS2U_ResponseChangePKMode.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PvpBattleResult, GS2U_PvpBattleResult.Create);
			// Unprefixed class that shares only its name ending with the GS2U_ one; the two are
			// different types, so the declaring-class check in RegisterMessageId does not refuse
			// this line.
			RegisterMessageId(MessageType.MSG_PetReName, PetReName.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DialItemList, GS2U_DialItemList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GoddessActiveSkill, GS2U_GoddessActiveSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InviteFriendToMe, GS2U_InviteFriendToMe.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpgradeSkill_Result, GS2U_UpgradeSkill_Result.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestLookMemberList, GS2U_RequestLookMemberList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BreakDance, GS2U_BreakDance.Create);
			RegisterMessageId(MessageType.MSG_PlayerLevelReward, PlayerLevelReward.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterBookUnlock_Ack, GS2U_MonsterBookUnlock_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterList, GS2U_MonsterList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GivePower, GS2U_GivePower.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SupplicateGive_Sync, GS2U_Guild_SupplicateGive_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UseItemExpInDanResult, GS2U_UseItemExpInDanResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryRuneTipsAck, GS2U_QueryRuneTipsAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TalentLevelUpSuccess, GS2U_TalentLevelUpSuccess.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReceiveFloatingAward, GS2U_ReceiveFloatingAward.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MoneyDungeonCopyMapResult, GS2U_MoneyDungeonCopyMapResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RobRedEnvelopeAck, GS2U_RobRedEnvelopeAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ShiftTo, GS2U_ShiftTo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Error, GS2U_Error.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestJoinGuildList, GS2U_RequestJoinGuildList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SnowmanSnowman_Sync, GS2U_Guild_SnowmanSnowman_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneEmbedOffAck, GS2U_RuneEmbedOffAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitItem, GS2U_InitItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerDead, GS2U_PlayerDead.Create);
			// Pooled kind at index 7 of arrNeedCacheId. Its list counterpart registered earlier is
			// not pooled, so only this single-entry form can pass through RecycleMessage and
			// ReuseMessage.
			RegisterMessageId(MessageType.MSG_GS2U_AchieveSchedule, GS2U_AchieveSchedule.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HomeInfo, GS2U_HomeInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_OpenSupplication_Ack, GS2U_Guild_OpenSupplication_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveCarrier_Sync, GS2U_AliveCarrier_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_VariantInfo, GS2U_VariantInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReceivePlayerLevelRewardResult, GS2U_ReceivePlayerLevelRewardResult.Create);
			RegisterMessageId(MessageType.MSG_UpLoadingPhoto, UpLoadingPhoto.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SevenDayAimUpdate_Sync, GS2U_SevenDayAimUpdate_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExtendAreaResult_Sync, GS2U_ExtendAreaResult_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2BanWithUnban_Ask, GS2U_Friend2BanWithUnban_Ask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateMemberExInfo, GS2U_UpdateMemberExInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AckRewardLevel, GS2U_AckRewardLevel.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2MakeFormal_Sync, GS2U_Friend2MakeFormal_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ApplyAnswerResult, GS2U_ApplyAnswerResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Ladder1v1BattleEnd, GS2U_Ladder1v1BattleEnd.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateDevilCopyMapStar, GS2U_UpdateDevilCopyMapStar.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BossBattleState, GS2U_BossBattleState.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetAssistInit, GS2U_PetAssistInit.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TriggerSkill, GS2U_TriggerSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GetEssenceNum, GS2U_GetEssenceNum.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeammateLocation, GS2U_TeammateLocation.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OffMountPetAck, GS2U_OffMountPetAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdateCatalogList, GS2U_UpdateCatalogList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LotteryMoney, GS2U_LotteryMoney.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapProcessCurrentScheduleSurplusSecond, GS2U_CopyMapProcessCurrentScheduleSurplusSecond.Create);
			RegisterMessageId(MessageType.MSG_GS2U_StopMove, GS2U_StopMove.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FindTerritory_Ack, GS2U_FindTerritory_Ack.Create);
			RegisterMessageId(MessageType.MSG_ActiveGuildCopy, ActiveGuildCopy.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HDBattleOpenSurplusTime, GS2U_HDBattleOpenSurplusTime.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2FormalReset_Sync, GS2U_Friend2FormalReset_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AcceptHolidayTaskSucc, GS2U_AcceptHolidayTaskSucc.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2CrossAdd2Failed_Ack, GS2U_Friend2CrossAdd2Failed_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PVEBattleResult, GS2U_PVEBattleResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PvpPosSaveAck, GS2U_PvpPosSaveAck.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditSign, U2GS2U_IdentityEditSign.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KingBattleRepairMirror, GS2U_KingBattleRepairMirror.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FreshHomeInfo, GS2U_FreshHomeInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitGainLuckyCoinInfo, GS2U_InitGainLuckyCoinInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MyTeamInfo, GS2U_MyTeamInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CollectionWords_Sync, GS2U_CollectionWords_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IsTriggerCountDown, GS2U_IsTriggerCountDown.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MyRankingAndDamage, GS2U_MyRankingAndDamage.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpStartPetResult, GS2U_UpStartPetResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_lottery_sys_info, GS2U_lottery_sys_info.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryTerritoryInfo_Ack, GS2U_QueryTerritoryInfo_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IconLight, GS2U_IconLight.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AnswerRank, GS2U_AnswerRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterSpeed, GS2U_MonsterSpeed.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FloatingSchedule, GS2U_FloatingSchedule.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriageSkillUp_Ack, GS2U_MarriageSkillUp_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityLike_Sync, GS2U_IdentityLike_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerHp, GS2U_PlayerHp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LotteryForTowerBeginTimeEndTime, GS2U_LotteryForTowerBeginTimeEndTime.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddArenaTeamMemberRequest, GS2U_AddArenaTeamMemberRequest.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NpcStatusChange, GS2U_NpcStatusChange.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PushInfo, GS2U_PushInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LuckyDrawResult, GS2U_LuckyDrawResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SyncStateLoopTask, GS2U_SyncStateLoopTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_ResetGem_Sync, GS2U_DateLink_ResetGem_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_Supplicate_Ack, GS2U_Guild_Supplicate_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerAwakenInfo, GS2U_PlayerAwakenInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryEquipResult, GS2U_QueryEquipResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KickOutTip, GS2U_KickOutTip.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityPicDownloadError_Ack, GS2U_IdentityPicDownloadError_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CurEscortType, GS2U_CurEscortType.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipGemInfoUpdate, GS2U_EquipGemInfoUpdate.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ThirtyDayLoginGiftState_Sync, GS2U_ThirtyDayLoginGiftState_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KingBattleResult, GS2U_KingBattleResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_FairgroundEnter_Ack, GS2U_Guild_FairgroundEnter_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GiveGiftEfects, GS2U_GiveGiftEfects.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LockGoods, GS2U_LockGoods.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DeletePlayerResult, GS2U_DeletePlayerResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Chatinfo, GS2U_Chatinfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipUpStarInfoList, GS2U_EquipUpStarInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RPRuneInfoList, GS2U_RPRuneInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LookMountInfo, GS2U_LookMountInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopyMapProcess, GS2U_CopyMapProcess.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_MainTime_Sync, GS2U_DateLink_MainTime_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ArenaBattleList, GS2U_ArenaBattleList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestRechargeAck, GS2U_RequestRechargeAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CrosArenaBattleRanks, GS2U_CrosArenaBattleRanks.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeammateLeave, GS2U_TeammateLeave.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddNewAcceptTask, GS2U_AddNewAcceptTask.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ActivityStateInfo, GS2U_ActivityStateInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AddTeamMemberInfo, GS2U_AddTeamMemberInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MaterialCopyMapResult, GS2U_MaterialCopyMapResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ActivityMapRankData, GS2U_ActivityMapRankData.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriageBreak_Ack, GS2U_MarriageBreak_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2ForLook_Ack, GS2U_Friend2ForLook_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetLevelUp, GS2U_PetLevelUp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RefreshGuildProp, GS2U_RefreshGuildProp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestPictureNoticeAck, GS2U_RequestPictureNoticeAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DevilCopyMapRankList, GS2U_DevilCopyMapRankList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GiveRewardAck, GS2U_GiveRewardAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SessionKey, GS2U_SessionKey.Create);
			// Registered like the other message kinds, with its own enum value and class, so
			// Create builds it from its id just as it builds GS2U_Report and GS2U_Report_Ack.
			RegisterMessageId(MessageType.MSG_GS2U_Report_Max, GS2U_Report_Max.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OneKeyRecruit_Ack, GS2U_OneKeyRecruit_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ArenaRoleDead, GS2U_ArenaRoleDead.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KillPlayerResponse, GS2U_KillPlayerResponse.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestTargetCopyMapScore, GS2U_RequestTargetCopyMapScore.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Upgrade_Ack, GS2U_Upgrade_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OpenSlot, GS2U_OpenSlot.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BroadcastVisibleEquipOn, GS2U_BroadcastVisibleEquipOn.Create);
			RegisterMessageId(MessageType.MSG_SyncRideItem, SyncRideItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ResourceExchangeList, GS2U_ResourceExchangeList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DarknessInfo, GS2U_DarknessInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BusinessPlayerInfo, GS2U_BusinessPlayerInfo.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditFace, U2GS2U_IdentityEditFace.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SelPlayerResult, GS2U_SelPlayerResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_FairgroundRide_Sync, GS2U_Guild_FairgroundRide_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceMapMilestone_Sync, GS2U_RaceMapMilestone_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReturnDonateTimes, GS2U_ReturnDonateTimes.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SkillInfo, GS2U_SkillInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerRevive, GS2U_PlayerRevive.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BadgeInfoList, GS2U_BadgeInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveRole_Sync, GS2U_AliveRole_Sync.Create);
			RegisterMessageId(MessageType.MSG_DelTag, DelTag.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriageRingUpPartner_Sync, GS2U_MarriageRingUpPartner_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DelMailItem, GS2U_DelMailItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceMapState_Sync, GS2U_RaceMapState_Sync.Create);
			// Pooled kind at index 0 of arrNeedCacheId, the first one GetCacheTypeIndex compares,
			// so parked instances of it count in eachTypeCacheNum[0].
			RegisterMessageId(MessageType.MSG_GS2U_BuffInfo, GS2U_BuffInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GemEmbedInit, GS2U_GemEmbedInit.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_BuffAddTime_Sync, GS2U_DateLink_BuffAddTime_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildWarData, GS2U_GuildWarData.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ShowGainGoodsOrCoinsInfo, GS2U_ShowGainGoodsOrCoinsInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RedEnvelopeHistoryAck, GS2U_RedEnvelopeHistoryAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_BuffBuff_Sync, GS2U_DateLink_BuffBuff_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MoneyDungeonInfo, GS2U_MoneyDungeonInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InviteUJoinTeam, GS2U_InviteUJoinTeam.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RobitAutoAnswer, GS2U_RobitAutoAnswer.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NoticeWildBossDead, GS2U_NoticeWildBossDead.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendRank, GS2U_SendRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UseItem, GS2U_UseItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HomePlantOperate_Ack, GS2U_HomePlantOperate_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetStrAck, GS2U_PetStrAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BuyLimitedResult, GS2U_BuyLimitedResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriageProposeRefresh_Ack, GS2U_MarriageProposeRefresh_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerAnswerInfo, GS2U_PlayerAnswerInfo.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditAge, U2GS2U_IdentityEditAge.Create);
			RegisterMessageId(MessageType.MSG_BindPhoneAwardGet, BindPhoneAwardGet.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildOpResult, GS2U_GuildOpResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CreatePlayerResult, GS2U_CreatePlayerResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestCollectionWordsAwardAck, GS2U_RequestCollectionWordsAwardAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BroadcastDisapear, GS2U_BroadcastDisapear.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamMemberOnlineState, GS2U_TeamMemberOnlineState.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DatePushBox_GreateNPC_Sync, GS2U_DatePushBox_GreateNPC_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LadderTargetList, GS2U_LadderTargetList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UsePetSkillBook, GS2U_UsePetSkillBook.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MarriageSkill_Sync, GS2U_MarriageSkill_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SpiritArea_Wake_Sync, GS2U_SpiritArea_Wake_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReceiveDailyActiveAwardResult, GS2U_ReceiveDailyActiveAwardResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeNotice, GS2U_ChangeNotice.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterBookReward_Ack, GS2U_MonsterBookReward_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BroadcastVisibleEquipOff, GS2U_BroadcastVisibleEquipOff.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SnowmanAll_Sync, GS2U_Guild_SnowmanAll_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ClearFightObject, GS2U_ClearFightObject.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildBuff, GS2U_GuildBuff.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestChargeOrUseListAck, GS2U_RequestChargeOrUseListAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AllBattleProp, GS2U_AllBattleProp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NpcMomentMove, GS2U_NpcMomentMove.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2CrossAdd2_Ack, GS2U_Friend2CrossAdd2_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MountAck, GS2U_MountAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2CrossInit_Sync, GS2U_Friend2CrossInit_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeNameResult, GS2U_ChangeNameResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetAttaSaveRes, GS2U_PetAttaSaveRes.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LotteryForTowerRandonAward, GS2U_LotteryForTowerRandonAward.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditBirth, U2GS2U_IdentityEditBirth.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitWarriorTrialAck, GS2U_InitWarriorTrialAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerAddExp, GS2U_PlayerAddExp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GroupBuyGoodsBuyAck, GS2U_GroupBuyGoodsBuyAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReceiveNotice, GS2U_ReceiveNotice.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetAddAttaRes, GS2U_PetAddAttaRes.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ResponseBattleAck, GS2U_ResponseBattleAck.Create);
			RegisterMessageId(MessageType.MSG_CrosArenaMatch, CrosArenaMatch.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamLeaderStartCopymap, GS2U_TeamLeaderStartCopymap.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BusinessInfo, GS2U_BusinessInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GivingFurniTrueForPartnerResult, GS2U_GivingFurniTrueForPartnerResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UnlockMail, GS2U_UnlockMail.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetLvlChange, GS2U_PetLvlChange.Create);
			RegisterMessageId(MessageType.MSG_SyncRideInfo, SyncRideInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TerritoryBattle_Tick_Sync, GS2U_TerritoryBattle_Tick_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TipsError, GS2U_TipsError.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryTerritoryHistory_Ack, GS2U_QueryTerritoryHistory_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DevilCopyMapStarList, GS2U_DevilCopyMapStarList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EqupmentCombinAck, GS2U_EqupmentCombinAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MallInfoList, GS2U_MallInfoList.Create);
			RegisterMessageId(MessageType.MSG_DeleteRide, DeleteRide.Create);
			RegisterMessageId(MessageType.MSG_GS2u_Friend2Like_Ack, GS2u_Friend2Like_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HDBattleCD, GS2U_HDBattleCD.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetInfoList, GS2U_PetInfoList.Create);
			// Pooled kind at index 2 of arrNeedCacheId. The carrier variant registered earlier is
			// a separate pooled kind at index 5, so the two keep separate counts while sharing the
			// same 180 slots.
			RegisterMessageId(MessageType.MSG_GS2U_UseSkillToObject, GS2U_UseSkillToObject.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GainLuckyCoin, GS2U_GainLuckyCoin.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FloatingAward, GS2U_FloatingAward.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ACCityMonsterSurplusTime, GS2U_ACCityMonsterSurplusTime.Create);
			RegisterMessageId(MessageType.MSG_GS2U_JqueryrotateResult, GS2U_JqueryrotateResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AcceptTaskList, GS2U_AcceptTaskList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneInfoList, GS2U_RuneInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NoticeWildBossTarget, GS2U_NoticeWildBossTarget.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendAnswerData, GS2U_SendAnswerData.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PrepareSec, GS2U_PrepareSec.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LotteryResult, GS2U_LotteryResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ThirtyDayLoginGift_Ack, GS2U_ThirtyDayLoginGift_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DelMailCoin, GS2U_DelMailCoin.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityEditPic_Ack, GS2U_IdentityEditPic_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DelSenceTheFurniTrueResult, GS2U_DelSenceTheFurniTrueResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BreakLifeSkill, GS2U_BreakLifeSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CrosArenaBattleHighRanks, GS2U_CrosArenaBattleHighRanks.Create);
			RegisterMessageId(MessageType.MSG_UpdataHurtToBoss, UpdataHurtToBoss.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DarknessKillOrBeKill, GS2U_DarknessKillOrBeKill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_GodBless_Ack, GS2U_Guild_GodBless_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BreakSkill, GS2U_BreakSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ReconnectLoginRequestFail, GS2U_ReconnectLoginRequestFail.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeammateLeaveAwayTeam, GS2U_TeammateLeaveAwayTeam.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PvpBattleInfoRes, GS2U_PvpBattleInfoRes.Create);
			RegisterMessageId(MessageType.MSG_Any_ChangeMap, Any_ChangeMap.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildWarEnd, GS2U_GuildWarEnd.Create);
			RegisterMessageId(MessageType.MSG_DelImpression, DelImpression.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdatePetSkill, GS2U_UpdatePetSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SnowmanBegin_Sync, GS2U_Guild_SnowmanBegin_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerBlood, GS2U_PlayerBlood.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Date_PlayerAnimation_Sync, GS2U_Date_PlayerAnimation_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Date_ResetFindTreasure_Sync, GS2U_Date_ResetFindTreasure_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BuyTradeSuccess, GS2U_BuyTradeSuccess.Create);
			// Pooled kind at index 6 of arrNeedCacheId; RecycleMessage accepts it and counts it in
			// eachTypeCacheNum[6].
			RegisterMessageId(MessageType.MSG_GS2U_ForceDeadNow, GS2U_ForceDeadNow.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DealRecord, GS2U_DealRecord.Create);
			RegisterMessageId(MessageType.MSG_GS2U_synch_lsbattlefield_state, GS2U_synch_lsbattlefield_state.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FastTeamAck, GS2U_FastTeamAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GroupBuyRewardBuyAck, GS2U_GroupBuyRewardBuyAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BiddingGuildMsg, GS2U_BiddingGuildMsg.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PetBaseInfo, GS2U_PetBaseInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MoneyChanges, GS2U_MoneyChanges.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequestAutoDealAck, GS2U_RequestAutoDealAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ActivityEnd, GS2U_ActivityEnd.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OpenSkill, GS2U_OpenSkill.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneMeltAck, GS2U_RuneMeltAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SetUpAnchor, GS2U_SetUpAnchor.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BroadcastPlayerHpPC, GS2U_BroadcastPlayerHpPC.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MallBuyResult2, GS2U_MallBuyResult2.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_GodBless_Schedule_Reward_Ack, GS2U_Guild_GodBless_Schedule_Reward_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Date_RefreshSocre_Sync, GS2U_Date_RefreshSocre_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateLink_DeduffBuff_Sync, GS2U_DateLink_DeduffBuff_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildBossResoult, GS2U_GuildBossResoult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Date_ResetPoolShooting_Sync, GS2U_Date_ResetPoolShooting_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamInfo, GS2U_TeamInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ActionList, GS2U_ActionList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildBattleResult, GS2U_GuildBattleResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DialRewardList, GS2U_DialRewardList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryRoleListAck, GS2U_QueryRoleListAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamChangeLeader, GS2U_TeamChangeLeader.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BadgeInfo, GS2U_BadgeInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_JoinHDBattle, GS2U_JoinHDBattle.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendGiftNotice, GS2U_SendGiftNotice.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DestinyStar, GS2U_DestinyStar.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SevenMissionDataList, GS2U_SevenMissionDataList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BuyItemQuotaNumber, GS2U_BuyItemQuotaNumber.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MyAnswerRank, GS2U_MyAnswerRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceMapGiveUp_Sync, GS2U_RaceMapGiveUp_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LotteryNote, GS2U_LotteryNote.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitEquip, GS2U_InitEquip.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CollectObj_Failed, GS2U_CollectObj_Failed.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EscortResult, GS2U_EscortResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HDBattleExploits, GS2U_HDBattleExploits.Create);
			RegisterMessageId(MessageType.MSG_RefindResList, RefindResList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CompleteTaskList, GS2U_CompleteTaskList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipUpStarRes, GS2U_EquipUpStarRes.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DarknessQuenenState, GS2U_DarknessQuenenState.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExpeditionQuenenState, GS2U_ExpeditionQuenenState.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MountShapeList, GS2U_MountShapeList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KickOutByLeader, GS2U_KickOutByLeader.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitiativeSkillSlotInfoList, GS2U_InitiativeSkillSlotInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildLoopTask_Give_Ack, GS2U_GuildLoopTask_Give_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OpenGuildForm, GS2U_OpenGuildForm.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OnMountPetAck, GS2U_OnMountPetAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NearbyPlayer_Ack, GS2U_NearbyPlayer_Ack.Create);
			RegisterMessageId(MessageType.MSG_U2GS2U_IdentityEditLocation, U2GS2U_IdentityEditLocation.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Gift_Ack, GS2U_Gift_Ack.Create);
			// Pooled kind at index 3 of arrNeedCacheId; parked instances count in
			// eachTypeCacheNum[3], and like every pooled kind it may take any free slot of the
			// 180.
			RegisterMessageId(MessageType.MSG_GS2U_MoveInfo, GS2U_MoveInfo.Create);
			RegisterMessageId(MessageType.MSG_Any_UpdateVariant, Any_UpdateVariant.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FashionResult, GS2U_FashionResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildList, GS2U_GuildList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_ShopBuy_Ack, GS2U_Guild_ShopBuy_Ack.Create);
			RegisterMessageId(MessageType.MSG_SyncPlayerInfo, SyncPlayerInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MoneyTreeBox, GS2U_MoneyTreeBox.Create);
			RegisterMessageId(MessageType.MSG_GS2U_OpTradeResult, GS2U_OpTradeResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveMapState_Sync, GS2U_AliveMapState_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DarknessCamp, GS2U_DarknessCamp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DarknessState, GS2U_DarknessState.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MyGuildKillBossRank, GS2U_MyGuildKillBossRank.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MissionObjectList, GS2U_MissionObjectList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DoublePetMountInvite, GS2U_DoublePetMountInvite.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitGodWeapon, GS2U_InitGodWeapon.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HomeVisitList, GS2U_HomeVisitList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SweepWarriorTrialSuccess, GS2U_SweepWarriorTrialSuccess.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ExpeditionMapInfoList, GS2U_ExpeditionMapInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildLoopTask_History_Ack, GS2U_GuildLoopTask_History_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipRefineResultOneKey, GS2U_EquipRefineResultOneKey.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterBook_Ack, GS2U_MonsterBook_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Friend2Recommend_Ack, GS2U_Friend2Recommend_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitLifeSkillList, GS2U_InitLifeSkillList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryTeamListAck, GS2U_QueryTeamListAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BuyPowerInfo, GS2U_BuyPowerInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_monsterChange, GS2U_monsterChange.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SaveFurniTrueResult_Sync, GS2U_SaveFurniTrueResult_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MallInfoList2, GS2U_MallInfoList2.Create);
			RegisterMessageId(MessageType.MSG_GS2U_InitDailyActiveInfo, GS2U_InitDailyActiveInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EquipRecastInfoInit, GS2U_EquipRecastInfoInit.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RequesBuyIDAck, GS2U_RequesBuyIDAck.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MysteriousShop, GS2U_MysteriousShop.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ActivityStateInit, GS2U_ActivityStateInit.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RedEnvelopeQuery, GS2U_RedEnvelopeQuery.Create);
			RegisterMessageId(MessageType.MSG_GS2U_NoticeResponse, GS2U_NoticeResponse.Create);
			RegisterMessageId(MessageType.MSG_Any_UpdateBitVariant, Any_UpdateBitVariant.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SelfDarkness, GS2U_SelfDarkness.Create);
			RegisterMessageId(MessageType.MSG_GS2U_IdentityEditTag_Ack, GS2U_IdentityEditTag_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceApplyInfo_Sync, GS2U_RaceApplyInfo_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_WingRise, GS2U_WingRise.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonthCardEndTips, GS2U_MonthCardEndTips.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveApply_Ack, GS2U_AliveApply_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AliveMaxForce_Ack, GS2U_AliveMaxForce_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ChangeGuildName, GS2U_ChangeGuildName.Create);
			RegisterMessageId(MessageType.MSG_DeleteArenaTeamMember, DeleteArenaTeamMember.Create);
			RegisterMessageId(MessageType.MSG_GS2U_HomePlant_Sync, GS2U_HomePlant_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_FashionRoomLevelUp, GS2U_FashionRoomLevelUp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TerritoryExploit_Ack, GS2U_TerritoryExploit_Ack.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ActivityState, GS2U_ActivityState.Create);
			RegisterMessageId(MessageType.MSG_GS2U_Guild_SnowmanPlayer_Sync, GS2U_Guild_SnowmanPlayer_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildWar, GS2U_GuildWar.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CopySpecialSchedule, GS2U_CopySpecialSchedule.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GroupBuyWhenOpen, GS2U_GroupBuyWhenOpen.Create);
			// Pooled kind at index 4 of arrNeedCacheId. With this line, all 9 pooled kinds have
			// factories in the registry.
			RegisterMessageId(MessageType.MSG_GS2U_BuffHurt, GS2U_BuffHurt.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MyKillNumber, GS2U_MyKillNumber.Create);
			RegisterMessageId(MessageType.MSG_GS2U_UpdatePetStatus, GS2U_UpdatePetStatus.Create);
			RegisterMessageId(MessageType.MSG_PetSkillReplace, PetSkillReplace.Create);
			RegisterMessageId(MessageType.MSG_GS2U_LoadFurniTrueResult_Sync, GS2U_LoadFurniTrueResult_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SingleUseItem, GS2U_SingleUseItem.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueryItemResult, GS2U_QueryItemResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_BuyTradeFaild, GS2U_BuyTradeFaild.Create);
			RegisterMessageId(MessageType.MSG_GS2U_EnterDarkness, GS2U_EnterDarkness.Create);
			RegisterMessageId(MessageType.MSG_GS2U_SendPropList, GS2U_SendPropList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DateFindTreasure_Welcome_Sync, GS2U_DateFindTreasure_Welcome_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TriggerEventResult, GS2U_TriggerEventResult.Create);
			RegisterMessageId(MessageType.MSG_GS2U_AllAnswerQuestion, GS2U_AllAnswerQuestion.Create);
			RegisterMessageId(MessageType.MSG_GS2U_TeamMemberOffline, GS2U_TeamMemberOffline.Create);
			RegisterMessageId(MessageType.MSG_GS2U_ImpeachInfo, GS2U_ImpeachInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_CrossStep, GS2U_CrossStep.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MapLineList, GS2U_MapLineList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PassiveSkillSlotInfoList, GS2U_PassiveSkillSlotInfoList.Create);
			RegisterMessageId(MessageType.MSG_GS2U_DelTitle, GS2U_DelTitle.Create);
			RegisterMessageId(MessageType.MSG_GS2U_KingBattleBuffInfo, GS2U_KingBattleBuffInfo.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RaceType_Sync, GS2U_RaceType_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_XmlNoticeResponse, GS2U_XmlNoticeResponse.Create);
			RegisterMessageId(MessageType.MSG_GS2U_QueueNumber, GS2U_QueueNumber.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PvpBattleUpdateReport, GS2U_PvpBattleUpdateReport.Create);
			RegisterMessageId(MessageType.MSG_GS2U_RuneGrid, GS2U_RuneGrid.Create);
			RegisterMessageId(MessageType.MSG_GS2U_MonsterBookEnterNewMap_Sync, GS2U_MonsterBookEnterNewMap_Sync.Create);
			RegisterMessageId(MessageType.MSG_GS2U_PlayerLevelUp, GS2U_PlayerLevelUp.Create);
			RegisterMessageId(MessageType.MSG_GS2U_GuildLoopTask_OpenUI_Ack, GS2U_GuildLoopTask_OpenUI_Ack.Create);
			// Final registration. After this line, any id missing from the list still makes Create
			// return null, and any class missing from it still makes GetMessageId return
			// MSG_Undefined.
			RegisterMessageId(MessageType.MSG_SevenDaySignIn, SevenDaySignIn.Create);
        }
    }
}
