/*
 * Drives the window shown during an assessment-mode assembly round. Opening it shows the scene
 * component's target model, wires two buttons and starts the round. Each button swaps its Select
 * and NoSelect images on focus, plays a sound on press, and on release waits briefly before hiding
 * both buttons and opening ExitAssessmentMode or SubmitScore. OnViewHide undoes Init: it ends the
 * round, makes the buttons visible again and removes every listener Init added.
 */
using DG.Tweening;
using Microsoft.MixedReality.Toolkit.UI;
using Cysharp.Threading.Tasks;
using DltFramework;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class AssessmentModeDeviceAssembly : BaseWindow
{
    private GameObject _return;
    private Interactable _returnInteractable;
    private PressableButtonHoloLens2 _returnPressableButtonHoloLens2;
    private Image _returnSelect;
    private Image _returnNoSelect;
    private Image _showScoreSelect;
    private Image _showScoreNoSelect;
    private GameObject _showScore;
    private Interactable _showScoreInteractable;
    private PressableButtonHoloLens2 _showScorePressableButtonHoloLens2;
    /// <summary>
    /// Set from the first accepted Return release until its 245 ms wait ends; while it is set,
    /// further releases, such as the duplicate from the second event source, are ignored.
    /// </summary>
    private bool _returnReleasing;
    private bool _showScoreReleasing;

    /// <summary>
    /// The casts expect event 0 of each Interactable to carry a focus receiver and event 1 a press
    /// receiver; another order makes the explicit cast throw InvalidCastException.
    /// </summary>
    public override void Init()
    {
        ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.AssModelInit();

        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnReturnEnter);
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnReturnExit);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnReturnPressed);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnReturnRelease);
        // Both the Interactable press receiver and the HoloLens2 pressable button call the same
        // handlers, so one physical press can play the press sound twice and queue two releases,
        // of which the release handlers act on the first only.
        _returnPressableButtonHoloLens2.ButtonPressed.AddListener(OnReturnPressed);
        _returnPressableButtonHoloLens2.ButtonReleased.AddListener(OnReturnRelease);

        ((InteractableOnFocusReceiver)_showScoreInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnShowScoreEnter);
        ((InteractableOnFocusReceiver)_showScoreInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnShowScoreExit);
        ((InteractableOnPressReceiver)_showScoreInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnShowScorePressed);
        ((InteractableOnPressReceiver)_showScoreInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnShowScoreRelease);
        // ShowScore gets the same double wiring as Return, so OnShowScoreRelease needs the same
        // duplicate-release guard.
        _showScorePressableButtonHoloLens2.ButtonPressed.AddListener(OnShowScorePressed);
        _showScorePressableButtonHoloLens2.ButtonReleased.AddListener(OnShowScoreRelease);

        // StartAssembly is async void on the scene component, so Init returns before the parts
        // finish scattering and before their release listeners exist.
        ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.StartAssembly();
    }

    protected override void InitView()
    {
        BindUi(ref _return, "Return");
        BindUi(ref _returnInteractable, "Return");
        BindUi(ref _returnPressableButtonHoloLens2, "Return");
        BindUi(ref _returnSelect, "ReturnSelect");
        BindUi(ref _returnNoSelect, "ReturnNoSelect");
        BindUi(ref _showScoreSelect, "ShowScoreSelect");
        BindUi(ref _showScoreNoSelect, "ShowScoreNoSelect");
        BindUi(ref _showScore, "ShowScore");
        BindUi(ref _showScoreInteractable, "ShowScore");
        BindUi(ref _showScorePressableButtonHoloLens2, "ShowScore");
    }

    protected override void InitListener()
    {
    }

    [AddListenerEvent]
    private void ShowReturnAndSubmitScore()
    {
        // Shows both buttons with their NoSelect images but leaves the Select images as they are,
        // so after HideReturnAndSubmitScore the Select images stay hidden until focus comes back.
        DisPlayObj(true, _return, _returnInteractable.gameObject, _returnNoSelect.gameObject, _showScoreInteractable.gameObject, _showScoreNoSelect.gameObject);
    }

    private void HideReturnAndSubmitScore()
    {
        // Hides every part of both buttons, including the Select images, so no highlighted state
        // carries into the next view.
        DisPlayObj(false, _return, _returnSelect.gameObject, _returnNoSelect.gameObject, _returnInteractable.gameObject, _showScoreNoSelect.gameObject, _showScoreSelect.gameObject, _showScoreInteractable.gameObject);
    }

    private void OnReturnExit()
    {
        DisPlayObj(false, _returnSelect);
        DisPlayObj(true, _returnNoSelect);
    }

    private void OnReturnEnter()
    {
        DisPlayObj(true, _returnSelect);
        DisPlayObj(false, _returnNoSelect);
    }

    private void OnReturnPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnReturnRelease()
    {
        // A release is ignored while an earlier one is still waiting, and when neither the
        // Interactable has focus nor the pressable button is touched, so a press dragged off the
        // button does not count.
        if (_returnReleasing || (_returnInteractable.HasFocus == false && !_returnPressableButtonHoloLens2.IsTouching))
        {
            return;
        }

        _returnReleasing = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();

        // The flag stays set through this wait, so the second release from the other event source
        // is dropped before the view switches.
        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        _returnReleasing = false;

        //返回
        HideReturnAndSubmitScore();
        ShowView(typeof(ExitAssessmentMode));
    }

    private void OnShowScoreEnter()
    {
        DisPlayObj(true, _showScoreSelect);
        DisPlayObj(false, _showScoreNoSelect);
    }

    private void OnShowScoreExit()
    {
        DisPlayObj(false, _showScoreSelect);
        DisPlayObj(true, _showScoreNoSelect);
    }

    private void OnShowScorePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnShowScoreRelease()
    {
        // Same guard and timing as OnReturnRelease, leading to SubmitScore instead of
        // ExitAssessmentMode.
        if (_showScoreReleasing || (_showScoreInteractable.HasFocus == false && !_showScorePressableButtonHoloLens2.IsTouching))
        {
            return;
        }

        _showScoreReleasing = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();

        await UniTask.Delay(TimeSpan.FromMilliseconds(245));
        _showScoreReleasing = false;

        //提交成绩
        HideReturnAndSubmitScore();
        ShowView(typeof(SubmitScore));
    }

    public override void OnViewHide()
    {
        // Parts are turned back to their target rotations and the target model is hidden before
        // the base hide; the split scene is then reset and EndAssembly hides the markers and drops
        // the listeners of parts not yet snapped.
        ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.AssemblyRestoreRotate();

        ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.AssModelExit();

        base.OnViewHide();

        ListenerFrameComponent.Instance.deviceSplitSceneComponent.DeviceSplitInit();

        ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.EndAssembly();

        // A release handler hid both buttons before switching views, so they are turned back on
        // here and are visible when the window opens again.
        ShowReturnAndSubmitScore();

        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnReturnEnter);
        ((InteractableOnFocusReceiver)_returnInteractable.InteractableEvents[0].Receiver)
            .OnFocusOff.RemoveListener(OnReturnExit);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver)
            .OnPress.RemoveListener(OnReturnPressed);
        ((InteractableOnPressReceiver)_returnInteractable.InteractableEvents[1].Receiver)
            .OnRelease.RemoveListener(OnReturnRelease);
        // Every listener added in Init is removed, so the next Init does not register a second
        // copy of any handler.
        _returnPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnReturnPressed);
        _returnPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnReturnRelease);

        ((InteractableOnFocusReceiver)_showScoreInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnShowScoreEnter);
        ((InteractableOnFocusReceiver)_showScoreInteractable.InteractableEvents[0].Receiver)
            .OnFocusOff.RemoveListener(OnShowScoreExit);
        ((InteractableOnPressReceiver)_showScoreInteractable.InteractableEvents[1].Receiver)
            .OnPress.RemoveListener(OnShowScorePressed);
        ((InteractableOnPressReceiver)_showScoreInteractable.InteractableEvents[1].Receiver)
            .OnRelease.RemoveListener(OnShowScoreRelease);
        _showScorePressableButtonHoloLens2.ButtonPressed.RemoveListener(OnShowScorePressed);
        _showScorePressableButtonHoloLens2.ButtonReleased.RemoveListener(OnShowScoreRelease);
    }
}
