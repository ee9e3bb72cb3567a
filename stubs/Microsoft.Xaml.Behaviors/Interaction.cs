// Stand-in for the Microsoft.Xaml.Behaviors package: the Interaction.Triggers attached property.
using System.Windows;

namespace Microsoft.Xaml.Behaviors
{
    /// <summary>
    /// Holds the triggers of an element; XAML fills them through GetTriggers.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction),
                new FrameworkPropertyMetadata(OnTriggersChanged));

        /// <summary>
        /// Gets the element's triggers, creating and attaching the collection on first use.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection();
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }

        private static void OnTriggersChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (e.OldValue as TriggerCollection)?.Detach();
            (e.NewValue as TriggerCollection)?.Attach(d);
        }
    }
}
