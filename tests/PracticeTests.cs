/*
 * Checks the practice assembly run, which the tests drive directly through the listener registered
 * on ListenerFrameComponent instead of through a window. The constructor links the practice
 * component to the split component. StartRun then fills the entries, resets to idle, initialises
 * the assembly and unlocks entry 0, in that order. Tests play gaze and releases and then read
 * which parts are unlocked, which targets, outlines and tooltips show, and where each part stands.
 */
using System.IO;
using System.Linq;
using DltFramework;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Xunit;
using static TrainingScene;

public class PracticeTests : SceneTest
{
    private readonly PracticeModeDeviceAssemblySceneComponent practice;
    private readonly PracticeModeDeviceAssemblySceneComponentListener listener;

    public PracticeTests()
    {
        listener = ListenerFrameComponent.Instance.practiceModeDeviceAssemblySceneComponent;
        practice = root.GetComponent<PracticeModeDeviceAssemblySceneComponent>();
        practice.GetDeviceSplitDeviceEntity(root.GetComponent<DeviceSplitSceneComponent>());
    }

    /// <summary>
    /// The entries are filled before DeviceAssemblyInit and SetDeviceAssembly(0), so those calls
    /// see names and targets. Index 0 is Base, the only part unlocked afterwards.
    /// </summary>
    private void StartRun()
    {
        practice.SetDataByEntityName();
        listener.PraModeIdle();
        listener.DeviceAssemblyInit();
        listener.SetDeviceAssembly(0);
    }

    [Fact]
    public void SetupBuildsTheListInReverseOfTheSplitAndFillsItFromTheScene()
    {
        // The practice list's names equal Parts in order, so Parts[i] and scatter index i name the
        // same part throughout these tests.
        Assert.Equal(Parts, practice.deviceEntityNameList.Select(entry => entry.deviceEntityName));
        Assert.Equal(new Vector3(0, 0.4f, 0), practice.deviceEntityNameList[2].targetPosition);
        Assert.Equal(practice.scatterPositionList[2], practice.deviceEntityNameList[2].scatterPosition);

        // Blanking the first name and moving Base_Target before a second setup shows that an empty
        // name is filled again and that target poses are read afresh from the scene.
        practice.deviceEntityNameList[0].deviceEntityName = "";
        Get("Base_Target").transform.localPosition = new Vector3(0, -0.1f, 0);
        practice.SetDataByEntityName();
        var entry = practice.deviceEntityNameList[0];
        Assert.Equal("Base", entry.deviceEntityName);
        Assert.Equal("BaseToolTip", entry.deviceToolTipEntityName);
        Assert.Equal(new[] { "Base_Outline" }, entry.highEntityNameList);
        Assert.Equal(new Vector3(0, -0.1f, 0), entry.targetPosition);
        Assert.Equal(practice.scatterRotationList[0], entry.scatterRotation);

        // The scatter lists copy the parts' current poses. Moving Shaft and resampling puts (2, 0,
        // 0) and a 45 degree yaw at index 1, while index 3 follows wherever Cover stands.
        Get("Shaft").transform.localPosition = new Vector3(2, 0, 0);
        Get("Shaft").transform.localEulerAngles = new Vector3(0, 45, 0);
        practice.SetScatterPosition();
        practice.SetScatterRotation();
        Assert.Equal(new Vector3(2, 0, 0), practice.scatterPositionList[1]);
        Assert.Equal(new Vector3(0, 45, 0), practice.scatterRotationList[1]);
        Assert.Equal(Get("Cover").transform.localPosition, practice.scatterPositionList[3]);
    }

    [Fact]
    public void TheRunUnlocksOnePartAtATimeShowsItsTooltipOnGazeAndSnapsIt()
    {
        StartRun();

        Assert.True(Shown("TypeOfModelBTarget"));
        Assert.Equal(new[] { "Base" }, Parts.Where(Unlocked));
        Assert.True(Shown("Base_Target") && Get<MeshOutline>("Base_Outline").enabled);
        // Only the unlocked part gets a target and an outline. Shaft stays at its scatter pose
        // with no tooltip shown.
        Assert.False(Shown("Shaft_Target") || Get<MeshOutline>("Shaft_Outline").enabled || Shown("ShaftToolTip"));
        Assert.Equal(practice.scatterPositionList[1], Get("Shaft").transform.localPosition);
        Assert.Equal(practice.scatterRotationList[1], Get("Shaft").transform.localEulerAngles);

        Gaze("Base", true);
        Assert.True(Shown("BaseToolTip"));
        Gaze("Base", false);
        Assert.False(Shown("BaseToolTip"));

        Get("Base").transform.localScale = new Vector3(2, 2, 2);
        // A near release snaps Base, resets its doubled scale, and moves the unlock to Shaft at
        // index 1, whose target is now shown.
        Release("Base", OffTarget("Base", 0.05f));
        Assert.Equal(OffTarget("Base", 0), Get("Base").transform.localPosition);
        Assert.Equal(Vector3.one, Get("Base").transform.localScale);
        Assert.Equal(new[] { "Shaft" }, Parts.Where(Unlocked));
        Assert.False(Shown("Base_Target") || Get<MeshOutline>("Base_Outline").enabled);
        Assert.True(Shown("Shaft_Target"));

        // After EndSetDeviceAssembly and PraModeExit, both targets hide and a near release of
        // Shaft no longer snaps it.
        listener.EndSetDeviceAssembly();
        listener.PraModeExit();
        Assert.False(Shown("TypeOfModelBTarget") || Shown("Shaft_Target"));
        Release("Shaft", OffTarget("Shaft", 0.05f));
        Assert.Equal(OffTarget("Shaft", 0.05f), Get("Shaft").transform.localPosition);
    }

    [Fact]
    public void AFarReleaseChangesNothing()
    {
        StartRun();

        Release("Base", OffTarget("Base", 0.2f));

        Assert.Equal(OffTarget("Base", 0.2f), Get("Base").transform.localPosition);
        Assert.Equal(new[] { "Base" }, Parts.Where(Unlocked));
        Assert.True(Shown("Base_Target"));
    }

    [Fact]
    public void TheLastPartEndsTheSequenceWithNothingUnlockedAndAnIndexOutOfRangeIsLogged()
    {
        StartRun();
        // Console.Error is swapped for a StringWriter so that the error text written when the
        // index runs past the last part can be read. The finally block restores the stream so
        // later tests write to the real one.
        StringWriter errors = new StringWriter();
        TextWriter console = System.Console.Error;
        System.Console.SetError(errors);
        try
        {
            foreach (string part in Parts)
            {
                Release(part, OffTarget(part, 0.05f));
            }

            Assert.DoesNotContain(Parts, Unlocked);
            Assert.Contains("组装设备序列越界", errors.ToString());
            // A negative index also leaves every part locked.
            listener.SetDeviceAssembly(-1);
            Assert.DoesNotContain(Parts, Unlocked);
        }
        finally
        {
            System.Console.SetError(console);
        }
    }
}
