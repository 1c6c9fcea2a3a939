// Stand-in for Prime31: the namespace P31RestKit, named in a using only.
namespace P31RestKit
{
    internal static class NamedInAUsingOnly { }
}
