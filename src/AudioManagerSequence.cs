/*
 * Plays sound effects and music by index from two serialized clip lists, each on its own
 * AudioSource, and keeps a sound on/off setting that persists in PlayerPrefs. Awake publishes the
 * instance through the static audManager. Start hides the sound button in the scene named "Test"
 * and then applies the saved setting. SoundOnOff flips the saved value, and UpdateSoundButton
 * turns it into the `off` flag, the listener-wide pause and the button sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AudioManagerSequence : MonoBehaviour
{
    [SerializeField] private List<AudioClip> audioClips = new List<AudioClip>();
    [SerializeField] private List<AudioClip> musicClips = new List<AudioClip>();
    public Sprite[] soundBtnState;
    public Image btnSound;

    private bool off = false;
    public static AudioManagerSequence audManager { get; private set; }

    [SerializeField] private AudioSource aud;
    [SerializeField] private AudioSource audMusic;
    private void Awake()
    {
        // Every Awake overwrites audManager, so the last instance to wake is the one other code
        // reaches.
        audManager = this;
    }
    private void Start()
    {
        if (SceneManager.GetActiveScene().name == "Test")
        {
            btnSound.gameObject?.SetActive(false);
        }

        // On first run the key is missing, so UpdateSoundButton writes 0 and the game starts with
        // sound on.
        UpdateSoundButton();
    }

    public void ReproduceSound(int indexSound)
    {
        // Valid indices run from 0 to Count - 1, so an empty list makes every call log an error
        // and return.
        if (indexSound < 0 || indexSound >= audioClips.Count)
        {
            Debug.LogError("Invalid index");
            return;
        }
        aud.clip = audioClips[indexSound];
        aud.Play();
    }

    public void SoundOnOff()
    {
        // The saved "sound_state" is 0 for sound on and 1 for paused. `off` follows it and only
        // gates PlayMusic.
        int toggle = PlayerPrefs.GetInt("sound_state");
        // A stored 0 becomes 1, and any other stored value becomes 0.
        toggle = toggle == 0 ? 1 : 0;
        PlayerPrefs.SetInt("sound_state", toggle);
        UpdateSoundButton();
    }
    private void UpdateSoundButton()
    {
        int toggle = 0;

        if (!PlayerPrefs.HasKey("sound_state"))
        {
            PlayerPrefs.SetInt("sound_state", 0);
        }

        toggle = PlayerPrefs.GetInt("sound_state");
        off = toggle == 1;
        // AudioListener.pause silences every source that does not ignore listener pause, including
        // the music started by PlayCustomMusic.
        AudioListener.pause = toggle == 1;

        if (btnSound)
        {
            // Index 0 is the sprite for sound on and index 1 for paused, so soundBtnState needs at
            // least two entries.
            btnSound.sprite = soundBtnState[toggle];
        }
    }

    public void StopAll()
    {
        aud.Stop();
        audMusic.Stop();
        btnSound.gameObject?.SetActive(false);
    }

    public void PlayMusic(int indexMusic)
    {
        if (indexMusic < 0 || indexMusic >= musicClips.Count)
        {
            Debug.LogError("Invalid index");
            return;
        }

        audMusic.clip = musicClips[indexMusic];
        // While sound is off, the clip is still assigned but not started.
        if (!off)
        {
            audMusic.Play();
        }

        // PlayMusic shows the sound button again after StopAll has hidden it.
        btnSound.gameObject?.SetActive(true);
    }

    public void PlayCustomMusic(AudioClip musicClip)
    {
        audMusic.Stop();
        audMusic.clip = musicClip;
        audMusic.Play();
    }
}
