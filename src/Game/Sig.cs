// The game's signals: Sig.<group>.slot_X is an event to subscribe to, Sig.<group>.emit_X raises it.
using PelnoTra;

namespace Game
{
	/// <summary>
	/// Handler types of the signals in Sig, one per signal name.
	/// </summary>
	public static class SigDef
	{
		/// <summary>
		/// Raised only through Sig.Time.emit_TimeInterval, which hands hashCode and time to each
		/// handler unchanged; nothing in this file reads or checks either value, so their meaning
		/// is settled between the emitter and its handlers.
		/// </summary>
		public delegate void TimeInterval(int hashCode, ulong time);
		/// <summary>
		/// Bag signals take byte bag types and ids, so an emitter holding an int must cast it; with
		/// default unchecked arithmetic a value above 255 wraps (256 becomes 0) before any handler
		/// sees it.
		/// </summary>
		public delegate void GoodsUpdateOne(byte bagType, byte sortId);
		public delegate void OnRecvRankInfo(byte type);
		public delegate void OnRecvRankProp(ulong playerID);
		public delegate void OnFriendInfoChanged(ulong friendid);
		/// <summary>
		/// Parameterless signals such as this one are still distinct delegate types: one method can
		/// be added to several of their slots, but a QuitToLogin instance cannot be assigned to
		/// slot_ExitGame without wrapping it.
		/// </summary>
		public delegate void QuitToLogin();
		/// <summary>
		/// One of four AttributeChange signatures split by value type (string, int, ulong, float),
		/// each with its own event in Sig.property; a handler on one hears nothing emitted through
		/// the others, so a listener for every attribute change subscribes to all four.
		/// </summary>
		public delegate void AttributeChange_str(PelnoTra.Character character, RolebaseAttribute type, string value);
		public delegate void CancelDisconnectedState();
		/// <summary>
		/// Shares the owner, type and int value of AttributeChange_int but carries a ushort reason
		/// instead of relativeValue, and it lives in Sig.GameAnalysis, so raising an int attribute
		/// change does not raise this one.
		/// </summary>
		public delegate void DiamondChanged(PelnoTra.Character owner, RolebaseAttribute type, int value, ushort reason);
		public delegate void PetBattleSceneQuit();
		public delegate void RecvSettingInfoEX(GameSettingData.GameSettingType type);
		public delegate void SampleTeamApplySuccess();
		public delegate void HightestScoreChanged(int id, int score);
		public delegate void EnterScene(int mapid);
		public delegate void ExitGame();
		public delegate void ProcessChanged(float process);
		/// <summary>
		/// relativeValue is forwarded exactly as the emitter passes it; nothing here applies value
		/// to any stored state, so each handler must read the flag itself to know how to treat
		/// value.
		/// </summary>
		public delegate void AttributeChange_int(PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue);
		public delegate void LevelUpTo(int level);
		/// <summary>
		/// ChangeMap and CopyMapResult both carry a Database.Cfgmapsetting and both sit in
		/// Sig.scene, yet they are separate events; a handler that should react to both must be
		/// added to each slot.
		/// </summary>
		public delegate void ChangeMap(Database.Cfgmapsetting map);
		public delegate void CompleteTask(int taskid);
		public delegate void AttributeChange_UInt64(PelnoTra.Character owner, RolebaseAttribute type, ulong value);
		public delegate void OnFriendOffline(ulong id);
		public delegate void OnFriendOnline(ulong id);
		public delegate void PlaySound(string soundName);
		public delegate void ChangePet(MountAndPet.MAPNode to);
		public delegate void BattleProp(PelnoTra.Character character, AllBattleProp type, float value);
		public delegate void OnUpdateOne(MountAndPet.MAPNode info);
		public delegate void EnterSleepState(PelnoTra.Pet pet);
		public delegate void RoleDead(PelnoTra.Character character, PelnoTra.Character.DeadInfo deadMsg);
		public delegate void AddNewCompleteTask(int id);
		public delegate void AddNewAcceptTask(int id);
		public delegate void SyncTaskWithServer(int id);
		public delegate void PlayerRevived(PelnoTra.Player player);
		public delegate void AttributeChange_float(PelnoTra.Character owner, RolebaseAttribute type, float value);
		/// <summary>
		/// The list reaches every handler as the same reference, so a handler that adds or removes
		/// entries changes what the handlers after it, and the emitter, then see.
		/// </summary>
		public delegate void RefindRes(global::System.Collections.Generic.List<Network.Messages.RefindResInfo> ary);
		public delegate void TransformInfoChanged();
		public delegate void PreLoadSkill(uint skillId);
		public delegate void SkillInfo(ulong code, uint skillID, uint playerLevel);
		/// <summary>
		/// Identical to ChangeTransformSkillSlotInfo's six parameters, five of them uint; one
		/// method fits both slots, and only the slot it is added to decides which raises it hears.
		/// </summary>
		public delegate void ChangeSInkillSlotInfo(ulong code, uint index, uint mark, uint oldIndex, uint oldID, uint skillID);
		public delegate void ChangeTransformSkillSlotInfo(ulong code, uint index, uint mark, uint oldIndex, uint oldID, uint skillID);
		public delegate void InitInitiativeSkillSlotInfo(ulong code);
		public delegate void SetCD(ulong code, int id);
		public delegate void ExchangeSkill(bool toSubtitude);
		public delegate void HangUpModelChange(PelnoTra.Character owner);
		public delegate void AddHangUpSkillSlot(byte slotIndex, PelnoTra.Character owner);
		public delegate void DelHangUpSkillSlot(byte slotIndex, PelnoTra.Character owner);
		public delegate void SetSkillWaitCD(uint skillId, PelnoTra.Character owner);
		public delegate void CancelSkillWaitCD(uint skillId, PelnoTra.Character owner);
		public delegate void SkillSaveNumberChange(uint skillId, PelnoTra.Character owner);
		public delegate void OpenSkillSlot(SkillTypeMark type, byte slotIndex, PelnoTra.Character owner);
		/// <summary>
		/// The four EntityInited signals each take their own PelnoTra type and sit in different
		/// groups (player, monster, pet, npc), so a listener for every entity init subscribes to
		/// four slots.
		/// </summary>
		public delegate void PlayerEntityInited(PelnoTra.Player player);
		public delegate void LeaveWorldState(PelnoTra.Scene scene);
		public delegate void NPCTalk(ulong code, int id);
		public delegate void AcceptTask(int taskID);
		public delegate void ExitScene(int mapid);
		public delegate void MonsterEntityInited(PelnoTra.Monster monster);
		public delegate void RequestChangeMap(string name);
		public delegate void OpenLoadingPanel();
		public delegate void HeartBeatSent();
		public delegate void HeartBeatReceived();
		/// <summary>
		/// Hands over a Network.SocketClient.Status value; Sig.NetCondition also holds
		/// CancelDisconnectedState, a separate event that raising this one does not reach.
		/// </summary>
		public delegate void NetConditionChanged(Network.SocketClient.Status condition);
		public delegate void AllBattlePropInit(PelnoTra.Character character);
		public delegate void LPersistentData_Cleared();
		/// <summary>
		/// AddBuff and UpdateBuff take the same five parameters while DeleteBuff keeps only owner
		/// and uid, so a handler keyed on uid can share one method between the first two but needs
		/// another for DeleteBuff.
		/// </summary>
		public delegate void AddBuff(PelnoTra.Character owner, ulong uid, int id, float during, bool isRotate);
		public delegate void DeleteBuff(PelnoTra.Character owner, ulong uid);
		public delegate void UpdateBuff(PelnoTra.Character owner, ulong uid, int id, float during, bool isRotate);
		public delegate void MemoryWarning();
		public delegate void RecvSettingInfo();
		public delegate void OnActStateChanged(int id, bool isOpen);
		public delegate void PlayerPrompt(TMenuType type, bool isPrompt);
		public delegate void RequestEnterWorld();
		public delegate void ClosePanel(string panelName);
		/// <summary>
		/// Vector2 is a struct, so each point read from ptlist is a copy, but the list itself is
		/// one instance shared by every handler of the raise.
		/// </summary>
		public delegate void PlayerMoveToWayPointInfo(ulong code, global::System.Collections.Generic.List<UnityEngine.Vector2> ptlist);
		public delegate void EnterPlanesInstance();
		public delegate void PetEntityInited(PelnoTra.Pet pet);
		public delegate void ExitSleepState(PelnoTra.Pet pet);
		public delegate void NPCEntityInited(PelnoTra.Npc npc);
		public delegate void PetBattleOver();
		public delegate void PetBattleSequence(global::System.Collections.Generic.List<RoundBattleSequence> sequence);
		public delegate void PetMove();
		public delegate void PetUseSkill();
		public delegate void PetBeAttack();
		public delegate void PetBattleTurn();
		public delegate void BeAttackPets();
		public delegate void Disapear(ulong code);
		public delegate void OnRecvActivity(int type);
		public delegate void OnRecvGetRewardAck(int type, int id);
		public delegate void PetSpirite();
		public delegate void PetStrAck(int index);
		public delegate void NoticeUpProps(MountAndPet.MAPNode data);
		public delegate void NoticeSaveUpProps(MountAndPet.MAPNode data);
		public delegate void GoodsUpdateAll(byte bagType);
		public delegate void BagPrompt(byte type, bool isPrompt);
		public delegate void AddBagSlot(byte bagType, byte openNum);
		public delegate void ItemCD(byte bagType, ushort itemType);
		/// <summary>
		/// levelRewardList is passed as one shared List&lt;byte&gt;, with the same sharing as the
		/// other list-carrying signals.
		/// </summary>
		public delegate void LevelReward(global::System.Collections.Generic.List<byte> levelRewardList);
		public delegate void PlayerTargetChanged(ulong targetCode);
		public delegate void FunctionOpen(int functionid);
		/// <summary>
		/// The three trade signals forward whole Network.Messages objects rather than their fields,
		/// so handlers read what they need from the message and all see the same instance.
		/// </summary>
		public delegate void QueryTradeList(Network.Messages.GS2U_QueryTrade msg);
		public delegate void QueryTradeInfo(Network.Messages.GS2U_QueryTradeInfo msg);
		public delegate void OpTradeResult(Network.Messages.GS2U_OpTradeResult msg);
		public delegate void PlayerDead_NoEntity(Network.Messages.GS2U_DeadToTeam msg);
		public delegate void PlayerRevived_NoEntity(Network.Messages.GS2U_BroadcastTeamRevive msg);
		public delegate void CopyMapResult(Database.Cfgmapsetting map);
		public delegate void UpdateBattlePetProp(MountAndPet.MAPNode info);
		/// <summary>
		/// petID and skillID are typed object, so a value-type id is boxed at the emit call and
		/// each handler must unbox it to the exact type the emitter used; unboxing to a different
		/// type throws InvalidCastException.
		/// </summary>
		public delegate void OnUpdateSkill(object petID, object skillID, bool added);
		public delegate void PetReborn(MountAndPet.MAPNode info);
		public delegate void RecvPetSkillCast(Network.Messages.GS2U_PetSkillCastResult result);
		public delegate void RecvPetSkillReplace(Network.Messages.PetSkillReplace msg);
		/// <summary>
		/// eventName and json are plain strings passed through untouched; nothing here parses json
		/// or checks either for null or empty.
		/// </summary>
		public delegate void Currency_Statistics(string eventName, string json);
	}

