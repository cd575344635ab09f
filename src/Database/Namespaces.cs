// Namespaces that files of the game import (using Database.Editor; using Action = Database.Action;
// using DataCenter; using Locale.Client;) but take no type from. A namespace declaration, even an
// empty one, makes the namespace exist for those directives.

namespace Database.Editor { }
namespace Database.Action { }
namespace DataCenter { }
namespace Locale.Client { }
