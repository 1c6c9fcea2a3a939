// Stand-in for DOTween: the namespace DG.Tweening.Plugins.Core.PathCore, named in a using only.
namespace DG.Tweening.Plugins.Core.PathCore
{
    internal static class NamedInAUsingOnly { }
}
