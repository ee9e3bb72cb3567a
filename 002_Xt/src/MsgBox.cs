using Xt.Properties;
using System.Windows;

namespace Xt
{
    /// <summary>
    /// Utility class that shows a message inside a <see cref="System.Windows.MessageBox"/>.
    /// </summary>
    public static class MsgBox
    {
        #region Fields
        /// <summary>
        /// Every box uses the resource assembly's name as its caption. It is read once, on first
        /// use of the class, so Application.ResourceAssembly must be set by then.
        /// </summary>
        private static string appName = Application.ResourceAssembly.GetName().Name;
        #endregion

        #region Methods
        /// <summary>
        /// Shows an information message box.
        /// </summary>
        /// <param name="text">The message.</param>
        public static MessageBoxResult ShowInformation(string text)
        {
            // Asterisk shows the same icon as Information.
            return MessageBox.Show(text, appName, MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Shows an information message box.
        /// </summary>
        /// <param name="format">The message format.</param>
        /// <param name="args">The arguments.</param>
        public static MessageBoxResult ShowInformation(string format, params object[] args)
        {
            // args go through string.Format, so literal braces in format must be doubled, e.g.
            // "{{0}}" shows "{0}".
            return ShowInformation(string.Format(format, args));
        }

        /// <summary>
        /// Shows a question message box.
        /// </summary>
        /// <param name="text">The message.</param>
        /// <param name="cancelButton">To show the cancel button.</param>
        public static MessageBoxResult ShowQuestion(string text, bool cancelButton)
        {
            // Cancel can come back only when cancelButton is true. Otherwise the user answers Yes
            // or No.
            return MessageBox.Show(text, appName, cancelButton ? MessageBoxButton.YesNoCancel : MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        /// <summary>
        /// Shows a question message box.
        /// </summary>
        /// <param name="format">The message format.</param>
        /// <param name="cancelButton">To show the cancel button.</param>
        /// <param name="args">The arguments.</param>
        public static MessageBoxResult ShowQuestion(string format, bool cancelButton, params object[] args)
        {
            // cancelButton sits before the params array so it is not taken into args.
            return ShowQuestion(string.Format(format, args), cancelButton);
        }

        /// <summary>
        /// Shows an exclamation message box.
        /// </summary>
        /// <param name="text">The message.</param>
        public static MessageBoxResult ShowExclamation(string text)
        {
            return MessageBox.Show(text, appName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Shows an exclamation message box.
        /// </summary>
        /// <param name="format">The message format.</param>
        /// <param name="args">The arguments.</param>
        public static MessageBoxResult ShowExclamation(string format, params object[] args)
        {
            return ShowExclamation(string.Format(format, args));
        }

        /// <summary>
        /// Shows an error message box.
        /// </summary>
        /// <param name="text">The message.</param>
        public static MessageBoxResult ShowError(string text)
        {
            // Hand shows the same icon as Error and Stop.
            return MessageBox.Show(text, appName, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// Shows an error message box.
        /// </summary>
        /// <param name="format">The message format.</param>
        /// <param name="args">The arguments.</param>
        public static MessageBoxResult ShowError(string format, params object[] args)
        {
            return ShowError(string.Format(format, args));
        }
        #endregion
    }
}
