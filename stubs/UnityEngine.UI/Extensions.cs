// Stands in for Unity UI Extensions (UnityEngine.UI.Extensions): a file of the game names the
// namespace but uses none of its types, so the namespace only has to exist.
namespace UnityEngine.UI.Extensions
{
    static class NamespaceMarker { }
}
