/*
 * Runs four scenarios in turn, each on a scene rebuilt by TrainingScene.Build and started by
 * calling GameRoot.Start directly, since no player loop calls it here. Start replaces
 * ListenerFrameComponent.Instance, so each scenario's listener calls reach that scenario's
 * components. Input goes through TrainingScene's gaze, release, click and touch helpers. State is
 * printed after each step by Step, PrintParts and PrintRun. Main awaits each async scenario before
 * starting the next, because the next Build destroys every GameObject that handlers still running
 * could touch.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using DltFramework;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays each job on a fresh scene as a trainee would, printing what the scene then shows.
/// </summary>
public static class Program
{
    public static async Task Main()
    {
        await AssessmentRound();
        PracticeRun();
        await NormalRunScreen();
        await SkipStructureLearning();
    }

    private static async Task AssessmentRound()
    {
        Console.WriteLine("== Assessment round");
        // Build adds GameRoot last, after every component and window exists, so Start registers
        // all of them. ShowView only works after Start, because it looks the window up in the
        // registry that Start fills.
        GameRoot root = TrainingScene.Build();
        root.Start();
        AssessmentModeDeviceAssemblySceneComponent assessment = root.GetComponent<AssessmentModeDeviceAssemblySceneComponent>();
        assessment.SetDataByEntityName();
        foreach (var entry in assessment.deviceEntityNameList)
        {
            Console.WriteLine($"  entry {entry.deviceEntityName}: tooltip {entry.deviceToolTipEntityName}, outlines {string.Join(",", entry.highEntityNameList)}, target {entry.targetEntity} {entry.targetPosition}, scatter {entry.scatterPosition} {entry.scatterRotation}");
        }

        // TypeOfModelBTarget is created hidden, so the printout shows whether opening the window
        // changed it.
        BaseWindow.ShowView(typeof(AssessmentModeDeviceAssembly));
        Step("Open the window", "TypeOfModelBTarget");
        PrintParts();
        // OffTarget moves only along x, and each target sits at its part's starting pose (0, 0.2 *
        // i, 0); Base is index 0, so it lands at (0.3, 0, 0).
        TrainingScene.Release("Base", TrainingScene.OffTarget("Base", 0.3f));
        Step("Base released too far from its target");
        PrintParts();
        // Base and Shaft in order, then Cover out of order; Impeller stays where it was scattered.
        foreach (string part in new[] { "Base", "Shaft", "Cover" })
        {
            // For Shaft, index 1, the target is (0, 0.2, 0) and the release point is (0.05, 0.2,
            // 0).
            TrainingScene.Release(part, TrainingScene.OffTarget(part, 0.05f));
            Step(part + " released near its target");
        }

        PrintParts();
        // The call goes through reflection to the registered component, and its result is cast to
        // Dictionary<int, float>; each pair prints as key=value.
        var scores = ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.GetAssemblyScore();
        Console.WriteLine("  scores: " + string.Join(", ", scores.Select(score => $"{score.Key}={score.Value}")));
        // Touch fires the pressable button's events and also presses the Interactable, then
        // completes only when every async void handler it started has finished.
        await TrainingScene.Touch("AssessmentModeDeviceAssembly/ShowScore");
        Step("Submit Score touched", "AssessmentModeDeviceAssembly/Return", "AssessmentModeDeviceAssembly/ShowScore");
        // HideView calls OnViewHide, which by default deactivates the window unless the window
        // overrides it.
        BaseWindow.HideView(typeof(AssessmentModeDeviceAssembly));
        Step("Window closed", "TypeOfModelBTarget", "AssessmentModeDeviceAssembly/Return", "AssessmentModeDeviceAssembly/ShowScore");
        PrintParts();
    }

    private static void PracticeRun()
    {
        Console.WriteLine("== Practice assembly");
        GameRoot root = TrainingScene.Build();
        root.Start();
        PracticeModeDeviceAssemblySceneComponent practice = root.GetComponent<PracticeModeDeviceAssemblySceneComponent>();
        // The split component is taken from the same root because Build adds both components to
        // the one GameRoot object.
        practice.GetDeviceSplitDeviceEntity(root.GetComponent<DeviceSplitSceneComponent>());
        practice.SetDataByEntityName();
        Console.WriteLine("  order: " + string.Join(", ", practice.deviceEntityNameList.Select(entry => entry.deviceEntityName)));
        // This listener belongs to the Instance created by the Start call above, so it reaches
        // this scene's practice component.
        var listener = ListenerFrameComponent.Instance.practiceModeDeviceAssemblySceneComponent;
        listener.PraModeIdle();
        listener.DeviceAssemblyInit();
        Step("Idle and init", "TypeOfModelBTarget");
        PrintParts();
        listener.SetDeviceAssembly(0);
        Step("First part set");
        PrintParts();
        TrainingScene.Gaze("Base", true);
        Step("Gaze on Base", "BaseToolTip");
        TrainingScene.Gaze("Base", false);
        Step("Gaze off Base", "BaseToolTip");
        TrainingScene.Release("Base", TrainingScene.OffTarget("Base", 0.3f));
        Step("Base released too far");
        PrintParts();
        // Every part is released in assembly order, including Base, which was already released too
        // far from its target.
        foreach (string part in TrainingScene.Parts)
        {
            TrainingScene.Release(part, TrainingScene.OffTarget(part, 0.05f));
            Step(part + " released near its target");
            PrintParts();
        }

        listener.EndSetDeviceAssembly();
        listener.PraModeExit();
        Step("End", "TypeOfModelBTarget");
    }

    private static async Task NormalRunScreen()
    {
        Console.WriteLine("== Normal run");
        // The GameRoot is not kept, because this scenario only reaches the scene through windows
        // and TrainingScene lookups.
        TrainingScene.Build().Start();
        BaseWindow.ShowView(typeof(NormalRun));
        PrintRun("Screen opened");
        // Click keeps gaze on the button through the release, because lookAwayBeforeRelease
        // defaults to false.
        foreach (string button in new[] { "Open", "Close", "Open", "Return" })
        {
            await TrainingScene.Click("NormalRun/" + button);
            PrintRun(button + " pressed");
        }
    }

    private static async Task SkipStructureLearning()
    {
        Console.WriteLine("== Skip structure learning");
        GameRoot root = TrainingScene.Build();
        root.Start();
        root.GetComponent<AssessmentModeDeviceAssemblySceneComponent>().SetDataByEntityName();
        string[] shown = { "StructuralCognition/Return", "StructuralCognition/Skip" };
        string[] toolTips = TrainingScene.Parts.Select(part => part + "ToolTip").ToArray();
        BaseWindow.ShowView(typeof(StructuralCognition));
        foreach (string button in new[] { "Cancel", "Sure" })
        {
            // The view's Skip handler hides its Return and Skip buttons and opens the dialog.
            foreach (string key in shown)
            {
                TrainingScene.Get(key).SetActive(false);
            }

            BaseWindow.ShowView(typeof(SkipStructuralCognition));
            Step("Dialog opened", shown);
            await TrainingScene.Click("SkipStructuralCognition/" + button);
            // Printing the part tooltips together with Return and Skip shows what Cancel and Sure
            // each left visible.
            Step(button + " pressed", shown.Concat(toolTips).ToArray());
        }

        PrintParts();
    }

    private static void Step(string step, params string[] keys)
    {
        // A window counts as shown when its own activeSelf is true; parents are not checked.
        Console.WriteLine($"-- {step}; windows shown: {TrainingScene.ShownWindows()}");
        foreach (string key in keys)
        {
            Console.WriteLine($"  {key}: {(TrainingScene.Shown(key) ? "shown" : "hidden")}");
        }
    }

    private static void PrintParts()
    {
        foreach (string part in TrainingScene.Parts)
        {
            // Get throws KeyNotFoundException for a name the latest Build did not register.
            Transform transform = TrainingScene.Get(part).transform;
            // A part counts as unlocked only when its ObjectManipulator, BoundsControl and
            // BoxCollider are all enabled.
            Console.WriteLine($"  {part}: at {transform.localPosition} rotation {transform.localEulerAngles} scale {transform.localScale}, "
                + $"{(TrainingScene.Unlocked(part) ? "unlocked" : "locked")}, target {(TrainingScene.Shown(part + "_Target") ? "shown" : "hidden")}, "
                + $"outline {(TrainingScene.Get<MeshOutline>(part + "_Outline").enabled ? "on" : "off")}, tooltip {(TrainingScene.Shown(part + "ToolTip") ? "shown" : "hidden")}");
        }
    }

    private static void PrintRun(string step)
    {
        Step(step, "TypeOfModelA", "TypeOfModelB", "wk_js_a1", "wk_jt_a_a1", "wk_jt_b_a1", "wk_qg_b_as_a1", "wk_qg_a_as_a1", "WFSYSJ_effect_new", "WFSYSJ_effect_center",
            "NormalRun/OpenSelect", "NormalRun/OpenNoSelect", "NormalRun/OpenSure", "NormalRun/CloseSelect", "NormalRun/CloseNoSelect", "NormalRun/CloseSure");
        // Build adds LoopAnima disabled; while it is enabled, its OnEnable and OnDisable start and
        // stop the Animation, so both lines are reported.
        Console.WriteLine($"  LoopAnima {(TrainingScene.Get<LoopAnima>("EffectAniControl").enabled ? "enabled" : "disabled")}, animation {(TrainingScene.Get<Animation>("EffectAniControl").isPlaying ? "playing" : "stopped")}");
    }
}
