// Stand-in for Unity's UnityEngine.Assertions namespace, which the game only names in a using.
namespace UnityEngine.Assertions
{
    public static class Assert
    {
    }
}