	/// <summary>
	/// Signal groups. A group's emit_X calls every handler added to slot_X, in the order they were
	/// added; with no handler it does nothing.
	/// </summary>
	public static class Sig
	{
		/// <summary>
		/// Each group is created once, when Sig is first touched, and readonly keeps that instance
		/// for the rest of the process; handlers therefore stay attached across scenes until
		/// removed, and a handler on a destroyed object keeps that object reachable and still runs
		/// on each raise.
		/// </summary>
		public static readonly SigGroup_Time Time = new SigGroup_Time();
		public static readonly SigGroup_goods goods = new SigGroup_goods();
		public static readonly SigGroup_Rank Rank = new SigGroup_Rank();
		public static readonly SigGroup_Friend Friend = new SigGroup_Friend();
		public static readonly SigGroup_scene scene = new SigGroup_scene();
		public static readonly SigGroup_property property = new SigGroup_property();
		/// <summary>
		/// Sig.NetCondition and Sig.Net are different groups: the heartbeat signals go through Net,
		/// the Status and CancelDisconnectedState signals through NetCondition.
		/// </summary>
		public static readonly SigGroup_NetCondition NetCondition = new SigGroup_NetCondition();
		public static readonly SigGroup_GameAnalysis GameAnalysis = new SigGroup_GameAnalysis();
		public static readonly SigGroup_PetRoundBattle PetRoundBattle = new SigGroup_PetRoundBattle();
		public static readonly SigGroup_Setting Setting = new SigGroup_Setting();
		public static readonly SigGroup_Team Team = new SigGroup_Team();
		public static readonly SigGroup_Copy Copy = new SigGroup_Copy();
		public static readonly SigGroup_task task = new SigGroup_task();
		public static readonly SigGroup_UI UI = new SigGroup_UI();
		/// <summary>
		/// Inside Sig the simple name MountAndPet means this field; the MountAndPet.MAPNode uses in
		/// this file sit in SigDef and the group classes outside Sig, so the field does not capture
		/// them.
		/// </summary>
		public static readonly SigGroup_MountAndPet MountAndPet = new SigGroup_MountAndPet();
		public static readonly SigGroup_pet pet = new SigGroup_pet();
		public static readonly SigGroup_mission mission = new SigGroup_mission();
		public static readonly SigGroup_player player = new SigGroup_player();
		public static readonly SigGroup_skill skill = new SigGroup_skill();
		public static readonly SigGroup_npc npc = new SigGroup_npc();
		public static readonly SigGroup_monster monster = new SigGroup_monster();
		public static readonly SigGroup_Net Net = new SigGroup_Net();
		public static readonly SigGroup_GameData GameData = new SigGroup_GameData();
		/// <summary>
		/// Inside Sig the simple name System means this field; the List types in this file are
		/// written with global::System.Collections.Generic, which binds to the root namespace
		/// whatever System means nearby.
		/// </summary>
		public static readonly SigGroup_System System = new SigGroup_System();
		public static readonly SigGroup_OperatorActivity OperatorActivity = new SigGroup_OperatorActivity();
		public static readonly SigGroup_Map Map = new SigGroup_Map();
		public static readonly SigGroup_trade trade = new SigGroup_trade();
		/// <summary>
		/// A new signal needs a delegate in SigDef, an event and emit_ property in the matching
		/// group class, and, for a new group, a class and a field here.
		/// </summary>
		public static readonly SigGroup_CustomEvent CustomEvent = new SigGroup_CustomEvent();
	}

