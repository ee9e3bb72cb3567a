using GarteMex.Logic.Controllers;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Controls.Helpers;
using GarteMex.Logic.Processors;
using GarteMex.Properties;
using GarteMex.ViewModels.Controls;
using GarteMex.Views;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Xt;
using Xt.Mvvm;
using Xt.Services;
using Xt.Services.CommonDialogs;
using DlgResult = System.Windows.Forms.DialogResult;

namespace GarteMex.ViewModels
{
    /// <summary>
    /// Main window view model: owns the loaded control, its dashboard, the record clipboard and the
    /// lazily created controller and processor, and routes every menu command to them.
    /// </summary>
    public class MainVM : DialogViewModel
    {
        #region Fields

        private readonly IDialogService dlgSrvc;
        private readonly IMessageService msgSrvc;
        private IOpenFileDialog openDlg;
        private ISaveFileDialog saveDlg;
        private IPrintDialog printDlg;
        private DashboardVM dashboardVM;
        private IList<ControlRecordVM> clipboard = new List<ControlRecordVM>();
        private IController controller;
        private IDataProcessor processor;
        private ControlType controllerType, processorType;
        private IControl control;
        private IControllerFactory controllerFactory = new ControllerFactory();
        private IProcessorFactory procFactory = new ProcessorFactory();
        private IControlFactory ctrlFactory = new ControlFactory();
        private ViewModel currentContent;

        #endregion

        #region Constructors

        public MainVM()
        {
            // With no entry assembly (as in a designer host) construction stops here, leaving
            // services, dialogs and every command null.
            if (Assembly.GetEntryAssembly() == null) return;

            // obtain dialog and message services
            // they must be properly registered
            dlgSrvc = GetService<IDialogService>();
            if (dlgSrvc == null) throw new ArgumentException("DialogService not found");
            msgSrvc = GetService<IMessageService>();
            if (msgSrvc == null) throw new ArgumentException("MessageService not found");

            // create Open File dialog
            openDlg = dlgSrvc.CreateOpenFileDialog();
            // Open accepts both filter sets, so files listed under the save filter can be opened
            // as well.
            openDlg.Filter = $"{Resources.OpenFileDialogFilter}|{Resources.SaveFileDialogFilter}";

            // create Save File dialog
            saveDlg = dlgSrvc.CreateSaveFileDialog();
            saveDlg.Filter = Resources.SaveFileDialogFilter;
            saveDlg.DefaultExt = Settings.Default.DefaultFileExt;

            // create Print dialog
            printDlg = dlgSrvc.CreatePrintDialog();

            #region Commands

            newCmd = new RelayCommand(New);
            openCmd = new RelayCommand(Open);
            saveCmd = new RelayCommand(Save, IsControlLoaded);
            saveAsCmd = new RelayCommand(SaveAs, IsControlLoaded);
            closeCmd = new RelayCommand(Close, IsControlLoaded);
            printCmd = new RelayCommand(Print, IsControlLoaded);
            exitCmd = new RelayCommand(Exit);
            cutArgsCmd = new RelayCommand(CutArgs, IsControlLoaded);
            copyArgsCmd = new RelayCommand(CopyArgs, IsControlLoaded);
            pasteArgsCmd = new RelayCommand(Paste, IsControlLoaded);
            deleteArgsCmd = new RelayCommand(DeleteArgs, IsControlLoaded);
            selectAllCmd = new RelayCommand(SelectAll, IsControlLoaded);
            insertRecordCmd = new RelayCommand(InsertRecord, IsControlLoaded);
            duplicateRecordCmd = new RelayCommand(DuplicateRecord, IsControlLoaded);
            deleteRecordCmd = new RelayCommand(DeleteRecord, IsControlLoaded);
            onExitCmd = new RelayCommand(OnExit);
            readControlCmd = new RelayCommand(ReadControl);
            writeControlCmd = new RelayCommand(WriteControl, IsControlLoaded);
            lightUpLedCmd = new RelayCommand(LightUpLed, CanLightUpLed);
            testControllerCmd = new RelayCommand(TestController);
            controllerConfigurationCmd = new RelayCommand(ControllerConfiguration, CanControllerConfiguration);
            userGuideCmd = new RelayCommand(UserGuide);
            aboutCmd = new RelayCommand(About);

            #endregion

            // On first run the window is centred on the primary screen; the extra 22 lifts it
            // slightly above true centre.
            if (Settings.Default.FirstRun)
            {
                Settings.Default.FirstRun = false;
                Settings.Default.MainViewLeft = (SystemParameters.PrimaryScreenWidth - Settings.Default.MainViewWidth) / 2;
                Settings.Default.MainViewTop = (SystemParameters.PrimaryScreenHeight - Settings.Default.MainViewHeight) / 2 - 22;
            }

            // A file path given to the application is opened straight away; otherwise the intro
            // screen is shown. The field is set directly because nothing is bound yet.
            if (!string.IsNullOrWhiteSpace(XtApp.FilePath)) OpenControl(XtApp.FilePath);
            else currentContent = CreateIntroVM();
        }

