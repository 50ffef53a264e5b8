/*
 * Keeps one audio player alive across scene loads, with one source for music and one for effects.
 * Effects play a chosen clip, music plays the menu clip or cycles through a track list, and both
 * volumes step through four levels saved in PlayerPrefs.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance = null;

    public AudioSource music;
    public AudioSource sfx;

    public AudioClip click, honk, explosion, special;
    public AudioClip menuMusic;
    public AudioClip[] tracks;
    public AudioClip[] itemNames; // by item index

    private int currentTrack;
    private int sfxLevel, musicLevel;
    private float[] volumes = { 1f, 2f / 3f, 1f / 3f, 0f };

    public void Awake()
    {
        // Any later copy destroys its own object and returns before touching the volumes.
        if (Instance == null) { Instance = this; }
        else if (Instance != this) { Destroy(gameObject); return; }
        DontDestroyOnLoad(gameObject);

        // A missing key reads as 0, which is full volume. The modulo folds any other stored number
        // into the four levels, so 5 gives level 1, two thirds.
        sfxLevel = PlayerPrefs.GetInt("SFXVolume") % volumes.Length;
        musicLevel = PlayerPrefs.GetInt("MusicVolume") % volumes.Length;
        ApplyVolumes();
    }

    void ApplyVolumes()
    {
        sfx.volume = volumes[sfxLevel];
        music.volume = volumes[musicLevel];
    }

    void Sfx(AudioClip clip)
    {
        if (clip == null) { return; }
        // One shared source means a new effect cuts off any effect still playing.
        sfx.clip = clip;
        sfx.Play();
    }

    public void MenuClick() { Sfx(click); }
    public void Honk() { Sfx(honk); }
    public void sfxExplosion() { Sfx(explosion); }
    public void SpecialNearby() { Sfx(special); }

    public void AnnounceItemName(int index)
    {
        if (itemNames != null && index >= 0 && index < itemNames.Length) { Sfx(itemNames[index]); }
    }

    public void PlayMusic()
    {
        if (tracks == null || tracks.Length == 0) { return; }
        // The modulo keeps the index valid even if the track list is shorter than currentTrack.
        AudioClip track = tracks[currentTrack % tracks.Length];
        // A repeat call while this track already plays leaves it running instead of restarting it.
        if (music.clip == track && music.isPlaying) { return; }
        music.clip = track;
        music.Play();
    }

    public void PlayMenuMusic()
    {
        music.clip = menuMusic;
        music.Play();
    }

    public void StopMusic() { music.Stop(); }

    public void NextTrack()
    {
        ChangeTrack();
        PlayMusic();
    }

    // next track for the next game
    public void ChangeTrack()
    {
        currentTrack++;
        if (tracks == null || currentTrack >= tracks.Length) { currentTrack = 0; }
    }

    public void PitchAll(float p)
    {
        music.pitch = p;
        sfx.pitch = p;
    }

    public void PauseAudio() { music.Pause(); sfx.Pause(); }
    public void UnPauseAudio() { music.UnPause(); sfx.UnPause(); }

    // each step lowers the volume one level (full, 2/3, 1/3, off), then back to full
    public void SFXVolume(int step)
    {
        // From off (level 3), a step of 1 gives (3+1)%4 = 0, full volume, which is saved at once.
        sfxLevel = (sfxLevel + step) % volumes.Length;
        PlayerPrefs.SetInt("SFXVolume", sfxLevel);
        ApplyVolumes();
    }

    public void MusicVolume(int step)
    {
        musicLevel = (musicLevel + step) % volumes.Length;
        PlayerPrefs.SetInt("MusicVolume", musicLevel);
        ApplyVolumes();
    }
}
