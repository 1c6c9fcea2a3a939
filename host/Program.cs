// The start: does the engine's part of a Unity player and no more. It runs frames and prints what
// the game logs.
using UnityEngine;

public static class Program
{
    public static void Main(string[] args)
    {
        float seconds = args.Length > 0 ? float.Parse(args[0], System.Globalization.CultureInfo.InvariantCulture) : 5f;
        Debug.Log("Host: running " + seconds + " s of frames");
        EngineLoop.Run(seconds);
        Debug.Log("Host: " + Time.frameCount + " frames, " + Time.time.ToString("F2") + " s");
    }
}
