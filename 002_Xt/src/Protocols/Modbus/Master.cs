using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xt.Protocols.Modbus.Connections;
using Xt.Protocols.Modbus.Messages;
using Xt.Protocols.Modbus.Transports;

namespace Xt.Protocols.Modbus
{
    /// <summary>
    /// Class that manages
    /// all the queued transactions
    /// and it handles the network connection state.
    /// Create it from a `MasterOptions` instance holding the
    /// transport to use; the master takes the connection from
    /// that transport and watches its state.
    /// Call `Dispose` to finish the connection with the slave
    /// and drop all the queued and repeatable transactions.
    /// </summary>

    public class Master : IDisposable
    {
        /// <summary>
        /// Shared by every Master instance, so all masters in the process serialize their queue
        /// changes through this one lock.
        /// </summary>
        private static readonly object _transactionLock = new object();
        /// <summary>
        /// Counts how many times the connection has opened, so the Connected event reports 1 on the
        /// first open and higher numbers on reconnects.
        /// </summary>
        private int _connectionCounter = 0;
        /// <summary>
        /// Requests handed to the transport and not yet completed; each completion decrements it,
        /// which lets ExecuteQueuedTransactions send more.
        /// </summary>
        private int _executingRequests = 0;
        /// <summary>
        /// Set on open so that Disconnected fires only once per open, even if the connection
        /// reports Closed repeatedly.
        /// </summary>
        private bool _connected = false;
        private bool _suppressTransactionErrors = false;

        public event EventHandler<ErrorEventArgs> ErrorOccurred;
        public event EventHandler<ConnectedEventArgs> Connected;
        public event EventHandler Disconnected;

        public ITransport Transport { get; private set; }
        public IConnection Connection { get; private set; }
        public bool IsConnected => Connection.IsOpen;

        private IList<Transaction> _transactionQueue = new List<Transaction>();
        private IList<Transaction> _repeatableTransactions = new List<Transaction>();

        private bool _retryOnException = true;
        /// <summary>
        /// With the default of 1, requests run strictly one after another.
        /// </summary>
        private uint _maxConcurrentRequests = 1;
        private ushort _defaultUnit = 1;
        private uint _defaultMaxRetries = 3;
        /// <summary>
        /// Applied only to transactions built from options that leave Timeout unset.
        /// </summary>
        private TimeSpan _defaultTimeout = TimeSpan.FromMilliseconds(100);

        /// <summary>
        /// Options are read once here; changing the MasterOptions object later has no effect on
        /// this master.
        /// </summary>
        public Master(MasterOptions options)
        {
            Transport = options.Transport;
            // Taken before SetupConnection, which subscribes to this connection's events.
            Connection = Transport.Connection;

            if (options.SuppressTransactionErrors.HasValue)
            {
                _suppressTransactionErrors = options.SuppressTransactionErrors.Value;
            }
            if (options.RetryOnException.HasValue)
            {
                _retryOnException = options.RetryOnException.Value;
            }
            if (options.MaxConcurrentRequests.HasValue)
            {
                _maxConcurrentRequests = options.MaxConcurrentRequests.Value;
            }
            if (options.DefaultUnit.HasValue)
            {
                _defaultUnit = options.DefaultUnit.Value;
            }
            if (options.DefaultMaxRetries.HasValue)
            {
                _defaultMaxRetries = options.DefaultMaxRetries.Value;
            }
            if (options.DefaultTimeout.HasValue)
            {
                _defaultTimeout = options.DefaultTimeout.Value;
            }

            SetupConnection();
        }

        /// <summary>
        /// Dispose method implementation.
        /// Call this method to finish the connection with
        /// the slave and stop all the running  and
        /// queued requests.
        /// </summary>
        public void Dispose()
        {
            // Cleared first so nothing is reported to subscribers while transactions and the
            // transport are torn down.
            ErrorOccurred = null;
            Connected = null;
            Disconnected = null;

            // Queued transactions are canceled before disposal so that a pending scheduled
            // callback sees IsCanceled and does not requeue them.
            foreach (Transaction t in _transactionQueue)
            {
                t.Cancel();
                t.Dispose();
            }
            _transactionQueue.Clear();

            // Repeatable transactions are disposed but not canceled; disposing stops their
            // interval timers.
            foreach (Transaction t in _repeatableTransactions)
            {
                t.Dispose();
            }
            _repeatableTransactions.Clear();

            if (Transport != null)
            {
                Transport.Dispose();
                Transport = null;
            }

            // After this, IsConnected throws because Connection is null.
            Connection = null;
        }

        /// <summary>
        /// The transaction passed in is wired up and queued as-is; no defaults are applied to it.
        /// </summary>
        public Transaction Execute(Transaction transaction)
        {
            Transaction t = CreateTransaction(transaction);
            ExecuteImplementation(transaction);
            return t;
        }

