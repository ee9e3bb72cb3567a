/*
 * Wraps one control's records in record view models that match the control's type, and serves them
 * to a grid through a bindable view, a selection list and a row validation rule. Edits to any
 * record raise DataChanged, and with several rows selected an edit is copied by reflection to the
 * other selected records of the same type. Modified combines each record's own flag with a flag
 * for adds and removals. The constructor wires the change handlers, so records added or removed
 * later are hooked up or released through CollectionChanged.
 */
using GarteMex.Logic;
using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using GarteMex.Properties;
using GarteMex.ViewModels.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using Xt.Collections;
using Xt.Mvvm;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Globalization;

namespace GarteMex.ViewModels
{
    public class DashboardVM : ViewModel
    {
        /// <summary>
        /// Picks the record view model class for each control type, and several types share one
        /// class. A control type missing here makes the constructor's indexer throw
        /// KeyNotFoundException. Each class needs a constructor that takes a single record, because
        /// Activator.CreateInstance passes one.
        /// </summary>
        private static readonly Dictionary<ControlType, Type> ctrlTypeDict = new Dictionary<ControlType, Type>() {
            { ControlType.AritechPrinter, typeof(AritechPrinterRecordVM) },
            { ControlType.AritechPrinterFas, typeof(AritechPrinterFasRecordVM) },
            { ControlType.GalaxySia, typeof(GalaxySiaRecordVM) },
            { ControlType.GalaxySiaQuery, typeof(GalaxySiaRecordVM) },
            { ControlType.GalaxyPrinter, typeof(GalaxyRecordVM) },
            { ControlType.Modbus, typeof(ModbusRecordVM) },
            { ControlType.Polon4xxx, typeof(Polon4xxxRecordVM) },
            { ControlType.Polon4xxxTelsap, typeof(Polon4xxxTelsapRecordVM) },
            { ControlType.Polon4xxxV8, typeof(Polon4xxxRecordVM) },
            { ControlType.Sintony, typeof(SintonyRecordVM) },
            { ControlType.SintonyPelco, typeof(SintonyPelcoRecordVM) },
            { ControlType.SintonyGravis, typeof(SintonyRecordVM) } };

        /// <summary>
        /// Set by any add or remove in controlData, so deleting or inserting a row counts as a
        /// change even when no record's Modified is true.
        /// </summary>
        private bool collChanged = false;
        private readonly XtObservableCollection<ControlRecordVM> controlData;
        private readonly CollectionViewSource controlDataView;
        private readonly IXtCollection<ControlRecordVM> selectedRecords;
        private readonly ObservableCollection<ValidationRule> rowValidationRules;

        public event Action DataChanged;

        public XtObservableCollection<ControlRecordVM> ControlData => controlData;

        public CollectionViewSource ControlDataView => controlDataView;

        public IXtCollection<ControlRecordVM> SelectedRecords => selectedRecords;

        public ObservableCollection<ValidationRule> RowValidationRules => rowValidationRules;

        public bool Modified
        {
            // True if any record reports its own change or the collection's membership changed
            // since Modified was last set to false.
            get { return controlData.Any(crvm => crvm.Modified) || collChanged; }
            set
            {
                // Setting true only raises the collection flag, while setting false clears every
                // record's flag and the collection flag, for example after saving.
                if (value)
                    collChanged = true;
                else
                {
                    foreach (var c in controlData)
                        if (c.Modified)
                            c.Modified = false;
                    collChanged = false;
                }
            }
        }

        public DashboardVM(IControl ctrlData)
        {
            Type crvmType = ctrlTypeDict[ctrlData.ControlType];
            controlData = new XtObservableCollection<ControlRecordVM>(ctrlData.Records.Select(r => (ControlRecordVM)Activator.CreateInstance(crvmType, r)));
            // Records created above are not reported through CollectionChanged, so they are
            // subscribed here by hand.
            foreach (var crvm in controlData)
                crvm.DataChanged += crvm_DataChanged;
            controlData.CollectionChanged += (s, e) => {
                collChanged = true;
                // Removed records are released so their later edits no longer raise DataChanged or
                // get copied to selected rows.
                if (e.OldItems != null) {
                    foreach (ControlRecordVM i in e.OldItems) {
                        i.DataChanged -= crvm_DataChanged;
                    }
                }
                if (e.NewItems != null) {
                    foreach (ControlRecordVM i in e.NewItems) {
                        i.DataChanged += crvm_DataChanged;
                    }
                }
            };

            controlDataView = new CollectionViewSource();
            controlDataView.Source = controlData;

            selectedRecords = new XtObservableCollection<ControlRecordVM>();
            // Starts with the first row selected, and with no records the selection stays empty.
            ControlRecordVM first = controlData.FirstOrDefault();
            if (first != null)
                selectedRecords.Add(first);

            rowValidationRules = new ObservableCollection<ValidationRule>() { new ControlValidationRule(controlData) };
        }

        /// <summary>
        /// Row-level rule for the grid that rejects a row when another record has the same key
        /// fields, using the live controlData collection.
        /// </summary>
        private class ControlValidationRule : ValidationRule
        {
            private readonly IEnumerable<ControlRecordVM> ctrlData;

