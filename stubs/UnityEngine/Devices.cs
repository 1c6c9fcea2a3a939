// Stand-in for the device side of Unity: SystemInfo, Handheld's spinner, the Android bridge
// (calls do nothing and return defaults), Caching, and the microphone and cameras, which the
// host can list and feed with samples or pixels.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "Stand-in Phone";
    }

    public enum AndroidActivityIndicatorStyle
    {
        Small = 2
    }

    public static class Handheld
    {
        public static void SetActivityIndicatorStyle(AndroidActivityIndicatorStyle style) { }
        public static void StartActivityIndicator() { }
        public static void StopActivityIndicator() { }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }

        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return Default<T>(); }
        public T CallStatic<T>(string methodName, params object[] args) { return Default<T>(); }
        public T GetStatic<T>(string fieldName) { return Default<T>(); }
        public void Dispose() { }

        /// <summary>A Java object comes back as a blank one, so calls on it do nothing too.</summary>
        static T Default<T>()
        {
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(string.Empty) : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    public static class Caching
    {
        public static bool CleanCache() { return true; }
    }

    /// <summary>One microphone by default; the host feeds the recording with Feed.</summary>
    public static class Microphone
    {
        static AudioClip s_Clip;
        static int s_Position;
        static bool s_Loop;

        static Microphone()
        {
            EngineLoop.Resetting += () =>
            {
                s_Clip = null;
                s_Position = 0;
                devices = new[] { "Built-in Microphone" };
            };
        }

        public static string[] devices { get; set; } = { "Built-in Microphone" };

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            s_Clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
            s_Loop = loop;
            s_Position = 0;
            return s_Clip;
        }

        public static void End(string deviceName) { s_Clip = null; }

        /// <summary>The sample the recording will write next.</summary>
        public static int GetPosition(string deviceName) { return s_Clip == null ? 0 : s_Position; }

        /// <summary>The host hands the recording its next samples (mono).</summary>
        public static void Feed(float[] samples)
        {
            if (s_Clip == null) return;
            int length = s_Clip.m_Data.Length;
            if (!s_Loop) samples = samples.Length > length - s_Position ? samples[..(length - s_Position)] : samples;
            s_Clip.SetData(samples, s_Position);
            s_Position = length == 0 ? 0 : (s_Position + samples.Length) % length;
        }
    }

    public struct WebCamDevice
    {
        public WebCamDevice(string name, bool isFrontFacing)
        {
            this.name = name;
            this.isFrontFacing = isFrontFacing;
        }

        public string name { get; }
        public bool isFrontFacing { get; }
    }

    /// <summary>A camera feed: its size and pixels are what the host last fed it.</summary>
    public class WebCamTexture : Texture
    {
        static WebCamTexture()
        {
            EngineLoop.Resetting += () => devices = DefaultDevices();
        }

        static WebCamDevice[] DefaultDevices()
        {
            return new[] { new WebCamDevice("Back Camera", false), new WebCamDevice("Front Camera", true) };
        }

        public static WebCamDevice[] devices { get; set; } = DefaultDevices();

        int m_Width = 16;
        int m_Height = 16;
        Color[] m_Pixels = new Color[256];

        internal WebCamTexture() { }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS) { this.deviceName = deviceName; }
        public string deviceName { get; private set; }
        public bool isPlaying { get; private set; }
        public override int width { get { return m_Width; } }
        public override int height { get { return m_Height; } }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        /// <summary>The host hands the camera a frame (bottom row first).</summary>
        public void Feed(int width, int height, Color[] pixels)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = pixels;
        }
    }
}
