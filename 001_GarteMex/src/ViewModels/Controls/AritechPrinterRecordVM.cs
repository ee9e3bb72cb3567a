/*
 * Wraps an AritechPrinterRecord for editing, exposing its function, number and three LED/buzzer
 * parameter slots as bindable properties. The chosen Function drives the rest: it picks which
 * number list is offered, which fields are editable and how each parameter slot is labelled, and
 * changing it resets the record's number and parameters. Setters write straight into the shared
 * record and notify through the base class, so Modified and DataChanged follow each edit.
 * Increment and Clone fill in the base class's abstract operations.
 */
namespace GarteMex.ViewModels.Controls
{
    using System;
    using Logic.Processors;
    using Logic.Records;

    public class AritechPrinterRecordVM : ControlRecordVM<AritechPrinterRecord>
    {
        #region Binding properties

        /// <summary>
        /// Static lists are built once per type and shared by every instance; GetRange(n) yields
        /// 1..n, so LED numbers start at 1.
        /// </summary>
        private static readonly ushort[] ledNrRng = GetRange(AritechPrinterProcessor.LedNr);
        public static ushort[] LedNrRange { get { return ledNrRng; } }

        /// <summary>
        /// Holds every AritechPrinterFunction value, in the order Enum.GetValues returns them, for
        /// the function picker.
        /// </summary>
        private static readonly Array funcRng = Enum.GetValues(typeof(AritechPrinterFunction));
        public static Array FunctionRange { get { return funcRng; } }

        private static readonly ushort[] lineRng = GetRange(AritechPrinterProcessor.LineNr);
        private static readonly ushort[] zoneRng = GetRange(AritechPrinterProcessor.ZoneNr);
        /// <summary>
        /// Lists the numbers valid for the current function: 1..LineNr for Line, 1..ZoneNr for
        /// Zone, and the single value 1 for any other function, where Number is also read-only.
        /// </summary>
        public ushort[] NumberRange
        {
            get
            {
                switch (record.Function)
                {
                    case AritechPrinterFunction.Line: return lineRng;
                    case AritechPrinterFunction.Zone: return zoneRng;
                    default: return new ushort[] { 1 };
                }
            }
        }

        public AritechPrinterFunction Function
        {
            get { return record.Function; }
            set
            {
                // Re-selecting the same function returns here, so the current number and
                // parameters survive.
                if (record.Function == value) return;
                record.Function = value;
                // A number or parameter set that fits the old function may not fit the new one, so
                // Number returns to 1, which lies in every range, and all three parameter slots
                // get fresh ControlRecordParam objects.
                record.Number = 1;
                record.Param0 = new ControlRecordParam();
                record.Param1 = new ControlRecordParam();
                record.Param2 = new ControlRecordParam();
                // Only the Function notification passes dataChanged true, so one edit queues one
                // DataChanged event; the rest use false and just refresh every property whose
                // value, editability, label or range depends on Function. They still raise
                // PropertyChanged, which marks Modified.
                OnPropertyChanged(nameof(Function));
                OnPropertyChanged(nameof(Number), false);
                OnPropertyChanged(nameof(NumberReadOnly), false);
                OnPropertyChanged(nameof(LedState0), false);
                OnPropertyChanged(nameof(Buzzer0), false);
                OnPropertyChanged(nameof(LedState1), false);
                OnPropertyChanged(nameof(Buzzer1), false);
                OnPropertyChanged(nameof(LedState2), false);
                OnPropertyChanged(nameof(Buzzer2), false);
                OnPropertyChanged(nameof(Param0Label), false);
                OnPropertyChanged(nameof(Param1Label), false);
                OnPropertyChanged(nameof(Param2Label), false);
                OnPropertyChanged(nameof(Param0ReadOnly), false);
                OnPropertyChanged(nameof(Param1ReadOnly), false);
                OnPropertyChanged(nameof(Param2ReadOnly), false);
                OnPropertyChanged(nameof(NumberRange), false);
            }
        }

