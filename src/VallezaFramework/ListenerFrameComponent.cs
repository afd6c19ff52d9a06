/*
 * Lets components call each other's marked methods by name without holding references. Register
 * runs from Awake and stores each marked method under "TypeName.MethodName". A later component
 * with the same type name overwrites the entry, so calls go to the newest one. Each Listener
 * subclass takes the component name from its own class name and the method name from its caller;
 * Call then looks the pair up and invokes it by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace VallezaFramework;

/// <summary>
/// Holds the [AddListenerEvent] methods by component type name and method name, and a caller for
/// each component.
/// </summary>
public class ListenerFrameComponent
{
    public static readonly ListenerFrameComponent Instance = new();
    private readonly Dictionary<string, (object target, MethodInfo method)> events = new();

    /// <summary>
    /// These hold no component references, so they can be read before any scene exists.
    /// </summary>
    public readonly StepControllerSceneComponentListener stepControllerSceneComponent = new();
    public readonly ModelSelectListener modelSelect = new();
    public readonly IntercomListener intercom = new();
    public readonly ReportListener report = new();
    public readonly IconMenuControllerComponentListener iconMenuControllerComponent = new();
    public readonly CloudPlatformSceneComponentListener cloudPlatformSceneComponent = new();
    public readonly ButtonAudioSceneComponentListener buttonAudioSceneComponent = new();

    public void Register(object component)
    {
        // The key uses the short type name. Inherited private methods are not returned, so only
        // marks on the concrete type's own private methods count.
        foreach (var m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (m.IsDefined(typeof(AddListenerEvent))) events[component.GetType().Name + "." + m.Name] = (component, m);
    }

    public object Call(string component, string method, params object[] args)
    {
        // An unregistered name throws KeyNotFoundException, for example a call made before
        // Scene.Load.
        var e = events[component + "." + method];
        // DoNotWrapExceptions passes the target's own exception to the caller instead of a
        // TargetInvocationException; a void target returns null.
        return e.method.Invoke(e.target, BindingFlags.DoNotWrapExceptions, null, args, null);
    }
}

// Calls the listener method of its own name on the component the class is named after.
public abstract class Listener
{
    protected object Call(object[] args = null, [CallerMemberName] string method = null)
    {
        // Strips the "Listener" suffix, so IntercomListener calls "Intercom". CallerMemberName
        // supplies the wrapper's own name, so each wrapper must be named like its target.
        return ListenerFrameComponent.Instance.Call(GetType().Name[..^"Listener".Length], method, args);
    }
}

public class StepControllerSceneComponentListener : Listener
{
    public void StartOperation() => Call();
    public void EndOperation() => Call();
    public void StopTask() => Call();
    public void StartNextStepEvent() => Call();
    /// <summary>
    /// The cast unboxes the reflected result; a target that returns another type throws
    /// InvalidCastException.
    /// </summary>
    public bool IsClickRight(int clickIndex) => (bool)Call(new object[] { clickIndex });
    public float GetTotalScore() => (float)Call();
}

public class ModelSelectListener : Listener
{
    public OperationModel GetOperationModel() => (OperationModel)Call();
}

public class IntercomListener : Listener
{
    public void ShowTimeOrScore(string text) => Call(new object[] { text });
}

public class ReportListener : Listener
{
    public void SetEndText(string text) => Call(new object[] { text });
}

public class IconMenuControllerComponentListener : Listener
{
    public void SetHighLightTask(GameObject icon, bool state) => Call(new object[] { icon, state });
    public void StopHighLightTask() => Call();
}

public class CloudPlatformSceneComponentListener : Listener
{
    public void ExpStep(string step, string score, string description, string totalScore) => Call(new object[] { step, score, description, totalScore });
}

public class ButtonAudioSceneComponentListener : Listener
{
    public void PlayButtonPressAudio() => Call();
    public void PlayButtonUnpressAudio() => Call();
}
