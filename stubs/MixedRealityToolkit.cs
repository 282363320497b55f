// Stand-in for the Mixed Reality Toolkit's UI types that the project uses, not MRTK: no input
// system, hands or gaze. The trainee's gaze, pinch and finger are played through SetFocus, SetPress
// and IsTouching, and each receiver turns the change it sees into its own events.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class Interactable : MonoBehaviour
    {
        public List<InteractableEvent> InteractableEvents = new List<InteractableEvent>();

        public bool HasFocus { get; private set; }
        public bool HasPress { get; private set; }

        public void SetFocus(bool focus)
        {
            HasFocus = focus;
            UpdateReceivers();
        }

        public void SetPress(bool press)
        {
            HasPress = press;
            UpdateReceivers();
        }

        private void UpdateReceivers()
        {
            foreach (InteractableEvent interactableEvent in InteractableEvents)
            {
                interactableEvent.Receiver.OnUpdate(this);
            }
        }
    }

    public class InteractableEvent
    {
        public ReceiverBase Receiver { get; set; }
    }

    public abstract class ReceiverBase
    {
        public abstract void OnUpdate(Interactable source);
    }

    public class InteractableOnFocusReceiver : ReceiverBase
    {
        public UnityEvent OnFocusOn = new UnityEvent();
        public UnityEvent OnFocusOff = new UnityEvent();
        private bool hadFocus;

        public override void OnUpdate(Interactable source)
        {
            if (source.HasFocus != hadFocus)
            {
                hadFocus = source.HasFocus;
                (hadFocus ? OnFocusOn : OnFocusOff).Invoke();
            }
        }
    }

    public class InteractableOnPressReceiver : ReceiverBase
    {
        public UnityEvent OnPress = new UnityEvent();
        public UnityEvent OnRelease = new UnityEvent();
        private bool hadPress;

        public override void OnUpdate(Interactable source)
        {
            if (source.HasPress != hadPress)
            {
                hadPress = source.HasPress;
                (hadPress ? OnPress : OnRelease).Invoke();
            }
        }
    }

    public class PressableButtonHoloLens2 : MonoBehaviour
    {
        public UnityEvent ButtonPressed = new UnityEvent();
        public UnityEvent ButtonReleased = new UnityEvent();

        // Set while a finger touches the button; the hand tracking that reports it is the device's.
        public bool IsTouching { get; set; }
    }

    public class ObjectManipulator : MonoBehaviour
    {
    }
}

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    public class BoundsControl : MonoBehaviour
    {
    }
}

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public class MeshOutline : MonoBehaviour
    {
    }
}
