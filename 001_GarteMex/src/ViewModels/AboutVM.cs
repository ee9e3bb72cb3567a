using System;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Input;
using Xt.Mvvm;
using Xt.Properties;

namespace GarteMex.ViewModels
{
    /// <summary>
    /// <see cref="Views.AboutV"/>의 상호 작용 논리
    /// </summary>
    public class AboutVM
    {
        #region Variables

        private readonly RelayCommand goToWebsiteCmd;

        private Assembly assem = Assembly.GetExecutingAssembly();
        private AssemblyName assemName = Assembly.GetExecutingAssembly().GetName();

        #endregion

        #region Properties

        public ICommand GoToWebsiteCmd => goToWebsiteCmd;

        public string WindowTitle => string.Format(Resources.AboutVTitleFormat, Resources.AboutVAbout, assemName.Name);

        public string Name => assemName.Name;

        public string Version
        {
            get
            {
                Version version = assemName.Version;
                return $"{Resources.AboutVVersion} {version.Major}.{version.Minor}.{version.Build}";
            }
        }

        public string Copyright
        {
            get
            {
                AssemblyCopyrightAttribute copyrightAttr = Attribute.GetCustomAttribute(assem, typeof(AssemblyCopyrightAttribute)) as AssemblyCopyrightAttribute;
                return copyrightAttr.Copyright;
            }
        }

        /// <summary>
        /// Only the host name of the configured address is displayed; scheme, port and path are
        /// dropped.
        /// </summary>
        public string Website => new Uri(GarteMex.Properties.Settings.Default.WebsiteUrl).Host;

        #endregion

        #region Constructors

        public AboutVM()
        {
            goToWebsiteCmd = new RelayCommand(GoToWebsite);
        }

        #endregion

        #region Methods

        private void GoToWebsite(object parameter)
        {
            // UseShellExecute lets the operating system open the address with its default handler
            // instead of treating it as a program to run.
            Process.Start(new ProcessStartInfo(GarteMex.Properties.Settings.Default.WebsiteUrl) { UseShellExecute = true });
        }

        #endregion
    }
}
