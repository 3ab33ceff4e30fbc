/*
 * Plays the AudioSource on the same GameObject, fetched once in Start, whenever PlaySound is
 * called.
 */
using UnityEngine;

public class ButtonLine : MonoBehaviour
{
    private AudioSource audioSource;

    // Use this for initialization
    void Start()
    {
        this.audioSource = base.GetComponent<AudioSource>();
    }

    public void PlaySound()
    {
        this.audioSource.Play();
    }
}
