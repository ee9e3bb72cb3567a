/*
 * Lets a XAML trigger run an ICommand, and keeps the attached element's IsEnabled in step with the
 * command's CanExecute. Command and Parameter are dependency properties. Changing either one, or a
 * CanExecuteChanged event from the current command, re-checks CanExecute against Parameter and
 * writes the result to the associated element. Invoke runs the command only when
 * CanExecute(Parameter) is true.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;

namespace GarteMex.Actions
{
    public class CommandAction : TriggerAction<FrameworkElement>
    {
        #region Command

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(nameof(Command), typeof(ICommand), typeof(CommandAction),
                new PropertyMetadata(OnCommandChanged));

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        #endregion

        #region Parameter

        public static readonly DependencyProperty ParameterProperty =
            DependencyProperty.Register(nameof(Parameter), typeof(object), typeof(CommandAction),
                new PropertyMetadata(OnParameterChanged));

        public object Parameter
        {
            get => GetValue(ParameterProperty);
            set => SetValue(ParameterProperty, value);
        }

        #endregion

        protected override void Invoke(object param)
        {
            // CanExecute is checked with Parameter even when Parameter is null and the trigger's
            // argument is passed on instead; for example, Parameter null and param "x" gives
            // CanExecute(null), then Execute("x").
            if (Command != null && Command.CanExecute(Parameter))
                Command.Execute(Parameter != null ? Parameter : param);
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CommandAction target)) return;

            // Unhooking the old command stops a replaced command from still setting this action's
            // element.
            if (e.OldValue != null)
                ((ICommand) e.OldValue).CanExecuteChanged -= target.OnCanExecuteChanged;
            if (e.NewValue != null)
                ((ICommand) e.NewValue).CanExecuteChanged += target.OnCanExecuteChanged;

            target.UpdateCanExecute();
        }

        private static void OnParameterChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is CommandAction target)) return;

            target.UpdateCanExecute();
        }

        private void OnCanExecuteChanged(object sender, System.EventArgs e)
        {
            UpdateCanExecute();
        }

        private void UpdateCanExecute()
        {
            // Before the action is attached, AssociatedObject is null, so a Command change at that
            // point leaves IsEnabled untouched.
            if (Command == null || AssociatedObject == null) return;

            AssociatedObject.IsEnabled = Command.CanExecute(Parameter);
        }
    }
}
