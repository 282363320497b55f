/*
 * Checks the NormalRun screen, which the constructor opens for each test. Open and Close switch a
 * running state, and AssertRunning reads it from five static model parts, two effect objects, and
 * the LoopAnima and Animation on EffectAniControl. Return must also stop the run and hand over to
 * the DeviceRun window.
 */
using System.Threading.Tasks;
using DltFramework;
using UnityEngine;
using Xunit;
using static TrainingScene;

public class NormalRunTests : SceneTest
{
    /// <summary>
    /// These static parts are hidden while running and shown while stopped, and the objects in
    /// Effects follow the opposite rule.
    /// </summary>
    private static readonly string[] RunningParts = { "wk_js_a1", "wk_jt_a_a1", "wk_jt_b_a1", "wk_qg_b_as_a1", "wk_qg_a_as_a1" };
    private static readonly string[] Effects = { "WFSYSJ_effect_new", "WFSYSJ_effect_center" };

    public NormalRunTests()
    {
        BaseWindow.ShowView(typeof(NormalRun));
    }

    private static void AssertRunning(bool running)
    {
        Assert.All(RunningParts, part => Assert.Equal(!running, Shown(part)));
        Assert.All(Effects, effect => Assert.Equal(running, Shown(effect)));
        // Both the LoopAnima enabled flag and the Animation's isPlaying are checked, so starting
        // must enable the script and play the clip, and stopping must undo both.
        Assert.Equal(running, Get<LoopAnima>("EffectAniControl").enabled);
        Assert.Equal(running, Get<Animation>("EffectAniControl").isPlaying);
    }

    [Fact]
    public void OpeningTheScreenSwapsTheModelAndEveryButtonAnswersGaze()
    {
        // Opening NormalRun shows model A and hides model B, and leaving through Return reverses
        // that swap.
        Assert.True(Shown("TypeOfModelA"));
        Assert.False(Shown("TypeOfModelB"));
        AssertAnswersGaze("NormalRun/Return");
        AssertAnswersGaze("NormalRun/Open");
        AssertAnswersGaze("NormalRun/Close");
    }

    [Fact]
    public async Task OpenAndCloseEachUndoTheOther()
    {
        await Click("NormalRun/Open");
        AssertRunning(true);
        Assert.True(Shown("NormalRun/OpenSure"));
        // After Open, OpenSure is the only Open image left shown, and Close is back on its
        // unselected image.
        Assert.False(Shown("NormalRun/OpenSelect") || Shown("NormalRun/OpenNoSelect") || Shown("NormalRun/CloseSure"));
        Assert.True(Shown("NormalRun/CloseNoSelect"));

        await Click("NormalRun/Close");
        AssertRunning(false);
        Assert.True(Shown("NormalRun/CloseSure") && Shown("NormalRun/OpenNoSelect"));
        Assert.False(Shown("NormalRun/OpenSure") || Shown("NormalRun/CloseNoSelect"));
    }

    [Fact]
    public async Task ReturnWhileRunningEndsTheRunAndOpensDeviceRun()
    {
        await Click("NormalRun/Open");

        await Click("NormalRun/Return");

        Assert.Equal("DeviceRun", ShownWindows());
        AssertRunning(false);
        Assert.True(Shown("TypeOfModelB"));
        Assert.False(Shown("TypeOfModelA"));
        // Once the screen has been left, a click on its Open button must not start the run again.
        await Click("NormalRun/Open");
        AssertRunning(false);
    }

    [Fact]
    public async Task AReleaseWithNeitherFocusNorTouchChangesNothing()
    {
        // Both buttons are released after the gaze has moved away, so neither may start the run
        // nor change the window.
        await Click("NormalRun/Open", lookAwayBeforeRelease: true);
        await Click("NormalRun/Return", lookAwayBeforeRelease: true);

        AssertRunning(false);
        Assert.Equal("NormalRun", ShownWindows());
    }
}
