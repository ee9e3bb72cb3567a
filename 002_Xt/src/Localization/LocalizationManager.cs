using System.Globalization;
using System.Threading;

namespace Xt.Localization
{
    /// <summary>
    /// Keeps the UI culture the application is localized in.
    /// </summary>
    public static class LocalizationManager
    {
        #region Properties
        /// <summary>
        /// Gets or sets the UI culture of the current thread and of the threads started after it.
        /// </summary>
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set
            {
                Thread.CurrentThread.CurrentUICulture = value;
                CultureInfo.DefaultThreadCurrentUICulture = value;
            }
        }
        #endregion
    }
}
