// Stand-in for the Microsoft.Xaml.Behaviors package: an action that works on a target element.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// An action whose Target is the element its trigger is attached to, when that is a T.
    /// </summary>
    public abstract class TargetedTriggerAction<T> : TriggerAction where T : class
    {
        protected T Target => AssociatedObject as T;
    }
}
