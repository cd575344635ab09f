// Stand-ins for libraries whose namespaces the game imports without using anything from them
// (MiniJSON, Vectrosity, UniRx.Diagnostics, LuaInterface, BehaviorDesign.Runtime,
// Codeplex.Configuration): a namespace exists only with a type in it, so each holds one marker.

namespace MiniJSON
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}

namespace Vectrosity
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}

namespace UniRx.Diagnostics
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}

namespace LuaInterface
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}

namespace BehaviorDesign.Runtime.Tasks.Unity.UnityObject
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}

namespace Codeplex.Configuration
{
	/// <summary>Marker: the game imports this namespace and uses nothing of it.</summary>
	public static class NamespaceMarker { }
}
