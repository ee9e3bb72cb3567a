using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using Xt.Events;

namespace Xt
{
    /// <summary>
    /// Manages the application updates.
    /// </summary>
    public class Updater
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="Updater"/> class.
        /// </summary>
        /// <param name="appsUrl">The URL of the apps.xml file.</param>
        public Updater(string appsUrl)
        {
            if (string.IsNullOrWhiteSpace(appsUrl))
            {
                // Blank or whitespace-only URLs are rejected as well as null.
                throw new ArgumentNullException();
            }

            _appsUrl = appsUrl;

            // WebClient progress is forwarded with this Updater as sender instead of the client.
            _client.DownloadProgressChanged += (s, e) =>
            {
                if (DownloadProgressChanged != null)
                {
                    DownloadProgressChanged(this, e);
                }
            };

            _client.DownloadFileCompleted += (s, e) =>
            {
                // A cancelled download never installs. A failed download is logged and stops here.
                if (e.Cancelled) return;
                if (e.Error != null)
                {
                    Logger.Error("Download updates failed", e.Error);
                    return;
                }
                // Installation starts directly from the completion handler, with no further call
                // from the caller.
                InstallUpdates();
            };
        }
        #endregion

        #region Fields
        private readonly string _appsUrl;
        private readonly WebClient _client = new WebClient();
        private string _url = null;
        private string _lang = null;
        #endregion

        #region Private Properties
        private bool CancelCheck { get; set; }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the installer path.
        /// </summary>
        /// <value>
        /// The installer path.
        /// </value>
        public string InstallerPath { get; private set; } = null;
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the check operation has completed.
        /// </summary>
        public event CheckCompletedEventHandler CheckForUpdatesCompleted;
        /// <summary>
        /// Occurs when the download progress changed.
        /// </summary>
        public event DownloadProgressChangedEventHandler DownloadProgressChanged;
        #endregion

        #region Methods
        /// <summary>
        /// Checks asynchronously if there are updates to the application.
        /// </summary>
        public void CheckForUpdatesAsync()
        {
            // Reset on every check, so a cancel from an earlier run does not mark this one as
            // cancelled.
            CancelCheck = false;

            ThreadPool.QueueUserWorkItem(p =>
            {
                // Checks updates asynchronously.
                bool available;

                try
                {
                    // Any failure, such as an unreachable or malformed apps.xml, is reported as no
                    // update rather than thrown to the caller.
                    available = CheckForUpdates();
                }
                catch (Exception ex)
                {
                    available = false;
                    Logger.Error("Check for updates failed", ex);
                }

                // Raises the check completed event.
                if (CheckForUpdatesCompleted != null)
                {
                    // Raised on a thread pool thread, so UI handlers must marshal to the
                    // dispatcher. Cancelling only sets the flag passed here, and the check itself
                    // still runs to the end.
                    CheckForUpdatesCompleted(this, new CheckCompletedEventArgs(CancelCheck, available));
                }
            });
        }

        /// <summary>
        /// Cancels the check asynchronously.
        /// </summary>
        public void CancelCheckAsync()
        {
            CancelCheck = true;
        }

        /// <summary>
        /// Downloads asynchronously the updates of the application, if available.
        /// </summary>
        public void DownloadUpdatesAsync()
        {
            // The language is captured on the calling thread because the pool thread may run under
            // a different culture.
            _lang = Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName;

            ThreadPool.QueueUserWorkItem(p =>
            {
                DownloadUpdates();
            });
        }

        /// <summary>
        /// Cancels the download task.
        /// </summary>
        public void CancelDownloadAsync()
        {
            // Cancellation comes back through DownloadFileCompleted with Cancelled set, which
            // skips installation.
            _client.CancelAsync();
        }
        #endregion

        #region Helpers
        private bool CheckForUpdates()
        {
            // GetEntryAssembly is null when the entry point is unmanaged. The resulting exception
            // ends in the logged failure path of CheckForUpdatesAsync.
            var asm = Assembly.GetEntryAssembly().GetName();

            // Gets the app data.
            var data = XElement
                .Load(_appsUrl)
                .Elements("app")
                .Where(a => (string)a.Element("name") == asm.Name)
                .Select(a => new
                {
                    Version = a.Element("version") == null ? null : new Version(a.Element("version").Value),
                    Url = (string)a.Element("url")
                })
                .SingleOrDefault();

            // Checks if there are updates.
            if (data != null && data.Version > asm.Version && !string.IsNullOrWhiteSpace(data.Url))
            {
                // Reached only for a strictly higher listed version. A missing version element
                // gives null, and a null Version never compares greater. A name listed twice makes
                // SingleOrDefault throw.
                _url = data.Url;
                // The installer keeps the URL's last segment as its file name, e.g. a URL ending
                // in /setup.exe gives setup.exe in the temp folder.
                InstallerPath = Path.Combine(Path.GetTempPath(), Path.GetFileName(_url));
                return true;
            }

            return false;
        }

        private void DownloadUpdates()
        {
            // Returns quietly unless an earlier check found an update, so a download must follow a
            // successful CheckForUpdatesAsync.
            if (string.IsNullOrWhiteSpace(_url))
            {
                return;
            }

            _client.DownloadFileAsync(new Uri(_url), InstallerPath);
        }

        private void InstallUpdates()
        {
            if (string.IsNullOrWhiteSpace(InstallerPath))
            {
                return;
            }

            // The installer gets silent, no-restart switches and the captured language, e.g.
            // /lang=en. Shutdown goes through the dispatcher because this runs on a WebClient
            // callback, not necessarily the UI thread.
            try
            {
                // Run the install.
                Process.Start(InstallerPath, $"/silent /norestart /lang={_lang}");
                // Closes this instance.
                Application.Current.Dispatcher.Invoke(new Action(() => Application.Current.Shutdown()));
            }
            catch (Exception ex)
            {
                Logger.Error("Install updates failed", ex);
                try
                {
                    // The downloaded installer is removed after a failed start. A failed delete is
                    // ignored so the logged error stays the original one.
                    File.Delete(InstallerPath);
                }
                catch (Exception) { }
            }
        }
        #endregion
    }
}
