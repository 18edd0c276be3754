/*
 * Pairs an audio mixer snapshot with a fade time for switching to it.
 */
using UnityEngine.Audio;

public struct ReflectionSnapshot
{
    public AudioMixerSnapshot mixerSnapshot;
    public float fadeTime;
}
