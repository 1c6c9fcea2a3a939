// Stand-in for Soomla's Google Play billing: the namespace SoomlaGoogleV4, named in a using only.
namespace SoomlaGoogleV4
{
    internal static class NamedInAUsingOnly { }
}
