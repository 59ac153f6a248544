/*
 * Fades an audio source out over the given time on its owner's frames, then stops it and gives
 * back its volume.
 */
using System.Collections;
using UnityEngine;

public static class AudioSourceExtensions
{
    public static void FadeOut(this AudioSource source, MonoBehaviour owner, float duration)
    {
        owner.StartCoroutine(Fade(source, duration));
    }

    static IEnumerator Fade(AudioSource source, float duration)
    {
        float startVolume = source.volume;
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            source.volume = startVolume * (1f - t / duration);
            yield return null;
        }
        source.Stop();
        source.volume = startVolume;
    }
}
