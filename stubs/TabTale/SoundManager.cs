// Stand-in for the SDK's SoundManager: there is no sound output; it keeps what plays on each layer
// (looping sounds until stopped, one-shots as the layer's last played) and each layer's mute.
using System.Collections.Generic;

namespace TabTale
{
    public enum SoundLayer
    {
        Main,
        Music
    }

    /// <summary>The SDK's own sound ids.</summary>
    public class SoundMapping
    {
        public static readonly SoundMapping Map = new SoundMapping();

        public List<string> GeneralButtonClick { get { return new List<string> { "general_button_click" }; } }
    }

    public class SoundManager
    {
        readonly Dictionary<SoundLayer, List<string>> m_Playing = new Dictionary<SoundLayer, List<string>>();
        readonly Dictionary<SoundLayer, List<string>> m_LastPlayed = new Dictionary<SoundLayer, List<string>>();
        readonly HashSet<SoundLayer> m_Muted = new HashSet<SoundLayer>();

        static List<string> Of(Dictionary<SoundLayer, List<string>> map, SoundLayer layer)
        {
            if (!map.TryGetValue(layer, out List<string> list)) map[layer] = list = new List<string>();
            return list;
        }

        /// <summary>The looping sounds that play on the layer now.</summary>
        public List<string> Playing(SoundLayer layer) { return new List<string>(Of(m_Playing, layer)); }

        /// <summary>Every sound started on the layer, in order.</summary>
        public List<string> Played(SoundLayer layer) { return new List<string>(Of(m_LastPlayed, layer)); }

        public void PlaySound(List<string> sounds, SoundLayer layer, bool loop = false)
        {
            Of(m_LastPlayed, layer).AddRange(sounds);
            if (loop) Of(m_Playing, layer).AddRange(sounds);
        }

        public void StopSound(List<string> sounds, SoundLayer layer)
        {
            foreach (string sound in sounds) Of(m_Playing, layer).Remove(sound);
        }

        public void StopSoundLayer(SoundLayer layer) { Of(m_Playing, layer).Clear(); }

        public bool IsLayerMuted(SoundLayer layer) { return m_Muted.Contains(layer); }

        public void MuteAllLayers()
        {
            m_Muted.Add(SoundLayer.Main);
            m_Muted.Add(SoundLayer.Music);
        }

        public void UnMuteAllLayers(bool fade) { m_Muted.Clear(); }

        public void MuteLayer(SoundLayer layer) { m_Muted.Add(layer); }

        public void UnMuteLayer(SoundLayer layer) { m_Muted.Remove(layer); }
    }
}
