// Stand-in for the Swrve SDK: the namespace SwrveUnity.Helpers, named in a using only.
namespace SwrveUnity.Helpers
{
    internal static class NamedInAUsingOnly { }
}
