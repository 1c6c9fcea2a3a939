// Stand-in for the Spine runtime: the namespace Spine.Unity, named in a using only.
namespace Spine.Unity
{
    internal static class NamedInAUsingOnly { }
}