	/// <summary>
	/// Every SigGroup_ class repeats one shape: a public event per signal plus a read-only emit_
	/// property. An event can only be invoked inside its own class, so emit_ is how code elsewhere
	/// raises it, while others may only add or remove handlers.
	/// </summary>
	public class SigGroup_Time
	{
		/// <summary>
		/// Until the first handler is added the event field is null, which is why each emit_ lambda
		/// tests for null before calling.
		/// </summary>
		public event SigDef.TimeInterval slot_TimeInterval;
		/// <summary>
		/// The getter builds a new lambda on every read, so Sig.Time.emit_TimeInterval(a, b)
		/// allocates one delegate per raise. The lambda reads slot_TimeInterval only when called,
		/// so a stored emit_ delegate still reaches handlers added later.
		/// </summary>
		public SigDef.TimeInterval emit_TimeInterval
		{
			// Copying the event into h before the test means a handler removed on another thread
			// between test and call cannot leave a null to invoke; changes after the copy take
			// effect from the next raise. A handler that throws stops the rest, and the exception
			// reaches the emitter.
			get { return (int hashCode, ulong time) => { SigDef.TimeInterval h = slot_TimeInterval; if (h != null) h(hashCode, time); }; }
		}
	}

	public class SigGroup_goods
	{
		public event SigDef.GoodsUpdateOne slot_GoodsUpdateOne;
		public SigDef.GoodsUpdateOne emit_GoodsUpdateOne
		{
			// Worked case: with handlers A then B added, emit_GoodsUpdateOne(1, 4) runs A(1, 4),
			// then B(1, 4); after A is removed only B(1, 4) runs; once both are removed h is null
			// and the call returns at once.
			get { return (byte bagType, byte sortId) => { SigDef.GoodsUpdateOne h = slot_GoodsUpdateOne; if (h != null) h(bagType, sortId); }; }
		}
		/// <summary>
		/// Adding the same method twice makes each raise call it twice; one -= removes only the
		/// last added copy, so every += needs its own matching -=.
		/// </summary>
		public event SigDef.GoodsUpdateAll slot_GoodsUpdateAll;
		public SigDef.GoodsUpdateAll emit_GoodsUpdateAll
		{
			get { return (byte bagType) => { SigDef.GoodsUpdateAll h = slot_GoodsUpdateAll; if (h != null) h(bagType); }; }
		}
		public event SigDef.BagPrompt slot_BagPrompt;
		public SigDef.BagPrompt emit_BagPrompt
		{
			// Handlers run synchronously on the emitter's thread before emit_BagPrompt returns, so
			// work done in a handler delays the code that raised the signal.
			get { return (byte type, bool isPrompt) => { SigDef.BagPrompt h = slot_BagPrompt; if (h != null) h(type, isPrompt); }; }
		}
		public event SigDef.AddBagSlot slot_AddBagSlot;
		public SigDef.AddBagSlot emit_AddBagSlot
		{
			get { return (byte bagType, byte openNum) => { SigDef.AddBagSlot h = slot_AddBagSlot; if (h != null) h(bagType, openNum); }; }
		}
		public event SigDef.ItemCD slot_ItemCD;
		public SigDef.ItemCD emit_ItemCD
		{
			get { return (byte bagType, ushort itemType) => { SigDef.ItemCD h = slot_ItemCD; if (h != null) h(bagType, itemType); }; }
		}
	}

	public class SigGroup_Rank
	{
		public event SigDef.OnRecvRankInfo slot_OnRecvRankInfo;
		public SigDef.OnRecvRankInfo emit_OnRecvRankInfo
		{
			// Rank signals carry only a byte type or a ulong player id; emit passes nothing more,
			// so handlers fetch any further data themselves.
			get { return (byte type) => { SigDef.OnRecvRankInfo h = slot_OnRecvRankInfo; if (h != null) h(type); }; }
		}
		public event SigDef.OnRecvRankProp slot_OnRecvRankProp;
		public SigDef.OnRecvRankProp emit_OnRecvRankProp
		{
			get { return (ulong playerID) => { SigDef.OnRecvRankProp h = slot_OnRecvRankProp; if (h != null) h(playerID); }; }
		}
	}

	public class SigGroup_Friend
	{
		public event SigDef.OnFriendInfoChanged slot_OnFriendInfoChanged;
		public SigDef.OnFriendInfoChanged emit_OnFriendInfoChanged
		{
			// OnFriendOffline and OnFriendOnline below share the ulong id signature; the compiler
			// accepts a method for either slot, so which state a handler hears depends only on the
			// slot it is added to.
			get { return (ulong friendid) => { SigDef.OnFriendInfoChanged h = slot_OnFriendInfoChanged; if (h != null) h(friendid); }; }
		}
		public event SigDef.OnFriendOffline slot_OnFriendOffline;
		public SigDef.OnFriendOffline emit_OnFriendOffline
		{
			get { return (ulong id) => { SigDef.OnFriendOffline h = slot_OnFriendOffline; if (h != null) h(id); }; }
		}
		public event SigDef.OnFriendOnline slot_OnFriendOnline;
		public SigDef.OnFriendOnline emit_OnFriendOnline
		{
			get { return (ulong id) => { SigDef.OnFriendOnline h = slot_OnFriendOnline; if (h != null) h(id); }; }
		}
	}