        #endregion

        #region Properties

        public ViewModel CurrentContent
        {
            get { return currentContent; }
            set
            {
                // ContentGoForward depends on the current content, so it is raised together with
                // CurrentContent.
                currentContent = value;
                OnPropertyChanged(nameof(ContentGoForward));
                OnPropertyChanged(nameof(CurrentContent));
            }
        }

        public string AppName
        {
            get
            {
                var appName = Application.ResourceAssembly.GetName().Name;
                // The title follows the save dialog's file name, so every path that changes that
                // name must raise AppName, as SetSaveDlgFileName does.
                var fileName = System.IO.Path.GetFileName(saveDlg.FileName);
                if (string.IsNullOrWhiteSpace(fileName)) return appName;
                else return appName + " - " + fileName;
            }
        }

        public string MenuAboutHeader => string.Format(Xt.Properties.Resources.MainVAboutMenuFormat, Xt.Properties.Resources.MainVAboutMenu, AppName);

        public bool ContentGoForward => !(currentContent is IntroVM);

        #endregion

        #region IsOpen Property & Bool Verifications

        /// <summary>
        /// Every edit and save command requires a dashboard to be shown, which also guarantees
        /// dashboardVM and control are set.
        /// </summary>
        private bool IsControlLoaded(object parameter) => currentContent is DashboardVM;

        private bool CanLightUpLed(object parameter)
        {
            // Lighting a single LED is offered for every loaded control type except SintonyPelco.
            return IsControlLoaded(parameter) && Settings.Default.ControlType != ControlType.SintonyPelco;
        }

        #endregion

        #region Commands

        #region Command Properties

        public ICommand NewCmd => newCmd;
        public ICommand OpenCmd => openCmd;
        public ICommand SaveCmd => saveCmd;
        public ICommand SaveAsCmd => saveAsCmd;
        public ICommand CloseCmd => closeCmd;
        public ICommand PrintCmd => printCmd;
        public ICommand ExitCmd => exitCmd;
        public ICommand CutArgsCmd => cutArgsCmd;
        public ICommand CopyArgsCmd => copyArgsCmd;
        public ICommand PasteArgsCmd => pasteArgsCmd;
        public ICommand DeleteArgsCmd => deleteArgsCmd;
        public ICommand SelectAllCmd => selectAllCmd;
        public ICommand InsertRecordCmd => insertRecordCmd;
        public ICommand DuplicateRecordCmd => duplicateRecordCmd;
        public ICommand DeleteRecordCmd => deleteRecordCmd;
        public ICommand ReadControlCmd => readControlCmd;
        public ICommand WriteControlCmd => writeControlCmd;
        public ICommand LightUpLedCmd => lightUpLedCmd;
        public ICommand TestControllerCmd => testControllerCmd;
        public ICommand ControllerConfigurationCmd => controllerConfigurationCmd;
        public ICommand UserGuideCmd => userGuideCmd;
        public ICommand AboutCmd => aboutCmd;
        public ICommand OnExitCmd => onExitCmd;

        # endregion

        #region New Command

        private readonly RelayCommand newCmd;

        private void New(object parameter)
        {
            var dlgResult = dlgSrvc.ShowDialog(this, new ChooseControllerVM());
            // The chooser stores the picked type in Settings at once, so a New that is cancelled
            // (in the chooser or at the unsaved-changes check) puts back the loaded control's type.
            // verify control modified before deleting its data
            if (dlgResult != true || !CheckModified())
            {
                if (control != null) Settings.Default.ControlType = control.ControlType;
                return;
            }

            // The new control is created from the type stored in Settings by the chooser dialog.
            control = ctrlFactory.CreateControl(Settings.Default.ControlType);
            SetDashboardVM();
        }

