/*
 * Runs a HoloLens window with three buttons, Return, Open and Close, and drives the model scene
 * through NormalRunSceneComponent. InitView binds the child objects by name, and Init then wires
 * focus, press and release handlers from both the MRTK Interactable and the pressable button, and
 * calls the scene component's OnInit, which shows TypeOfModelA and hides TypeOfModelB. Focus
 * handlers swap each button's Select and NoSelect images. Release handlers play the unpress sound
 * and wait 245 ms before acting: Return hides this window and shows DeviceRun, while Open and
 * Close toggle the effect and which button shows its Sure image. OnViewHide removes the same
 * listeners and calls OnEnd to restore the scene.
 */
using Cysharp.Threading.Tasks;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity adds BaseWindowGenerateScripts whenever NormalRun is added to an object, and refuses to
/// remove it while NormalRun is there.
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class NormalRun : BaseWindow
{
    /// <summary>
    /// Each button's GameObject, Interactable and pressable button are bound from the same child
    /// name, with a Select image for focus and a NoSelect image otherwise.
    /// </summary>
    private GameObject _return;
    private Interactable _returnInteractable;
    private PressableButtonHoloLens2 _returnPressableButtonHoloLens2;
    private Image _returnSelect;
    private Image _returnNoSelect;
    
    private Image _openSelect;
    private Image _openNoSelect;
    /// <summary>
    /// Shows that Open is the chosen state; OnOpenRelease turns it on and OnCloseRelease turns it
    /// off, and _closeSure works the same way in reverse.
    /// </summary>
    private Image _openSure;
    private GameObject _open;
    private Interactable _openInteractable;
    private PressableButtonHoloLens2 _openPressableButtonHoloLens2;

    private Image _closeSelect;
    private Image _closeNoSelect;
    private GameObject _close;
    private Interactable _closeInteractable;
    private PressableButtonHoloLens2 _closePressableButtonHoloLens2;
    private Image _closeSure;

    private bool feedSelected;
    private bool steamSelected;
    private bool refluxSelected;

    /// <summary>
    /// Each flag is true only during its button's 245 ms wait, so a duplicate release inside that
    /// window returns early.
    /// </summary>
    private bool _returnReleasing;
    private bool _openReleasing;
    private bool _closeReleasing;

    /// <summary>
    /// Needs the fields bound by InitView; the casts assume event 0 on Return is a focus receiver
    /// and event 1 a press receiver, or they throw InvalidCastException.
    /// </summary>
    public override void Init()
    {
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOn
            .AddListener(OnReturnEnter);
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOff
            .AddListener(OnReturnExit);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnPress
            .AddListener(OnReturnPressed);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnRelease
            .AddListener(OnReturnRelease);
        // Both the Interactable receivers and the HoloLens 2 pressable button raise press and
        // release, so one physical press can reach the handlers twice; the release handlers act on
        // the first release only.
        _returnPressableButtonHoloLens2.ButtonPressed.AddListener(OnReturnPressed);
        _returnPressableButtonHoloLens2.ButtonReleased.AddListener(OnReturnRelease);

        // Open and Close also pass OnReturnPressed as their press handler, so all three buttons
        // play the same press sound.
        MRTKButtonListener.AddListener(_openInteractable, _openPressableButtonHoloLens2, OnOpenEnter, OnOpenExit, OnReturnPressed, OnOpenRelease);
        MRTKButtonListener.AddListener(_closeInteractable, _closePressableButtonHoloLens2, OnCloseEnter, OnCloseExit, OnReturnPressed, OnCloseRelease);
        ListenerFrameComponent.Instance.normalRunSceneComponent.OnInit();
    }

    protected override void InitView()
    {
        BindUi(ref _return,"Return");
        BindUi(ref _returnInteractable,"Return");
        BindUi(ref _returnPressableButtonHoloLens2,"Return");
        BindUi(ref _returnSelect,"ReturnSelect");
        BindUi(ref _returnNoSelect,"ReturnNoSelect");
        
        BindUi(ref _openSelect,"OpenSelect");
        BindUi(ref _openNoSelect,"OpenNoSelect");
        BindUi(ref _openSure,"OpenSure");
        BindUi(ref _open,"Open");
        BindUi(ref _openInteractable,"Open");
        BindUi(ref _openPressableButtonHoloLens2,"Open");
        
        BindUi(ref _closeSelect,"CloseSelect");
        BindUi(ref _closeNoSelect,"CloseNoSelect");
        BindUi(ref _close,"Close");
        BindUi(ref _closeInteractable,"Close");
        BindUi(ref _closePressableButtonHoloLens2,"Close");
        BindUi(ref _closeSure,"CloseSure");
    }

    protected override void InitListener()
    {
        
    }

    private void OnReturnEnter()
    {
        DisPlayObj(true, _returnSelect);
        DisPlayObj(false, _returnNoSelect);
    }

    private void OnReturnExit()
    {
        DisPlayObj(false, _returnSelect);
        DisPlayObj(true, _returnNoSelect);
    }

    /// <summary>
    /// Only plays audio; any visible change waits for the release handler.
    /// </summary>
    private void OnReturnPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnReturnRelease()
    {
        // A release with neither gaze focus nor a finger touching counts as a cancelled press and
        // does nothing, as does the second release of one press.
        if (_returnReleasing || (!_returnInteractable.HasFocus && !_returnPressableButtonHoloLens2.IsTouching))
            return;
        _returnReleasing = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // The window changes only after this delay, so the unpress sound starts before the view
        // hides.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        // Cleared before hiding, since a flag left true would make every later release of this
        // button return early.
        _returnReleasing = false;
        HideThisView();
        ShowView(typeof(DeviceRun));
    }

    private void OnOpenEnter()
    {
        DisPlayObj(true, _openSelect);
        DisPlayObj(false, _openNoSelect);
    }

    private void OnOpenExit()
    {
        DisPlayObj(false, _openSelect);
        DisPlayObj(true, _openNoSelect);
    }

    private async void OnOpenRelease()
    {
        // Same guard as OnReturnRelease: a duplicate or cancelled release is ignored.
        if (_openReleasing || (!_openInteractable.HasFocus && !_openPressableButtonHoloLens2.IsTouching))
            return;
        _openReleasing = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        _openReleasing = false;
        // After Open, only Open shows Sure and Close falls back to NoSelect; after Close, the
        // mirror image holds, so at most one Sure image is visible.
        DisPlayObj(false,_openSelect);
        DisPlayObj(false,_openNoSelect);
        DisPlayObj(true,_openSure);
        DisPlayObj(false,_closeSelect);
        DisPlayObj(true,_closeNoSelect);
        DisPlayObj(false,_closeSure);
        // Hides five named model parts, shows the two effect objects and enables the LoopAnima on
        // EffectAniControl.
        ListenerFrameComponent.Instance.normalRunSceneComponent.OpenEffect();
    }

    private void OnCloseEnter()
    {
        DisPlayObj(true,_closeSelect);
        DisPlayObj(false,_closeNoSelect);
    }

    private void OnCloseExit()
    {
        DisPlayObj(false,_closeSelect);
        DisPlayObj(true,_closeNoSelect);
    }

    private async void OnCloseRelease()
    {
        if (_closeReleasing || (!_closeInteractable.HasFocus && !_closePressableButtonHoloLens2.IsTouching))
            return;
        _closeReleasing = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        _closeReleasing = false;
        DisPlayObj(false,_closeSelect);
        DisPlayObj(false,_closeNoSelect);
        DisPlayObj(true,_closeSure);
        DisPlayObj(false,_openSelect);
        DisPlayObj(true,_openNoSelect);
        DisPlayObj(false,_openSure);
        // Re-shows the five parts, disables the LoopAnima and hides the effect objects, even if
        // Open was never pressed.
        ListenerFrameComponent.Instance.normalRunSceneComponent.CloseEffect();
    }

    /// <summary>
    /// Removes each delegate that Init added, in the same groups, so neither the Interactable nor
    /// the pressable button still calls this window after it hides.
    /// </summary>
    public override void OnViewHide()
    {
        base.OnViewHide();
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOn
            .RemoveListener(OnReturnEnter);
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOff
            .RemoveListener(OnReturnExit);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnPress
            .RemoveListener(OnReturnPressed);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnRelease
            .RemoveListener(OnReturnRelease);
        _returnPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnReturnPressed);
        _returnPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnReturnRelease);
        MRTKButtonListener.RemoveListener(_openInteractable, _openPressableButtonHoloLens2, OnOpenEnter, OnOpenExit, OnReturnPressed, OnOpenRelease);
        MRTKButtonListener.RemoveListener(_closeInteractable, _closePressableButtonHoloLens2, OnCloseEnter, OnCloseExit, OnReturnPressed, OnCloseRelease);
        // OnEnd turns the effects off and swaps the model back, undoing what OnInit and OpenEffect
        // changed.
        ListenerFrameComponent.Instance.normalRunSceneComponent.OnEnd();
    }
}
