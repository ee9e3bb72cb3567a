using System;

namespace Xt.Events
{
    /// <summary>
    /// Result of a check, holding whether it was cancelled and whether the item was found. Both
    /// values are fixed at construction.
    /// </summary>
    public class CheckCompletedEventArgs : EventArgs
    {
        #region Fields

        private readonly bool _cancelled;
        private readonly bool _found;

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets a value indicating whether this <see cref="CheckCompletedEventArgs"/> is cancelled.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cancelled; otherwise, <c>false</c>.
        /// </value>
        public bool Cancelled
        {
            get { return _cancelled; }
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="CheckCompletedEventArgs"/> is found.
        /// </summary>
        /// <value>
        ///   <c>true</c> if found; otherwise, <c>false</c>.
        /// </value>
        public bool Found
        {
            get { return _found; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CheckCompletedEventArgs"/> class.
        /// </summary>
        /// <param name="cancelled">The cancelled.</param>
        /// <param name="found">The found.</param>
        public CheckCompletedEventArgs(bool cancelled, bool found)
            : base()
        {
            // Nothing here prevents Cancelled and Found from both being true, so readers should
            // test Cancelled first.
            _cancelled = cancelled;
            _found = found;
        }

        #endregion
    }
}
