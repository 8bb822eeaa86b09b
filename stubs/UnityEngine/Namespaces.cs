// Stand-in for the UnityEngine.Purchasing and UnityEngine.Networking namespaces: the game only names
// them in using directives.
namespace UnityEngine.Purchasing
{
    internal class Placeholder
    {
    }
}

namespace UnityEngine.Networking
{
    internal class Placeholder
    {
    }
}
