// Placeholders for outside libraries the game imports with `using` but calls nothing from:
// MiniJSON (a JSON helper), Stores (Unibill billing), CoMu.Utils and Extentions (helper libraries).
// One empty class per namespace lets those `using` directives compile.
namespace MiniJSON { internal static class Placeholder { } }
namespace Stores { internal static class Placeholder { } }
namespace CoMu.Utils { internal static class Placeholder { } }
namespace Extentions { internal static class Placeholder { } }
