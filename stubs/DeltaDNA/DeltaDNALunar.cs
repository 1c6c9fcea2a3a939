// Stand-in for the deltaDNA SDK: the namespace DeltaDNALunar, named in a using only.
namespace DeltaDNALunar
{
    internal static class NamedInAUsingOnly { }
}
