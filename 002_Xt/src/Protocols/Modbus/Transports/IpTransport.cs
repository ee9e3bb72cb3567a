using System;
using System.Collections.Generic;
using Xt.Data;
using Xt.Protocols.Modbus.Connections;
using Xt.Protocols.Modbus.Errors;
using Xt.Protocols.Modbus.Messages;
using Buffer = Xt.Data.Buffer;

namespace Xt.Protocols.Modbus.Transports
{
    /// <summary>
    /// Class that manages the creation, validation, parsing,
    /// of the exchange of Modbus TCP/IP ADUs and its
    /// encapsulated Modbus PDU (despite of Modbus function logic).
    /// </summary>
    public class IpTransport : Transport
    {
        private ushort _nextTransactionId;
        /// <summary>
        /// Collects incoming bytes across DataReceived calls until a full frame is available.
        /// </summary>
        private Buffer _reader = new Buffer(null);
        private IpTransportHeader _header = new IpTransportHeader();
        /// <summary>
        /// Pending replies are looked up by transaction id; broadcasts are never added because no
        /// reply comes back.
        /// </summary>
        private IDictionary<ushort, Transaction> _transactions = new Dictionary<ushort, Transaction>();

        public IpTransport(IConnection connection)
            : base(connection)
        {
            Connection.DataReceived += OnConnectionDataReceived;
        }

        public override void Dispose()
        {
            base.Dispose();

            if (Connection != null)
            {
                Connection.DataReceived -= OnConnectionDataReceived;
            }
            if (Connection != null && Connection.IsOpen)
            {
                Connection.Close();
            }

            // Transactions still pending are disposed, which stops their timeout timers.
            foreach (KeyValuePair<ushort, Transaction> kvp in _transactions)
            {
                kvp.Value.Dispose();
            }
        }

        public override void SendRequest(Transaction transaction)
        {
            ushort id = GetNextTransactionId();
            Buffer adu = GetAdu(id, transaction);

            if (!transaction.IsBroadcast)
            {
                // The id is registered before writing so that a quick reply can still be matched.
                _transactions.Add(id, transaction);
            }
            OnSendingRequest(transaction);
            // The timeout starts before Write, so a reply that comes back at once finds it
            // running and stops it.
            transaction.Start(CreateTimeoutHandler(id));
            Connection.Write(adu);

            if (transaction.IsBroadcast)
            {
                transaction.HandleResponse(null);
            }
        }

        private ushort GetNextTransactionId()
        {
            // Wraps from 65535 to 0, and the first id sent is 1.
            return ++_nextTransactionId;
        }

        private Buffer GetAdu(ushort id, Transaction transaction)
        {
            Buffer buffer = transaction.Adu;

            if (buffer == null)
            {
                buffer = BuildAdu(id, transaction);
            }
            else
            {
                // Reused ADU on a retry or repeat: writing the new id keeps the stale reply from
                // being matched.
                buffer.WriteUInt16(id, 0);
            }

            return buffer;
        }

        private Buffer BuildAdu(ushort id, Transaction transaction)
        {
            Buffer pdu = transaction.Request.ToBuffer();
            Buffer adu = Frame(id, transaction.Unit, pdu);
            transaction.Adu = adu;
            return adu;
        }

        private Buffer Frame(ushort id, byte unit, Buffer pdu)
        {
            Buffer adu = new Buffer();

            // Modbus TCP/IP header has 7 bytes
            adu.PushUInt16(id);                  // - Transaction Id
            adu.PushUInt16(0);                   // - Protocol Id
            // Length counts the unit byte plus the PDU. For example, a 5-byte PDU gives 6.
            adu.PushUInt16((ushort)(pdu.Length + 1)); // - The +1 considers PDU+Unit length
            adu.PushUInt8(unit);                 // - Unit

            // PDU of previous layer (Modbus data)
            adu.PushBuffer(pdu);

            return adu;
        }

        private Action CreateTimeoutHandler(ushort id)
        {
            return () =>{
                // Removes the pending entry, so a reply that arrives after the timeout is skipped
                // as unknown.
                if (_transactions.ContainsKey(id))
                {
                    _transactions.Remove(id);
                }
            };
        }

        private void OnConnectionDataReceived(object sender, BufferEventArgs args)
        {
            _reader.PushBuffer(args.Buffer);

            // Process response header if not yet processed
            if (_header.Id == -1 && _reader.Length >= 7)
            {
                _header.Read(_reader);
            }

            // Process response data if header has been processed
            if (_header.Id != -1 && _reader.Length >= _header.Length)
            {
                HandleFrameData();
            }
        }

        private void HandleFrameData()
        {
            Transaction transaction;

            // Try to find transaction from response ID
            bool transactionFound = _transactions.TryGetValue((ushort)_header.Id, out transaction);
            if (!transactionFound)
            {
                // A reply with no pending transaction, such as a timed-out one, is discarded so
                // the stream stays aligned.
                SkipResponseData();

                // Process rest of reader data
                OnConnectionDataReceived(this, new BufferEventArgs(new Buffer()));
                return;
            }

            // Removed before validation, so a malformed reply fails this transaction instead of
            // leaving it to time out.
            _transactions.Remove((ushort)_header.Id);

            Exception exception = _header.Validate(transaction);
            if (exception != null)
            {
                SkipResponseData();
                transaction.HandleError(exception);

                // Process rest of reader data
                OnConnectionDataReceived(this, new BufferEventArgs(new Buffer()));
                return;
            }

            Buffer data = _reader.ShiftBuffer(_header.Length);

            // Reset before completing the transaction, so requests sent from completion handlers
            // do not see the old header state.
            _header.Reset();

            Request request = transaction.Request;

            try
            {
                Response response = request.CreateResponse(data);
                transaction.HandleResponse(response);
            }
            catch (Exception exc)
            {
                // A PDU that fails to parse becomes an error on the transaction and can be
                // retried.
                transaction.HandleError(exc);
            }

            // Process rest of reader data
            OnConnectionDataReceived(this, new BufferEventArgs(new Buffer()));
        }

        private void SkipResponseData()
        {
            // Skip response data, if any
            if (_header.Length > 0)
            {
                _reader.ShiftBytes(_header.Length);
            }

            // Reset response variable
            _header.Reset();
        }
    }
}
