using Xt.Mvvm;
using System.Globalization;
using System.Windows.Markup;

namespace Xt.Windows
{
    /// <summary>
    /// Provides services for Xt windows.
    /// <para>Implements singleton pattern.</para>
    /// </summary>
    public class WindowManager : ObservableObject
    {
        #region Constructors
        private WindowManager()
        {
        }
        #endregion

        #region Instance
        /// <summary>
        /// Created eagerly, once per AppDomain. The private constructor keeps it the only instance.
        /// </summary>
        private static readonly WindowManager _instance = new WindowManager();
        /// <summary>
        /// Gets the single instance of this class.
        /// </summary>
        public static WindowManager Instance { get { return _instance; } }
        #endregion

        #region Methods
        /// <summary>
        /// Notifies all the Xt windows that the language registered was changed.
        /// </summary>
        public void UpdateLanguage()
        {
            // Language is computed from CurrentCulture on each read, so raising the change makes
            // every bound window pick up the current culture.
            OnPropertyChanged(nameof(Language));
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the XmlLanguage of CurrentCulture.
        /// </summary>
        public XmlLanguage Language { get { return XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag); } }
        #endregion
    }
}
