using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows;

using Xt.Settings;

namespace Xt.Extensions
{
    /// <summary>
    /// A binding whose source is always SettingsManager.Settings, with a NullValidator added in
    /// both constructors.
    /// </summary>
    public class SettingBindingExtension : Binding
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingBindingExtension"/> class.
        /// </summary>
        public SettingBindingExtension() {
            Initialize();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingBindingExtension"/> class.
        /// </summary>
        /// <param name="path">The path.</param>
        public SettingBindingExtension(string path) : base(path) {
            Initialize();
        }

        #endregion

        private void Initialize()
        {
            // The settings object is read when the binding is constructed. If that reference is
            // replaced later, this binding does not follow it.
            Source = SettingsManager.Settings;
            ValidationRules.Add(new NullValidator());
        }
    }
}