        #endregion

        #region Open Command

        private readonly RelayCommand openCmd;

        private void Open(object parameter)
        {
            if (openDlg.ShowDialog() == DlgResult.OK)
            {
                // verify control modified before deleting its data
                if (!CheckModified()) return;

                // Any data of the previous control is replaced only after CheckModified allowed
                // it.
                OpenControl(openDlg.FileName);
            }
        }

        #endregion

        #region Save Command

        private readonly RelayCommand saveCmd;

        private void Save(object parameter)
        {
            // if no designated save location, then execute SaveAs
            if (string.IsNullOrWhiteSpace(saveDlg.FileName))
            {
                // With no file name yet, SaveAs asks for one and calls back into Save; if that
                // dialog is cancelled nothing is saved and Modified stays set.
                SaveAs(parameter);
                return;
            }

            // The edited grid rows are copied back into the control first, so the file holds what
            // is on screen.
            UpdateControl();

            // create new XML wrapper for serialization
            var cw = new ControlXmlWrapper(control);

            // serialize this viewModel
            var serializer = new Serializer();
            serializer.SerializeToXml(saveDlg.FileName, cw);

            // we saved the file so we're no longer dirty
            dashboardVM.Modified = false;
        }

        #endregion

        #region SaveAs Command

        private readonly RelayCommand saveAsCmd;

        private void SaveAs(object parameter)
        {
            var dlgResult = saveDlg.ShowDialog();
            if (dlgResult == DlgResult.OK)
            {
                // Once the dialog returns OK, FileName is set, so Save writes the file instead of
                // looping back to SaveAs.
                Save(parameter);
                OnPropertyChanged(nameof(AppName));
            }
        }

        #endregion

        #region Close Command

        private readonly RelayCommand closeCmd;

        private void Close(object parameter)
        {
            // verify control modified before deleting its data
            if (!CheckModified()) return;

            ReleaseController();
            // The processor is dropped too, so a later controller type gets a matching processor.
            processor = null;
            control = null;
            dashboardVM = null;
            // Clearing the file name also resets the window title and makes the next Save ask for
            // a location.
            SetSaveDlgFileName(null);
            CurrentContent = CreateIntroVM();
        }

        #endregion

        #region Print Command

        private readonly RelayCommand printCmd;

        private void Print(object parameter)
        {
            msgSrvc.ShowInformation("Printing feature has not been implemented yet.");
        }

        #endregion

        #region Exit Command

        private readonly RelayCommand exitCmd;

        private void Exit(object parameter)
        {
            Application.Current.MainWindow.Close();
        }

        #endregion

        #region Zone Arguments Commands

        #region CutArgs Command

        private readonly RelayCommand cutArgsCmd;

        private void CutArgs(object parameter)
        {
            // Cut stores clones sorted by LedNr, then resets the originals, so the clipboard keeps
            // the old values while the rows stay in the table empty.
            clipboard = dashboardVM
                .SelectedRecords
                .OrderBy(r => r.LedNr)
                .Select(r => r.Clone())
                .ToList();

            // NOTE: Use ToList() because otherwise foreach iteration can no longer access the collection once it's been modified
            foreach (var record in dashboardVM.SelectedRecords.ToList())
                record.Reset();
        }

        #endregion

        #region CopyArgs Command

        private readonly RelayCommand copyArgsCmd;

        private void CopyArgs(object parameter)
        {
            // Copy keeps references to the live records, not clones; Paste clones them, so edits
            // made after copying show up in what is pasted.
            clipboard = dashboardVM
                .SelectedRecords
                .OrderBy(r => r.LedNr)
                .ToList();
        }

        #endregion

        #region Paste Command

        private readonly RelayCommand pasteArgsCmd;