        public ushort Number
        {
            get { return record.Number; }
            // The setter has no equality check, so assigning the same number still raises
            // PropertyChanged and queues a DataChanged event.
            set
            {
                record.Number = value;
                OnPropertyChanged(nameof(Number));
            }
        }
        /// <summary>
        /// Number is editable only for Line and Zone, the two functions for which NumberRange
        /// offers more than one value.
        /// </summary>
        public bool NumberReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFunction.Line:
                    case AritechPrinterFunction.Zone:
                        return false;
                    default:
                        return true;
                }
            }
        }

        #region Param0 custom

        /// <summary>
        /// Reads and writes go to the record.Param0 object itself; because the Function setter
        /// replaces that object, its notifications are what make bindings read the new slot.
        /// </summary>
        public LedState LedState0
        {
            get { return record.Param0.LedState; }
            set
            {
                record.Param0.LedState = value;
                OnPropertyChanged(nameof(LedState0));
            }
        }

        public bool Buzzer0
        {
            get { return record.Param0.Buzzer; }
            set
            {
                record.Param0.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer0));
            }
        }

        /// <summary>
        /// Slot 0 is used by both Line and Zone; slots 1 and 2 below are used only by Line, as
        /// their labels also show.
        /// </summary>
        public bool Param0ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFunction.Line:
                    case AritechPrinterFunction.Zone:
                        return false;
                    default:
                        return true;
                }
            }
        }
        #endregion

        #region Param1 custom

        public LedState LedState1
        {
            get { return record.Param1.LedState; }
            set
            {
                record.Param1.LedState = value;
                OnPropertyChanged(nameof(LedState1));
            }
        }

        public bool Buzzer1
        {
            get { return record.Param1.Buzzer; }
            set
            {
                record.Param1.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer1));
            }
        }

        public bool Param1ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFunction.Line: return false;
                    default: return true;
                }
            }
        }
        #endregion

        #region Param2 custom

        public LedState LedState2
        {
            get { return record.Param2.LedState; }
            set
            {
                record.Param2.LedState = value;
                OnPropertyChanged(nameof(LedState2));
            }
        }

        public bool Buzzer2
        {
            get { return record.Param2.Buzzer; }
            set
            {
                record.Param2.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer2));
            }
        }

        public bool Param2ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case AritechPrinterFunction.Line: return false;
                    default: return true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Slots the current function does not use show PARAM_EMPTY_STR as their label.
        /// </summary>
        public string Param0Label
        {
            get
            {
                switch (record.Function)
                {
                    case AritechPrinterFunction.Line: return Properties.Resources.LineAlarm;
                    case AritechPrinterFunction.Zone: return Properties.Resources.FullZoneGuard;
                    default: return PARAM_EMPTY_STR;
                }
            }
        }

        public string Param1Label
        {
            get
            {
                switch (record.Function)
                {
                    case AritechPrinterFunction.Line: return Properties.Resources.LineSabotage;
                    default: return PARAM_EMPTY_STR;
                }
            }
        }

        public string Param2Label
        {
            get
            {
                switch (record.Function)
                {
                    case AritechPrinterFunction.Line: return Properties.Resources.LineEscape;
                    default: return PARAM_EMPTY_STR;
                }
            }
        }
        #endregion

        #region Constructors

        public AritechPrinterRecordVM(AritechPrinterRecord record)
            : base(record)
        {
            // EMPTY
        }
        #endregion

        #region ControlRecordVM overrides

        /// <summary>
        /// Steps Number to the next value, capped at the function's highest number: LineNr for
        /// Line, ZoneNr for Zone, and 1 otherwise, so other functions stay at 1. The record is
        /// changed directly, so no PropertyChanged is raised and Modified is not set.
        /// </summary>
        public override void Increment()
        {
            ushort maxValue;
            switch (record.Function)
            {
                case AritechPrinterFunction.Line: maxValue = AritechPrinterProcessor.LineNr; break;
                case AritechPrinterFunction.Zone: maxValue = AritechPrinterProcessor.ZoneNr; break;
                default: maxValue = 1; break;
            }
            // For example, with Function Line and Number already equal to LineNr, the test fails
            // and Number stays at LineNr rather than wrapping.
            if (record.Number < maxValue) record.Number++;
        }

        /// <summary>
        /// Copies the record through its own Clone and wraps the copy in a new view model, whose
        /// Modified starts false because it is a fresh instance.
        /// </summary>
        public override ControlRecordVM Clone()
        {
            var record = (AritechPrinterRecord)this.record.Clone();
            return new AritechPrinterRecordVM(record);
        }
        #endregion
    }
}
