// Stand-in for the Spine runtime: the namespace Spine, named in a using only.
namespace Spine
{
    internal static class NamedInAUsingOnly { }
}