	public class SigGroup_scene
	{
		public event SigDef.QuitToLogin slot_QuitToLogin;
		public SigDef.QuitToLogin emit_QuitToLogin
		{
			// QuitToLogin and the other parameterless signals carry no data; handlers learn what
			// happened only from which slot fired.
			get { return () => { SigDef.QuitToLogin h = slot_QuitToLogin; if (h != null) h(); }; }
		}
		public event SigDef.EnterScene slot_EnterScene;
		public SigDef.EnterScene emit_EnterScene
		{
			get { return (int mapid) => { SigDef.EnterScene h = slot_EnterScene; if (h != null) h(mapid); }; }
		}
		public event SigDef.ExitGame slot_ExitGame;
		public SigDef.ExitGame emit_ExitGame
		{
			get { return () => { SigDef.ExitGame h = slot_ExitGame; if (h != null) h(); }; }
		}
		public event SigDef.ChangeMap slot_ChangeMap;
		public SigDef.ChangeMap emit_ChangeMap
		{
			get { return (Database.Cfgmapsetting map) => { SigDef.ChangeMap h = slot_ChangeMap; if (h != null) h(map); }; }
		}
		public event SigDef.RoleDead slot_RoleDead;
		public SigDef.RoleDead emit_RoleDead
		{
			// character and deadMsg reach every handler exactly as given; nothing here filters by
			// character, so a handler concerned with one character compares it itself.
			get { return (PelnoTra.Character character, PelnoTra.Character.DeadInfo deadMsg) => { SigDef.RoleDead h = slot_RoleDead; if (h != null) h(character, deadMsg); }; }
		}
		public event SigDef.HangUpModelChange slot_HangUpModelChange;
		public SigDef.HangUpModelChange emit_HangUpModelChange
		{
			get { return (PelnoTra.Character owner) => { SigDef.HangUpModelChange h = slot_HangUpModelChange; if (h != null) h(owner); }; }
		}
		public event SigDef.LeaveWorldState slot_LeaveWorldState;
		public SigDef.LeaveWorldState emit_LeaveWorldState
		{
			get { return (PelnoTra.Scene scene) => { SigDef.LeaveWorldState h = slot_LeaveWorldState; if (h != null) h(scene); }; }
		}
		public event SigDef.ExitScene slot_ExitScene;
		public SigDef.ExitScene emit_ExitScene
		{
			get { return (int mapid) => { SigDef.ExitScene h = slot_ExitScene; if (h != null) h(mapid); }; }
		}
		public event SigDef.RequestChangeMap slot_RequestChangeMap;
		public SigDef.RequestChangeMap emit_RequestChangeMap
		{
			get { return (string name) => { SigDef.RequestChangeMap h = slot_RequestChangeMap; if (h != null) h(name); }; }
		}
		public event SigDef.OpenLoadingPanel slot_OpenLoadingPanel;
		public SigDef.OpenLoadingPanel emit_OpenLoadingPanel
		{
			get { return () => { SigDef.OpenLoadingPanel h = slot_OpenLoadingPanel; if (h != null) h(); }; }
		}
		public event SigDef.RequestEnterWorld slot_RequestEnterWorld;
		public SigDef.RequestEnterWorld emit_RequestEnterWorld
		{
			get { return () => { SigDef.RequestEnterWorld h = slot_RequestEnterWorld; if (h != null) h(); }; }
		}
		public event SigDef.ClosePanel slot_ClosePanel;
		public SigDef.ClosePanel emit_ClosePanel
		{
			// panelName, like the RequestChangeMap name, is forwarded unchanged, null included;
			// emit does no lookup or check of it.
			get { return (string panelName) => { SigDef.ClosePanel h = slot_ClosePanel; if (h != null) h(panelName); }; }
		}
		public event SigDef.Disapear slot_Disapear;
		public SigDef.Disapear emit_Disapear
		{
			get { return (ulong code) => { SigDef.Disapear h = slot_Disapear; if (h != null) h(code); }; }
		}
		public event SigDef.FunctionOpen slot_FunctionOpen;
		public SigDef.FunctionOpen emit_FunctionOpen
		{
			get { return (int functionid) => { SigDef.FunctionOpen h = slot_FunctionOpen; if (h != null) h(functionid); }; }
		}
		public event SigDef.CopyMapResult slot_CopyMapResult;
		public SigDef.CopyMapResult emit_CopyMapResult
		{
			get { return (Database.Cfgmapsetting map) => { SigDef.CopyMapResult h = slot_CopyMapResult; if (h != null) h(map); }; }
		}
	}

	public class SigGroup_property
	{
		public event SigDef.AttributeChange_str slot_AttributeChange_str;
		public SigDef.AttributeChange_str emit_AttributeChange_str
		{
			// All property signals pass the character or owner first and fire for any character,
			// so handlers about one character alone must compare it themselves.
			get { return (PelnoTra.Character character, RolebaseAttribute type, string value) => { SigDef.AttributeChange_str h = slot_AttributeChange_str; if (h != null) h(character, type, value); }; }
		}
		public event SigDef.AttributeChange_int slot_AttributeChange_int;
		public SigDef.AttributeChange_int emit_AttributeChange_int
		{
			// The four arguments are forwarded in declared order; value and relativeValue reach
			// handlers untouched.
			get { return (PelnoTra.Character character, RolebaseAttribute type, int value, bool relativeValue) => { SigDef.AttributeChange_int h = slot_AttributeChange_int; if (h != null) h(character, type, value, relativeValue); }; }
		}
		public event SigDef.LevelUpTo slot_LevelUpTo;
		public SigDef.LevelUpTo emit_LevelUpTo
		{
			get { return (int level) => { SigDef.LevelUpTo h = slot_LevelUpTo; if (h != null) h(level); }; }
		}
		public event SigDef.AttributeChange_UInt64 slot_AttributeChange_UInt64;
		public SigDef.AttributeChange_UInt64 emit_AttributeChange_UInt64
		{
			get { return (PelnoTra.Character owner, RolebaseAttribute type, ulong value) => { SigDef.AttributeChange_UInt64 h = slot_AttributeChange_UInt64; if (h != null) h(owner, type, value); }; }
		}
		public event SigDef.BattleProp slot_BattleProp;
		public SigDef.BattleProp emit_BattleProp
		{
			// BattleProp is keyed on AllBattleProp rather than RolebaseAttribute, so it is a
			// separate stream from the AttributeChange signals even for the same character.
			get { return (PelnoTra.Character character, AllBattleProp type, float value) => { SigDef.BattleProp h = slot_BattleProp; if (h != null) h(character, type, value); }; }
		}
		public event SigDef.AttributeChange_float slot_AttributeChange_float;
		public SigDef.AttributeChange_float emit_AttributeChange_float
		{
			get { return (PelnoTra.Character owner, RolebaseAttribute type, float value) => { SigDef.AttributeChange_float h = slot_AttributeChange_float; if (h != null) h(owner, type, value); }; }
		}
		public event SigDef.AllBattlePropInit slot_AllBattlePropInit;
		public SigDef.AllBattlePropInit emit_AllBattlePropInit
		{
			get { return (PelnoTra.Character character) => { SigDef.AllBattlePropInit h = slot_AllBattlePropInit; if (h != null) h(character); }; }
		}
	}

	public class SigGroup_NetCondition
	{
		public event SigDef.CancelDisconnectedState slot_CancelDisconnectedState;
		public SigDef.CancelDisconnectedState emit_CancelDisconnectedState
		{
			get { return () => { SigDef.CancelDisconnectedState h = slot_CancelDisconnectedState; if (h != null) h(); }; }
		}
		public event SigDef.NetConditionChanged slot_NetConditionChanged;
		public SigDef.NetConditionChanged emit_NetConditionChanged
		{
			// Each handler gets the same Status value the emitter passed; no previous condition is
			// kept here to compare against.
			get { return (Network.SocketClient.Status condition) => { SigDef.NetConditionChanged h = slot_NetConditionChanged; if (h != null) h(condition); }; }
		}
	}