        /// <summary>
        /// Fill-style paste over the selection; the Paste command is wired to Paste, not to this
        /// method.
        /// </summary>
        private void PasteArgs(object parameter)
        {
            // make sure we have control data and a selection region
            if (clipboard == null) return;

            // clone the clipboard records
            var clipbrd = clipboard.Select(r => r.Clone()).ToList();

            // make sure we have data in the clipboard
            // and non-empty selected records
            var selected = dashboardVM
                .SelectedRecords
                .OrderBy(r => r.LedNr)
                .ToList();

            if (clipbrd.Count == 0 || selected.Count == 0) return;

            // duplicate clipboard zone arguments as needed
            int datalen = clipbrd.Count;
            // The clipboard is repeated cyclically to cover the selection. Example: 2 clipboard
            // rows and 5 selected rows give 5 rows: A B A B A.
            for (int index = 0; index < (selected.Count - datalen); index++)
            {
                clipbrd.Add(clipbrd[index % datalen].Clone());
            }

            int start = dashboardVM.ControlData.IndexOf(selected.First());
            // Overflow counts rows past the end of the table. Example: start 8, 5 rows to paste,
            // table of 10 gives 3 rows to add.
            int overflow = (start + clipbrd.Count) - dashboardVM.ControlData.Count;

            // if clipboard data overflows, must add blank records to control
            for (int index = 0; index < overflow; index++)
            {
                // Added rows are clones of the last row, and each later pass clones the row just
                // added.
                var template = dashboardVM.ControlData.LastOrDefault();
                if (template == null) break;
                var blank = template.Clone();
                dashboardVM.ControlData.Add(blank);
            }

            // keep track of records to be selected after paste operation is complete
            // exclude any clipboard records that would overflow the table
            int tocopy = Math.Min(dashboardVM.ControlData.Count - start, clipbrd.Count);
            var toselect = new List<ControlRecordVM>();

            dashboardVM.SelectedRecords.Clear();

            for (int index = 0; index < tocopy; index++)
            {
                // The pasted record takes over the LedNr of the row it replaces, so LED numbering
                // stays the same.
                clipbrd[index].LedNr = dashboardVM.ControlData[index + start].LedNr;
                dashboardVM.ControlData[index + start] = clipbrd[index];
                toselect.Add(clipbrd[index]);
            }

            dashboardVM.SelectedRecords.AddRange(toselect);
        }

        /// <summary>
        /// Inserting paste: clipboard clones are inserted before the first selected record and push
        /// the following rows down; nothing is overwritten and the table grows by the clipboard
        /// size.
        /// </summary>
        private void Paste(object parameter)
        {
            // make sure we have control data and a selection region
            if (clipboard == null) return;

            // make sure we have data in the clipboard
            // and non-empty selected records
            if (clipboard.Count == 0 || dashboardVM.SelectedRecords.Count == 0) return;

            // clone the clipboard records
            var clipbrd = clipboard.Select(r => r.Clone()).ToList();

            // NOTE: Copy only starts from first selected zone record row

            var start = dashboardVM.ControlData.IndexOf(dashboardVM.SelectedRecords.First());

            // clear the list of selected rows
            dashboardVM.SelectedRecords.Clear();

            // insert clipboard records starting from first selected record row
            // regardless of the overflow of data in clipboard, we'll just insert
            // the records to the List where the grid control will just ignore the overflow
            foreach (var record in clipbrd)
            {
                // The rising index keeps the pasted records in clipboard order, which Cut and Copy
                // sorted by LedNr.
                dashboardVM.ControlData.Insert(start, record);
                start++;

                dashboardVM.SelectedRecords.Add(record);
            }
        }

        #endregion

        #region DeleteArgs Command

        private readonly RelayCommand deleteArgsCmd;

        private void DeleteArgs(object parameter)
        {
            // NOTE: Use ToList() because otherwise foreach iteration can no longer access the collection once it's been modified
            foreach (var record in dashboardVM.SelectedRecords.ToList())
                record.Reset();
        }

        #endregion

        #region SelectAll Command

        private readonly RelayCommand selectAllCmd;

        private void SelectAll(object parameter)
        {
            // Only records not already selected are added, so no record is selected twice.
            var selections = new List<ControlRecordVM>();

            foreach (var record in dashboardVM.ControlData)
            {
                if (!dashboardVM.SelectedRecords.Contains(record))
                    selections.Add(record);
            }

            dashboardVM.SelectedRecords.AddRange(selections);
        }

        #endregion

        #endregion

