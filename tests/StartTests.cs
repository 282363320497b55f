/*
 * Checks that starting the scene leaves every window hidden and that a listener call reaches the
 * registered button audio component.
 */
using DltFramework;
using UnityEngine;
using Xunit;
using static TrainingScene;

public class StartTests : SceneTest
{
    [Fact]
    public void StartLeavesEveryWindowHiddenAndListenersReachTheRegisteredComponents()
    {
        Assert.All(Windows, window => Assert.False(Shown(window)));

        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();

        Assert.True(Get<AudioSource>("ButtonPressAudio").isPlaying);
        Assert.False(Get<AudioSource>("ButtonUnpressAudio").isPlaying);
    }
}