	public class SigGroup_GameAnalysis
	{
		public event SigDef.DiamondChanged slot_DiamondChanged;
		public SigDef.DiamondChanged emit_DiamondChanged
		{
			// reason travels as ushort, so an emitter with a wider number must cast it, and with
			// default unchecked arithmetic 65536 wraps to 0.
			get { return (PelnoTra.Character owner, RolebaseAttribute type, int value, ushort reason) => { SigDef.DiamondChanged h = slot_DiamondChanged; if (h != null) h(owner, type, value, reason); }; }
		}
	}

	public class SigGroup_PetRoundBattle
	{
		public event SigDef.PetBattleSceneQuit slot_PetBattleSceneQuit;
		public SigDef.PetBattleSceneQuit emit_PetBattleSceneQuit
		{
			get { return () => { SigDef.PetBattleSceneQuit h = slot_PetBattleSceneQuit; if (h != null) h(); }; }
		}
		public event SigDef.PetBattleOver slot_PetBattleOver;
		public SigDef.PetBattleOver emit_PetBattleOver
		{
			get { return () => { SigDef.PetBattleOver h = slot_PetBattleOver; if (h != null) h(); }; }
		}
		public event SigDef.PetBattleSequence slot_PetBattleSequence;
		public SigDef.PetBattleSequence emit_PetBattleSequence
		{
			// The sequence list is one instance shared by every handler in this raise, as with the
			// other list-carrying signals.
			get { return (global::System.Collections.Generic.List<RoundBattleSequence> sequence) => { SigDef.PetBattleSequence h = slot_PetBattleSequence; if (h != null) h(sequence); }; }
		}
		public event SigDef.PetMove slot_PetMove;
		public SigDef.PetMove emit_PetMove
		{
			get { return () => { SigDef.PetMove h = slot_PetMove; if (h != null) h(); }; }
		}
		public event SigDef.PetUseSkill slot_PetUseSkill;
		public SigDef.PetUseSkill emit_PetUseSkill
		{
			get { return () => { SigDef.PetUseSkill h = slot_PetUseSkill; if (h != null) h(); }; }
		}
		public event SigDef.PetBeAttack slot_PetBeAttack;
		public SigDef.PetBeAttack emit_PetBeAttack
		{
			get { return () => { SigDef.PetBeAttack h = slot_PetBeAttack; if (h != null) h(); }; }
		}
		public event SigDef.PetBattleTurn slot_PetBattleTurn;
		public SigDef.PetBattleTurn emit_PetBattleTurn
		{
			get { return () => { SigDef.PetBattleTurn h = slot_PetBattleTurn; if (h != null) h(); }; }
		}
		public event SigDef.BeAttackPets slot_BeAttackPets;
		public SigDef.BeAttackPets emit_BeAttackPets
		{
			// PetBattleTurn, PetMove, PetUseSkill, PetBeAttack and BeAttackPets carry no data, so
			// their handlers read any details from elsewhere.
			get { return () => { SigDef.BeAttackPets h = slot_BeAttackPets; if (h != null) h(); }; }
		}
	}

	public class SigGroup_Setting
	{
		public event SigDef.RecvSettingInfoEX slot_RecvSettingInfoEX;
		public SigDef.RecvSettingInfoEX emit_RecvSettingInfoEX
		{
			// RecvSettingInfoEX and RecvSettingInfo are separate events; raising one never raises
			// the other, so a listener needing both kinds subscribes to each.
			get { return (GameSettingData.GameSettingType type) => { SigDef.RecvSettingInfoEX h = slot_RecvSettingInfoEX; if (h != null) h(type); }; }
		}
		public event SigDef.RecvSettingInfo slot_RecvSettingInfo;
		public SigDef.RecvSettingInfo emit_RecvSettingInfo
		{
			get { return () => { SigDef.RecvSettingInfo h = slot_RecvSettingInfo; if (h != null) h(); }; }
		}
	}

	public class SigGroup_Team
	{
		public event SigDef.SampleTeamApplySuccess slot_SampleTeamApplySuccess;
		public SigDef.SampleTeamApplySuccess emit_SampleTeamApplySuccess
		{
			// SampleTeamApplySuccess is the Team group's only signal.
			get { return () => { SigDef.SampleTeamApplySuccess h = slot_SampleTeamApplySuccess; if (h != null) h(); }; }
		}
	}

	public class SigGroup_Copy
	{
		public event SigDef.HightestScoreChanged slot_HightestScoreChanged;
		public SigDef.HightestScoreChanged emit_HightestScoreChanged
		{
			get { return (int id, int score) => { SigDef.HightestScoreChanged h = slot_HightestScoreChanged; if (h != null) h(id, score); }; }
		}
		public event SigDef.ProcessChanged slot_ProcessChanged;
		public SigDef.ProcessChanged emit_ProcessChanged
		{
			// process is forwarded as any float, with no clamping or range check in emit.
			get { return (float process) => { SigDef.ProcessChanged h = slot_ProcessChanged; if (h != null) h(process); }; }
		}
	}

	public class SigGroup_task
	{
		public event SigDef.CompleteTask slot_CompleteTask;
		public SigDef.CompleteTask emit_CompleteTask
		{
			// CompleteTask here and AddNewCompleteTask in Sig.mission both carry an int task id
			// but are separate events, so raising one leaves the other's handlers uncalled.
			get { return (int taskid) => { SigDef.CompleteTask h = slot_CompleteTask; if (h != null) h(taskid); }; }
		}
		public event SigDef.AcceptTask slot_AcceptTask;
		public SigDef.AcceptTask emit_AcceptTask
		{
			get { return (int taskID) => { SigDef.AcceptTask h = slot_AcceptTask; if (h != null) h(taskID); }; }
		}
	}

	public class SigGroup_UI
	{
		public event SigDef.PlaySound slot_PlaySound;
		public SigDef.PlaySound emit_PlaySound
		{
			// soundName goes to handlers as passed; with no handler on slot_PlaySound the call
			// does nothing beyond allocating the lambda.
			get { return (string soundName) => { SigDef.PlaySound h = slot_PlaySound; if (h != null) h(soundName); }; }
		}
	}

