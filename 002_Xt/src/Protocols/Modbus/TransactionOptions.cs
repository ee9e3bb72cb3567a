using System;
using Xt.Protocols.Modbus.Messages;

namespace Xt.Protocols.Modbus
{
    /// <summary>
    /// Settings for a transaction built from a Request instance with any customized settings.
    /// </summary>
    public class TransactionOptions
    {
        /// <summary>
        /// Set by Master's request helpers; must be set when the options are passed straight to
        /// Execute.
        /// </summary>
        public Request Request;
        /// <summary>
        /// Narrowed to a byte when the transaction is built.
        /// </summary>
        public ushort? Unit;
        /// <summary>
        /// Leave null for a single request; see Transaction.IsRepeatable for how the interval is
        /// used.
        /// </summary>
        public TimeSpan? Interval;
        public TimeSpan? Timeout;
        public uint? MaxRetries;
        public Action<Response> OnResponse;
        public Action<Exception> OnError;
        public Action<Exception, Response> OnComplete;
    }
}
