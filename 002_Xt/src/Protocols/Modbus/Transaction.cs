/*
 * Tracks one Modbus request through its timeout, response or error, and cancellation, and reports
 * each step through events. A transport calls Start before writing the frame, then HandleResponse
 * or HandleError; a one-shot timer calls HandleTimeout, which turns silence into a
 * ResponseTimeoutException error. Each handled response or error ends by raising Completed, which
 * the Master uses to free a concurrency slot and decide whether to retry or reschedule. A failure
 * count against MaxRetries drives ShouldRetry, and Interval with ScheduleExecution drives
 * repeating requests.
 */
using System;
using System.IO;
using System.Threading;
using Xt.Data;
using Xt.Protocols.Modbus.Errors;
using Xt.Protocols.Modbus.Messages;
using Buffer = Xt.Data.Buffer;

namespace Xt.Protocols.Modbus
{
    /// <summary>
    /// This class packs a request sent by the master,
    /// its response sent by the slave, and additional
    /// settings, let's say control information.
    /// You can instance this class when you need to specify
    /// custom behaviour for any Modbus request.
    /// Every transaction is done with a Modbus unit Id in mind,
    /// this unit Id means a single Modbus slave controller or an
    /// array of Modbus slave "controllers" (aka gateway), as in
    /// this way you can communicate (using a single TCP or serial port
    /// per/gateway) with any Modbus device.
    /// Custom settings and callbacks for responses, errors and
    /// completion are given through a `TransactionOptions` instance.
    /// </summary>
    public class Transaction : IDisposable
    {
        private bool _canceled = false;
        private uint _failures = 0;
        private Buffer _adu = null;
        private System.Timers.Timer _timeoutTimer = null;
        private System.Timers.Timer _executionTimer = null;
        /// <summary>
        /// Set when the timeout timer fires; the guards in HandleResponse and HandleError read it.
        /// </summary>
        private bool _timeoutTimerElapsed = false;
        private bool _timeoutTimerCanceled = false;

        public event EventHandler<ErrorEventArgs> ErrorOccurred;
        public event EventHandler<ResponseEventArgs> ResponseReceived;
        public event EventHandler<ResponseEventArgs> Completed;
        public event EventHandler TimeoutReached;
        public event EventHandler Canceled;

        public Request Request { get; set; }
        public byte Unit { get; set; }
        public uint MaxRetries { get; set; }
        public TimeSpan Timeout { get; set; }
        public TimeSpan Interval { get; set; }

        /// <summary>
        /// Once it holds a buffer, any further assignment throws, so a transport builds the frame
        /// once and reuses it on retries, as IpTransport does by rewriting only the id.
        /// </summary>
        public Buffer Adu
        {
            get
            {
                return _adu;
            }
            set
            {
                if (_adu != null)
                {
                    throw new Exception("ADU for this transaction has been already set.");
                }
                _adu = value;
            }
        }

        /// <summary>
        /// An Interval of -1 s, the constructor default, marks a one-shot request.
        /// </summary>
        public bool IsRepeatable => Interval.TotalSeconds != -1;
        /// <summary>
        /// With MaxRetries 3, failures 1 to 3 still retry and the fourth does not, so at most four
        /// attempts are made; with 0 there is no retry.
        /// </summary>
        public bool ShouldRetry => _failures <= MaxRetries;
        public bool IsCanceled => _canceled;
        /// <summary>
        /// IpTransport does not track a request to unit 0 and completes it at once with a null
        /// response.
        /// </summary>
        public bool IsBroadcast => Unit == 0;

        /// <summary>
        /// Timeout starts at zero and must be raised before Start, because System.Timers.Timer
        /// rejects a zero interval.
        /// </summary>
        public Transaction(Request request)
        {
            Request = request;
            Unit = 0;
            MaxRetries = 0;
            Timeout = TimeSpan.Zero;
            Interval = TimeSpan.FromSeconds(-1);
            _canceled = false;
            Adu = null;
            _failures = 0;
            _timeoutTimer = null;
            _executionTimer = null;
        }

        /// <summary>
        /// Only options that hold a value override the defaults set by the Request constructor.
        /// </summary>
        public Transaction(TransactionOptions options) : this(options.Request)
        {
            if (options.Unit.HasValue)
            {
                Unit = (byte)options.Unit;
            }

            if (options.MaxRetries.HasValue)
            {
                MaxRetries = (uint)options.MaxRetries;
            }

            if (options.Timeout.HasValue)
            {
                Timeout = (TimeSpan)options.Timeout;
            }

            if (options.Interval.HasValue)
            {
                Interval = (TimeSpan)options.Interval;
            }

            // Option callbacks are subscribed here, so they run before handlers added later, such
            // as the Master's Completed handler.
            if (options.OnResponse != null)
            {
                ResponseReceived += (s, a) => options.OnResponse(a.Response);
            }

            if (options.OnError != null)
            {
                ErrorOccurred += (s, a) => options.OnError(a.GetException());
            }

            if (options.OnComplete != null)
            {
                Completed += (s, a) => options.OnComplete(a.Exception, a.Response);
            }
        }

