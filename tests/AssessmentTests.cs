/*
 * Checks the assessment round of the assembly exercise on a freshly built scene. The constructor
 * fills the entry list of the assessment component on the root from the scene. Each test then
 * opens the AssessmentModeDeviceAssembly window and plays releases, gaze and touches through the
 * TrainingScene helpers. It reads the outcome from transforms, active flags, outline states and
 * the score dictionary. Scores are read through the listener frame while entries and the sequence
 * index are read from the root component, so the release tests expect both to describe the same
 * round.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DltFramework;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Xunit;
using static TrainingScene;

public class AssessmentTests : SceneTest
{
    private readonly AssessmentModeDeviceAssemblySceneComponent assessment;

    /// <summary>
    /// SetDataByEntityName runs before any test opens the window, so every entry already carries
    /// its name, target and scatter values when the first assertion reads them.
    /// </summary>
    public AssessmentTests()
    {
        assessment = root.GetComponent<AssessmentModeDeviceAssemblySceneComponent>();
        assessment.SetDataByEntityName();
    }

    /// <summary>
    /// The scores come from the component registered on ListenerFrameComponent.Instance, not from
    /// the root. Keys are positions in the assembly sequence, so tests sort by key before comparing
    /// values.
    /// </summary>
    private static Dictionary<int, float> Scores() => ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.GetAssemblyScore();

    [Fact]
    public void SetupFillsAnEmptyNameInReverseAndEveryEntryFromTheScene()
    {
        // Index 3 is the last of the four entries. Its target name and pose are checked against
        // Cover_Target, and its scatter pose against the same index of the practice component's
        // lists, so both modes share one scatter layout.
        var entry = assessment.deviceEntityNameList[3];

        Assert.Equal("Cover", entry.deviceEntityName);
        Assert.Equal("CoverToolTip", entry.deviceToolTipEntityName);
        Assert.Equal(new[] { "Cover_Outline" }, entry.highEntityNameList);
        Assert.Equal("Cover_Target", entry.targetEntity);
        Assert.Equal(new Vector3(0, 0.6f, 0), entry.targetPosition);
        Assert.Equal(new Vector3(0, 270, 0), entry.targetRotation);
        var practice = root.GetComponent<PracticeModeDeviceAssemblySceneComponent>();
        Assert.Equal(practice.scatterPositionList[3], entry.scatterPosition);
        Assert.Equal(practice.scatterRotationList[3], entry.scatterRotation);
    }

    [Fact]
    public void OpenUnlocksAndScattersEveryPartWithEveryScoreZero()
    {
        // The Base outline is switched on first, so the check below proves that opening the window
        // turns outlines off rather than finding them off already.
        Get<MeshOutline>("Base_Outline").enabled = true;

        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));

        Assert.True(Shown("TypeOfModelBTarget"));
        foreach (var entry in assessment.deviceEntityNameList)
        {
            Assert.True(Unlocked(entry.deviceEntityName));
            Assert.True(Shown(entry.targetEntity));
            Assert.False(Get<MeshOutline>(entry.deviceEntityName + "_Outline").enabled);
            Assert.Equal(entry.scatterPosition, Get(entry.deviceEntityName).transform.localPosition);
            Assert.Equal(entry.scatterRotation, Get(entry.deviceEntityName).transform.localEulerAngles);
        }

        // There is one zero score per part, sorted by key so that the dictionary's own order does
        // not matter.
        Assert.Equal(new float[] { 0, 0, 0, 0 }, Scores().OrderBy(score => score.Key).Select(score => score.Value));
    }

    [Fact]
    public void AReleaseNearItsTargetSnapsLocksAndScoresThePartsShare()
    {
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));
        // The scale is doubled before the release so that the later check against Vector3.one
        // shows that a snap also resets scale.
        Get("Base").transform.localScale = new Vector3(2, 2, 2);

        // A release 0.05 from the target counts as near, while AFarReleaseChangesNothing shows
        // that 0.2 does not snap, so the snap distance lies between those two values.
        Release("Base", OffTarget("Base", 0.05f));

        Transform part = Get("Base").transform;
        // The part must end at the distance-0 position, and its rotation must be Base_Target's,
        // whatever pose it was released in.
        Assert.Equal(OffTarget("Base", 0), part.localPosition);
        Assert.Equal(Get("Base_Target").transform.localEulerAngles, part.localEulerAngles);
        Assert.Equal(Vector3.one, part.localScale);
        Assert.False(Unlocked("Base"));
        Assert.False(Shown("Base_Target"));
        // Key 0 is Base, the first part in the sequence, which earns 25 after one near release.
        Assert.Equal(25, Scores()[0]);
    }

    [Fact]
    public void TheFirstPartOutOfOrderAndEveryPartAfterItScoreZero()
    {
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));

        // In the practice list Shaft is second and Impeller third, so this order puts Impeller
        // where Shaft belongs. The expected scores show that only Base keeps its 25 and that every
        // part released after the mistake stays at 0.
        foreach (string part in new[] { "Base", "Impeller", "Shaft", "Cover" })
        {
            Release(part, OffTarget(part, 0.05f));
        }

        Assert.Equal(new float[] { 25, 0, 0, 0 }, Scores().OrderBy(score => score.Key).Select(score => score.Value));
    }

    [Fact]
    public void AFarReleaseChangesNothing()
    {
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));

        // A far release leaves the part where it was dropped, still unlocked and with its target
        // still shown.
        Release("Base", OffTarget("Base", 0.2f));

        Assert.Equal(OffTarget("Base", 0.2f), Get("Base").transform.localPosition);
        Assert.True(Unlocked("Base"));
        Assert.True(Shown("Base_Target"));
        Assert.Equal(0, Scores()[0]);
        // A near release after the miss still earns the full 25, so a far release costs nothing.
        Release("Base", OffTarget("Base", 0.05f));
        Assert.Equal(25, Scores()[0]);
    }

    [Fact]
    public async Task ButtonsAnswerGazeAndOpenTheirWindowOnRelease()
    {
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));

        AssertAnswersGaze("AssessmentModeDeviceAssembly/Return");
        AssertAnswersGaze("AssessmentModeDeviceAssembly/ShowScore");

        // Pressing by finger is checked separately from Click. Both button sounds playing shows
        // that press and release each ran. The score window then opens while the round's own two
        // buttons hide.
        await Touch("AssessmentModeDeviceAssembly/ShowScore");
        Assert.True(Get<AudioSource>("ButtonPressAudio").isPlaying);
        Assert.True(Get<AudioSource>("ButtonUnpressAudio").isPlaying);
        Assert.True(Shown("SubmitScore"));
        Assert.False(Shown("AssessmentModeDeviceAssembly/Return"));
        Assert.False(Shown("AssessmentModeDeviceAssembly/ShowScore"));

        // ShowScore has just hidden Return, so the view's own method shows the buttons again
        // before Return can be clicked.
        ListenerFrameComponent.Instance.assessmentModeDeviceAssembly.ShowReturnAndSubmitScore();
        await Click("AssessmentModeDeviceAssembly/Return");
        Assert.True(Shown("ExitAssessmentMode"));
    }

    [Fact]
    public async Task AReleaseWithNeitherFocusNorTouchOpensNothing()
    {
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));

        // With lookAwayBeforeRelease, neither focus nor touch holds when the button is released,
        // so the unpress sound must stay silent and no other window may open.
        await Click("AssessmentModeDeviceAssembly/Return", lookAwayBeforeRelease: true);
        await Click("AssessmentModeDeviceAssembly/ShowScore", lookAwayBeforeRelease: true);

        Assert.False(Get<AudioSource>("ButtonUnpressAudio").isPlaying);
        Assert.Equal("AssessmentModeDeviceAssembly", ShownWindows());
        Assert.True(Shown("AssessmentModeDeviceAssembly/Return"));
    }

    [Fact]
    public async Task CloseResetsTheDeviceAndButtonsAndRemovesTheButtonListeners()
    {
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));
        // A placed part and a clicked Return give HideView a moved part, a locked part and changed
        // buttons to undo.
        Release("Base", OffTarget("Base", 0.05f));
        await Click("AssessmentModeDeviceAssembly/Return");

        BaseWindow.HideView(typeof(AssessmentModeDeviceAssembly));

        Assert.False(Shown("AssessmentModeDeviceAssembly"));
        Assert.False(Shown("TypeOfModelBTarget"));
        // Default poses come from the split component's list, so closing returns every part to
        // that pose and not to its scatter pose.
        foreach (var entry in root.GetComponent<DeviceSplitSceneComponent>().deviceEntityNameList)
        {
            Assert.False(Shown(entry.deviceEntityName + "_Target"));
            Assert.Equal(entry.defaultPosition, Get(entry.deviceEntityName).transform.localPosition);
            Assert.Equal(entry.defaultRotation, Get(entry.deviceEntityName).transform.localEulerAngles);
        }

        foreach (string key in new[] { "Return", "ReturnNoSelect", "ShowScore", "ShowScoreNoSelect" })
        {
            Assert.True(Shown("AssessmentModeDeviceAssembly/" + key));
        }

        // After the close, gaze on ShowScore no longer shows its selected image, which shows that
        // the button listeners were removed.
        Gaze("AssessmentModeDeviceAssembly/ShowScore", true);
        Assert.False(Shown("AssessmentModeDeviceAssembly/ShowScoreSelect"));
    }

    [Fact]
    public void AReopenedRoundScoresEachReleaseOnce()
    {
        // The window is opened, closed and opened again, so listeners added on each open must not
        // pile up. One release must then score 25 just once and leave the index at 1.
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));
        BaseWindow.HideView(typeof(AssessmentModeDeviceAssembly));
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));

        Release("Base", OffTarget("Base", 0.05f));

        Assert.Equal(25, Scores()[0]);
        Assert.Equal(1, assessment.currentDeviceAssemblyIndex);
    }
}
