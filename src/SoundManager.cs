/*
 * Adds a non-looping AudioSource in Start and plays one random clip from borisSounds per
 * PlayRandomClip call. A new call replaces the clip and restarts the source.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    [SerializeField] private AudioClip[] borisSounds;
    public AudioSource movementSource;
    
    private void Start()
    {
        movementSource = gameObject.AddComponent<AudioSource>();
        movementSource.loop = false;
        movementSource.playOnAwake = false;
        movementSource.volume = 0.8f;
    }

    public void PlayRandomClip()
    {
        int random = Random.Range(0, borisSounds.Length);

        movementSource.clip = borisSounds[random];

        movementSource.Play();
    }
}
