using UnityEngine;

public class SoundManager {
    private static AudioSource source;

    /// <summary>
    /// Plays the clip once through an AudioSource made on first use.
    /// </summary>
    public static void PlayClip(AudioClip clip) {
        if (source == null) {
            source = new GameObject("SoundManager").AddComponent<AudioSource>();
        }
        source.PlayOneShot(clip);
    }
}
