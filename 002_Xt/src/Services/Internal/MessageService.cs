/*
 * Exposes the message-box helpers through IMessageService by forwarding each explicit interface
 * call unchanged to the matching MsgBox method. Callers that hold the service get the same
 * caption, buttons and icons as direct MsgBox calls.
 */
using System.Windows;

namespace Xt.Services.Internal
{
    /// <summary>
    /// Displays a message inside a <see cref="MessageBox"/>.
    /// </summary>
    internal class MessageService : IMessageService
    {
        MessageBoxResult IMessageService.ShowInformation(string text)
        {
            return MsgBox.ShowInformation(text);
        }

        /// <summary>
        /// Formatting is left to MsgBox, which applies string.Format with args before showing the
        /// text.
        /// </summary>
        MessageBoxResult IMessageService.ShowInformation(string format, params object[] args)
        {
            return MsgBox.ShowInformation(format, args);
        }

        /// <summary>
        /// With cancelButton false only Yes and No are offered, so Cancel can't be returned.
        /// </summary>
        MessageBoxResult IMessageService.ShowQuestion(string text, bool cancelButton)
        {
            return MsgBox.ShowQuestion(text, cancelButton);
        }

        MessageBoxResult IMessageService.ShowQuestion(string format, bool cancelButton, params object[] args)
        {
            return MsgBox.ShowQuestion(format, cancelButton, args);
        }

        MessageBoxResult IMessageService.ShowExclamation(string text)
        {
            return MsgBox.ShowExclamation(text);
        }

        MessageBoxResult IMessageService.ShowExclamation(string format, params object[] args)
        {
            return MsgBox.ShowExclamation(format, args);
        }

        MessageBoxResult IMessageService.ShowError(string text)
        {
            return MsgBox.ShowError(text);
        }

        MessageBoxResult IMessageService.ShowError(string format, params object[] args)
        {
            return MsgBox.ShowError(format, args);
        }
    }
}
