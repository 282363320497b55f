using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the example and the tests: builds a fresh scene with the objects the
/// scripts look up by name, and plays the trainee's gaze, pinch, finger and hand on it.
/// </summary>
public static class TrainingScene
{
    /// <summary>The device's parts in assembly order.</summary>
    public static readonly string[] Parts = { "Base", "Shaft", "Impeller", "Cover" };

    public static readonly string[] Windows =
    {
        "AssessmentModeDeviceAssembly", "ExitAssessmentMode", "SubmitScore", "NormalRun", "DeviceRun", "StructuralCognition", "SkipStructuralCognition",
    };

    /// <summary>The scene's objects: window controls as "Window/Control", the others by name.</summary>
    public static readonly Dictionary<string, GameObject> Objects = new Dictionary<string, GameObject>();

    public static GameRoot Build()
    {
        foreach (GameObject old in UnityEngine.Object.FindObjectsOfType<GameObject>(true))
        {
            UnityEngine.Object.DestroyImmediate(old);
        }

        Objects.Clear();
        GameObject root = Add("GameRoot", null);
        DeviceSplitSceneComponent split = root.AddComponent<DeviceSplitSceneComponent>();
        PracticeModeDeviceAssemblySceneComponent practice = root.AddComponent<PracticeModeDeviceAssemblySceneComponent>();
        AssessmentModeDeviceAssemblySceneComponent assessment = root.AddComponent<AssessmentModeDeviceAssemblySceneComponent>();
        assessment.fullScore = 100;
        root.AddComponent<NormalRunSceneComponent>();
        root.AddComponent<ButtonAudioSceneComponent>();
        ToolTipInitComponent toolTips = Add("ToolTipInitComponent", null).AddComponent<ToolTipInitComponent>();

        for (int i = 0; i < Parts.Length; i++)
        {
            string name = Parts[i];
            Vector3 position = new Vector3(0, 0.2f * i, 0);
            Vector3 rotation = new Vector3(0, 90 * i, 0);
            GameObject part = Entity(name, null);
            part.transform.localPosition = position;
            part.transform.localEulerAngles = rotation;
            part.AddComponent<ObjectManipulator>();
            part.AddComponent<BoundsControl>();
            part.AddComponent<BoxCollider>();
            Receivers(part, new InteractableOnPressReceiver(), new InteractableOnFocusReceiver());
            Entity(name + "_Outline", part).AddComponent<MeshOutline>();
            GameObject target = Entity(name + "_Target", null);
            target.transform.localPosition = position;
            target.transform.localEulerAngles = rotation;
            Entity(name + "ToolTip", null);

            // The split, tooltip and assessment lists are filled as the inspector would: split and
            // tooltip lists in split order (the reverse of assembly), the last assessment name empty.
            toolTips.deviceEntityObj.Insert(0, part);
            split.deviceEntityNameList.Insert(0, new DeviceSplitSceneComponent.DeviceSplitEntity
            {
                deviceEntityName = name,
                deviceToolTipEntityName = name + "ToolTip",
                highEntityNameList = new List<string> { name + "_Outline" },
                defaultPosition = position,
                defaultRotation = rotation,
            });
            practice.scatterPositionList.Add(new Vector3(0.6f + 0.2f * i, 0, 0.3f));
            practice.scatterRotationList.Add(new Vector3(0, 0, 30 * (i + 1)));
            assessment.deviceEntityNameList.Add(new PracticeModeDeviceAssemblySceneComponent.DeviceAssemblyEntity
            {
                deviceEntityName = i == Parts.Length - 1 ? "" : name,
                highEntityNameList = new List<string>(),
            });
        }

        foreach (string name in new[] { "TypeOfModelB", "wk_js_a1", "wk_jt_a_a1", "wk_jt_b_a1", "wk_qg_b_as_a1", "wk_qg_a_as_a1" })
        {
            Entity(name, null);
        }

        foreach (string name in new[] { "TypeOfModelA", "TypeOfModelBTarget", "WFSYSJ_effect_new", "WFSYSJ_effect_center" })
        {
            Entity(name, null).SetActive(false);
        }

        GameObject effect = Entity("EffectAniControl", null);
        effect.AddComponent<Animation>();
        effect.AddComponent<LoopAnima>().enabled = false;
        Entity("ButtonPressAudio", null).AddComponent<AudioSource>();
        Entity("ButtonUnpressAudio", null).AddComponent<AudioSource>();

        Window<AssessmentModeDeviceAssembly>(root, "Return", "ShowScore");
        Window<ExitAssessmentMode>(root);
        Window<SubmitScore>(root);
        Window<NormalRun>(root, "Return", "Open", "Close");
        Add("OpenSure", Objects["NormalRun"]).AddComponent<Image>().gameObject.SetActive(false);
        Add("CloseSure", Objects["NormalRun"]).AddComponent<Image>().gameObject.SetActive(false);
        Window<DeviceRun>(root);
        Window<StructuralCognition>(root, "Return", "Skip");
        Window<SkipStructuralCognition>(root, "Sure", "Cancel");
        return root.AddComponent<GameRoot>();
    }

