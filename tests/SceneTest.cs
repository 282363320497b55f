using DltFramework;
using Xunit;

// The scene is one static world, as in Unity: tests run one at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds and starts a fresh scene for each test, as the example does.
/// </summary>
public abstract class SceneTest
{
    protected readonly GameRoot root = TrainingScene.Build();

    protected SceneTest()
    {
        root.Start();
    }

    /// <summary>Gaze on a window button shows its selected image, gaze off its unselected one.</summary>
    protected static void AssertAnswersGaze(string button)
    {
        TrainingScene.Gaze(button, true);
        Assert.True(TrainingScene.Shown(button + "Select"));
        Assert.False(TrainingScene.Shown(button + "NoSelect"));
        TrainingScene.Gaze(button, false);
        Assert.False(TrainingScene.Shown(button + "Select"));
        Assert.True(TrainingScene.Shown(button + "NoSelect"));
    }
}
