// Stand-in for the Highlighting System asset: the namespace HighlightingSystem, named in a using only.
namespace HighlightingSystem
{
    internal static class NamedInAUsingOnly { }
}