            public ControlValidationRule(IEnumerable<ControlRecordVM> controlData)
            {
                ctrlData = controlData;
                // UpdatedValue runs the rule after the edited values are written into the record,
                // so the comparison below sees the new values.
                ValidationStep = ValidationStep.UpdatedValue;
            }

            public override ValidationResult Validate(object value, CultureInfo cultureInfo)
            {
                BindingGroup group = (BindingGroup)value;
                bool sameLed = false;
                // The BindingGroup holds the edited row's items, and checking stops at the first
                // duplicate found.
                foreach (var item in group.Items)
                {
                    if (sameLed) break;

                    // Error if LedNr *and* Function *and* input# already exists
                    if (!(item is ControlRecordVM rvm)) continue;
                    // Chooses the record shape from the saved setting, not from the record itself;
                    // MainVM keeps the setting on the loaded control's type (the chooser of New and
                    // Read and Open set it, a cancelled New puts it back), so the casts below match.
                    switch (Settings.Default.ControlType)
                    {
                        case ControlType.AritechPrinter:
                            var recR = (AritechPrinterRecord)rvm.ControlRecord;
                            // Rows whose function is None are never checked, so any number of
                            // unused rows may share the same values.
                            if (recR.Function == AritechPrinterFunction.None)
                                break;
                            foreach (var record in ctrlData)
                            {
                                var rec = (AritechPrinterRecord)record.ControlRecord;
                                // The reference check skips the row itself. For example, two rows
                                // with LedNr 3, the same Function and Number 7 make the second one
                                // invalid.
                                if (recR != rec &&
                                    recR.LedNr == rec.LedNr &&
                                    recR.Function == rec.Function &&
                                    recR.Number == rec.Number)
                                {
                                    sameLed = true;
                                    break;
                                }
                            }
                            break;
                        case ControlType.AritechPrinterFas:
                            break;
                        case ControlType.GalaxyPrinter:
                            break;
                        case ControlType.Modbus:
                            break;
                        case ControlType.Polon4xxx:
                            // Polon4xxx rows also compare Central and SubNumber, so they count as
                            // duplicates only when all six fields match.
                            var recP = (Polon4xxxRecord)rvm.ControlRecord;
                            if (recP.Function == Polon4xxxFunction.None)
                                break;
                            foreach (var record in ctrlData)
                            {
                                var rec = (Polon4xxxRecord)record.ControlRecord;
                                if (recP != rec &&
                                    recP.LedNr == rec.LedNr &&
                                    recP.Function == rec.Function &&
                                    recP.Central == rec.Central &&
                                    recP.Number == rec.Number &&
                                    recP.SubNumber == rec.SubNumber)
                                {
                                    sameLed = true;
                                    break;
                                }
                            }
                            break;
                        // All types other than AritechPrinter and Polon4xxx always pass.
                        case ControlType.Polon4xxxTelsap:
                            break;
                        case ControlType.Polon4xxxV8:
                            break;
                        case ControlType.Sintony:
                            break;
                        case ControlType.SintonyGravis:
                            break;
                        default:
                            break;
                    }
                }

                if (sameLed)
                    return new ValidationResult(false, Resources.RowNotUnique);
                else
                    return ValidationResult.ValidResult;
            }
        }

        private void crvm_DataChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnDataChanged();

            // With one or no rows selected, nothing is copied to other rows.
            if (selectedRecords.Count < 2)
                return;

            /// If more than 1 records are selected, then synchronize the changed property
            ControlRecordVM crvm = sender as ControlRecordVM;
            if (crvm == null)
                return;

            string propName = e.PropertyName;
            Type crvmType = crvm.GetType();
            // A property name that is not a public property of the record's class, such as an
            // empty or unknown name, stops the copy.
            var prop = crvmType.GetProperty(propName);
            if (prop == null)
                return;
            var val = prop.GetValue(crvm);
            // Looks for a read-only flag named after the property, and when none exists, for Param
            // plus the name's last character, so a change to "Text2" would check "Param2ReadOnly".
            var propRO = crvmType.GetProperty(propName + "ReadOnly");
            if (propRO == null)
            {
                char c = propName.LastOrDefault();
                propRO = crvmType.GetProperty($"Param{c}ReadOnly");
            }
            foreach (var selRecord in this.selectedRecords) {
                if (selRecord == crvm)
                    continue;

                var selRecordType = selRecord.GetType();
                // Only records of exactly the same runtime class are updated, because prop belongs
                // to the sender's class.
                if (crvmType != selRecordType)
                    continue;

                if (propRO != null)
                {
                    // A target whose read-only flag is true keeps its own value.
                    var ro = Convert.ToBoolean(propRO.GetValue(selRecord));
                    if (ro) continue;
                }

                // The handler is detached before writing so the copied value does not raise
                // DataChanged and start a new round of copying through the whole selection.
                selRecord.DataChanged -= crvm_DataChanged;
                prop.SetValue(selRecord, val);
                // It is attached again through the current thread's dispatcher queue, so it comes
                // back only after the handlers that this write raises at once have run.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    selRecord.DataChanged += crvm_DataChanged;
                }));
            }
        }

        private void OnDataChanged()
        {
            DataChanged?.Invoke();
        }
    }
}
