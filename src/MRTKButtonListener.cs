/*
 * Attaches one set of four handlers to both input paths of a window button. Gaze and pinch arrive
 * through the Interactable's receivers, and a finger touch through PressableButtonHoloLens2, so
 * onPressed and onReleased are each attached twice. Both public methods share Apply.
 * RemoveListener detaches only handlers equal to those passed, so it needs the same delegate
 * instances that were added.
 */
using System;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine.Events;

/// <summary>
/// Attaches or detaches a window button's handlers: focus receiver at index 0, press receiver at
/// index 1, and the pressable button's pressed and released events.
/// </summary>
public static class MRTKButtonListener
{
    public static void AddListener(Interactable interactable, PressableButtonHoloLens2 pressableButton, UnityAction onFocusOn, UnityAction onFocusOff, UnityAction onPressed, UnityAction onReleased)
    {
        Apply((unityEvent, call) => unityEvent.AddListener(call), interactable, pressableButton, onFocusOn, onFocusOff, onPressed, onReleased);
    }

    public static void RemoveListener(Interactable interactable, PressableButtonHoloLens2 pressableButton, UnityAction onFocusOn, UnityAction onFocusOff, UnityAction onPressed, UnityAction onReleased)
    {
        Apply((unityEvent, call) => unityEvent.RemoveListener(call), interactable, pressableButton, onFocusOn, onFocusOff, onPressed, onReleased);
    }

    private static void Apply(Action<UnityEvent, UnityAction> apply, Interactable interactable, PressableButtonHoloLens2 pressableButton, UnityAction onFocusOn, UnityAction onFocusOff, UnityAction onPressed, UnityAction onReleased)
    {
        // Requires the focus receiver at index 0 and the press receiver at index 1; any other
        // order fails these casts.
        InteractableOnFocusReceiver focusReceiver = (InteractableOnFocusReceiver)interactable.InteractableEvents[0].Receiver;
        InteractableOnPressReceiver pressReceiver = (InteractableOnPressReceiver)interactable.InteractableEvents[1].Receiver;
        apply(focusReceiver.OnFocusOn, onFocusOn);
        apply(focusReceiver.OnFocusOff, onFocusOff);
        // When one touch fires both paths, as TrainingScene.Touch does, onPressed runs once for
        // each path.
        apply(pressReceiver.OnPress, onPressed);
        apply(pressReceiver.OnRelease, onReleased);
        apply(pressableButton.ButtonPressed, onPressed);
        apply(pressableButton.ButtonReleased, onReleased);
    }
}