        #region Zone Record Commands

        #region InsertRecord Command

        private readonly RelayCommand insertRecordCmd;

        private void InsertRecord(object parameter)
        {
            InsertSelectedRecords(duplicate: false);
        }

        #endregion

        #region DuplicateRecord Command

        private readonly RelayCommand duplicateRecordCmd;

        private void DuplicateRecord(object parameter)
        {
            InsertSelectedRecords(duplicate: true);
        }

        #endregion

        #region DeleteRecord Command

        private readonly RelayCommand deleteRecordCmd;

        private void DeleteRecord(object parameter)
        {
            // NOTE: Use ToList() because otherwise foreach iteration can no longer access the collection once it's been modified
            foreach (var record in dashboardVM.SelectedRecords.ToList())
                dashboardVM.ControlData.Remove(record);

            // clear to avoid accessing outdated data
            dashboardVM.SelectedRecords.Refresh();
        }

        #endregion

        #endregion

        #region ReadControl Command

        private readonly RelayCommand readControlCmd;

        private void ReadControl(object parameter)
        {
            // The read replaces the loaded control, so its unsaved changes are checked first.
            if (!CheckModified()) return;

            // if a control is currently loaded, then we must not
            // ask to recreate another control as this will result
            // in a loss of data
            if (!IsControlLoaded(null))
            {
                var dlgResult = dlgSrvc.ShowDialog(this, new ChooseControllerVM());
                if (dlgResult != true) return;
            }

            VerifyController();

            var vm = new TransferVM(controller, c => c.ReadDataAsync(), Resources.ReadingData);
            vm.Execute();

            // The transfer was started before the dialog opens; the dialog shows progress, and any
            // result but true discards the read.
            var res = dlgSrvc.ShowDialog(this, vm);
            if (res != true) return;

            // A copy of the raw read bytes is written to the temp folder before it is parsed.
            SaveTempData(vm.Data);
            VerifyProcessor();
            // The parsed control replaces the current one, whose changes CheckModified has handled.
            control = processor.ProcessData(vm.Data);
            SetDashboardVM();
        }

        #endregion

        #region WriteControl Command

        private readonly RelayCommand writeControlCmd;

        private void WriteControl(object parameter)
        {
            // The processor is created on first use for the loaded control's type and then kept
            // while that type stays loaded.
            VerifyProcessor();

            // GalaxySiaQuery controllers need a PIN in the processor before the control can be
            // turned into data.
            if (TransferType == ControlType.GalaxySiaQuery)
            {
                var dlg = new EnterControllerPinVM();
                var res = dlgSrvc.ShowDialog(this, dlg);
                if (res != true) return;
                processor.ControllerPin = dlg.ControllerPin;
            }

            // The edited grid rows are copied back into the control first, as Save does.
            UpdateControl();

            var avm = new AsyncVM(Resources.ProcessingData);
            var task = avm.Execute(() => processor.ProcessControl(control, avm.CancellationToken));

            // The dialog waits for the async processing; only on a true result is task.Result
            // read, so the processing is done and Result does not block.
            var result = dlgSrvc.ShowDialog(this, avm);
            if (result != true) return;

            var data = task.Result;

            VerifyController();
            // The processed bytes are captured in the lambda that the transfer dialog runs.
            var vm = new TransferVM(controller, c => c.WriteDataAsync(data), Resources.WritingData);
            vm.Execute();
            dlgSrvc.ShowDialog(this, vm);
        }

        #endregion

        #region LightUpLed Command

        private readonly RelayCommand lightUpLedCmd;

        private void LightUpLed(object parameter)
        {
            if (!VerifyController(autoConnect: true)) return;

            var selected = dashboardVM.SelectedRecords.FirstOrDefault();
            // The grid numbers LEDs from 1 and the controller from 0. Example: LedNr 1 is sent as
            // 0. Only the first selected record is lit.
            if (selected != null) controller.LightUpLed((ushort)(selected.LedNr - 1));
        }

        #endregion

        #region TestController Command

        private readonly RelayCommand testControllerCmd;

        private void TestController(object parameter)
        {
            VerifyController();

            var vm = new TransferVM(controller, c => c.TestControllerAsync(), Resources.TestingController);
            vm.Execute();
            dlgSrvc.ShowDialog(this, vm);
        }

