using System.Windows.Forms;

namespace Xt.Services.CommonDialogs
{
    /// <summary>
    /// Displays a standard <see cref="OpenFileDialog"/>, that prompts users to select a file to open, and allows programmatic access to the file system to bring in streams of any type.
    /// </summary>
    internal class XtOpenFileDialog : XtFileDialog<OpenFileDialog>, IOpenFileDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XtOpenFileDialog"/> class.
        /// </summary>
        public XtOpenFileDialog() : base(new OpenFileDialog()) { }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box allows multiple files to be selected.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box allows multiple files to be selected; otherwise, <see langword="false" />. The default value is <see langword="false" />.
        /// </value>
        public bool Multiselect { get { return dialog.Multiselect; } set { dialog.Multiselect = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether the read-only check box is selected.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the read-only check box is selected; otherwise, <see langword="false" />. The default value is <see langword="false" />.
        /// </value>
        public bool ReadOnlyChecked { get { return dialog.ReadOnlyChecked; } set { dialog.ReadOnlyChecked = value; } }
        /// <summary>
         /// Gets the file name and extension for the file selected in the dialog box. The file name does not include the path.
         /// </summary>
         /// <value>
         /// A <see cref="string"/> that contains the file name and extension, without a path, for the file selected in the dialog box.
         /// </value>
        public string SafeFileName { get { return dialog.SafeFileName; } }
        /// <summary>
        /// Gets an array of file names and extensions for all the selected files in the dialog box. The file names do not include the path.
        /// </summary>
        /// <value>
        /// An array of <see cref="string"/> values that contains the file names and extensions, without paths, for all the files that are selected in the dialog box.
        /// </value>
        public string[] SafeFileNames { get { return dialog.SafeFileNames; } }
        /// <summary>
        /// Gets or sets a value indicating whether a read-only check box is displayed unselected or not displayed in the dialog box.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the read-only check box is displayed; otherwise, <see langword="false" />. The default value is <see langword="false" />.
        /// </value>
        public bool ShowReadOnly { get { return dialog.ShowReadOnly; } set { dialog.ShowReadOnly = value; } }

        /// <summary>
        /// Opens the file selected with the <see cref="FileDialog.OpenFile"/> method.
        /// </summary>
        /// <returns></returns>
        public System.IO.Stream OpenFile()
        {
            return dialog.OpenFile();
        }
    }

    /// <summary>
    /// Displays a standard <see cref="PrintDialog"/>, which allows users to select a printer and choose the portions of the document to print.
    /// </summary>
    internal class XtPrintDialog : IPrintDialog
    {
        private System.Windows.Controls.PrintDialog printDialog = new System.Windows.Controls.PrintDialog();

        /// <summary>
        /// Gets or sets the maximum print page range that the user can specify.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> that represents the value of the upper bound of the page range. The default value is the value of the maximum   <see cref="uint"/>.
        /// </value>
        public uint MaxPage { get => printDialog.MaxPage; set => printDialog.MaxPage = value; }
        /// <summary>
        /// Gets or sets a number that represents the minimum page number that the user can specify for the print range.
        /// </summary>
        /// <value>
        /// An <see cref="int"/> that represents the value of the minimum page number. The default value is 0.
        /// </value>
        public uint MinPage { get => printDialog.MinPage; set => printDialog.MinPage = value; }
        /// <summary>
        /// Gets or sets the pages to print to by indicating the starting and ending page numbers.
        /// </summary>
        /// <value>
        /// A <see cref="PageRange"/> that contains the page numbers to print. The  <see cref="PageRange.PageFrom" /> property represents the starting page number and the <see cref="PageRange.PageTo" /> property represents the ending page number.
        /// </value>
        public System.Windows.Controls.PageRange PageRange { get => printDialog.PageRange; set => printDialog.PageRange = value; }
        /// <summary>
        /// Gets or sets a value indicating whether the user specified to print the document based on a range of pages.
        /// </summary>
        /// <value>
        /// A <see cref="PageRangeSelection"/> enumeration. The default value is the <seealso cref="PageRangeSelection.AllPages"/> member of the enumeration.
        /// </value>
        public System.Windows.Controls.PageRangeSelection PageRangeSelection { get => printDialog.PageRangeSelection; set => printDialog.PageRangeSelection = value; }
        /// <summary>
        /// Gets the printable area height, in device-independent units (1/96
        /// of an inch), of the printer associated with the default <see cref="PrintTicket"/> for the print queue.
        /// </summary>
        /// <value>
        /// An <see cref="double"/> that represents the printable height.
        /// </value>
        public double PrintableAreaHeight => printDialog.PrintableAreaHeight;
        /// <summary>
        /// Gets the printable area width, in device-independent units (1/96
        /// of an inch), of the printer associated with the default <see cref="PrintTicket"/> for the print queue.
        /// </summary>
        /// <value>
        /// An <see cref="double"/> that represents the printable width.
        /// </value>
        public double PrintableAreaWidth => printDialog.PrintableAreaWidth;
        /// <summary>
        /// Gets or sets a <see cref="PrintQueue"/> object that represents a print queue for a printer.
        /// </summary>
        /// <value>
        /// A <see cref="PrintQueue"/> object that represents a print queue.
        /// </value>
        public System.Printing.PrintQueue PrintQueue { get => printDialog.PrintQueue; set => printDialog.PrintQueue = value; }
        /// <summary>
        /// Gets or sets a <see cref="PrintTicket"/> object that controls various printing
        /// options, including information about the specified printer, paper size, and print quality.
        /// </summary>
        /// <value>
        /// A <see cref="PrintTicket"/> object.
        /// </value>
        public System.Printing.PrintTicket PrintTicket { get => printDialog.PrintTicket; set => printDialog.PrintTicket = value; }
        /// <summary>
        /// Gets or sets a value indicating whether the dialog box is displayed with the option to print a page range.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if enable specifying a page range to be printed; otherwise, <see langword="false" />. The default value is <see langword="true" />.
        /// </value>
        public bool UserPageRangeEnabled { get => printDialog.UserPageRangeEnabled; set => printDialog.UserPageRangeEnabled = value; }

        /// <summary>
        /// Sends the output of a DocumentPaginator to the printer and specifies a descriptive name of the document black to track its progress in the print queue.
        /// </summary>
        /// <param name="documentPaginator">A <see cref="DocumentPaginator"/> that represents the output.</param>
        /// <param name="description">A descriptive name of the document to track its progress in the print queue.</param>
        public void PrintDocument(System.Windows.Documents.DocumentPaginator documentPaginator, string description)
        {
            printDialog.PrintDocument(documentPaginator, description);
        }

        /// <summary>
        /// Sends the specified visual object to the printer and specifies a descriptive name of the document to track its progress in the print queue.
        /// </summary>
        /// <param name="visual">The <see cref="Visual"/> object to print.</param>
        /// <param name="description">A descriptive name of the document to track its progress in the print queue.</param>
        public void PrintVisual(System.Windows.Media.Visual visual, string description)
        {
            printDialog.PrintVisual(visual, description);
        }

        /// <summary>
        /// Runs a standard Print dialog box with a specified owner.
        /// </summary>
        /// <returns>
        /// <see langword="true" /> if the owner is not set; <see langword="true" />, if the owner window is not <see langword="null" /> and the modal dialog result is true; otherwise, <see langword="false" />.
        /// </returns>
        public bool? ShowDialog() => printDialog.ShowDialog();
    }

    /// <summary>
    /// Displays a standard <see cref="SaveFileDialog"/>, that allows users to select a location and save a file, and allows programmatic access to the file system to bring in streams of any type.
    /// </summary>
    internal class XtSaveFileDialog : XtFileDialog<SaveFileDialog>, ISaveFileDialog
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="XtSaveFileDialog"/> class.
        /// </summary>
        public XtSaveFileDialog() : base(new SaveFileDialog()) { }

        /// <summary>
        /// Gets or sets a value indicating whether the dialog box asks if you want to create a file that does not exist.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box  prompts the user for permission to create a file if the user specifies a file that does not exist; otherwise, <see langword="false" />.
        /// </value>
        public bool CreatePrompt { get { return dialog.CreatePrompt; } set { dialog.CreatePrompt = value; } }
        /// <summary>
        /// Gets or sets a value indicating whether the Save As dialog box displays a warning if the user specifies a file name that already exists.
        /// </summary>
        /// <value>
        /// <see langword="true" /> if the dialog box displays a warning  when the user specifies a file name that already exists; otherwise, <see langword="false" />.
        /// </value>
        public bool OverwritePrompt { get { return dialog.OverwritePrompt; } set { dialog.OverwritePrompt = value; } }

        /// <summary>
        /// Opens the file selected with the <see cref="FileDialog.OpenFile"/> method.
        /// </summary>
        /// <returns></returns>
        public System.IO.Stream OpenFile()
        {
            return dialog.OpenFile();
        }
    }
}
