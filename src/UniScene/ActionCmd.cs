using Common;
using System;
using System.Collections.Generic;

namespace UniScene
{
    /// <summary>Writes the values of a command, in order.</summary>
    public class DataWriter : IDisposable
    {
        readonly List<object> m_data;

        public DataWriter(List<object> data)
        {
            m_data = data;
            m_data.Clear();
        }

        public void Write<T>(T value)
        {
            m_data.Add(value);
        }

        public void Dispose()
        {
        }
    }

    /// <summary>Reads back the values of a command in the order they were written.</summary>
    public class DataReader : IDisposable
    {
        readonly List<object> m_data;
        int m_pos;

        public DataReader(List<object> data)
        {
            m_data = data;
        }

        public bool HasMore { get { return m_pos < m_data.Count; } }

        /// <summary>The next value as T; default(T) past the end or for another type.</summary>
        public T Read<T>()
        {
            if (m_pos >= m_data.Count)
                return default(T);
            object v = m_data[m_pos++];
            if (v is T)
                return (T)v;
            try
            {
                return (T)Convert.ChangeType(v, typeof(T));
            }
            catch (Exception)
            {
                return default(T);
            }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// A control command for an entity's state machine: its id (an ActionCmdId, or a state id)
    /// and the values that go with it, written with CreateWriter and read with CreateReader.
    /// </summary>
    public class CtrCmd
    {
        public int id;
        readonly List<object> m_data = new List<object>();
        object m_userData;

        public DataWriter CreateWriter() { return new DataWriter(m_data); }
        public DataReader CreateReader() { return new DataReader(m_data); }
        public object GetUserData() { return m_userData; }
        public void SetUserData(object data) { m_userData = data; }

        public void CopyFrom(ActionCmd cmd)
        {
            id = cmd.m_id;
            m_data.Clear();
            m_data.AddRange(cmd.data);
            m_userData = cmd.GetUserData();
        }

        public void Reset()
        {
            id = (int)ActionCmdId.NoAction;
            m_data.Clear();
            m_userData = null;
        }
    }

    /// <summary>An action queued for an entity (move to, face, dash...): its id and values.</summary>
    public class ActionCmd
    {
        public int m_id;
        readonly List<object> m_data = new List<object>();
        object m_userData;

        public List<object> data { get { return m_data; } }
        public DataWriter CreateWriter() { return new DataWriter(m_data); }
        public DataReader CreateReader() { return new DataReader(m_data); }
        public object GetUserData() { return m_userData; }
        public void SetUserData(object data) { m_userData = data; }
    }

    /// <summary>An action being executed, with registers the executing state keeps its progress in.</summary>
    public class ActionCmdInstance
    {
        public ActionCmd m_cmd;
        readonly Dictionary<int, object> m_regs = new Dictionary<int, object>();
        bool m_finished;

        public ActionCmdInstance(ActionCmd cmd)
        {
            m_cmd = cmd;
        }

        public bool isFinished { get { return m_finished; } }

        public void Finish()
        {
            m_finished = true;
        }

        public void SetRegs<T>(int index, T value)
        {
            m_regs[index] = value;
        }

        public bool TryGetRegs<T>(int index, out T value, T defaultValue)
        {
            object v;
            if (m_regs.TryGetValue(index, out v) && v is T)
            {
                value = (T)v;
                return true;
            }
            value = defaultValue;
            return false;
        }
    }

    /// <summary>The queue of actions of an entity, executed first to last.</summary>
    public class ActionCmdQueue
    {
        readonly List<ActionCmdInstance> m_list = new List<ActionCmdInstance>();

        public int GetCmdNum() { return m_list.Count; }
        public ActionCmdInstance GetCurrent() { return m_list.Count > 0 ? m_list[0] : null; }
        public void Push(ActionCmdInstance inst) { m_list.Add(inst); }
        public void Clear() { m_list.Clear(); }

        /// <summary>Drops finished actions from the front.</summary>
        public void Pop()
        {
            while (m_list.Count > 0 && m_list[0].isFinished)
                m_list.RemoveAt(0);
        }

        /// <summary>Removes every action for which `discard` returns true.</summary>
        public void Discard(Func<ActionCmdInstance, bool> discard)
        {
            m_list.RemoveAll(a => discard(a));
        }
    }

    /// <summary>
    /// Drives an entity from its action queue: each update the current action becomes the
    /// control command (GetCmd) that the entity's ground state turns into a state transition
    /// (ActionCmdIdToState). With no action the command is NoAction.
    /// </summary>
    public class ActionCmdController
    {
        protected PelnoTra.Character m_host;
        protected readonly ActionCmdQueue m_imp = new ActionCmdQueue();
        protected readonly CtrCmd m_cmd = new CtrCmd();

        public ActionCmdController(PelnoTra.Character host)
        {
            m_host = host;
            m_cmd.Reset();
        }

        public PelnoTra.Character host { get { return m_host; } }
        public ActionCmdQueue imp { get { return m_imp; } }

        /// <summary>Warms the command pools before the first scene.</summary>
        public static void PreloadPools()
        {
            SimplePool<CtrCmd>.sharedInstance.Preload(8);
        }

        public virtual bool Initialize() { return true; }

        public virtual void Uninitialize()
        {
            Clear();
        }

        public CtrCmd GetCmd() { return m_cmd; }
        public int GetActionNum() { return m_imp.GetCmdNum(); }

        /// <summary>Whether an action (of id `id`, or any when omitted) is queued or executing.</summary>
        public bool IsActionExecuting(ActionCmdId id = ActionCmdId.UnDefine)
        {
            ActionCmdInstance cur = m_imp.GetCurrent();
            if (cur == null) return false;
            return id == ActionCmdId.UnDefine || cur.m_cmd.m_id == (int)id;
        }

        public void PushAction(ActionCmd cmd)
        {
            if (cmd != null)
                m_imp.Push(new ActionCmdInstance(cmd));
        }

        public void Discard(Func<ActionCmdInstance, bool> discard)
        {
            m_imp.Discard(discard);
        }

        public void Clear()
        {
            m_imp.Clear();
        }

        /// <summary>Stops the current action: the queue is emptied and the entity told to stop.</summary>
        public void StopAction()
        {
            m_imp.Clear();
            m_cmd.Reset();
            m_cmd.id = (int)ActionCmdId.MoveStop;
        }

        public virtual void Update(float dt)
        {
            m_imp.Pop();
            ActionCmdInstance cur = m_imp.GetCurrent();
            if (cur != null)
                m_cmd.CopyFrom(cur.m_cmd);
            else if (m_cmd.id != (int)ActionCmdId.MoveStop)
                m_cmd.Reset();
            else
                m_cmd.id = (int)ActionCmdId.NoAction;
        }
    }

    /// <summary>A controller that only executes the queued actions (pets, monsters driven by the server).</summary>
    public class QActionCmdController : ActionCmdController
    {
        public QActionCmdController(PelnoTra.Character host) : base(host) { }
    }

    /// <summary>Which entity state an action command leads to.</summary>
    public static class ActionCmdIdToState
    {
        public static EntityState GetTargetState(ActionCmdId id)
        {
            switch (id)
            {
                case ActionCmdId.Move:
                case ActionCmdId.MoveTo:
                case ActionCmdId.MoveNavTo:
                    return EntityState.Move;
                case ActionCmdId.SimpleMove:
                    return EntityState.SimpleMove;
                case ActionCmdId.Dash:
                    return EntityState.Dash;
                case ActionCmdId.MoveStop:
                    return EntityState.MoveStop;
                default:
                    // No action: no state asked for (the current state goes on).
                    return EntityState.Invalid;
            }
        }
    }

    /// <summary>Sets a message field by name when the message has it.</summary>
    public static class MessageFields
    {
        public static bool Set(object msg, string field, object value)
        {
            if (msg == null) return false;
            System.Reflection.FieldInfo f = msg.GetType().GetField(field);
            if (f == null) return false;
            try
            {
                f.SetValue(msg, Convert.ChangeType(value, f.FieldType));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
