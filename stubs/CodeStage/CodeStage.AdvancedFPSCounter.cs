// Stand-in for Code Stage's Advanced FPS Counter: the namespace CodeStage.AdvancedFPSCounter, named in a using only.
namespace CodeStage.AdvancedFPSCounter
{
    internal static class NamedInAUsingOnly { }
}
