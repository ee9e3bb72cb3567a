/*
 * Finds the entry assembly's settings object once, during type initialization, and exposes it. The
 * result is null when there is no entry assembly or no settings class.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.Linq;

namespace Xt.Settings
{
    /// <summary>
    /// Gets the application settings of startup assembly (entry assembly).
    /// </summary>
    public static class SettingsManager
    {
        #region Fields
        private static readonly ApplicationSettingsBase settings = GetSettings();
        #endregion

        #region Methods
        private static ApplicationSettingsBase GetSettings()
        {
            // The method returns settings of startup assembly.
            var asm = Assembly.GetEntryAssembly();
            if (asm != null)
            {
                // Takes the first type in the assembly that derives from ApplicationSettingsBase
                // and ignores any others.
                var type = asm.GetTypes().FirstOrDefault(t => t.IsSubclassOf(typeof(ApplicationSettingsBase)));
                if (type != null)
                {
                    // Prefers the static Default instance so callers share the object the
                    // application itself uses.
                    var prop = type.GetProperty("Default", BindingFlags.Public | BindingFlags.Static);
                    if (prop != null)
                    {
                        return prop.GetValue(null, null) as ApplicationSettingsBase;
                    }
                    // Without Default, a new instance is built, which needs a public parameterless
                    // constructor.
                    return Activator.CreateInstance(type) as ApplicationSettingsBase;
                }
            }
            return null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the application settings.
        /// </summary>
        public static ApplicationSettingsBase Settings { get { return settings; } }
        #endregion
    }
}
