// Stand-in for a store plugin: the namespace Stores, named in a using only.
namespace Stores
{
    internal static class NamedInAUsingOnly { }
}
