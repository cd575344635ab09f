// Namespaces that first-commit files import (using directives) without using any type of
// them. Each must exist for the files to compile; they hold nothing.
// System.Runtime.Remoting.Messaging is a .NET Framework namespace that .NET 10 no longer has
// (Guild/GuildBossPanel.cs imports it and uses nothing from it).
namespace MFSBaseCallback { }
namespace Marriage { }
namespace MeshVFX { }
namespace Misc { }
namespace Multimedia { }
namespace MyLog { }
namespace Net { }
namespace NetWork { }
namespace NetWork.Proto { }
namespace Notice { }
namespace PMessages { }
namespace PVP { }
namespace PVP.Data { }
namespace PlayerInfo.perk { }
namespace PlayerStore { }
namespace Priveza { }
namespace Privilege { }
namespace Proto { }
namespace ProtoTable { }
namespace Pvoe { }
namespace Pvoe.Data { }
namespace ResourceHotSwapRuntime { }
namespace ResoureManage { }
namespace SceneWidget { }
namespace Sdk { }
namespace Security { }
namespace Stage { }
namespace Staminas { }
namespace Story { }
namespace StoryDialog { }
namespace System.Runtime.Remoting.Messaging { }
namespace Table { }
namespace TableTool { }
namespace TaskSystem { }
namespace Team { }
namespace Twihose { }
namespace UIVirtualController { }
namespace UIWidgetCommon { }
namespace UIWidgets { }
namespace US2C_UserProto { }
namespace Unity5AssetHandling { }
namespace UnityLoader { }
namespace Vip { }
