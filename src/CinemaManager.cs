/*
 * Queues, loads and plays cutscenes requested on scene entry, by server message or by other
 * systems, and restores game state when each one finishes. Idle requests become load actions that
 * Refrash runs once a local player exists; requests made during a cutscene wait in a queue that
 * feeds that list one at a time. Loading instantiates the prefab and builds a start step that
 * hides characters, mutes sound, prepares resources behind CinemaLoadPanel and triggers playback;
 * the finish handler undoes this. Non-looping cutscenes a role has already seen are skipped by
 * means of a PlayerPrefs list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Common;
using CinemaDirector;
using CinemaDirectorExtern;
using PelnoTra;
using Game;
using Network;
using Network.Messages;
using PelnoTra;

/// <summary>
/// One cutscene request: the config id looked up in Cfganimation, how it was triggered (which
/// selects the finish-time handling in CinemaManager) and an optional callback run when it finishes
/// or cannot be played.
/// </summary>
public class CinemaData
{
    public int id;
    public System.Action finishCallback;

    public eCinemaTrigger triggerType;

    /// <summary>
    /// Scene-entry and network requests carry no callback; their completion is reported through
    /// EnterScene's callback or a message to the server instead.
    /// </summary>
    public static CinemaData CreateDataByEnterScene(int id)
    {
        CinemaData data = new CinemaData();
        data.id = id;
        data.triggerType = eCinemaTrigger.TriggerByEnterScene;
        return data;
    }

    public static CinemaData CreateDataByNetMsg(int id)
    {
        CinemaData data = new CinemaData();
        data.id = id;
        data.triggerType = eCinemaTrigger.TriggerByNetMsg;
        return data;
    }

    public static CinemaData CreateDataByTrigger(int id, eCinemaTrigger trigger, System.Action cb = null)
    {
        CinemaData data = new CinemaData();
        data.id = id;
        data.triggerType = trigger;
        data.finishCallback = cb;
        return data;
    }

    public static CinemaData CreateDataByTaskSysExecuter(int id, System.Action cb)
    {
        CinemaData data = new CinemaData();
        data.id = id;
        data.triggerType = eCinemaTrigger.TriggerByTaskSysExecuter;
        data.finishCallback = cb;

        return data;
    }
}


/// <summary>
/// Singleton that drives cutscene playback; Initialize must run before signals or server messages
/// reach it, and queued requests only start when Refrash is called.
/// </summary>
public class CinemaManager : Singleton<CinemaManager>
{
    public Camera CinemaCurCamera;
    /// <summary>
    /// One-shot action run when a cutscene triggered as TriggerByTaskSysBegin finishes; it is
    /// cleared after running.
    /// </summary>
    public System.Action TaskBeginAction;
    public bool IsFirstEnterMap { get; set; }
    /// <summary>
    /// True from the moment LoadCinemaRes finds a playable trigger until the finish handler runs,
    /// so it covers resource preparation as well as playback.
    /// </summary>
    public bool IsPlayingNow { get { return mIsbeginPlay; } }

    private List<GameObject> mHideBodyLists = new List<GameObject>();
    /// <summary>
    /// Pets this manager hid, so that only they are shown again; a pet can be added twice, which
    /// does no harm because the list is only checked with Contains and then cleared.
    /// </summary>
    private List<Pet> mHiddenPets = new List<Pet>();
    /// <summary>
    /// Pending load actions; each runs LoadCinemaRes for one request once Refrash finds a local
    /// player and no active cutscene.
    /// </summary>
    private List<System.Action> mLoadActionHeap = new List<System.Action>();
    /// <summary>
    /// Requests that arrived while a cutscene was active; RefrashCinema moves at most one per call
    /// into the load list.
    /// </summary>
    private Queue<CinemaData> mCinemaQueue = new Queue<CinemaData>();
    private NetMessageReg mMsgReger;
    private bool mIsAutoAttack;
    private bool mIsbeginPlay = false;
    /// <summary>
    /// Remote-player display limit saved when a cutscene starts, because it is set to 0 during
    /// playback; the finish handler restores it.
    /// </summary>
    private uint mCountOfRemotePlayer = 0;
    /// <summary>
    /// Start step built by LoadCinemaRes. It stays set, and Refrash or EnterScene retry it, until a
    /// local player exists; then it clears itself.
    /// </summary>
    private System.Action mStartCinemaAction;

    private CinemaPlay mCinemaPlay;
    /// <summary>
    /// Resource container of the cutscene currently loaded, returned by GetCRC; null once the
    /// finish handler releases it.
    /// </summary>
    private CinemaResContainer mCRC;
    private bool mIsEnterMap;
    /// <summary>
    /// Cutscene reported by the trigger's start action and stopped by SkipCurrentCinema; null
    /// outside playback.
    /// </summary>
    private Cutscene mCurrentCutScene;

    public CinemaResContainer GetCRC()
    {
        return mCRC;
    }

    /// <summary>
    /// Subscribers are called with the cutscene id and true when its start step runs, and with
    /// false after the finish handler has restored the game.
    /// </summary>
    public event CinemaPlay CinemaPlayEvent
    {
        add
        {
            if (mCinemaPlay != null)
                mCinemaPlay += value;
            else
                mCinemaPlay = value;
        }
        remove
        {
            if (mCinemaPlay != null)
            {
                mCinemaPlay -= value;
            }
        }
    }

    /// <summary>
    /// Hooks scene and entity signals so that characters spawned during a cutscene are hidden, and
    /// registers the two server messages handled below.
    /// </summary>
    public override void Initialize()
    {
        //当进入场景时调用
        Game.Sig.scene.slot_EnterScene += new Game.SigDef.EnterScene(Scene_slot_EnterScene);

        Game.Sig.scene.slot_ExitScene += new Game.SigDef.ExitScene(Scene_slot_ExitScene);

        Game.Sig.monster.slot_MonsterEntityInited +=new SigDef.MonsterEntityInited(Monster_slot_MonsterEntityInited);
        Game.Sig.player.slot_PlayerEntityInited += new SigDef.PlayerEntityInited(Player_slot_PlayerEntityInited);
        Game.Sig.pet.slot_PetEntityInited += new SigDef.PetEntityInited(Pet_slot_PetEntityInited);
        Game.Sig.pet.slot_ExitSleepState += new SigDef.ExitSleepState(Pet_slot_ExitSleepState);
        Game.Sig.npc.slot_NPCEntityInited += new SigDef.NPCEntityInited(Npc_slot_NPCEntityInited);
        mMsgReger = new NetMessageReg(new KeyValuePair<MessageType, NetMessageHandler>[]{
            NetMessageReg.Bind<GS2U_CopyMapSchedulePlayAnimation>(this.OnNetMessage),
            NetMessageReg.Bind<GS2U_SelPlayerResult>(this.OnNetMessage)
        });
        IsFirstEnterMap = true;
    }

    public override void Uninitialize()
    {
        // Removal works with fresh delegate instances because delegates compare equal by target
        // and method.
        Game.Sig.scene.slot_EnterScene -= new Game.SigDef.EnterScene(Scene_slot_EnterScene);
         Game.Sig.scene.slot_ExitScene -= new Game.SigDef.ExitScene(Scene_slot_ExitScene);

        Game.Sig.monster.slot_MonsterEntityInited -= new SigDef.MonsterEntityInited(Monster_slot_MonsterEntityInited);
        Game.Sig.player.slot_PlayerEntityInited -= new SigDef.PlayerEntityInited(Player_slot_PlayerEntityInited);
        Game.Sig.pet.slot_PetEntityInited -= new Game.SigDef.PetEntityInited(Pet_slot_PetEntityInited);
        Game.Sig.pet.slot_ExitSleepState -= new Game.SigDef.ExitSleepState(Pet_slot_ExitSleepState);
        Game.Sig.npc.slot_NPCEntityInited -= new Game.SigDef.NPCEntityInited(Npc_slot_NPCEntityInited);
        if (mMsgReger != null)
        {
            mMsgReger.Dispose();
            mMsgReger = null;
        }
    }

    public void BackToLoginClearData()
    {
        IsFirstEnterMap = true;
    }

    /// <summary>
    /// Goes through QueueCinema, so the request waits behind an active cutscene and for the local
    /// player.
    /// </summary>
    public void PlayCinema(int id, eCinemaTrigger trigger, System.Action cb = null)
    {
        QueueCinema(CinemaData.CreateDataByTrigger(id, trigger, cb));
    }

    /// <summary>
    /// One step of the request pipeline: promote one queued request, try the pending start step,
    /// then run the load actions that are ready.
    /// </summary>
    public void Refrash()
    {

        RefrashCinema();
        if (mStartCinemaAction != null)
        {
            mStartCinemaAction();
        }

        if (mLoadActionHeap.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift entries not yet visited. Entries wait
            // while a cutscene is active or before the local player exists; others are removed
            // after one call.
            for (int i = mLoadActionHeap.Count-1 ; i >= 0; i--)
            {
                if (mLoadActionHeap[i] != null)
                {
                    // A load action run earlier in this loop sets mIsbeginPlay when it finds a
                    // playable cutscene, so the remaining entries wait; that cutscene's start step
                    // runs on the next Refrash call.
                    if (GameUtil.GetLocalPlayer() == null || mIsbeginPlay)
                        continue;
                    mLoadActionHeap[i]();
                    mLoadActionHeap[i] = null;
                    mLoadActionHeap.RemoveAt(i);
                }
                else {

                    // Null entries are dropped without being called.
                    mLoadActionHeap.RemoveAt(i);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing before the trigger's start action has run or after the finish handler has
    /// cleared the field.
    /// </summary>
    public void SkipCurrentCinema()
    {
        if (mCurrentCutScene != null)
            mCurrentCutScene.Stop();
    }

    #region 场景事件

    void Scene_slot_EnterScene(int mapid)
    {
    }

    void Scene_slot_ExitScene(int mapid)
    {
        // Frees assets left unreferenced after the scene is left.
        UnityEngine.Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Set by the latest EnterScene call that supplied a callback and called with true when a
    /// scene-entry cutscene finishes; it is never cleared, so a later scene-entry cutscene calls it
    /// again.
    /// </summary>
    protected System.Action<bool> onFinishCallback;

    /// <summary>
    /// Loads the scene-entry cutscene directly, bypassing the queue, and runs its start step at
    /// once when the local player exists. callBack gets false immediately when no start step is
    /// pending (cutscene missing, already seen or without a trigger); otherwise it gets true at
    /// finish. The local player must exist, since IsPlayedThis reads its role id.
    /// </summary>
    public void EnterScene(int animation, System.Action<bool> callBack)
    {
        if (callBack != null)
        {
            onFinishCallback = callBack;
        }
        LoadCinemaRes(CinemaData.CreateDataByEnterScene(animation));

        if (mStartCinemaAction != null)
        {
            mStartCinemaAction();
        }
        else if (callBack != null) {
            callBack(false);
        }
        Common.LoadingPanel panel = UIManager.Instance.FindUISceneByType<LoadingPanel>();
        if (panel != null)
        {
            // The loading screen is marked complete whether or not a cutscene started.
            panel.SetProgressStepToPercentage(1);
        }
        mIsEnterMap = true;
    }
    #endregion

    #region 实体事件

    void Monster_slot_MonsterEntityInited(Monster monster)
    {
        // Entities that appear while a cutscene is loading or playing are hidden at once;
        // ShowAllCharacter reveals them at finish along with the rest.
        if (mIsbeginPlay && monster != null)
        {
            monster.skin.hideTransform = true;// 角色皮肤

        }
    }

    void Pet_slot_PetEntityInited(Pet pet)
    {
        if (mIsbeginPlay && pet != null)
        {

            pet.skin.hideTransform = true;// 角色皮肤
            // Recorded so that the finish handler shows this pet again.
            mHiddenPets.Add(pet);
        }
    }

    void Player_slot_PlayerEntityInited(Player player)
    {
        if (mIsbeginPlay && player != null)
        {

            player.skin.hideTransform = true;// 角色皮肤
        }
    }
    void Pet_slot_ExitSleepState(Pet pet)
    {
        if (mIsbeginPlay && pet != null)
        {
            // A pet that wakes during a cutscene is hidden and recorded like a newly spawned one.
            pet.skin.hideTransform = true;// 角色皮肤
            mHiddenPets.Add(pet);
        }
    }

    void Npc_slot_NPCEntityInited(Npc npc)
    {
        if (mIsbeginPlay && npc != null)
        {
            npc.skin.hideTransform = true;// 角色皮肤
        }

    }
    #endregion

    #region 网络消息

    private void OnNetMessage(GS2U_CopyMapSchedulePlayAnimation msg)
    {
        // Id 0 is ignored; any other id is queued after a one-second timer.
        if (msg.m_animationID > 0)
        {
            TimerUtil.Callback PlayCinemaByNetMsg;
            float times = 1f;

            PlayCinemaByNetMsg = delegate
            {
                QueueCinema(CinemaData.CreateDataByNetMsg((int)msg.m_animationID));             
            };

            TimerUtil.SetTimeOut(times, PlayCinemaByNetMsg);
         
        }
    }

    private void OnNetMessage(GS2U_SelPlayerResult msg)
    {
        // Result 0 stops LoginLogic's message handling and heartbeat.
        if (msg.m_result == 0)
        {
            LoginLogic.StopHandleNetMsg();
            LoginLogic.StopHeartBeater();
        }
    }


    #endregion


    /// <summary>
    /// When idle, the request becomes a load action for Refrash; during a cutscene it waits in
    /// mCinemaQueue. Setting loadAction to null inside the delegate only resets the captured local;
    /// Refrash removes the list entry.
    /// </summary>
    private void QueueCinema(CinemaData data)
    {
        if (mIsbeginPlay == false)
        {
            System.Action loadAction;
            loadAction = delegate {
                if (GameUtil.GetLocalPlayer() != null)
                {
                    LoadCinemaRes(data);
                    loadAction = null;
                }
            };
            mLoadActionHeap.Add(loadAction);
        }
        else 
        {
            mCinemaQueue.Enqueue(data);
        }
    }

    /// <summary>
    /// Promotes at most one queued request per call and only while no cutscene is active, so queued
    /// cutscenes play one after another.
    /// </summary>
    private void RefrashCinema()
    {
        if (mCinemaQueue.Count > 0)
        {
            if (mIsbeginPlay == false)
            {
                CinemaData data = mCinemaQueue.Dequeue();
                System.Action loadAction;
                loadAction = delegate
                {
                    if (GameUtil.GetLocalPlayer() != null)
                    {
                        LoadCinemaRes(data);
                        loadAction = null;
                    }

                };
                mLoadActionHeap.Add(loadAction);
            }
        }
    }

    /// <summary>
    /// Builds a cutscene but does not start it. Already-seen non-looping cutscenes are skipped and
    /// their callback is called; otherwise the prefab named by the config is instantiated at the
    /// origin and the start step is stored in mStartCinemaAction. Playback begins only after that
    /// step runs and resource preparation completes.
    /// </summary>
    private void LoadCinemaRes(CinemaData data)
    {
        if (IsPlayedThis(data))
        {
            if (data.finishCallback != null)
                data.finishCallback();
            return;
        }
        bool isHasCinemaplayed = false;
        Database.Cfganimation cinemaDB = Database.Cfganimation.Get(data.id);
        if (cinemaDB != null)
        {
            UnityEngine.Object cinemaAsset = Res.ResManager.Instance.SyncLoadAsset("Cinema/" + cinemaDB.name);
            if (cinemaAsset != null)
            {
                GameObject go = (GameObject)Object.Instantiate(cinemaAsset);
                go.SetActive(true);
                go.transform.position = Vector3.zero;
                go.transform.eulerAngles = Vector3.zero;
                go.transform.localScale = Vector3.one;

                // Direct children are activated so that the GetComponentInChildren lookups below,
                // which skip inactive objects, can find components on them.
                foreach (Transform child in go.transform)
                {
                    child.gameObject.SetActive(true);
                }

                CutsceneTrigger trigger = go.GetComponentInChildren<CutsceneTrigger>();

                CinemaResContainer crc = go.GetComponentInChildren<CinemaResContainer>();

                Cutscene cutscene = go.GetComponentInChildren<Cutscene>();

                mCRC = crc;

                if (null != trigger)
                {
                    trigger.enabled = true;
                    if (null != trigger.Cutscene)
                    {
                        // Copied into locals captured by the finish handler.
                        eCinemaTrigger triggerType = data.triggerType;

                        int cinemaID = data.id;

                        // Records the running cutscene so SkipCurrentCinema can stop it.
                        trigger.mStartAction = delegate(Cutscene cut)
                        {
                            mCurrentCutScene = cut;
                        };

                        // Finish handler: restores characters, destroys the instance and clears
                        // the playing flag before any callback runs, so a cutscene requested from
                        // a callback goes to the load list rather than the queue. It then does the
                        // trigger-specific step, records the cutscene as seen, and restores
                        // volume, the remote-player limit and the scene camera.
                        trigger.Cutscene.CutsceneFinished += (sender, e) =>
                        {

                            ShowAllCharacter();
                            mCurrentCutScene = null;
                            go.SetActive(false);
                            crc.Release();
                            mCRC = null;

                            Object.DestroyImmediate(go);
                            CinemaPanel.Close();
                            mIsbeginPlay = false;
                            if (triggerType == eCinemaTrigger.TriggerByNetMsg)
                            {
                                // The server is told when a network-triggered cutscene has ended.
                                SendMsgCinemaOver((uint)cinemaID);                              
                            }
                            else if (triggerType == eCinemaTrigger.TriggerByEnterScene)
                            {
                                if (onFinishCallback != null)
                                {
                                    onFinishCallback(true);
                                }
                                mIsEnterMap = false; 

                            }
                            else if (triggerType == eCinemaTrigger.TriggerByTaskSysBegin)
                            {
                                if (TaskBeginAction != null)
                                    TaskBeginAction();
                                TaskBeginAction = null;
                            }

                            // Appended to the role's seen list unless the config marks it as
                            // looping with isloop 1.
                            SavePlayedCinema(cinemaID);

                            SoundSystem.masterVolumeScale = 1;
                            GameSettingData.Instance.SetPlayerShowMaximum((int)mCountOfRemotePlayer);
                            if (data.finishCallback != null)
                                data.finishCallback();
                            if (mCinemaPlay != null)
                                mCinemaPlay(data.id, false);
                            WorldState.activeScene.camera.gameObject.SetActive(true);

                        };
                        // Start step, retried until a local player exists: stops the player, hides
                        // characters, starts resource preparation, mutes sound and hides remote
                        // players.
                        mStartCinemaAction = delegate()
                        {

                            if (GameUtil.GetLocalPlayer() != null)
                            {
                                mIsAutoAttack = GameUtil.GetAutoAttackState();
                                GameUtil.GetLocalPlayer().DoRest();
                                HideAllCharacter();
                                // CinemaLoadPanel.Open().Process is evaluated as an argument here,
                                // so the loading panel opens before PrepareResource starts; the
                                // completion callback closes the panel, loads the cutscene and
                                // plays it through the trigger.
                                Common.Root.coro.StartCoroutine(   crc.PrepareResource(
                                    () =>
                                    {
                                        CinemaLoadPanel.Open();
                                    },
                                    CinemaLoadPanel.Open().Process,
                                    () =>
                                    {
                                        CinemaLoadPanel.Close();
                                        crc.LoadCutscene();
                                        trigger.TriggerPlay();
                                    }));
                                

                                // Sound stays muted from the start of preparation until the finish
                                // handler sets the scale back to 1.
                                SoundSystem.masterVolumeScale = 0;
                                mCountOfRemotePlayer = GameSettingData.Instance.GetPlayerShowMaximum();
                                GameSettingData.Instance.SetPlayerShowMaximum(0);

                                if (null != cutscene)
                                {
                                    AudioSource[] auAry = cutscene.GetComponentsInChildren<AudioSource>();
                                    if (null != auAry && auAry.Length > 0)
                                    {
                                        foreach (AudioSource source in auAry)
                                        {
                                            if (null != source)
                                            {
                                                // Cutscene audio follows the music switch setting.
                                                source.enabled = GameSettingData.Instance.GetMusicSwitchData();
                                            }
                                        }
                                    }

                                }

                                if (mCinemaPlay != null)
                                    mCinemaPlay(data.id, true);

                                // Cleared so that Refrash and EnterScene do not start this
                                // cutscene a second time.
                                mStartCinemaAction = null;
                            }
                         };
                        // Set before the start step runs, so from now on later requests queue and
                        // Refrash holds back its load actions.
                        mIsbeginPlay = true;
                        isHasCinemaplayed = true;
                    }
                }
            }
        }


        // Ensures a callback still fires when the cutscene is missing from config or has no
        // playable trigger (a seen one fires it above).
        if (data.finishCallback != null && isHasCinemaplayed == false)
        {
            data.finishCallback();
        }
    }

    /// <summary>
    /// NPCs, monsters, players and pets are covered; pets spawned or woken later are hidden through
    /// their spawn and sleep signals.
    /// </summary>
    private void ShowOrHideCharacter( bool value)
    {

        // A value of true hides and false shows; NPCs, monsters and players are gathered into one
        // list and all set to value at the end.
        List<Character> characterList = new List<Character>();

        List<Npc> npcs = GameUtil.GetEntitiesFromWorldState<Npc>();
        if(npcs != null)
            npcs.ForEach(delegate(Npc npc)
        {
            if (npc != null)
                characterList.Add(npc);
        });

        List<Monster> monsters = GameUtil.GetEntitiesFromWorldState<Monster>();
        if(monsters != null)
        monsters.ForEach(delegate(Monster monster)
        {

            if (monster != null)
                characterList.Add(monster);
        });

        List<Player> players = GameUtil.GetEntitiesFromWorldState<Player>();
        if (players != null)
            players.ForEach(delegate(Player player)
        {
            if (player != null)
                characterList.Add(player);
        });

        // Only pets the cutscene hid are shown again; a pet hidden for another reason (ridden)
        // stays hidden.
        List<Pet> pets = GameUtil.GetEntitiesFromWorldState<Pet>();
        if (pets != null)
            pets.ForEach(delegate(Pet pet)
        {
            if (pet != null && (value ? !pet.skin.hideTransform : mHiddenPets.Contains(pet)))
            {
                pet.skin.hideTransform = value;
                if (value)
                    mHiddenPets.Add(pet);
            }
        });
        // Emptied after showing so the next cutscene starts with a fresh record.
        if (!value)
            mHiddenPets.Clear();

        if (characterList != null && characterList.Count > 0)
        {
            foreach (Character character in characterList)
            {
                if (character != null)
                {
                    character.skin.hideTransform = value;
                }
            }
        }
    }

    private void HideAllCharacter()
    {
        ShowOrHideCharacter( true);
    }

    private void ShowAllCharacter()
    {
        ShowOrHideCharacter(false);
    }

    /// <summary>
    /// Per-role key: role id 1001 gives "1001CinemaManager". GetLocalPlayer must return non-null
    /// here.
    /// </summary>
    private string GetPlayerPrefKey()
    {
        return GameUtil.GetLocalPlayer().GetProp_RoleID().ToString() + "CinemaManager";
    }

    /// <summary>
    /// Reads the role's seen list, stored as ids joined by '&amp;'. For id 12 and a stored
    /// "3&amp;12", 12 matches: the method returns true (skip) when the config's isloop is 0, and
    /// also tells the server the cutscene is over if it was triggered by a network message; a
    /// looping one returns false. An empty or unmatched list returns false.
    /// </summary>
    bool IsPlayedThis(CinemaData cinema)
    {
        Database.Cfganimation cinemaTemplate = Database.Cfganimation.Get(cinema.id);
        string cinemaid = cinema.id.ToString();
        string key = GetPlayerPrefKey();
        string cinemaStrWithId = PlayerPrefs.GetString(key);

        if (string.IsNullOrEmpty(cinemaStrWithId))
        {
            return false;
        }

        string[] idAry = cinemaStrWithId.Split('&');
        if (idAry != null && idAry.Length > 0)
        {
            foreach (string id in idAry)
            {
                if (id == cinemaid)
                {
                    if (cinemaTemplate.isloop == 0 && cinema.triggerType == eCinemaTrigger.TriggerByNetMsg)
                    {
                        SendMsgCinemaOver((uint)cinema.id);
                    }

                    return cinemaTemplate.isloop == 0;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Checks the same list: true when nothing is stored yet or when the id is stored with isloop
    /// 0; false when the id is absent from a non-empty list or its config is looping.
    /// </summary>
    public bool IsPlayThis(int cinemaId)
    {
        Database.Cfganimation cinemaTemplate = Database.Cfganimation.Get(cinemaId);
        string cinemaid = cinemaId.ToString();
        string key = GetPlayerPrefKey();
        string cinemaStrWithId = PlayerPrefs.GetString(key);

        if (string.IsNullOrEmpty(cinemaStrWithId))
        {
            return true;
        }
        string[] idAry = cinemaStrWithId.Split('&');
        if (idAry != null && idAry.Length > 0)
        {
            foreach (string id in idAry)
            {
                if (id == cinemaid)
                {
                return cinemaTemplate.isloop == 0;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Appends the id unless its config has isloop 1: "" becomes "7", then "7" becomes "7&amp;12".
    /// PlayerPrefs.Save writes the change out immediately.
    /// </summary>
    void SavePlayedCinema(int cinemaid)
    {
        Database.Cfganimation cinemaTemplate = Database.Cfganimation.Get(cinemaid);
        if (cinemaTemplate.isloop == 1)
        {
            return;
        }
        string key = GetPlayerPrefKey();
        string cinemaStrWithId = PlayerPrefs.GetString(key);

        if (string.IsNullOrEmpty(cinemaStrWithId))
        { 
            cinemaStrWithId = cinemaid.ToString();
        }
        else
        {
            cinemaStrWithId = cinemaStrWithId + '&' +cinemaid.ToString();
        }
        PlayerPrefs.SetString(key, cinemaStrWithId);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Reports a finished or already-seen network-triggered cutscene to the server by its animation
    /// id.
    /// </summary>
    void SendMsgCinemaOver(uint id)
    {
        U2GS_CopyMapSchedulePlayAnimationOver msg = new U2GS_CopyMapSchedulePlayAnimationOver();
        msg.m_animationID = id;
        Networker.Instance.SendMessage(msg);
    }

}
