using System.IO;

namespace Network.Messages
{
    /// <summary>
    /// A message of the protocol. GetId names it on the wire (see Network.Framing); the body is
    /// what Serialize writes and Deserialize reads. Each message class also has a static
    /// Create(BinaryReader) that MessageFactory registers as its decoder.
    /// </summary>
    public abstract class BaseMessage : SerializeAble
    {
        public abstract MessageType GetId();

        /// <summary>
        /// The whole body as bytes, as Networker puts it in a frame.
        /// </summary>
        public byte[] ToBytes()
        {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                Serialize(writer);
                writer.Flush();
                return stream.ToArray();
            }
        }

        public override string ToString()
        {
            return GetType().Name + "(" + GetId() + ")";
        }
    }
}
