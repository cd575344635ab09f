using Network.Messages;

namespace Network
{
    /// <summary>
    /// Receives one decoded server message on the main thread.
    /// </summary>
    public delegate void NetMessageHandler(BaseMessage msg);
}
