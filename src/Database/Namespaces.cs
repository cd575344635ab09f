// Namespaces that files of the game import (using Database.Editor; using Action = Database.Action;
// using DataCenter;) but take no type from. A namespace exists only while it holds a type, so
// each holds the marker below.

namespace Database.Editor
{
	/// <summary>Marks the namespace of the config tables' editor tools (none in the client).</summary>
	internal static class NamespaceMarker
	{
	}
}

namespace Database.Action
{
	/// <summary>Marks the namespace of the config action tables; EntityStateMachine aliases it.</summary>
	internal static class NamespaceMarker
	{
	}
}

namespace DataCenter
{
	/// <summary>Marks the namespace of the client's data center (the config tables live in Database).</summary>
	internal static class NamespaceMarker
	{
	}
}
