/*
 * Checks the dialog that skips structure learning. The constructor fills the assessment entries,
 * opens StructuralCognition, hides its Return and Skip objects by hand and opens
 * SkipStructuralCognition on top. Sure must end structure learning and start the assessment round,
 * and Cancel must close the dialog and show Return and Skip again. A release without focus must do
 * neither.
 */
using System.Threading.Tasks;
using DltFramework;
using Xunit;
using static TrainingScene;

public class SkipStructuralCognitionTests : SceneTest
{
    public SkipStructuralCognitionTests()
    {
        // The entries are filled here because the Sure tests read unlocked parts, positions and
        // scores from them.
        root.GetComponent<AssessmentModeDeviceAssemblySceneComponent>().SetDataByEntityName();
        BaseWindow.ShowView(typeof(StructuralCognition));
        // The view's Skip handler hides its Return and Skip buttons and opens the dialog.
        Get("StructuralCognition/Return").SetActive(false);
        Get("StructuralCognition/Skip").SetActive(false);
        BaseWindow.ShowView(typeof(SkipStructuralCognition));
    }

    [Fact]
    public async Task SureStopsStructureLearningAndStartsTheAssessmentRound()
    {
        await Click("SkipStructuralCognition/Sure");

        // Sure leaves only the assessment window open, hides each part's tooltip, unlocks all
        // parts and puts Base at the practice scatter pose for index 0.
        Assert.Equal("AssessmentModeDeviceAssembly", ShownWindows());
        Assert.DoesNotContain(Parts, part => Shown(part + "ToolTip"));
        var practice = root.GetComponent<PracticeModeDeviceAssemblySceneComponent>();
        Assert.All(Parts, part => Assert.True(Unlocked(part)));
        Assert.Equal(practice.scatterPositionList[0], Get("Base").transform.localPosition);
    }

    [Fact]
    public async Task AFingerOnSureStartsTheRoundOnce()
    {
        // A finger press stands in for Click. One near release scoring 25, not more, shows the
        // round was started only once.
        await Touch("SkipStructuralCognition/Sure");

        Release("Base", OffTarget("Base", 0.05f));
        Assert.Equal(25, ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.GetAssemblyScore()[0]);
    }

    [Fact]
    public async Task CancelClosesTheDialogAndBringsBackReturnAndSkip()
    {
        await Click("SkipStructuralCognition/Cancel");

        Assert.Equal("StructuralCognition", ShownWindows());
        foreach (string key in new[] { "Return", "ReturnNoSelect", "Skip", "SkipNoSelect" })
        {
            Assert.True(Shown("StructuralCognition/" + key));
        }

        // Cancel leaves structure learning running, so Base's tooltip is still shown.
        Assert.True(Shown("BaseToolTip"));
    }

    [Fact]
    public async Task ButtonsAnswerGazeIgnoreAReleaseWithoutFocusAndGoQuietWhenHidden()
    {
        foreach (string button in new[] { "Sure", "Cancel" })
        {
            AssertAnswersGaze("SkipStructuralCognition/" + button);
            // Each button is released after the gaze has moved away, and both windows staying open
            // shows that neither button acted.
            await Click("SkipStructuralCognition/" + button, lookAwayBeforeRelease: true);
        }

        Assert.Equal("StructuralCognition, SkipStructuralCognition", ShownWindows());
        // Once the dialog is hidden, its Sure button no longer answers gaze.
        BaseWindow.HideView(typeof(SkipStructuralCognition));
        Gaze("SkipStructuralCognition/Sure", true);
        Assert.False(Shown("SkipStructuralCognition/SureSelect"));
    }
}
