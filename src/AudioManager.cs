/*
 * Plays the shuffle, place and flip sounds through static methods that any script can call without
 * a reference. Start copies the inspector's sources and mute flag into static fields, so these
 * calls rely on that Start having run. Each play stops its source first, so the clip restarts from
 * the beginning. While muted, both play and stop calls return without touching the sources.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    [SerializeField] private bool muteSounds;
    [SerializeField] private AudioSource shuffleSoundSource;
    [SerializeField] private AudioSource placedSoundSource;
    [SerializeField] private AudioSource flipSoundSource;

    static bool mute;
    static AudioSource shuffleSound;
    static AudioSource placedSound;
    static AudioSource flipSound;
    void Start()
    {
        mute = muteSounds;
        shuffleSound = shuffleSoundSource;
        flipSound = flipSoundSource;
        placedSound = placedSoundSource;
    }

    public static void PlayShuffleSound()
    {
        if (mute) return;
        shuffleSound.Stop();
        shuffleSound.Play();
    }

    public static void PlayPlaceSound()
    {
        if (mute) return;
        placedSound.Stop();
        placedSound.Play();
    }
    public static void PlayFlipSound()
    {
        if (mute) return;
        flipSound.Stop();
        flipSound.Play();
    }

    public static void StopShuffleSound()
    {
        if (mute) return;
        shuffleSound.Stop();
    }
    public static void StopPlaceSound()
    {
        if (mute) return;
        placedSound.Stop();
    }
    public static void StopFlipSound()
    {
        if (mute) return;
        flipSound.Stop();
    }
}
