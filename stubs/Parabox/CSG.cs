// Stands in for Parabox.CSG (mesh boolean operations): TestMain names the namespace in a using line
// only, so it holds nothing but a type to carry the namespace into the stand-in assembly.
namespace Parabox.CSG
{
    internal static class NamespaceMarker
    {
    }
}
