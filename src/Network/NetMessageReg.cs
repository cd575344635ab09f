using System;
using System.Collections.Generic;
using System.Reflection;
using Network.Messages;

namespace Network
{
    /// <summary>
    /// A group of message handlers registered with Networker together and removed together by
    /// Dispose. Each pair binds a message id to a handler; a handler gets every message of its id
    /// that Networker.Update dispatches while the group is alive.
    /// </summary>
    public class NetMessageReg : IDisposable
    {
        /// <summary>
        /// Builds a pair from an id and a handler that takes the BaseMessage.
        /// </summary>
        public static readonly Func<MessageType, NetMessageHandler, KeyValuePair<MessageType, NetMessageHandler>> MakePair =
            (id, handler) => new KeyValuePair<MessageType, NetMessageHandler>(id, handler);

        private KeyValuePair<MessageType, NetMessageHandler>[] m_pairs;

        public NetMessageReg(params KeyValuePair<MessageType, NetMessageHandler>[] pairs)
        {
            m_pairs = pairs ?? new KeyValuePair<MessageType, NetMessageHandler>[0];
            foreach (KeyValuePair<MessageType, NetMessageHandler> pair in m_pairs)
            {
                Networker.Instance.AddHandler(pair.Key, pair.Value);
            }
        }

        /// <summary>
        /// Pairs the id of message class T with a handler typed for T. Messages of that id that
        /// are not a T (never the case for a registered decoder) are not passed on.
        /// </summary>
        public static KeyValuePair<MessageType, NetMessageHandler> Bind<T>(Action<T> handler) where T : BaseMessage
        {
            MessageType id = IdOf(typeof(T));
            NetMessageHandler wrapped = delegate (BaseMessage msg)
            {
                T typed = msg as T;
                if (typed != null)
                {
                    handler(typed);
                }
            };
            return new KeyValuePair<MessageType, NetMessageHandler>(id, wrapped);
        }

        /// <summary>
        /// The id a message class is decoded under: the one MessageFactory registered it with,
        /// else its public const ID.
        /// </summary>
        public static MessageType IdOf(Type type)
        {
            MessageType id = MessageFactory.GetMessageId(type);
            if (id != MessageType.MSG_Undefined)
            {
                return id;
            }
            FieldInfo field = type.GetField("ID", BindingFlags.Public | BindingFlags.Static);
            if (field != null && field.FieldType == typeof(MessageType))
            {
                return (MessageType)field.GetValue(null);
            }
            return MessageType.MSG_Undefined;
        }

        public void Dispose()
        {
            if (m_pairs == null)
            {
                return;
            }
            foreach (KeyValuePair<MessageType, NetMessageHandler> pair in m_pairs)
            {
                Networker.Instance.RemoveHandler(pair.Key, pair.Value);
            }
            m_pairs = null;
        }
    }
}
