// The start: does the engine's part of a Unity player and no more. It creates the game's root
// object (GameRoot, which starts the game), runs frames and prints what the game logs.
using TabTale.Zenmenia;
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5f;
        new GameObject("GameRoot").AddComponent<GameRoot>();
        EngineLoop.Run(seconds);
        Debug.Log("Host: " + Time.frameCount + " frames, " + Time.time.ToString("F2") + " s, scene '" + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name + "'");
    }
}
