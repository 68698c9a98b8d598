/*
 * Plays networked car sounds through one AudioSource. playHorn and playPhrase are Photon RPCs that
 * load a clip by id from SoundData and start it. stopHorn only sets a flag, and Update then fades
 * the volume out and stops playback.
 */
using UnityEngine;

public class HornsAndPhrases : Photon.MonoBehaviour
{
    public AudioSource audioSource;
    private bool isOff;
    private float timerOff;

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // While fading, volume drops by one unit per second, so a horn at volume 1 falls silent
        // about one second after stopHorn.
        if (isOff)
        {
            if (audioSource.volume > 0)
                audioSource.volume -= Time.deltaTime;
            else
            {
                audioSource.Stop();
                isOff = false;
            }
        }
    }

    [PunRPC]
    public void playHorn(string id)
    {
        isOff = false;
        audioSource.volume = 1f;
        audioSource.loop = true;
        audioSource.clip = SoundData.instance.getClip(id, SoundData.SoundType.Horns);
        // Horns loop and stay audible out to 500 units, while phrases play once and fade out by
        // 50.
        audioSource.minDistance = 10;
        audioSource.maxDistance = 500;
        audioSource.Play();
    }

    [PunRPC]
    public void stopHorn(string id)
    {
        isOff = true;
    }

    [PunRPC]
    public void playPhrase(string id)
    {
        // Clears a horn's fade, as playHorn does.
        isOff = false;
        audioSource.volume = 1f;
        audioSource.minDistance = 2;
        audioSource.maxDistance = 50;
        audioSource.loop = false;
        audioSource.clip = SoundData.instance.getClip(id, SoundData.SoundType.Phrases);
        audioSource.Play();
    }
}