    public static GameObject Get(string key) => Objects[key];

    public static T Get<T>(string key) => Objects[key].GetComponent<T>();

    public static bool Shown(string key) => Objects[key].activeSelf;

    public static string ShownWindows() => string.Join(", ", Windows.Where(Shown));

    /// <summary>
    /// Gazes at a window button, pinches and releases it, optionally looking away first, and waits
    /// for the handlers it started.
    /// </summary>
    public static Task Click(string button, bool lookAwayBeforeRelease = false) => Play(() =>
    {
        Interactable interactable = Get<Interactable>(button);
        interactable.SetFocus(true);
        interactable.SetPress(true);
        interactable.SetFocus(!lookAwayBeforeRelease);
        interactable.SetPress(false);
    });

    /// <summary>
    /// Presses and releases a window button with a finger, which the button also hands on to its
    /// Interactable as a press, and waits for its handlers.
    /// </summary>
    public static Task Touch(string button) => Play(() =>
    {
        PressableButtonHoloLens2 pressable = Get<PressableButtonHoloLens2>(button);
        pressable.IsTouching = true;
        pressable.ButtonPressed.Invoke();
        Get<Interactable>(button).SetPress(true);
        pressable.ButtonReleased.Invoke();
        Get<Interactable>(button).SetPress(false);
        pressable.IsTouching = false;
    });

    /// <summary>Gaze on or off a part or button.</summary>
    public static void Gaze(string key, bool on) => Get<Interactable>(key).SetFocus(on);

    /// <summary>The hand lets go of a part it moved to that position.</summary>
    public static void Release(string part, Vector3 position)
    {
        Get(part).transform.localPosition = position;
        Get<Interactable>(part).SetPress(true);
        Get<Interactable>(part).SetPress(false);
    }

    /// <summary>A spot that distance away from the part's target, along x.</summary>
    public static Vector3 OffTarget(string part, float distance)
    {
        Vector3 target = Get(part + "_Target").transform.localPosition;
        return new Vector3(target.x + distance, target.y, target.z);
    }

    public static bool Unlocked(string part) =>
        Get<ObjectManipulator>(part).enabled && Get<BoundsControl>(part).enabled && Get<BoxCollider>(part).enabled;

    /// <summary>
    /// Plays an input and finishes when every async handler it started has run to its end, as
    /// Unity's player loop would have run them.
    /// </summary>
    private static Task Play(Action input)
    {
        HandlersContext handlers = new HandlersContext();
        SynchronizationContext previous = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(handlers);
        try
        {
            input();
        }
        finally
        {
            SynchronizationContext.SetSynchronizationContext(previous);
        }

        handlers.OperationCompleted();
        return handlers.Finished.Task;
    }

    /// <summary>
    /// Counts the async void handlers started under it, the input itself counting as one.
    /// </summary>
    private sealed class HandlersContext : SynchronizationContext
    {
        public readonly TaskCompletionSource Finished = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        private int running = 1;

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref running) == 0)
            {
                Finished.SetResult();
            }
        }

        public override void Post(SendOrPostCallback callback, object state) => ThreadPool.QueueUserWorkItem(_ =>
        {
            SetSynchronizationContext(this);
            callback(state);
        });
    }

    private static GameObject Add(string name, GameObject parent)
    {
        GameObject obj = new GameObject(name);
        obj.transform.parent = parent?.transform;
        Objects[parent != null && parent.GetComponent<BaseWindow>() != null ? parent.name + "/" + name : name] = obj;
        return obj;
    }

    private static GameObject Entity(string name, GameObject parent)
    {
        GameObject entity = Add(name, parent);
        entity.AddComponent<EntityItem>();
        return entity;
    }

    private static void Receivers(GameObject obj, params ReceiverBase[] receivers)
    {
        Interactable interactable = obj.AddComponent<Interactable>();
        foreach (ReceiverBase receiver in receivers)
        {
            interactable.InteractableEvents.Add(new InteractableEvent { Receiver = receiver });
        }
    }

    private static void Window<T>(GameObject root, params string[] buttons) where T : BaseWindow, new()
    {
        GameObject view = Add(typeof(T).Name, root);
        view.AddComponent<BaseWindowGenerateScripts>();
        view.AddComponent<T>();
        foreach (string button in buttons)
        {
            GameObject buttonObj = Add(button, view);
            Receivers(buttonObj, new InteractableOnFocusReceiver(), new InteractableOnPressReceiver());
            buttonObj.AddComponent<PressableButtonHoloLens2>();
            Add(button + "Select", view).AddComponent<Image>().gameObject.SetActive(false);
            Add(button + "NoSelect", view).AddComponent<Image>();
        }
    }
}
