// Stand-in for the Microsoft.Xaml.Behaviors package: the action a trigger runs.
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// An action run by a trigger, with the trigger's argument (for an event, its EventArgs).
    /// </summary>
    public abstract class TriggerAction : Animatable
    {
        /// <summary>
        /// The element the owning trigger is attached to; null while detached.
        /// </summary>
        protected DependencyObject AssociatedObject { get; private set; }

        /// <summary>
        /// The element type this action accepts.
        /// </summary>
        protected virtual Type AssociatedObjectTypeConstraint => typeof(DependencyObject);

        internal void Attach(DependencyObject obj)
        {
            if (obj != null && !AssociatedObjectTypeConstraint.IsInstanceOfType(obj))
                throw new InvalidOperationException(
                    $"{GetType().Name} cannot be attached to {obj.GetType().Name}.");
            AssociatedObject = obj;
        }

        internal void Detach()
        {
            AssociatedObject = null;
        }

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }

        protected abstract void Invoke(object parameter);

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// An action that can only be attached to a T.
    /// </summary>
    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;

        protected sealed override Type AssociatedObjectTypeConstraint => typeof(T);
    }

    /// <summary>
    /// The actions of one trigger.
    /// </summary>
    public class TriggerActionCollection : AttachableCollection<TriggerAction>
    {
        protected override void AttachItem(TriggerAction item, DependencyObject obj)
        {
            item.Attach(obj);
        }

        protected override void DetachItem(TriggerAction item)
        {
            item.Detach();
        }

        protected override Freezable CreateInstanceCore()
        {
            return new TriggerActionCollection();
        }
    }
}