        public Transaction Execute(TransactionOptions options)
        {
            Transaction t = CreateTransaction(options);
            ExecuteImplementation(t);
            return t;
        }

        public Transaction ReadCoils(ushort address, ushort quantity, TransactionOptions options)
        {
            ReadCoilsRequest request = new ReadCoilsRequest(address, quantity);
            return Request(request, options);
        }

        public Transaction ReadInputRegisters(ushort address, ushort quantity, TransactionOptions options)
        {
            ReadInputRegistersRequest request = new ReadInputRegistersRequest(address, quantity);
            return Request(request, options);
        }

        public Transaction WriteSingleCoil(ushort address, bool state, TransactionOptions options)
        {
            WriteSingleCoilRequest request = new WriteSingleCoilRequest(address, state);
            return Request(request, options);
        }

        public Transaction WriteMultipleRegisters(ushort address, IEnumerable<ushort> values, TransactionOptions options)
        {
            WriteMultipleRegistersRequest request = new WriteMultipleRegistersRequest(address, values);
            return Request(request, options);
        }

        private void SetupConnection()
        {
            // Connection errors are forwarded to the master's ErrorOccurred event.
            Connection.ErrorOccurred += (s, e) => OnErrorOccurred(e.GetException());
            Connection.Opened += OnConnectionOpened;
            Connection.Closed += OnConnectionClosed;
        }

        private void OnConnectionOpened(object sender, EventArgs args)
        {
            _connected = true;
            _connectionCounter++;

            // Queue (or queue again) repeatable transactions
            QueueRepeatableTransactions();

            // Start execution of repeatable transactions
            ExecuteQueuedTransactions();

            // Emit connected event
            OnConnected(_connectionCounter);
        }

        private void OnConnectionClosed(object sender, EventArgs args)
        {
            if (_connected)
            {
                OnDisconnected();
                _connected = false;
            }
        }

        /// <summary>
        /// A repeatable transaction is kept in the repeatable list as well as queued, so it is
        /// queued again after a reconnect.
        /// </summary>
        private void ExecuteImplementation(Transaction transaction)
        {
            if (transaction.IsRepeatable)
            {
                AddRepeatableTransaction(transaction);
            }

            lock (_transactionLock)
            {
                _transactionQueue.Add(transaction);
            }

            ExecuteQueuedTransactions();
        }

        private Transaction Request(Request request, TransactionOptions options)
        {
            // Mutates the caller's options object, so reusing one options instance across calls
            // overwrites its Request.
            options.Request = request;
            return Execute(options);
        }

        /// <summary>
        /// Used for transactions the caller built, so their Unit, MaxRetries and Timeout stay as
        /// set on the transaction.
        /// </summary>
        private Transaction CreateTransaction(Transaction transaction)
        {
            CreateTransactionImplementation(transaction);
            return transaction;
        }

        private Transaction CreateTransaction(TransactionOptions options)
        {
            ApplyTransactionDefaults(options);

            Transaction transaction = new Transaction(options);

            CreateTransactionImplementation(transaction);
            return transaction;
        }

        private Transaction CreateTransactionImplementation(Transaction transaction)
        {
            // With a handler attached, ErrorOccurred always has a subscriber, so callers need not
            // attach their own.
            if (_suppressTransactionErrors)
            {
                // Avoid requiring to add checking for ERROR events
                // when master level suppressTransactionErrors is `true`
                transaction.ErrorOccurred += (s, e) => { };
            }

            // Every completion, whether response, error or timeout, goes back through the master
            // to update the running count and requeue.
            transaction.Completed += (s, e) => {
                OnTransactionCompleted(transaction, e.Exception, e.Response);
            };

            return transaction;
        }

        private void ApplyTransactionDefaults(TransactionOptions options)
        {
            // Only unset values are filled; explicit zero values are kept.
            if (!options.Unit.HasValue)
            {
                options.Unit = _defaultUnit;
            }
            if (!options.MaxRetries.HasValue)
            {
                options.MaxRetries = _defaultMaxRetries;
            }
            if (!options.Timeout.HasValue)
            {
                options.Timeout = _defaultTimeout;
            }
        }

        /// <summary>
        /// Cancelling the transaction removes it from the repeatable list, so it is not queued
        /// again on the next reconnect.
        /// </summary>
        private void AddRepeatableTransaction(Transaction transaction)
        {
            lock (_transactionLock)
            {
                _repeatableTransactions.Add(transaction);
            }

            // Start watching transaction cancellation
            transaction.Canceled += (s, e) => {
                lock (_transactionLock)
                {
                    if (_repeatableTransactions.Contains(transaction))
                    {
                        _repeatableTransactions.Remove(transaction);
                    }
                }
            };
        }

