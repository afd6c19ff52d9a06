using System;

namespace VallezaFramework;

/// <summary>
/// Marks a component's method that ListenerFrameComponent registers and other parts may call.
/// </summary>
[AttributeUsage(AttributeTargets.Method)]
public class AddListenerEvent : Attribute
{
}
