// Stand-in for Zenject: the namespace Zenject, named in a using only.
namespace Zenject
{
    internal static class NamedInAUsingOnly { }
}
