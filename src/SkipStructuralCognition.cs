/*
 * Confirmation dialog with confirm and cancel buttons for leaving structural cognition. InitView
 * binds the child objects by name, and Init, which dereferences those fields and so must run after
 * it, subscribes the handlers to both the MRTK Interactable events and PressableButtonHoloLens2.
 * Focus swaps the highlight images and a press plays a sound. After a guarded release and a 245 ms
 * delay, confirm switches to the assessment assembly view, while cancel only closes the dialog.
 * OnViewHide undoes every subscription made in Init.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using DltFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 跳过结构认知界面
/// </summary>
[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class SkipStructuralCognition : BaseWindow
{
    private GameObject _sure;


    private Interactable _sureInteractable;
    private PressableButtonHoloLens2 _surePressableButtonHoloLens2;
    private Image _sureNoSelect;
    private Image _sureSelect;
    /// <summary>
    /// Set for the duration of the release delay so that repeated releases are ignored.
    /// </summary>
    private bool _sureReleasing;
    private GameObject _cancel;

    private Interactable _cancelInteractable;
    private PressableButtonHoloLens2 _cancelPressableButtonHoloLens2;
    private Image _cancelNoSelect;
    private Image _cancelSelect;
    private bool _cancelReleasing;


    /// <summary>
    /// These casts rely on each button's InteractableEvents[0] being a focus receiver and [1] a
    /// press receiver.
    /// </summary>
    public override void Init()
    {
        //确认回到选择评估界面
        ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnSureEnter);
        ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnSureExit);
        ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnSurePressed);
        ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnSureRelease);

        // Both Interactable and PressableButtonHoloLens2 events route to the same handlers, so a
        // single press can play the sound twice; the release handlers act on the first release only.
        _surePressableButtonHoloLens2.ButtonPressed.AddListener(OnSurePressed);
        _surePressableButtonHoloLens2.ButtonReleased.AddListener(OnSureRelease);


        ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOn.AddListener(OnCancelEnter);
        ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOff.AddListener(OnCancelExit);
        ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnPress.AddListener(OnCancelPressed);
        ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnRelease.AddListener(OnCancelRelease);

        // The cancel button is wired the same way as the confirm button.
        _cancelPressableButtonHoloLens2.ButtonPressed.AddListener(OnCancelPressed);
        _cancelPressableButtonHoloLens2.ButtonReleased.AddListener(OnCancelRelease);
    }

    protected override void InitView()
    {
        // The child named "Sure" supplies the GameObject, Interactable and pressable button, while
        // the highlight images come from separate children.
        BindUi(ref _sure, "Sure");

        BindUi(ref _sureInteractable, "Sure");
        BindUi(ref _surePressableButtonHoloLens2, "Sure");
        BindUi(ref _sureNoSelect, "SureNoSelect");
        BindUi(ref _sureSelect, "SureSelect");

        BindUi(ref _cancel, "Cancel");

        BindUi(ref _cancelInteractable, "Cancel");
        BindUi(ref _cancelPressableButtonHoloLens2, "Cancel");
        BindUi(ref _cancelNoSelect, "CancelNoSelect");
        BindUi(ref _cancelSelect, "CancelSelect");
    }

    protected override void InitListener()
    {
    }

    /// <summary>
    /// Focus shows the selected image and hides the unselected one; OnSureExit reverses this.
    /// </summary>
    private void OnSureEnter()
    {
        DisPlayObj(true, _sureSelect);
        DisPlayObj(false, _sureNoSelect);
    }

    private void OnSureExit()
    {
        DisPlayObj(false, _sureSelect);
        DisPlayObj(true, _sureNoSelect);
    }

    private void OnSurePressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    private async void OnSureRelease()
    {
        // Ignores a release that happens after the pointer has left and the finger is no longer
        // touching, so dragging off the button cancels it, and the second release of one press.
        if (_sureReleasing || (!_sureInteractable.HasFocus && !_surePressableButtonHoloLens2.IsTouching))
        {
            return;
        }

        // The flag is set before the await, so releases arriving during the 245 ms wait return
        // early; it is cleared again before the view closes.
        _sureReleasing = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(245);
        _sureReleasing = false;
        // Hides the dialog, stops structural cognition, restores the assembly rotation, hides the
        // cognition view and then shows the assessment assembly view.
        HideThisView();
        ListenerFrameComponent.Instance.structuralCognition.StopStructuralCognition();
        ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.AssemblyRestoreRotate();
        HideView(typeof(StructuralCognition));
        ShowView(typeof(AssessmentModeDeviceAssembly));
    }


    private void OnCancelEnter()
    {
        DisPlayObj(true, _cancelSelect);
        DisPlayObj(false, _cancelNoSelect);
    }

    private void OnCancelExit()
    {
        DisPlayObj(false, _cancelSelect);
        DisPlayObj(true, _cancelNoSelect);
    }


    private async void OnCancelRelease()
    {
        // Same guard as the confirm release.
        if (_cancelReleasing || (!_cancelInteractable.HasFocus && !_cancelPressableButtonHoloLens2.IsTouching))
        {
            return;
        }

        _cancelReleasing = true;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();

        await UniTask.Delay(245);
        _cancelReleasing = false;

        // Cancel leaves the structural cognition view open and only brings back its return and
        // skip controls.
        HideThisView();
        ListenerFrameComponent.Instance.structuralCognition.ShowReturnAndSkip();
    }

    private void OnCancelPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    /// <summary>
    /// Restores the assembly rotation on every hide, including the cancel path, then removes every
    /// handler added in Init, so the buttons stay inert until Init runs again.
    /// </summary>
    public override void OnViewHide()
    {
        ListenerFrameComponent.Instance.assessmentModeDeviceAssemblySceneComponent.AssemblyRestoreRotate();
        base.OnViewHide();

        ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnSureEnter);
        ((InteractableOnFocusReceiver)_sureInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnSureExit);
        ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnSurePressed);
        ((InteractableOnPressReceiver)_sureInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnSureRelease);

        _surePressableButtonHoloLens2.ButtonPressed.RemoveListener(OnSurePressed);
        _surePressableButtonHoloLens2.ButtonReleased.RemoveListener(OnSureRelease);


        ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOn.RemoveListener(OnCancelEnter);
        ((InteractableOnFocusReceiver)_cancelInteractable.InteractableEvents[0].Receiver).OnFocusOff.RemoveListener(OnCancelExit);
        ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnPress.RemoveListener(OnCancelPressed);
        ((InteractableOnPressReceiver)_cancelInteractable.InteractableEvents[1].Receiver).OnRelease.RemoveListener(OnCancelRelease);

        _cancelPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnCancelPressed);
        _cancelPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnCancelRelease);
    }
}
