using Xt.Localization;
using Xt.Resources;
using Xt.Services;
using Xt.Settings;
using Xt.Windows;
using System;
using System.Linq;
using System.Threading;
using System.Windows;

namespace Xt
{
    /// <summary>
    /// Represents an Xt application.
    /// </summary>
    public class XtApp : Application
    {
        #region Constructors
        /// <summary>
        /// Initialize a new instance of the <see cref="XtApp"/> class.
        /// </summary>
        public XtApp()
        {
            // Injects the application services.
            ServiceInjector.InjectServices();

            // Unhandled exceptions on any thread end in Crash.
            DispatcherUnhandledException += (s, e) => Crash(ThreadKind.UI, e.Exception);
            // ExceptionObject is cast with as, so a non-Exception object is logged as null. The
            // runtime ends the process once this handler returns.
            AppDomain.CurrentDomain.UnhandledException += (s, e) => Crash(ThreadKind.Background, e.ExceptionObject as Exception);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Updates the language to the current UI language, and notifies all the Xt windows about the update.
        /// </summary>
        public static void UpdateLanguage()
        {
            // Updates the Xt.Base UI language.
            var uiCulture = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = uiCulture;
            // The UI culture is copied to both localization and resource lookups before windows
            // are notified, so re-read strings come out in the new language.
            LocalizationManager.UICulture = uiCulture;
            ResourcesManager.Culture = uiCulture;

            // Notifies all the Xt windows about the update.
            WindowManager.Instance.UpdateLanguage();
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Raises the <see cref="Application.Startup"/> event.
        /// </summary>
        /// <param name="e">A <see cref="StartupEventArgs"/> that contains the event data.</param>
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            // Only the last command-line argument is kept, e.g. "/x doc.txt" gives doc.txt. With
            // no arguments FilePath is null.
            FilePath = e.Args.LastOrDefault();

            // Updates the UI language.
            UpdateLanguage();
        }

        /// <summary>
        /// Raises the <see cref="Application.Exit"/> event.
        /// </summary>
        /// <param name="e">An <see cref="ExitEventArgs"/> that contains the event data.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            // A settings class is required in the entry assembly, because without one Settings is
            // null.
            base.OnExit(e);

            // Saves the application settings.
            SettingsManager.Settings.Save();
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Handles UI and background failures alike. Shutdown is sent through the dispatcher
        /// because the background handler runs off the UI thread.
        /// </summary>
        private void Crash(ThreadKind threadKind, Exception exception)
        {
            // Log the exception.
            Logger.Error($"Unhandled exception at {threadKind} thread", exception);

            // Shows a message to the user.
            MsgBox.ShowError(global::Xt.Properties.Resources.AppUnexpectedError);

            // Closes the application.
            Dispatcher.Invoke(new Action(() =>
            {
                // Exit code 1 marks an abnormal end to the launching process.
                Shutdown(1);
            }));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the file path.
        /// </summary>
        public static string FilePath { get; private set; } = null;
        #endregion
    }
}