        #endregion

        #region ControllerConfiguration Command

        private readonly RelayCommand controllerConfigurationCmd;

        private void ControllerConfiguration(object parameter)
        {
            var vm = new ControllerConfigurationVM();
            // DeviceId is edited on a copy in the dialog and written back only when the dialog
            // returns true.
            vm.DeviceId = control.DeviceId;

            var res = dlgSrvc.ShowDialog(this, vm);
            if (res != true) return;
            control.DeviceId = vm.DeviceId;
        }

        private bool CanControllerConfiguration(object parameter)
        {
            switch (Settings.Default.ControlType)
            {
                // Device options exist only for AritechPrinterFas and Polon4xxxV8 controls.
                case ControlType.AritechPrinterFas:
                case ControlType.Polon4xxxV8:
                    return IsControlLoaded(parameter) && true;
            }
            return IsControlLoaded(parameter) && false;
        }

        #endregion

        #region UserGuide Command

        private readonly RelayCommand userGuideCmd;

        private void UserGuide(object parameter)
        {

        }

        #endregion

        #region About Command

        private readonly RelayCommand aboutCmd;

        private void About(object parameter)
        {
            dlgSrvc.ShowDialog(this, new AboutVM());
        }

        #endregion

        #region OnExit Command

        private readonly RelayCommand onExitCmd;

        private void OnExit(object parameter)
        {
            // if the parameter is closing event handler args, 
            // then we are being called from window closing and
            // we must run CheckModified to prevent possible loss of data
            var closeArgs = parameter as CancelEventArgs;
            // Cancelling the save prompt on window close cancels the close; the settings are saved
            // anyway.
            if (closeArgs != null && !CheckModified())
                closeArgs.Cancel = true;

            // called at application exiting
            Settings.Default.Save();
        }

        #endregion

        #endregion

        #region Methods

        #region OpenControl

        private void OpenControl(string filePath)
        {
            var serializer = new Serializer();
            // Reading the wrapper back from XML rebuilds the control, and its type becomes the
            // current ControlType so later controller and processor creation match the file.
            var cw = serializer.DeserializeFromXml<ControlXmlWrapper>(filePath);

            control = ctrlFactory.CreateControl(cw);
            Settings.Default.ControlType = control.ControlType;

            // set saveDialog.FileName so that Save command will work
            SetSaveDlgFileName(filePath);

            // create new DashboardVM
            SetDashboardVM();
        }

        #endregion

        #region CreateIntroVM

        private IntroVM CreateIntroVM()
        {
            var ivm = new IntroVM();
            // The intro screen's buttons call the same handlers as the menu commands.
            ivm.RequestNew += (p => New(p));
            ivm.RequestOpen += (p => Open(p));
            ivm.RequestReadControl += (p => ReadControl(p));

            return ivm;
        }

        #endregion

        #region SetDashboardVM

        private void SetDashboardVM()
        {
            // A fresh dashboard starts from the control's records; Modified and the selection
            // start over.
            dashboardVM = new DashboardVM(control);
            CurrentContent = dashboardVM;
        }

        #endregion

        #region SetSaveDlgFileName

        private void SetSaveDlgFileName(string filename)
        {
            saveDlg.FileName = filename;
            OnPropertyChanged(nameof(AppName));
        }

        #endregion

        #region UpdateControl

        private void UpdateControl()
        {
            // The control is rebuilt from the grid order, so rows inserted, pasted or deleted are
            // saved in the order they show.
            var crs = dashboardVM.ControlData.Select(crvm => crvm.ControlRecord);
            control = ctrlFactory.CreateControl(control, crs);
        }

        #endregion

        #region CheckModified

        private bool CheckModified()
        {
            var result = true;

            if (dashboardVM != null && dashboardVM.Modified)
            {
                // Yes saves before continuing; when SaveAs is cancelled from here the data is not
                // saved, Modified stays set and the caller stops.
                var answer = msgSrvc.ShowQuestion(Resources.ControlModified, true);
                switch (answer)
                {
                    case MessageBoxResult.Cancel:
                        result = false;
                        break;
                    case MessageBoxResult.Yes:
                        Save(null);
                        result = !dashboardVM.Modified;
                        break;
                    case MessageBoxResult.No:
                        break;
                    default:
                        result = false;
                        break;
                }
            }
            return result;
        }

