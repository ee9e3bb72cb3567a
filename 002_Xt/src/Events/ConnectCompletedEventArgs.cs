using System.ComponentModel;
using System;

namespace Xt.Events
{
    public class ConnectCompletedEventArgs : AsyncCompletedEventArgs
    {
        #region Fields

        private readonly bool _connected;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the connected.
        /// </summary>
        /// <value>
        /// The connected.
        /// </value>
        public bool Connected
        {
            get
            {
                // RaiseExceptionIfNecessary throws if the operation failed or was cancelled, so
                // read Error and Cancelled before reading this.
                RaiseExceptionIfNecessary();
                return _connected;
            }
        }

        /// <summary>
        /// The base is always given a null user state, so this always returns null. It is hidden
        /// from editors and designers.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new object UserState
        {
            get
            {
                return base.UserState;
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="connected">if set to <c>true</c> [connected].</param>
        /// <param name="error">The error.</param>
        /// <param name="cancelled">if set to <c>true</c> [cancelled].</param>
        public ConnectCompletedEventArgs(bool connected, Exception error, bool cancelled)
            : base(error, cancelled, null)
        {
            _connected = connected;
        }

        #endregion
    }
}
