// Namespaces that src imports but takes no type from. A marker type in each lets the usings resolve.

namespace AlleNex.Penguins
{
    internal static class NamespaceMarker { }
}

namespace AlleNex.SaveSystem
{
    internal static class NamespaceMarker { }
}

namespace BF
{
    internal static class NamespaceMarker { }
}

namespace BF.Multiplayer
{
    internal static class NamespaceMarker { }
}

namespace BF.PHZ.Maps
{
    internal static class NamespaceMarker { }
}
