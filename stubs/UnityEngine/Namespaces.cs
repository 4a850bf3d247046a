// Stand-in for the namespaces UnityEngine.U2D, UnityEngine.Serialization and UnityEngine.Assertions: src imports them but uses no type.
namespace UnityEngine.U2D
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Serialization
{
    internal static class NamespacePlaceholder { }
}

namespace UnityEngine.Assertions
{
    internal static class NamespacePlaceholder { }
}