        #endregion

        #region InsertSelectedRecords

        private void InsertSelectedRecords(bool duplicate)
        {
            var newlySelected = new List<ControlRecordVM>();

            // Each selected record gets its copy right after it, found through IndexOf at the time
            // of insertion, so copies of adjacent selected rows land between them.
            foreach (var record in dashboardVM.SelectedRecords)
            {
                var dupRecord = record.Clone();

                // if duplicate is requested, then increment the record LedNr + 1
                // else reset record arguments to empty or default
                if (duplicate)
                {
                    // Duplicate keeps the field values and raises LedNr; insert keeps only a blank
                    // copy.
                    dupRecord.Increment();
                }
                else
                {
                    dupRecord.Reset();
                }

                int idx = dashboardVM.ControlData.IndexOf(record);
                // Inserting after the last row is done by Add, since Insert at Count would go past
                // the end.
                if (idx < dashboardVM.ControlData.Count - 1)
                {
                    dashboardVM.ControlData.Insert(idx + 1, dupRecord);
                }
                else
                {
                    dashboardVM.ControlData.Add(dupRecord);
                }
                newlySelected.Add(dupRecord);
            }

            // SelectedZones collection is not notifying of changes in the cells data
            // not sure why this is happening only here, it is working fine in CopyArgs, etc.
            // so we must manually clear, then add the new data
            dashboardVM.SelectedRecords.Clear();
            dashboardVM.SelectedRecords.AddRange(newlySelected);
        }

        #endregion

        #region VerifyController / VerifyProcessor

        /// <summary>
        /// The type every transfer works with: the loaded control's, else the one chosen in Settings.
        /// </summary>
        private ControlType TransferType => control?.ControlType ?? Settings.Default.ControlType;

        private void ReleaseController()
        {
            // if controller is not disconnected, then DISCONNECT first
            if (controller != null)
            {
                // The controller is disconnected before disposal; the result of Disconnect is
                // ignored and disposal happens either way.
                if (controller.State != ControllerState.Disconnected)
                {
                    if (!controller.Disconnect()) { }
                }

                controller.Dispose();
                controller = null;
            }
        }

        /// <summary>
        /// Instantiates required controller object.
        /// </summary>
        private void VerifyController()
        {
            VerifyController(autoConnect: false);
        }

        /// <summary>
        /// Creates the controller once for the loaded control's type and copies in the DeviceId of
        /// the loaded control each time. With autoConnect set, a disconnected controller is
        /// connected through a transfer dialog, and false is returned unless that dialog returns
        /// true.
        /// </summary>
        private bool VerifyController(bool autoConnect)
        {
            // A controller made for another type is released first.
            if (controller != null && controllerType != TransferType) ReleaseController();
            if (controller == null)
            {
                controllerType = TransferType;
                controller = controllerFactory.CreateController(controllerType);
            }

            if (control != null)
            {
                controller.DeviceId = control.DeviceId;
            }

            if (autoConnect && controller.State == ControllerState.Disconnected)
            {
                var tvm = new TransferVM(controller);
                tvm.Execute();
                return dlgSrvc.ShowDialog(this, tvm) == true;
            }
            else return true;
        }

        private void VerifyProcessor()
        {
            if (processor == null || processorType != TransferType)
            {
                processorType = TransferType;
                processor = procFactory.CreateProcessor(processorType);
            }
        }

        #endregion

        #region SaveTempData [DEBUG]

        /// <summary>
        /// Writes the bytes to a file in the temp folder named from the entry assembly name and the
        /// current ticks, so each read gets its own file. Empty or null data writes nothing; write
        /// errors go only to the console.
        /// </summary>
        private void SaveTempData(byte[] data)
        {
            if (data == null || data.Length == 0) return;

            var assembly = Assembly.GetEntryAssembly();
            var assemblyName = assembly.GetName();

            var tmppath = string.Format("{0}_{1}.dat", assemblyName.Name, DateTime.Now.Ticks);
            var outpath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), tmppath);
            try {
                System.IO.File.WriteAllBytes(outpath, data);
            } catch (Exception exception) {
                Console.WriteLine(exception);
            }
        }

        #endregion

        #endregion

    }
}
