/*
 * Runs a function on the thread pool behind an indeterminate progress dialog and reports through
 * DialogResult whether it finished without cancellation. Callers take CancellationToken before
 * calling Execute and pass it into the function, because the token source is disposed when Execute
 * ends.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace GarteMex.ViewModels
{
    public class AsyncVM : ProgressVM
    {
        private readonly string m_caption;
        private CancellationTokenSource m_cancelSource;

        public CancellationToken CancellationToken
        {
            get
            {
                CancellationToken token = default;

                if (m_cancelSource != null)
                    token = m_cancelSource.Token;

                return token;
            }
        }

        public AsyncVM(string caption)
        {
            m_caption = caption;
            m_cancelSource = new CancellationTokenSource();

            IsIndeterminate = true;
            Status = m_caption;
        }

        public async Task<T> Execute<T>(Func<T> function)
        {
            T ret;

            if (function != null)
            {
                ret = await Task.Run(function);
                // A cancel requested while the function ran makes the result false, even though
                // its return value is still passed back.
                DialogResult = m_cancelSource != null && !m_cancelSource.IsCancellationRequested;
            }
            else
            {
                ret = default;
                DialogResult = false;
            }

            if (m_cancelSource != null)
                m_cancelSource.Dispose();

            return ret;
        }

        protected override void OnCancelling(CancelEventArgs e)
        {
            base.OnCancelling(e);

            // The cancel request is vetoed; the token is signalled instead, and the dialog result
            // is set once the function returns.
            e.Cancel = true;

            if (m_cancelSource != null)
                m_cancelSource.Cancel();
        }
    }
}
