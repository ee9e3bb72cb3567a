// Stand-in for the Microsoft.Xaml.Behaviors package: a trigger fired by an event of its element.
using System;
using System.Reflection;
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Fires when the attached element raises the event named EventName, passing the event's
    /// arguments to the actions.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        public static readonly DependencyProperty EventNameProperty =
            DependencyProperty.Register("EventName", typeof(string), typeof(EventTrigger),
                new FrameworkPropertyMetadata("Loaded", OnEventNameChanged));

        private static readonly MethodInfo onEventMethod =
            typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);

        private EventInfo hookedEvent;
        private Delegate handler;

        public EventTrigger()
        {
        }

        public EventTrigger(string eventName)
        {
            EventName = eventName;
        }

        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        protected override void OnAttached()
        {
            HookEvent();
        }

        protected override void OnDetaching()
        {
            UnhookEvent();
        }

        private static void OnEventNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var trigger = (EventTrigger)d;
            if (trigger.AssociatedObject == null) return;

            trigger.UnhookEvent();
            trigger.HookEvent();
        }

        /// <summary>
        /// The event is looked up only on the attached element itself, whereas the package's
        /// EventTrigger can also listen on another source through SourceObject or SourceName; this
        /// stub has no such properties.
        /// </summary>
        private void HookEvent()
        {
            if (AssociatedObject == null || string.IsNullOrEmpty(EventName)) return;

            var eventInfo = AssociatedObject.GetType().GetEvent(EventName);
            if (eventInfo == null)
                throw new ArgumentException(
                    $"{AssociatedObject.GetType().Name} has no event named {EventName}.");

            // Any handler type taking (object, some EventArgs) binds to OnEvent.
            handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, onEventMethod);
            eventInfo.AddEventHandler(AssociatedObject, handler);
            hookedEvent = eventInfo;
        }

        private void UnhookEvent()
        {
            if (hookedEvent == null) return;

            hookedEvent.RemoveEventHandler(AssociatedObject, handler);
            hookedEvent = null;
            handler = null;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }
}