        /// <summary>
        /// Each call builds a fresh one-shot timer and clears both flags, so a retried transaction
        /// starts its timeout anew.
        /// </summary>
        public void Start(Action onTimeout)
        {
            _timeoutTimerElapsed = false;
            _timeoutTimerCanceled = false;

            _timeoutTimer = new System.Timers.Timer(Timeout.TotalMilliseconds);
            _timeoutTimer.AutoReset = false;
            _timeoutTimer.Elapsed += (s, e) =>
            {
                _timeoutTimerElapsed = true;
                HandleTimeout(onTimeout);
            };
            _timeoutTimer.Disposed += (s, e) =>
            {
                _timeoutTimerCanceled = true;
            };
            _timeoutTimer.Start();
        }

        /// <summary>
        /// An exception response counts as a failure; any other response, including the null used
        /// for broadcasts, resets the count to zero. Completed is raised even when canceled,
        /// because the Master's handler must release the executing slot.
        /// </summary>
        public void HandleResponse(Response response)
        {
            if (_timeoutTimer != null && _timeoutTimerElapsed)
            {
                return;
            }

            StopTimeout();

            if (response != null && response.IsException)
            {
                _failures++;
            }
            else
            {
                _failures = 0;
            }

            if (!IsCanceled)
            {
                OnResponseReceived(response);
            }

            OnCompleted(null, response);
        }

        public void HandleError(Exception exception)
        {
            // Once the timeout has fired, only the ResponseTimeoutException raised by
            // HandleTimeout itself gets through.
            if (_timeoutTimer != null && _timeoutTimerElapsed && !(exception is ResponseTimeoutException))
            {
                return;
            }

            StopTimeout();
            _failures++;

            if (!IsCanceled)
            {
                OnErrorOccurred(exception);
            }

            OnCompleted(exception, null);
        }

        /// <summary>
        /// Repeated calls return early, so Canceled fires once; the Master uses it to drop the
        /// transaction from its repeatable list.
        /// </summary>
        public void Cancel()
        {
            if (_canceled)
            {
                return;
            }
            _canceled = true;

            OnCanceled();
        }

        /// <summary>
        /// Interval zero runs the callback at once on the caller's thread; a positive interval runs
        /// it once after that delay on a timer.
        /// </summary>
        public void ScheduleExecution(Action cb)
        {
            if (Interval == TimeSpan.Zero)
            {
                cb();
            }
            else if (Interval.Ticks > 0)
            {
                _executionTimer = new System.Timers.Timer(Interval.TotalMilliseconds);
                _executionTimer.AutoReset = false;
                _executionTimer.Elapsed += (s, e) =>
                {
                    cb();
                };
                _executionTimer.Start();
            }
        }

        public void Dispose()
        {
            ErrorOccurred = null;
            ResponseReceived = null;
            Completed = null;
            TimeoutReached = null;
            Canceled = null;

            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer.Close();
                _timeoutTimer.Dispose();
                _timeoutTimer = null;
            }
            if (_executionTimer != null)
            {
                _executionTimer.Stop();
                _executionTimer.Close();
                _executionTimer.Dispose();
                _executionTimer = null;
            }
        }

        /// <summary>
        /// Disposing the timer raises its Disposed event, which sets _timeoutTimerCanceled.
        /// </summary>
        private void StopTimeout()
        {
            if (_timeoutTimer != null)
            {
                _timeoutTimer.Stop();
                _timeoutTimer.Close();
                _timeoutTimer.Dispose();
                _timeoutTimer = null;
            }
        }

        /// <summary>
        /// The transport's callback runs first, which in IpTransport forgets the request id so a
        /// late reply is skipped; HandleError then counts the timeout as a failure and raises
        /// Completed.
        /// </summary>
        private void HandleTimeout(Action cb)
        {
            if (_timeoutTimer != null && _timeoutTimerCanceled)
            {
                return;
            }

            _timeoutTimer = null;

            cb();

            if (!IsCanceled)
            {
                OnTimeoutReached();
            }

            HandleError(new ResponseTimeoutException("No response was received from the slave in the specified time."));
        }

        private void OnErrorOccurred(Exception exception)
        {
            ErrorOccurred?.Invoke(this, new ErrorEventArgs(exception));
        }

        private void OnResponseReceived(Response response)
        {
            ResponseReceived?.Invoke(this, new ResponseEventArgs(null, response));
        }

        private void OnCompleted(Exception exception, Response response)
        {
            Completed?.Invoke(this, new ResponseEventArgs(exception, response));
        }

        private void OnTimeoutReached()
        {
            TimeoutReached?.Invoke(this, null);
        }

        private void OnCanceled()
        {
            Canceled?.Invoke(this, null);
        }
    }
}
