using System;
using System.Collections.Generic;
using UnityEngine;
using UniScene;
using Network.Messages;

namespace PelnoTra
{
    /// <summary>Outcome of a duel, from the local player's side.</summary>
    public enum eDuelResult
    {
        eDuelResult_Null,
        eDuelResult_LocalWin,
        eDuelResult_RemoteWin,
    }

    /// <summary>Which duel result screen to show.</summary>
    public enum eDuelResultShow
    {
        eDuelResult_localLost,
        eDuelResult_localWin,
        eDuelResult_Null,
    }

    /// <summary>Constants of entities from the config.</summary>
    public static class EntityDefine
    {
        /// <summary>Cfgmonster.MonsterType values.</summary>
        public enum MonsterType
        {
            name_normal = 0,
            name_elite = 1,
            name_boss = 2,
            name_goddess = 3,
        }
    }

    /// <summary>Constants shared with the server.</summary>
    public static class Defines
    {
        public enum eDamageType
        {
            DAMAGE_TYPE_NORMAL = 0,
            DAMAGE_TYPE_CRIT = 1,
            DAMAGE_TYPE_IMPACT = 2,
        }

        /// <summary>States the server puts a character in; normal life is standing idle.</summary>
        public enum EMasterState
        {
            ST_NORMAL_LIFE = (int)EntityState.Idle,
        }
    }

    /// <summary>Floating combat texts.</summary>
    public static class CombatBillboard
    {
        public enum MSGTYPE
        {
            MSGTYPE_DAMAGE,
            MSGTYPE_HEAL,
            MSGTYPE_BASEATTRIBUTE,
        }
    }

    /// <summary>
    /// The player's mount data: the mount list and shapes the server sends, and the distance
    /// from which moving to a place mounts up automatically.
    /// </summary>
    public class MountDatas
    {
        static MountDatas s_datas;
        public static MountDatas datas { get { return s_datas ?? (s_datas = new MountDatas()); } }

        /// <summary>Meters: walks longer than this mount up first.</summary>
        public const float MinDistanceForMountUp = 30f;

        readonly List<BaseMessage> m_received = new List<BaseMessage>();

        public static void release()
        {
            s_datas = null;
        }

        public float GetMinDistanceForMountUp()
        {
            return MinDistanceForMountUp;
        }

        public List<BaseMessage> received { get { return m_received; } }

        public void OnRecvMessage(GS2U_LookMountInfo msg) { m_received.Add(msg); }
        public void OnRecvMessage(GS2U_MountShapeList msg) { m_received.Add(msg); }
        public void OnRecvMessage(GS2U_NewMountShape msg) { m_received.Add(msg); }
        public void OnRecvMessage(MountShapeShift msg) { m_received.Add(msg); }
    }


    /// <summary>Fighters of turn based battles.</summary>
    public static class TurnBasedActor
    {
        public class PetActor : Pet { }
        public class MonsterActor : Monster { }
    }

    /// <summary>
    /// A turn based battle (pet battle) in the scene: the fighters it creates, and the round
    /// results the server sends, played one after the other.
    /// </summary>
    public class TurnBasedMultiplayerController : MonoBehaviour
    {
        public enum SceneType
        {
            Petbattle,
        }

        Scene m_scene;
        SceneType m_type;
        bool m_initialized;
        readonly List<Character> m_actors = new List<Character>();
        readonly Queue<int> m_results = new Queue<int>();
        bool m_over;
        ulong m_nextCode = 0xF000000000000000UL;

        public bool initialized { get { return m_initialized; } }
        /// <summary>Set when the server ended the current turn.</summary>
        public bool thisTurnOver;
        public SceneType sceneType { get { return m_type; } }
        public List<Character> actors { get { return m_actors; } }

        public void Initialize(Scene scene, SceneType type)
        {
            m_scene = scene;
            m_type = type;
            m_initialized = true;
        }

        /// <summary>Creates a fighter of camp `camp` at place `pos` (the battle field's slot index).</summary>
        public T CreateActor<T>(ushort camp, int pos, uint id, string actorName) where T : Character, new()
        {
            if (m_scene == null) return null;
            RoleLoader.EntityInfo info = new RoleLoader.EntityInfo();
            info.m_code = m_nextCode++;
            info.m_id = id;
            info.m_name = actorName;
            info.m_x = pos * 2f;
            info.m_z = camp == 0 ? 0f : 6f;
            T actor = m_scene.LoadEntity<T>(info);
            if (actor != null)
            {
                actor.props.SetBaseProp(RolebaseAttribute.Camp, (int)camp);
                m_actors.Add(actor);
            }
            return actor;
        }

        /// <summary>A fighter died: it leaves the battle.</summary>
        public void RemoveActor(ulong code)
        {
            m_actors.RemoveAll(a => a == null || a.code == code);
        }

        public void AddBattleMsg(int result)
        {
            m_results.Enqueue(result);
        }

        public int pendingResults { get { return m_results.Count; } }

        /// <summary>The battle's result came: the battle is over once the round results before it are played.</summary>
        public void BattleOver()
        {
            m_over = true;
        }

        public void Tick(float dt)
        {
            if (m_results.Count > 0)
                m_results.Dequeue();
            else if (m_over)
            {
                m_over = false;
                Game.Sig.PetRoundBattle.emit_PetBattleOver();
            }
        }

        /// <summary>Ends the battle: its fighters leave the scene.</summary>
        public void CloseBattleFiled()
        {
            for (int i = 0; i < m_actors.Count; ++i)
            {
                if (m_scene != null && m_actors[i] != null)
                    m_scene.entities.Remove(m_actors[i].code);
            }
            m_actors.Clear();
            m_results.Clear();
        }

        public void Uninitialize()
        {
            CloseBattleFiled();
            m_initialized = false;
            m_scene = null;
        }
    }

    /// <summary>
    /// The trigger collider of a collection: the local player touching it asks the server to
    /// collect (CollectInfo: entity code, object id, effect).
    /// </summary>
    public class ColliderCollect : MonoBehaviour
    {
        public class CollectInfo
        {
            public ulong code;
            public uint id;
            /// <summary>The collect effect's id.</summary>
            public int sfx;

            public CollectInfo(ulong code, uint id, int sfx)
            {
                this.code = code;
                this.id = id;
                this.sfx = sfx;
            }
        }

        CollectInfo m_info;
        bool m_sent;

        public CollectInfo info { get { return m_info; } }

        public void SetInfo(CollectInfo info)
        {
            m_info = info;
            m_sent = false;
        }

        /// <summary>Allows the next touch to collect again.</summary>
        public void Reset()
        {
            m_sent = false;
        }

        void OnTriggerEnter(Collider other)
        {
            if (m_info == null || m_sent) return;
            Scene scene = global::WorldState.activeScene;
            LocalPlayer lp = scene != null ? scene.GetLocalPlayer() : null;
            if (lp == null || lp.body == null || other != lp.body) return;
            U2GS_CollectObj msg = new U2GS_CollectObj();
            msg.m_code = m_info.code;
            Network.Networker.Instance.SendMessage(msg);
            m_sent = true;
        }
    }
}

/// <summary>One fighter of a turn based battle, in order: its entity code and the server's init data.</summary>
public class RoundBattleSequence
{
    public ulong code;
    public Network.Messages.TurnBattleInit initData;
}
