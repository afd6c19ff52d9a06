// Stand-in for the HoloLens toolkit (MRTK); the user's gaze, tap, press and touch are played by the caller.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class Interactable : MonoBehaviour
    {
        public UnityEvent OnClick = new();
        public List<InteractableEvent> InteractableEvents = new();
        public bool HasFocus;
    }

    public class InteractableEvent
    {
        public object Receiver;
    }

    public class InteractableOnFocusReceiver
    {
        public UnityEvent OnFocusOn = new(), OnFocusOff = new();
    }

    public class InteractableOnPressReceiver
    {
        public UnityEvent OnPress = new(), OnRelease = new();
    }

    public class InteractableOnTouchReceiver
    {
        public UnityEvent OnTouchStart = new();
    }

    public class PressableButtonHoloLens2 : MonoBehaviour
    {
        public UnityEvent ButtonPressed = new(), ButtonReleased = new();
        public bool IsTouching;
    }

    public class BoundingBox : MonoBehaviour { }
}

namespace Microsoft.MixedReality.Toolkit.Utilities
{
    /// <summary>
    /// Empty here, so enabling it draws nothing; MRTK's MeshOutline outlines the object's mesh
    /// while enabled.
    /// </summary>
    public class MeshOutline : MonoBehaviour { }
}
