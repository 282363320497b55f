using System;

namespace DltFramework
{
    /// <summary>
    /// Marks a method of a window or scene component that others call through ListenerFrameComponent.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class AddListenerEventAttribute : Attribute
    {
    }
}
