using System.IO;

// Messages of the cross-server arena team and of friend likes whose names carry no U2GS_/GS2U_
// prefix. Their bodies are their public fields in declaration order (SerializeAble's default).
namespace Network.Messages
{



}
