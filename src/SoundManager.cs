using System;
using UnityEngine;

/// <summary>
/// Plays the game's sounds by name, and pauses or resumes them all.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance { get; private set; }

    [SerializeField]
    private AudioClip[] sounds;

    private AudioSource source;

    private void Awake()
    {
        Instance = this;
        source = GetComponent<AudioSource>();
    }

    public void Play(string soundName)
    {
        source.PlayOneShot(Array.Find(sounds, sound => sound.name == soundName));
    }

    public void PauseAllSounds()
    {
        AudioListener.pause = true;
    }

    public void ResumeAllSounds()
    {
        AudioListener.pause = false;
    }
}
