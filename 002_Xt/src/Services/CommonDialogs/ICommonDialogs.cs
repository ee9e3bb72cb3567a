using System.ComponentModel;
using System.Windows.Forms;

namespace Xt.Services.CommonDialogs
{
    /// <summary>
    /// Represents a common dialog box.
    /// </summary>
    public interface ICommonDialog
    {
        /// <summary>
        /// Gets or sets an arbitrary object to store user data with the dialog box.
        /// </summary>
        object Tag { get; set; }

        /// <summary>
        /// Resets the options for the dialog back to their default values.
        /// </summary>
        void Reset();

        /// <summary>
        /// Runs a common dialog box.
        /// </summary>
        DialogResult ShowDialog();
    }

    /// <summary>
    /// Represents a dialog box from which the user can select a file.
    /// </summary>
    public interface IFileDialog : ICommonDialog
    {
        bool AddExtension { get; set; }
        bool CheckFileExists { get; set; }
        bool CheckPathExists { get; set; }
        string DefaultExt { get; set; }
        bool DereferenceLinks { get; set; }
        string FileName { get; set; }
        string[] FileNames { get; }
        string Filter { get; set; }
        int FilterIndex { get; set; }
        string InitialDirectory { get; set; }
        bool RestoreDirectory { get; set; }
        string Title { get; set; }
        bool ValidateNames { get; set; }
        event CancelEventHandler FileOk;
    }

    /// <summary>
    /// Represents a dialog box that prompts the user to open a file.
    /// </summary>
    public interface IOpenFileDialog : IFileDialog
    {
        bool Multiselect { get; set; }
        bool ReadOnlyChecked { get; set; }
        string SafeFileName { get; }
        string[] SafeFileNames { get; }
        bool ShowReadOnly { get; set; }
        System.IO.Stream OpenFile();
    }

    /// <summary>
    /// Represents a dialog box that prompts the user to select a location for saving a file.
    /// </summary>
    public interface ISaveFileDialog : IFileDialog
    {
        bool CreatePrompt { get; set; }
        bool OverwritePrompt { get; set; }
        System.IO.Stream OpenFile();
    }

    /// <summary>
    /// Represents a dialog box that lets the user select a printer and print.
    /// </summary>
    public interface IPrintDialog
    {
        uint MaxPage { get; set; }
        uint MinPage { get; set; }
        System.Windows.Controls.PageRange PageRange { get; set; }
        System.Windows.Controls.PageRangeSelection PageRangeSelection { get; set; }
        double PrintableAreaHeight { get; }
        double PrintableAreaWidth { get; }
        System.Printing.PrintQueue PrintQueue { get; set; }
        System.Printing.PrintTicket PrintTicket { get; set; }
        bool UserPageRangeEnabled { get; set; }
        void PrintDocument(System.Windows.Documents.DocumentPaginator documentPaginator, string description);
        void PrintVisual(System.Windows.Media.Visual visual, string description);
        bool? ShowDialog();
    }
}
