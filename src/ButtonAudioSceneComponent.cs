/*
 * Plays the press or the release clip once through the assigned audio source, each on its own
 * listener call.
 */
using VallezaFramework;
using UnityEngine;

public class ButtonAudioSceneComponent : SceneComponent
{
    public AudioSource audioSource;
    public AudioClip pressClip;
    public AudioClip unpressClip;

    [AddListenerEvent]
    private void PlayButtonPressAudio()
    {
        audioSource.PlayOneShot(pressClip);
    }

    [AddListenerEvent]
    private void PlayButtonUnpressAudio()
    {
        audioSource.PlayOneShot(unpressClip);
    }
}