	public class SigGroup_MountAndPet
	{
		public event SigDef.ChangePet slot_ChangePet;
		public SigDef.ChangePet emit_ChangePet
		{
			get { return (MountAndPet.MAPNode to) => { SigDef.ChangePet h = slot_ChangePet; if (h != null) h(to); }; }
		}
		public event SigDef.OnUpdateOne slot_OnUpdateOne;
		public SigDef.OnUpdateOne emit_OnUpdateOne
		{
			get { return (MountAndPet.MAPNode info) => { SigDef.OnUpdateOne h = slot_OnUpdateOne; if (h != null) h(info); }; }
		}
		public event SigDef.PetSpirite slot_PetSpirite;
		public SigDef.PetSpirite emit_PetSpirite
		{
			get { return () => { SigDef.PetSpirite h = slot_PetSpirite; if (h != null) h(); }; }
		}
		public event SigDef.PetStrAck slot_PetStrAck;
		public SigDef.PetStrAck emit_PetStrAck
		{
			get { return (int index) => { SigDef.PetStrAck h = slot_PetStrAck; if (h != null) h(index); }; }
		}
		public event SigDef.NoticeUpProps slot_NoticeUpProps;
		public SigDef.NoticeUpProps emit_NoticeUpProps
		{
			get { return (MountAndPet.MAPNode data) => { SigDef.NoticeUpProps h = slot_NoticeUpProps; if (h != null) h(data); }; }
		}
		public event SigDef.NoticeSaveUpProps slot_NoticeSaveUpProps;
		public SigDef.NoticeSaveUpProps emit_NoticeSaveUpProps
		{
			get { return (MountAndPet.MAPNode data) => { SigDef.NoticeSaveUpProps h = slot_NoticeSaveUpProps; if (h != null) h(data); }; }
		}
		public event SigDef.UpdateBattlePetProp slot_UpdateBattlePetProp;
		public SigDef.UpdateBattlePetProp emit_UpdateBattlePetProp
		{
			get { return (MountAndPet.MAPNode info) => { SigDef.UpdateBattlePetProp h = slot_UpdateBattlePetProp; if (h != null) h(info); }; }
		}
		public event SigDef.OnUpdateSkill slot_OnUpdateSkill;
		public SigDef.OnUpdateSkill emit_OnUpdateSkill
		{
			// The object parameters accept any argument without a type check, so a wrong id type
			// passes emit and fails only in a handler's cast.
			get { return (object petID, object skillID, bool added) => { SigDef.OnUpdateSkill h = slot_OnUpdateSkill; if (h != null) h(petID, skillID, added); }; }
		}
		public event SigDef.PetReborn slot_PetReborn;
		public SigDef.PetReborn emit_PetReborn
		{
			get { return (MountAndPet.MAPNode info) => { SigDef.PetReborn h = slot_PetReborn; if (h != null) h(info); }; }
		}
		public event SigDef.RecvPetSkillCast slot_RecvPetSkillCast;
		public SigDef.RecvPetSkillCast emit_RecvPetSkillCast
		{
			get { return (Network.Messages.GS2U_PetSkillCastResult result) => { SigDef.RecvPetSkillCast h = slot_RecvPetSkillCast; if (h != null) h(result); }; }
		}
		public event SigDef.RecvPetSkillReplace slot_RecvPetSkillReplace;
		public SigDef.RecvPetSkillReplace emit_RecvPetSkillReplace
		{
			get { return (Network.Messages.PetSkillReplace msg) => { SigDef.RecvPetSkillReplace h = slot_RecvPetSkillReplace; if (h != null) h(msg); }; }
		}
	}

	public class SigGroup_pet
	{
		public event SigDef.EnterSleepState slot_EnterSleepState;
		public SigDef.EnterSleepState emit_EnterSleepState
		{
			// EnterSleepState and ExitSleepState take the same PelnoTra.Pet, so one method added
			// to both slots cannot tell from its argument which one fired.
			get { return (PelnoTra.Pet pet) => { SigDef.EnterSleepState h = slot_EnterSleepState; if (h != null) h(pet); }; }
		}
		public event SigDef.PetEntityInited slot_PetEntityInited;
		public SigDef.PetEntityInited emit_PetEntityInited
		{
			get { return (PelnoTra.Pet pet) => { SigDef.PetEntityInited h = slot_PetEntityInited; if (h != null) h(pet); }; }
		}
		public event SigDef.ExitSleepState slot_ExitSleepState;
		public SigDef.ExitSleepState emit_ExitSleepState
		{
			get { return (PelnoTra.Pet pet) => { SigDef.ExitSleepState h = slot_ExitSleepState; if (h != null) h(pet); }; }
		}
	}

	public class SigGroup_mission
	{
		public event SigDef.AddNewCompleteTask slot_AddNewCompleteTask;
		public SigDef.AddNewCompleteTask emit_AddNewCompleteTask
		{
			get { return (int id) => { SigDef.AddNewCompleteTask h = slot_AddNewCompleteTask; if (h != null) h(id); }; }
		}
		public event SigDef.AddNewAcceptTask slot_AddNewAcceptTask;
		public SigDef.AddNewAcceptTask emit_AddNewAcceptTask
		{
			get { return (int id) => { SigDef.AddNewAcceptTask h = slot_AddNewAcceptTask; if (h != null) h(id); }; }
		}
		public event SigDef.SyncTaskWithServer slot_SyncTaskWithServer;
		public SigDef.SyncTaskWithServer emit_SyncTaskWithServer
		{
			get { return (int id) => { SigDef.SyncTaskWithServer h = slot_SyncTaskWithServer; if (h != null) h(id); }; }
		}
		public event SigDef.EnterPlanesInstance slot_EnterPlanesInstance;
		public SigDef.EnterPlanesInstance emit_EnterPlanesInstance
		{
			// EnterPlanesInstance carries no data, unlike the task-id signals beside it in this
			// group.
			get { return () => { SigDef.EnterPlanesInstance h = slot_EnterPlanesInstance; if (h != null) h(); }; }
		}
	}

	public class SigGroup_player
	{
		public event SigDef.PlayerRevived slot_PlayerRevived;
		public SigDef.PlayerRevived emit_PlayerRevived
		{
			get { return (PelnoTra.Player player) => { SigDef.PlayerRevived h = slot_PlayerRevived; if (h != null) h(player); }; }
		}
		public event SigDef.RefindRes slot_RefindRes;
		public SigDef.RefindRes emit_RefindRes
		{
			get { return (global::System.Collections.Generic.List<Network.Messages.RefindResInfo> ary) => { SigDef.RefindRes h = slot_RefindRes; if (h != null) h(ary); }; }
		}
		public event SigDef.TransformInfoChanged slot_TransformInfoChanged;
		public SigDef.TransformInfoChanged emit_TransformInfoChanged
		{
			get { return () => { SigDef.TransformInfoChanged h = slot_TransformInfoChanged; if (h != null) h(); }; }
		}
		public event SigDef.PlayerEntityInited slot_PlayerEntityInited;
		public SigDef.PlayerEntityInited emit_PlayerEntityInited
		{
			get { return (PelnoTra.Player player) => { SigDef.PlayerEntityInited h = slot_PlayerEntityInited; if (h != null) h(player); }; }
		}
		public event SigDef.PlayerPrompt slot_PlayerPrompt;
		public SigDef.PlayerPrompt emit_PlayerPrompt
		{
			get { return (TMenuType type, bool isPrompt) => { SigDef.PlayerPrompt h = slot_PlayerPrompt; if (h != null) h(type, isPrompt); }; }
		}
		public event SigDef.LevelReward slot_LevelReward;
		public SigDef.LevelReward emit_LevelReward
		{
			get { return (global::System.Collections.Generic.List<byte> levelRewardList) => { SigDef.LevelReward h = slot_LevelReward; if (h != null) h(levelRewardList); }; }
		}
		public event SigDef.PlayerTargetChanged slot_PlayerTargetChanged;
		public SigDef.PlayerTargetChanged emit_PlayerTargetChanged
		{
			get { return (ulong targetCode) => { SigDef.PlayerTargetChanged h = slot_PlayerTargetChanged; if (h != null) h(targetCode); }; }
		}
		public event SigDef.PlayerDead_NoEntity slot_PlayerDead_NoEntity;
		public SigDef.PlayerDead_NoEntity emit_PlayerDead_NoEntity
		{
			// The _NoEntity signals carry the network message rather than a PelnoTra.Player, so
			// handlers read the player from the message's fields.
			get { return (Network.Messages.GS2U_DeadToTeam msg) => { SigDef.PlayerDead_NoEntity h = slot_PlayerDead_NoEntity; if (h != null) h(msg); }; }
		}
		public event SigDef.PlayerRevived_NoEntity slot_PlayerRevived_NoEntity;
		public SigDef.PlayerRevived_NoEntity emit_PlayerRevived_NoEntity
		{
			get { return (Network.Messages.GS2U_BroadcastTeamRevive msg) => { SigDef.PlayerRevived_NoEntity h = slot_PlayerRevived_NoEntity; if (h != null) h(msg); }; }
		}
	}

