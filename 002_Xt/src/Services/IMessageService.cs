using System.Windows;

namespace Xt.Services
{
    /// <summary>
    /// Shows messages to the user.
    /// </summary>
    public interface IMessageService
    {
        /// <summary>
        /// Shows an information message box.
        /// </summary>
        MessageBoxResult ShowInformation(string text);

        /// <summary>
        /// Shows an information message box.
        /// </summary>
        MessageBoxResult ShowInformation(string format, params object[] args);

        /// <summary>
        /// Shows a question message box.
        /// </summary>
        MessageBoxResult ShowQuestion(string text, bool cancelButton);

        /// <summary>
        /// Shows a question message box.
        /// </summary>
        MessageBoxResult ShowQuestion(string format, bool cancelButton, params object[] args);

        /// <summary>
        /// Shows an exclamation message box.
        /// </summary>
        MessageBoxResult ShowExclamation(string text);

        /// <summary>
        /// Shows an exclamation message box.
        /// </summary>
        MessageBoxResult ShowExclamation(string format, params object[] args);

        /// <summary>
        /// Shows an error message box.
        /// </summary>
        MessageBoxResult ShowError(string text);

        /// <summary>
        /// Shows an error message box.
        /// </summary>
        MessageBoxResult ShowError(string format, params object[] args);
    }
}
