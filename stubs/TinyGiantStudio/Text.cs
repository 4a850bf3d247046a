// Stand-in for the namespace TinyGiantStudio.Text (Modular 3D Text): src imports it but uses no type.
namespace TinyGiantStudio.Text
{
    internal static class NamespacePlaceholder { }
}
