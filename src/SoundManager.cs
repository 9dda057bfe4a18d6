using UnityEngine;

public class SoundManager : MonoBehaviour {

    public static SoundManager Instance;

    public AudioSource audioSource;
    public AudioClip button;
    public AudioClip notEnoughRuby;

    private const string KEY_SOUND = "sound_on";
    private bool isSoundOn = true;

    void Awake() {
        if (Instance == null) {
            Instance = this;
        }
        isSoundOn = PlayerPrefs.GetInt(KEY_SOUND, 1) == 1;
    }

    public void PlaySound(AudioClip clip) {
        if (isSoundOn) {
            audioSource.PlayOneShot(clip);
        }
    }

    /// <summary>
    /// Switches sound on or off and keeps the choice for the next run.
    /// </summary>
    public void ToggleSound() {
        isSoundOn = !isSoundOn;
        PlayerPrefs.SetInt(KEY_SOUND, isSoundOn ? 1 : 0);
    }
}
