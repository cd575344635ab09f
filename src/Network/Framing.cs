using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Network.Messages;

namespace Network
{
    /// <summary>
    /// The framing of the TCP stream between the client and its servers (login server, then game
    /// server), in both directions. Every message is one frame:
    ///
    ///     offset 0  UInt32  length   bytes that follow this field: 2 + body length
    ///     offset 4  UInt16  id       the MessageType of the message
    ///     offset 6  bytes   body     what the message's Serialize writes (its Deserialize reads it)
    ///
    /// All integers are little-endian. A length below 2 or above MaxFrameLength is a protocol
    /// error and closes the connection. Body encodings (strings, lists, structs) are described on
    /// MessageSerializer. Ids are the numeric values of the MessageType enum, so both ends must
    /// be built from the same MessageType (the stand-in server uses this assembly).
    /// </summary>
    public static class Framing
    {
        public const int LengthSize = 4;
        public const int IdSize = 2;
        public const int HeaderSize = LengthSize + IdSize;
        public const int MaxFrameLength = 16 * 1024 * 1024;

        /// <summary>
        /// The whole frame of a message, ready to be written to the stream.
        /// </summary>
        public static byte[] Encode(BaseMessage msg)
        {
            return Encode(msg.GetId(), msg.ToBytes());
        }

        public static byte[] Encode(MessageType id, byte[] body)
        {
            int bodyLength = body == null ? 0 : body.Length;
            if (IdSize + bodyLength > MaxFrameLength)
            {
                throw new ArgumentException("message body too long: " + bodyLength);
            }
            byte[] frame = new byte[HeaderSize + bodyLength];
            WriteUInt32(frame, 0, (uint)(IdSize + bodyLength));
            frame[4] = (byte)((ushort)id & 0xFF);
            frame[5] = (byte)((ushort)id >> 8);
            if (bodyLength > 0)
            {
                Buffer.BlockCopy(body, 0, frame, HeaderSize, bodyLength);
            }
            return frame;
        }

        /// <summary>
        /// Reads one frame from a blocking stream. Returns false at a clean end of stream (before
        /// any byte of a frame); throws on a cut frame or a bad length.
        /// </summary>
        public static bool ReadFrame(Stream stream, out MessageType id, out byte[] body)
        {
            id = MessageType.MSG_Undefined;
            body = null;
            byte[] header = new byte[HeaderSize];
            int got = ReadFully(stream, header, 0, HeaderSize);
            if (got == 0)
            {
                return false;
            }
            if (got < HeaderSize)
            {
                throw new EndOfStreamException("frame header cut short");
            }
            uint length = ReadUInt32(header, 0);
            if (length < IdSize || length > MaxFrameLength)
            {
                throw new InvalidDataException("bad frame length " + length);
            }
            id = (MessageType)(ushort)(header[4] | (header[5] << 8));
            body = new byte[length - IdSize];
            if (ReadFully(stream, body, 0, body.Length) < body.Length)
            {
                throw new EndOfStreamException("frame body cut short");
            }
            return true;
        }

        /// <summary>
        /// Decodes a body the way the client does: through the decoders MessageFactory registered
        /// (messages the server sends). Returns null for an id with no decoder.
        /// </summary>
        public static BaseMessage DecodeFromServer(MessageType id, byte[] body)
        {
            using (BinaryReader reader = new BinaryReader(new MemoryStream(body ?? new byte[0])))
            {
                return MessageFactory.Create(id, reader);
            }
        }

        /// <summary>
        /// Decodes a body of any message class of the protocol, in either direction (what a
        /// server needs for the messages the client sends). Returns null for an unknown id.
        /// </summary>
        public static BaseMessage DecodeAny(MessageType id, byte[] body)
        {
            Type type = MessageClass(id);
            if (type == null)
            {
                return null;
            }
            BaseMessage msg = (BaseMessage)Activator.CreateInstance(type);
            using (BinaryReader reader = new BinaryReader(new MemoryStream(body ?? new byte[0])))
            {
                msg.Deserialize(reader);
            }
            return msg;
        }

        private static Dictionary<MessageType, Type> s_classes;

        /// <summary>
        /// The message class whose GetId is id, found among the BaseMessage classes of this
        /// assembly that have a parameterless constructor; null when there is none.
        /// </summary>
        public static Type MessageClass(MessageType id)
        {
            lock (typeof(Framing))
            {
                if (s_classes == null)
                {
                    s_classes = new Dictionary<MessageType, Type>();
                    foreach (Type type in typeof(BaseMessage).Assembly.GetTypes())
                    {
                        if (type.IsAbstract || !typeof(BaseMessage).IsAssignableFrom(type) || type.GetConstructor(Type.EmptyTypes) == null)
                        {
                            continue;
                        }
                        BaseMessage sample = (BaseMessage)Activator.CreateInstance(type);
                        MessageType typeId = sample.GetId();
                        if (!s_classes.ContainsKey(typeId))
                        {
                            s_classes.Add(typeId, type);
                        }
                    }
                }
                Type found;
                return s_classes.TryGetValue(id, out found) ? found : null;
            }
        }

        private static int ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            int total = 0;
            while (total < count)
            {
                int n = stream.Read(buffer, offset + total, count - total);
                if (n <= 0)
                {
                    break;
                }
                total += n;
            }
            return total;
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            buffer[offset] = (byte)value;
            buffer[offset + 1] = (byte)(value >> 8);
            buffer[offset + 2] = (byte)(value >> 16);
            buffer[offset + 3] = (byte)(value >> 24);
        }

        private static uint ReadUInt32(byte[] buffer, int offset)
        {
            return (uint)(buffer[offset] | (buffer[offset + 1] << 8) | (buffer[offset + 2] << 16) | (buffer[offset + 3] << 24));
        }
    }
}