	public class SigGroup_skill
	{
		public event SigDef.PreLoadSkill slot_PreLoadSkill;
		public SigDef.PreLoadSkill emit_PreLoadSkill
		{
			get { return (uint skillId) => { SigDef.PreLoadSkill h = slot_PreLoadSkill; if (h != null) h(skillId); }; }
		}
		public event SigDef.SkillInfo slot_SkillInfo;
		public SigDef.SkillInfo emit_SkillInfo
		{
			get { return (ulong code, uint skillID, uint playerLevel) => { SigDef.SkillInfo h = slot_SkillInfo; if (h != null) h(code, skillID, playerLevel); }; }
		}
		public event SigDef.ChangeSInkillSlotInfo slot_ChangeSInkillSlotInfo;
		public SigDef.ChangeSInkillSlotInfo emit_ChangeSInkillSlotInfo
		{
			// Arguments pass straight through in the order code, index, mark, oldIndex, oldID,
			// skillID; a call that swaps two of the uint values compiles and reaches handlers
			// swapped.
			get { return (ulong code, uint index, uint mark, uint oldIndex, uint oldID, uint skillID) => { SigDef.ChangeSInkillSlotInfo h = slot_ChangeSInkillSlotInfo; if (h != null) h(code, index, mark, oldIndex, oldID, skillID); }; }
		}
		public event SigDef.ChangeTransformSkillSlotInfo slot_ChangeTransformSkillSlotInfo;
		public SigDef.ChangeTransformSkillSlotInfo emit_ChangeTransformSkillSlotInfo
		{
			get { return (ulong code, uint index, uint mark, uint oldIndex, uint oldID, uint skillID) => { SigDef.ChangeTransformSkillSlotInfo h = slot_ChangeTransformSkillSlotInfo; if (h != null) h(code, index, mark, oldIndex, oldID, skillID); }; }
		}
		public event SigDef.InitInitiativeSkillSlotInfo slot_InitInitiativeSkillSlotInfo;
		public SigDef.InitInitiativeSkillSlotInfo emit_InitInitiativeSkillSlotInfo
		{
			get { return (ulong code) => { SigDef.InitInitiativeSkillSlotInfo h = slot_InitInitiativeSkillSlotInfo; if (h != null) h(code); }; }
		}
		public event SigDef.SetCD slot_SetCD;
		public SigDef.SetCD emit_SetCD
		{
			get { return (ulong code, int id) => { SigDef.SetCD h = slot_SetCD; if (h != null) h(code, id); }; }
		}
		public event SigDef.ExchangeSkill slot_ExchangeSkill;
		public SigDef.ExchangeSkill emit_ExchangeSkill
		{
			get { return (bool toSubtitude) => { SigDef.ExchangeSkill h = slot_ExchangeSkill; if (h != null) h(toSubtitude); }; }
		}
		public event SigDef.AddHangUpSkillSlot slot_AddHangUpSkillSlot;
		public SigDef.AddHangUpSkillSlot emit_AddHangUpSkillSlot
		{
			// slotIndex is a byte, as in DelHangUpSkillSlot, so an index above 255 cannot be sent
			// through these signals.
			get { return (byte slotIndex, PelnoTra.Character owner) => { SigDef.AddHangUpSkillSlot h = slot_AddHangUpSkillSlot; if (h != null) h(slotIndex, owner); }; }
		}
		public event SigDef.DelHangUpSkillSlot slot_DelHangUpSkillSlot;
		public SigDef.DelHangUpSkillSlot emit_DelHangUpSkillSlot
		{
			get { return (byte slotIndex, PelnoTra.Character owner) => { SigDef.DelHangUpSkillSlot h = slot_DelHangUpSkillSlot; if (h != null) h(slotIndex, owner); }; }
		}
		public event SigDef.SetSkillWaitCD slot_SetSkillWaitCD;
		public SigDef.SetSkillWaitCD emit_SetSkillWaitCD
		{
			get { return (uint skillId, PelnoTra.Character owner) => { SigDef.SetSkillWaitCD h = slot_SetSkillWaitCD; if (h != null) h(skillId, owner); }; }
		}
		public event SigDef.CancelSkillWaitCD slot_CancelSkillWaitCD;
		public SigDef.CancelSkillWaitCD emit_CancelSkillWaitCD
		{
			get { return (uint skillId, PelnoTra.Character owner) => { SigDef.CancelSkillWaitCD h = slot_CancelSkillWaitCD; if (h != null) h(skillId, owner); }; }
		}
		public event SigDef.SkillSaveNumberChange slot_SkillSaveNumberChange;
		public SigDef.SkillSaveNumberChange emit_SkillSaveNumberChange
		{
			get { return (uint skillId, PelnoTra.Character owner) => { SigDef.SkillSaveNumberChange h = slot_SkillSaveNumberChange; if (h != null) h(skillId, owner); }; }
		}
		public event SigDef.OpenSkillSlot slot_OpenSkillSlot;
		public SigDef.OpenSkillSlot emit_OpenSkillSlot
		{
			get { return (SkillTypeMark type, byte slotIndex, PelnoTra.Character owner) => { SigDef.OpenSkillSlot h = slot_OpenSkillSlot; if (h != null) h(type, slotIndex, owner); }; }
		}
		public event SigDef.AddBuff slot_AddBuff;
		public SigDef.AddBuff emit_AddBuff
		{
			// AddBuff and UpdateBuff forward the same five arguments; one method can serve both
			// slots, but it cannot tell from its arguments which one fired.
			get { return (PelnoTra.Character owner, ulong uid, int id, float during, bool isRotate) => { SigDef.AddBuff h = slot_AddBuff; if (h != null) h(owner, uid, id, during, isRotate); }; }
		}
		public event SigDef.DeleteBuff slot_DeleteBuff;
		public SigDef.DeleteBuff emit_DeleteBuff
		{
			get { return (PelnoTra.Character owner, ulong uid) => { SigDef.DeleteBuff h = slot_DeleteBuff; if (h != null) h(owner, uid); }; }
		}
		public event SigDef.UpdateBuff slot_UpdateBuff;
		public SigDef.UpdateBuff emit_UpdateBuff
		{
			get { return (PelnoTra.Character owner, ulong uid, int id, float during, bool isRotate) => { SigDef.UpdateBuff h = slot_UpdateBuff; if (h != null) h(owner, uid, id, during, isRotate); }; }
		}
	}

