/*
 * A templated WPF control that exposes a header text, an LED state and a buzzer flag as dependency
 * properties, so a style can bind to them and change them. The static constructor points WPF at a
 * default style keyed by this type, so the control's look comes from that style and not from code
 * here. LedStateEnum gives that style every LedState value, for example as a list to pick from.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GarteMex.Logic.Records;


namespace GarteMex.Controls
{
    public class RecordParamBox : Control
    {
        static RecordParamBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RecordParamBox), 
                new FrameworkPropertyMetadata(typeof(RecordParamBox)));
        }

        /// <summary>
        /// Registered without metadata, so the defaults are the type defaults: null for Header,
        /// default(LedState) for LedState and false for Buzzer.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", 
                typeof(String), 
                typeof(RecordParamBox));
        public String Header
        {
            get { return (String)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public static readonly DependencyProperty LedStateProperty =
            DependencyProperty.Register("LedState",
                typeof(LedState),
                typeof(RecordParamBox));
        public LedState LedState
        {
            get { return (LedState)GetValue(LedStateProperty); }
            set { SetValue(LedStateProperty, value); }
        }

        public static readonly DependencyProperty BuzzerProperty =
            DependencyProperty.Register("Buzzer",
                typeof(Boolean),
                typeof(RecordParamBox));
        public Boolean Buzzer
        {
            get { return (Boolean)GetValue(BuzzerProperty); }
            set { SetValue(BuzzerProperty, value); }
        }

        /// <summary>
        /// Enum.GetValues runs once here, and every caller shares the same Array instance, so
        /// changing its elements would change it for all users.
        /// </summary>
        private static readonly Array ledStateEnum = Enum.GetValues(typeof(LedState));
        public static Array LedStateEnum => ledStateEnum;
    }
}
