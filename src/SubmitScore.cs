/*
 * Shows a confirm and cancel dialog for submitting the score. Init wires each button's focus and
 * press receivers and its HoloLens 2 pressable-button events to the handlers, and OnViewHide
 * removes the same listeners. Focus swaps each button's selected and unselected images, and
 * pressing plays a sound. A release acts only while the button still has focus or is being
 * touched. Releasing Sure sends the step controller's total score to the cloud platform, and both
 * buttons then hide the window after a short delay.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using VallezaFramework;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(BaseWindowGenerateScripts))]
public class SubmitScore : BaseWindow
{
    private GameObject _sure;
    private Interactable _sureInteractable;
    private PressableButtonHoloLens2 _surePressableButtonHoloLens2;
    private Image _sureNoSelect;
    private Image _sureSelect;

    private GameObject _cancel;
    private Interactable _cancelInteractable;
    private PressableButtonHoloLens2 _cancelPressableButtonHoloLens2;
    private Image _cancelNoSelect;
    private Image _cancelSelect;

    /// <summary>
    /// Init uses the fields bound in InitView, so those must be bound first. Event slot 0 must hold
    /// a focus receiver and slot 1 a press receiver; otherwise the casts yield null and the calls
    /// throw.
    /// </summary>
    public override void Init()
    {
        (_sureInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOn.AddListener(OnSureEnter);
        (_sureInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOff.AddListener(OnSureExit);
        (_sureInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnPress.AddListener(OnSurePressed);
        (_sureInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnRelease.AddListener(OnSureRelease);

        // The pressable-button events call the same handlers, so the button responds both through
        // the Interactable receivers and through direct hand presses.
        _surePressableButtonHoloLens2.ButtonPressed.AddListener(OnSurePressed);
        _surePressableButtonHoloLens2.ButtonReleased.AddListener(OnSureRelease);

        (_cancelInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOn.AddListener(OnCancelEnter);
        (_cancelInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOff.AddListener(OnCancelExit);
        (_cancelInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnPress.AddListener(OnCancelPressed);
        (_cancelInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnRelease.AddListener(OnCancelRelease);

        _cancelPressableButtonHoloLens2.ButtonPressed.AddListener(OnCancelPressed);
        _cancelPressableButtonHoloLens2.ButtonReleased.AddListener(OnCancelRelease);

        
    }

    protected override void InitView()
    {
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

    private void OnSureEnter()
    {
        // Focus shows the highlighted image and hides the plain one, and losing focus reverses
        // this.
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
        // A release after the pointer or hand has left the button is ignored, so letting go
        // elsewhere submits nothing.
        if (!_sureInteractable.HasFocus && !_surePressableButtonHoloLens2.IsTouching) return;
        OnSubmitScore();
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        // Hiding waits 245 ms after the unpress sound starts.
        await UniTask.Delay(245);
        HideThisView();
        
    }
    /// <summary>
    /// Sends the total as step "0" with the description 成绩提交, using fixed-point format for both
    /// score fields.
    /// </summary>
    public void OnSubmitScore()
    {
        float total = ListenerFrameComponent.Instance.stepControllerSceneComponent.GetTotalScore();
        ListenerFrameComponent.Instance.cloudPlatformSceneComponent.ExpStep("0", total.ToString("F"), "成绩提交", total.ToString("F"));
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
        // Cancel follows the same release rule as Sure but submits nothing.
        if (!_cancelInteractable.HasFocus && !_cancelPressableButtonHoloLens2.IsTouching) return;
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonUnpressAudio();
        await UniTask.Delay(245);
        HideThisView();
        
    }

    private void OnCancelPressed()
    {
        ListenerFrameComponent.Instance.buttonAudioSceneComponent.PlayButtonPressAudio();
    }

    /// <summary>
    /// Removes exactly the listeners Init added, so a later Init does not register each handler
    /// twice.
    /// </summary>
    public override void OnViewHide()
    {
        base.OnViewHide();
        
        (_sureInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOn.RemoveListener(OnSureEnter);
        (_sureInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOff.RemoveListener(OnSureExit);
        (_sureInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnPress.RemoveListener(OnSurePressed);
        (_sureInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnRelease.RemoveListener(OnSureRelease);

        _surePressableButtonHoloLens2.ButtonPressed.RemoveListener(OnSurePressed);
        _surePressableButtonHoloLens2.ButtonReleased.RemoveListener(OnSureRelease);

        (_cancelInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOn.RemoveListener(OnCancelEnter);
        (_cancelInteractable.InteractableEvents[0].Receiver as InteractableOnFocusReceiver).OnFocusOff.RemoveListener(OnCancelExit);
        (_cancelInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnPress.RemoveListener(OnCancelPressed);
        (_cancelInteractable.InteractableEvents[1].Receiver as InteractableOnPressReceiver).OnRelease.RemoveListener(OnCancelRelease);

        _cancelPressableButtonHoloLens2.ButtonPressed.RemoveListener(OnCancelPressed);
        _cancelPressableButtonHoloLens2.ButtonReleased.RemoveListener(OnCancelRelease);
    }
}
