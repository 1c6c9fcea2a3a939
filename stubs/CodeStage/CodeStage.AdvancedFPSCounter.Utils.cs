// Stand-in for Code Stage's Advanced FPS Counter: the namespace CodeStage.AdvancedFPSCounter.Utils, named in a using only.
namespace CodeStage.AdvancedFPSCounter.Utils
{
    internal static class NamedInAUsingOnly { }
}