        private void QueueRepeatableTransactions()
        {
            lock (_transactionLock)
            {
                foreach (Transaction transaction in _repeatableTransactions)
                {
                    // One executed before the first open is queued already.
                    if (!_transactionQueue.Contains(transaction))
                    {
                        _transactionQueue.Add(transaction);
                    }
                }
            }
        }

        /// <summary>
        /// Sends from the head of the queue until it is empty or the concurrency limit is reached;
        /// called after every enqueue and completion.
        /// </summary>
        private void ExecuteQueuedTransactions()
        {
            lock (_transactionLock)
            {
                while (_transactionQueue.Count > 0 && _executingRequests < _maxConcurrentRequests)
                {
                    Transaction transaction = _transactionQueue.First();
                    _transactionQueue.Remove(transaction);

                    Transport.SendRequest(transaction);
                    // Counted after SendRequest; a broadcast completes inside SendRequest, so its
                    // decrement runs first and the count briefly drops below zero.
                    _executingRequests++;
                }
            }
        }

        /// <summary>
        /// Handle a transaction completed event.
        /// based on completion reason (error, response), this method will:
        /// a) don't do anything if transaction was canceled
        /// b) re-queue transaction if it should be retried
        /// c) schedule transaction execution if transaction is repeatable
        /// </summary>
        /// <param name="transaction">Transaction instance triggering the event</param>
        /// <param name="exception">Exception / error reason, if any</param>
        /// <param name="response">Response, if any</param>
        private void OnTransactionCompleted(Transaction transaction, Exception exception, Response response)
        {
            lock (_transactionLock)
            {
                // Runs for every completion, including canceled ones, so the slot is always freed.
                _executingRequests--;

                if (!transaction.IsCanceled)
                {
                    if (exception != null)
                    {
                        HandleError(transaction);
                    }
                    else if (response != null)
                    {
                        HandleResponse(transaction, response);
                    }
                    else if (transaction.IsRepeatable && IsConnected)
                    {
                        ScheduleExecution(transaction);
                    }
                }
            }

            // Runs outside the lock so any requeued transaction is sent, or a freed slot is used,
            // right away.
            ExecuteQueuedTransactions();
        }

        /// <summary>
        /// Handle a transaction error event.
        /// based on error conditions, this method will:
        /// a) re-queue the transaction if it should be retried
        /// b) schedule transaction execution if this is a repeatable transaction
        /// </summary>
        /// <param name="transaction">Transaction instance triggering the event</param>
        private void HandleError(Transaction transaction)
        {
            // Retry
            if (transaction.ShouldRetry)
            {
                // Retries go to the front of the queue so they run before newer requests.
                _transactionQueue.Insert(0, transaction);
            }

            // Schedule execution again
            else if (transaction.IsRepeatable && IsConnected)
            {
                ScheduleExecution(transaction);
            }
        }

        /// <summary>
        /// Handle a transaction response event.
        /// based on transaction completed conditions, this
        /// method will:
        /// a) re-queue the transaction if the response is an exception, it should be retried and retrying on exceptions is enabled
        /// b) otherwise schedule transaction execution if this is a repeatable transaction
        /// </summary>
        /// <param name="transaction">Transaction instance triggering the event</param>
        /// <param name="response">Response instance</param>
        private void HandleResponse(Transaction transaction, Response response)
        {
            // Exception responses are retried only while retries remain and RetryOnException is
            // enabled; otherwise they count as completed.
            if (response.IsException && transaction.ShouldRetry && _retryOnException)
            {
                _transactionQueue.Insert(0, transaction);
            }
            else if (transaction.IsRepeatable && IsConnected)
            {
                ScheduleExecution(transaction);
            }
        }

        /// <summary>
        /// Schedule transaction execution
        /// </summary>
        /// <param name="transaction">Transaction instance</param>
        private void ScheduleExecution(Transaction transaction)
        {
            // The callback runs on a timer thread, or immediately when Interval is zero.
            transaction.ScheduleExecution(() => {
                if (!transaction.IsCanceled)
                {
                    // Skipped when the transaction was canceled while it waited for its interval.
                    lock (_transactionLock)
                    {
                        _transactionQueue.Add(transaction);
                    }
                    ExecuteQueuedTransactions();
                }
            });
        }

        private void OnErrorOccurred(Exception exception)
        {
            ErrorOccurred?.Invoke(this, new ErrorEventArgs(exception));
        }

        private void OnConnected(int counter)
        {
            Connected?.Invoke(this, new ConnectedEventArgs(counter));
        }

        private void OnDisconnected()
        {
            Disconnected?.Invoke(this, null);
        }
    }
}
