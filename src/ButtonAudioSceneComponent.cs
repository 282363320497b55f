using DltFramework;
using UnityEngine;

/// <summary>
/// Plays the button press and unpress sounds through their AudioSource entities.
/// </summary>
public class ButtonAudioSceneComponent : SceneComponent
{
    public override void StartComponent()
    {
    }

    [AddListenerEvent]
    private void PlayButtonPressAudio()
    {
        GetEntity<AudioSource>("ButtonPressAudio").Play();
    }

    [AddListenerEvent]
    private void PlayButtonUnpressAudio()
    {
        GetEntity<AudioSource>("ButtonUnpressAudio").Play();
    }

    public override void EndComponent()
    {
    }
}
