using UnityEngine;

/// <summary>
/// Helpers the painting screen shares.
/// </summary>
public static class CommonUtil
{
    /// <summary>Plays the clip once from a passing object at the position, gone when the clip ends.</summary>
    public static void PlayOneShotClipAt(AudioClip clip, Vector3 position, float volume)
    {
        GameObject go = new GameObject("OneShotAudio");
        go.transform.position = position;
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = clip;
        source.volume = volume;
        source.Play();
        Object.Destroy(go, clip.length);
    }
}
