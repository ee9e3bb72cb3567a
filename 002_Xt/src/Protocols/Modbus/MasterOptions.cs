/*
 * Settings for a Master. A field left null keeps the Master's own default, and Transport supplies
 * the connection the Master watches.
 */
using System;
using Xt.Protocols.Modbus.Transports;

namespace Xt.Protocols.Modbus
{
    public class MasterOptions
    {
        public ITransport Transport;
        public bool? SuppressTransactionErrors;
        public bool? RetryOnException;
        public uint? MaxConcurrentRequests;
        public ushort? DefaultUnit;
        public uint? DefaultMaxRetries;
        public TimeSpan? DefaultTimeout;
    }
}