	public class SigGroup_npc
	{
		public event SigDef.NPCTalk slot_NPCTalk;
		public SigDef.NPCTalk emit_NPCTalk
		{
			// code and id are forwarded unchanged; no filtering happens here, so every NPCTalk
			// handler hears every raise.
			get { return (ulong code, int id) => { SigDef.NPCTalk h = slot_NPCTalk; if (h != null) h(code, id); }; }
		}
		public event SigDef.NPCEntityInited slot_NPCEntityInited;
		public SigDef.NPCEntityInited emit_NPCEntityInited
		{
			get { return (PelnoTra.Npc npc) => { SigDef.NPCEntityInited h = slot_NPCEntityInited; if (h != null) h(npc); }; }
		}
	}

	public class SigGroup_monster
	{
		public event SigDef.MonsterEntityInited slot_MonsterEntityInited;
		public SigDef.MonsterEntityInited emit_MonsterEntityInited
		{
			// Every handler receives the same Monster reference the emitter passed.
			get { return (PelnoTra.Monster monster) => { SigDef.MonsterEntityInited h = slot_MonsterEntityInited; if (h != null) h(monster); }; }
		}
	}

	public class SigGroup_Net
	{
		public event SigDef.HeartBeatSent slot_HeartBeatSent;
		public SigDef.HeartBeatSent emit_HeartBeatSent
		{
			// If an emitter raises a signal off the main thread, its handlers run on that thread
			// too; emit_ does no hand-off, so handlers touching Unity objects must be raised from
			// the main thread.
			get { return () => { SigDef.HeartBeatSent h = slot_HeartBeatSent; if (h != null) h(); }; }
		}
		public event SigDef.HeartBeatReceived slot_HeartBeatReceived;
		public SigDef.HeartBeatReceived emit_HeartBeatReceived
		{
			get { return () => { SigDef.HeartBeatReceived h = slot_HeartBeatReceived; if (h != null) h(); }; }
		}
	}

	public class SigGroup_GameData
	{
		public event SigDef.LPersistentData_Cleared slot_LPersistentData_Cleared;
		public SigDef.LPersistentData_Cleared emit_LPersistentData_Cleared
		{
			get { return () => { SigDef.LPersistentData_Cleared h = slot_LPersistentData_Cleared; if (h != null) h(); }; }
		}
	}

	public class SigGroup_System
	{
		public event SigDef.MemoryWarning slot_MemoryWarning;
		public SigDef.MemoryWarning emit_MemoryWarning
		{
			// With no handler on slot_MemoryWarning, emit_MemoryWarning only allocates its lambda
			// and returns.
			get { return () => { SigDef.MemoryWarning h = slot_MemoryWarning; if (h != null) h(); }; }
		}
	}

	public class SigGroup_OperatorActivity
	{
		public event SigDef.OnActStateChanged slot_OnActStateChanged;
		public SigDef.OnActStateChanged emit_OnActStateChanged
		{
			// isOpen is forwarded as the emitter gives it; no set of open activities is kept here,
			// so a handler needing the current set must build it from the raises it hears.
			get { return (int id, bool isOpen) => { SigDef.OnActStateChanged h = slot_OnActStateChanged; if (h != null) h(id, isOpen); }; }
		}
		public event SigDef.OnRecvActivity slot_OnRecvActivity;
		public SigDef.OnRecvActivity emit_OnRecvActivity
		{
			get { return (int type) => { SigDef.OnRecvActivity h = slot_OnRecvActivity; if (h != null) h(type); }; }
		}
		public event SigDef.OnRecvGetRewardAck slot_OnRecvGetRewardAck;
		public SigDef.OnRecvGetRewardAck emit_OnRecvGetRewardAck
		{
			get { return (int type, int id) => { SigDef.OnRecvGetRewardAck h = slot_OnRecvGetRewardAck; if (h != null) h(type, id); }; }
		}
	}

	public class SigGroup_Map
	{
		public event SigDef.PlayerMoveToWayPointInfo slot_PlayerMoveToWayPointInfo;
		public SigDef.PlayerMoveToWayPointInfo emit_PlayerMoveToWayPointInfo
		{
			// The ptlist reference is shared by every handler in turn, so a handler that clears or
			// reorders it changes the points later handlers get.
			get { return (ulong code, global::System.Collections.Generic.List<UnityEngine.Vector2> ptlist) => { SigDef.PlayerMoveToWayPointInfo h = slot_PlayerMoveToWayPointInfo; if (h != null) h(code, ptlist); }; }
		}
	}

	public class SigGroup_trade
	{
		public event SigDef.QueryTradeList slot_QueryTradeList;
		public SigDef.QueryTradeList emit_QueryTradeList
		{
			// The message instance is handed on unchanged; every handler of this raise reads the
			// same GS2U_QueryTrade.
			get { return (Network.Messages.GS2U_QueryTrade msg) => { SigDef.QueryTradeList h = slot_QueryTradeList; if (h != null) h(msg); }; }
		}
		public event SigDef.QueryTradeInfo slot_QueryTradeInfo;
		public SigDef.QueryTradeInfo emit_QueryTradeInfo
		{
			get { return (Network.Messages.GS2U_QueryTradeInfo msg) => { SigDef.QueryTradeInfo h = slot_QueryTradeInfo; if (h != null) h(msg); }; }
		}
		public event SigDef.OpTradeResult slot_OpTradeResult;
		public SigDef.OpTradeResult emit_OpTradeResult
		{
			get { return (Network.Messages.GS2U_OpTradeResult msg) => { SigDef.OpTradeResult h = slot_OpTradeResult; if (h != null) h(msg); }; }
		}
	}

	public class SigGroup_CustomEvent
	{
		public event SigDef.Currency_Statistics slot_Currency_Statistics;
		public SigDef.Currency_Statistics emit_Currency_Statistics
		{
			// Currency_Statistics is the only CustomEvent signal; eventName and json reach
			// handlers unchanged, in that order.
			get { return (string eventName, string json) => { SigDef.Currency_Statistics h = slot_Currency_Statistics; if (h != null) h(eventName, json); }; }
		}
	}
}
