using System.Runtime.InteropServices;
using System.Text;

namespace Xt
{
    /// <summary>
    /// Manages Windows initialization files (INI Files).
    /// </summary>
    public class IniFile
    {
        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        private string _path;

        /// <summary>
        /// Initializes a new instance of the <see cref="IniFile"/> class.
        /// </summary>
        /// <param name="path"></param>
        public IniFile(string path)
        {
            // Without a full path, the Windows profile functions look for the file in the Windows
            // directory rather than the working directory.
            _path = path;
        }

        /// <summary>
        /// Writes the specified value to the specified entry in the specified section.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public void WriteValue(string section, string key, string value)
        {
            WritePrivateProfileString(section, key, value, _path);
        }

        /// <summary>
        /// Returns the value for the specified entry in the specified section.
        /// </summary>
        /// <param name="section"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string ReadValue(string section, string key)
        {
            // The buffer holds at most 254 characters plus the terminator, so a longer value comes
            // back cut short. A missing key or section reads as an empty string because of the
            // empty default.
            var sb = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", sb, 255, _path);
            return sb.ToString();
        }
    }
}
