/*
 * Keeps the first AudioManager alive across scene loads and destroys later copies; PlayShortClip
 * loads a clip from the Audio folder and plays it once.
 */
using UnityEngine;

public class AudioManager : MonoBehaviour {
    public static AudioManager instance;

    AudioSource audioSource;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            audioSource = GetComponent<AudioSource>();
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

    //播放一次短音效
    public void PlayShortClip(string clipName)
    {
        audioSource.PlayOneShot(Resources.Load<AudioClip>("Audio/" + clipName));
    }
}
