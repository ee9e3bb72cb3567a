using System;

namespace Xt.Data
{
    /// <summary>
    /// The handler receives the same Buffer instance, so shifting from it changes it for every
    /// other handler too.
    /// </summary>
    public class BufferEventArgs : EventArgs
    {
        // Fields.
        private Buffer _buffer;

        #region Public Properties

        /// <summary>
        /// Gets the buffer.
        /// </summary>
        /// <value>
        /// The buffer.
        /// </value>
        public Buffer Buffer
        {
            get { return _buffer; }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BufferEventArgs"/> class.
        /// </summary>
        public BufferEventArgs(Buffer buffer)
        {
            _buffer = buffer;
        }

        #endregion
    }
}
