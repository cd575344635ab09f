// Namespaces the first-commit files import (using directives) but take no type from here.
// A namespace exists only through a type in it, so each holds an internal marker class.

namespace UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Game.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Game.UI.Tips
{
    internal static class NamespaceMarker
    {
    }
}

namespace MessageBox
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.Define
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.SimpleConfig
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.Utils
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.GUIPublic
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.ResourceManager
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.Util
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.BehaviorTreeSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.ResNew
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.ServerConfig
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.ResMgr
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.ClientLog
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.ResourceLoader
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.Utility
{
    internal static class NamespaceMarker
    {
    }
}

namespace Common.SIG
{
    internal static class NamespaceMarker
    {
    }
}

namespace GameLogic.GameStage
{
    internal static class NamespaceMarker
    {
    }
}

namespace GameLogic.System
{
    internal static class NamespaceMarker
    {
    }
}

namespace GmCommands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Util
{
    internal static class NamespaceMarker
    {
    }
}

namespace Utility
{
    internal static class NamespaceMarker
    {
    }
}

namespace Utility.HighPerformanceTimer
{
    internal static class NamespaceMarker
    {
    }
}

namespace Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace Locale.Client
{
    internal static class NamespaceMarker
    {
    }
}

namespace Robust
{
    internal static class NamespaceMarker
    {
    }
}

namespace UI.MainCityGuide
{
    internal static class NamespaceMarker
    {
    }
}

namespace UI.SceneBuildings
{
    internal static class NamespaceMarker
    {
    }
}

namespace UI.ArtCraft
{
    internal static class NamespaceMarker
    {
    }
}

namespace UI.World
{
    internal static class NamespaceMarker
    {
    }
}

namespace UI.Task
{
    internal static class NamespaceMarker
    {
    }
}
