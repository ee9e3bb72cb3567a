using System;
using System.ComponentModel;

namespace Xt.Events
{
    public class TransferCompletedEventArgs : RunWorkerCompletedEventArgs
    {
        #region Fields

        private readonly byte[] _result;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public byte[] Result
        {
            get
            {
                // Reading Result throws when the transfer failed or was cancelled, so check Error
                // and Cancelled first.
                RaiseExceptionIfNecessary();
                return _result;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TransferCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="error">Any error that occurred during the asynchronous operation.</param>
        /// <param name="cancelled">if set to <c>true</c> [cancelled].</param>
        public TransferCompletedEventArgs(byte[] result, Exception error, bool cancelled)
            : base(result, error, cancelled)
        {
            // The same array is passed to the base as its Result, so both refer to the same bytes.
            _result = result;
        }

        #endregion
    }
}
