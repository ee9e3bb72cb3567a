using System.ComponentModel;
using System.Windows.Forms;

namespace Xt.Services.CommonDialogs
{
    /// <summary>
    /// Base class for Xt file dialogs.
    /// </summary>
    /// <typeparam name="T">A <see cref="FileDialog"/> type.</typeparam>
    internal abstract class XtFileDialog<T> : XtCommonDialog<T>, IFileDialog where T : FileDialog
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="XtFileDialog{T}"/> class.
        /// </summary>
        /// <param name="dialog">The <see cref="FileDialog"/> type.</param>
        protected XtFileDialog(T dialog) : base(dialog) { }
        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether the dialog box automatically adds an extension to a file name if the user omits the file name extension.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box adds an extension to a file name if the user omits an extension; otherwise, <see langword="false" />. The default value is <see langword="true" />.
        /// </value>
        public bool AddExtension { get { return dialog.AddExtension; } set { dialog.AddExtension = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether the dialog box displays a warning if the user specifies a file name that does not exist.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box displays a warning when the user specifies a file name that does not exist; otherwise, <see langword="false" />.
        /// </value>
        public bool CheckFileExists { get { return dialog.CheckFileExists; } set { dialog.CheckFileExists = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether the dialog box displays a warning if the user specifies a path that does not exist.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box displays a warning when the user specifies a path that does not exist; otherwise, <see langword="false" />.
        /// </value>
        public bool CheckPathExists { get { return dialog.CheckPathExists; } set { dialog.CheckPathExists = value; } }
        /// <summary>
        /// Gets or sets default file name extension.
        /// </summary>
        /// <value>
        /// The default file name extension. The returned string does not include the period. The default value is an empty string ("").
        /// </value>
        public string DefaultExt { get { return dialog.DefaultExt; } set { dialog.DefaultExt = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether the dialog box returns the location of the file referenced by the shortcut or whether it returns the location of the shortcut (.lnk).
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box returns the path pointed to by the selected shortcut; <see langword="false" /> if the returned path should be that of the shortcut (.lnk) itself.
        /// </value>
        public bool DereferenceLinks { get { return dialog.DereferenceLinks; } set { dialog.DereferenceLinks = value; } }
        /// <summary>
        /// Gets or sets a string containing the file name selected in the file dialog box.
        /// </summary>
        /// <value>
        /// The file name selected in the file dialog box.
        /// </value>
        public string FileName { get { return dialog.FileName; } set { dialog.FileName = value; } }
        /// <summary>
        /// Gets an array of file names for all selected files.
        /// </summary>
        /// <value>
        /// An array of file names.
        /// </value>
        public string[] FileNames { get { return dialog.FileNames; } }
        /// <summary>
        /// Gets or sets the current file name filter string, which determines the choices that appear in the "Save as file type" or "Files of type" box in the dialog box.
        /// </summary>
        /// <value>
        /// The file filtering options available in the dialog box.
        /// </value>
        public string Filter { get { return dialog.Filter; } set { dialog.Filter = value; } }
        /// <summary>
        /// Gets or sets the index of the filter currently selected in the file dialog box.
        /// </summary>
        /// <value>
        /// The position number of the selected file name filter. The number 1 identifies the first filter in the <see cref="Filter"/> property; 2 identifies the second filter; and so on. The default value is 1.
        /// </value>
        public int FilterIndex { get { return dialog.FilterIndex; } set { dialog.FilterIndex = value; } }
        /// <summary>
        /// Gets or sets the initial directory displayed by the file dialog box.
        /// </summary>
        /// <value>
        /// The initial directory displayed by the file dialog box. The default is an empty string ("").
        /// </value>
        public string InitialDirectory { get { return dialog.InitialDirectory; } set { dialog.InitialDirectory = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether the dialog box restores the current directory before closing.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box restores the current directory to its original value if the user changed the directory while searching for files; otherwise, <see langword="false" />.
        /// </value>
        public bool RestoreDirectory { get { return dialog.RestoreDirectory; } set { dialog.RestoreDirectory = value; } }
        /// <summary>
        /// Gets or sets the file dialog box title.
        /// </summary>
        /// <value>
        /// The file dialog box title. The default value is an empty string ("").
        /// </value>
        public string Title { get { return dialog.Title; } set { dialog.Title = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether the dialog box accepts only valid Win32 file names.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box accepts only valid Win32 file names; otherwise, <see langword="false" />.
        /// </value>
        public bool ValidateNames { get { return dialog.ValidateNames; } set { dialog.ValidateNames = value; } }
        #endregion

        #region Events
        /// <summary>
        /// Occurs when the user clicks on the Open or Save button on a file dialog box.
        /// </summary>
        public event CancelEventHandler FileOk { add => dialog.FileOk += value; remove => dialog.FileOk -= value; }
        #endregion
    }
}
