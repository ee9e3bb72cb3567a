using System;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Xt.Resources
{
    /// <summary>
    /// Gets the resources from the startup assembly (entry assembly).
    /// </summary>
    public static class ResourcesManager
    {
        #region Fields
        /// <summary>
        /// Resolved once, on first use of the class. It is null when there is no entry assembly or
        /// the entry assembly has no Properties.Resources type.
        /// </summary>
        private static PropertyInfo cultureProp = GetCulture();
        #endregion

        #region Methods
        private static PropertyInfo GetCulture()
        {
            // The method returns the Culture property of the internal Resources type of startup assembly.
            var asm = Assembly.GetEntryAssembly();
            if (asm != null)
            {
                // Get the full name of the internal Resources of the startup assembly.
                var resName = asm.GetName().Name + ".Properties.Resources";
                // Search for the type that has the full name.
                var type = asm.GetTypes().FirstOrDefault(t => t.FullName == resName);
                // The Culture property of a generated resources class is internal, hence
                // NonPublic.
                if (type != null)
                {
                    // Returns the Culture property of the type.
                    return type.GetProperty("Culture", BindingFlags.Static | BindingFlags.NonPublic);
                }
            }

            return null;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Culture to use in resource lookups.
        /// </summary>
        public static CultureInfo Culture
        {
            get
            {
                // The first way to go.
                if (cultureProp != null)
                {
                    // Returns null when the entry assembly's culture cannot be reached, even if
                    // this library's own resources have a culture set.
                    return cultureProp.GetValue(null, null) as CultureInfo;
                }

                return null;
            }

            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // The first way to go.
                if (cultureProp != null)
                {
                    // Both the entry assembly's resources and this library's are set, so both look
                    // up strings in the same language.
                    cultureProp.SetValue(null, value, null);
                }

                // The second way to go.
                Properties.Resources.Culture = value;
            }
        }
        #endregion
    }
}
