using UnityEngine;

/// <summary>
/// Plays the game's sounds by their index in soundList; survives scene loads.
/// </summary>
public class SoundManager : MonoBehaviour
{
    public static SoundManager Instance;
    public AudioClip[] soundList;
    public AudioSource audioSource;

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// Plays clip index on the given source, or on this one's own.
    /// </summary>
    public void PlaySound(int index, AudioSource source = null)
    {
        if (source == null)
        {
            source = audioSource;
        }
        source.PlayOneShot(soundList[index]);
    }
}
