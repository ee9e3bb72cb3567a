/*
 * Editing view model for one SintonyRecord. It exposes the function, the numbers and three
 * LED/buzzer params as bindable properties, and each property writes straight through to the
 * wrapped record. The chosen function controls which fields are editable, what each param slot is
 * labelled and which number range applies. Changing the function resets the numbers and params and
 * raises change notifications for every dependent property. Increment moves the record on to the
 * next number, or the next subpartition, within the limits set by SintonyProcessor.
 */
using GarteMex.Logic;
using GarteMex.Logic.Records;
using GarteMex.Properties;
using System;

namespace GarteMex.ViewModels.Controls
{
    public class SintonyRecordVM
        : ControlRecordVM<SintonyRecord>
    {
        /// <summary>
        /// GetRange takes only the upper counts here; Increment stops at the same counts.
        /// </summary>
        private static readonly ushort[] ledNrRng = GetRange(Logic.Processors.SintonyProcessor.LedNr);
        /// <summary>
        /// Partition and SubPartition share this range through NumberRange.
        /// </summary>
        private static readonly ushort[] partitionRng = GetRange(Logic.Processors.SintonyProcessor.PartitionNr);
        private static readonly ushort[] subNrRng = GetRange(Logic.Processors.SintonyProcessor.SubpartitionNr);
        private static readonly ushort[] inputRng = GetRange(Logic.Processors.SintonyProcessor.InputNr);
        private static readonly ushort[] outputRng = GetRange(Logic.Processors.SintonyProcessor.OutputNr);

        /// <summary>
        /// Every SintonyFunction value, None included, for the function picker.
        /// </summary>
        private static readonly Array funcRng = Enum.GetValues(typeof(SintonyFunction));

        public SintonyFunction Function
        {
            get { return record.Function; }
            set
            {
                // Setting the same function again returns here, so the current numbers and params
                // are kept.
                if(record.Function == value)
                    return;

                record.Function = value;

                // The properties are used instead of the record fields so that Number and
                // SubNumber also raise their own change notifications.
                Number = SubNumber = 1;
                // The params are replaced with defaults directly on the record. That is why the
                // LedState and Buzzer notifications below have to be raised by hand.
                record.Param0 = new ControlRecordParam();
                record.Param1 = new ControlRecordParam();
                record.Param2 = new ControlRecordParam();

                // Every property that reads Function or the new params is notified here, so the
                // view picks up the new read-only flags, labels, range and cleared values.
                OnPropertyChanged(nameof(Function));
                OnPropertyChanged(nameof(NumberReadOnly), false);
                OnPropertyChanged(nameof(SubNumberReadOnly), false);
                OnPropertyChanged(nameof(LedState0), false);
                OnPropertyChanged(nameof(Buzzer0), false);
                OnPropertyChanged(nameof(LedState1), false);
                OnPropertyChanged(nameof(Buzzer1), false);
                OnPropertyChanged(nameof(LedState2), false);
                OnPropertyChanged(nameof(Buzzer2), false);
                OnPropertyChanged(nameof(Param0ReadOnly), false);
                OnPropertyChanged(nameof(Param1ReadOnly), false);
                OnPropertyChanged(nameof(Param2ReadOnly), false);
                OnPropertyChanged(nameof(NumberRange), false);
                OnPropertyChanged(nameof(Param0Label), false);
                OnPropertyChanged(nameof(Param1Label), false);
                OnPropertyChanged(nameof(Param2Label), false);
            }
        }

        public ushort Number
        {
            get { return record.Number; }
            set
            {
                // No equality check is made, so every assignment raises a notification, even when
                // the value does not change.
                record.Number = value;
                OnPropertyChanged(nameof(Number));
            }
        }
        public bool NumberReadOnly
        {
            get
            {
                // Number is editable only for Partition, SubPartition, Input and Output. For
                // System, None and any other function it stays read-only at 1.
                switch(Function)
                {
                    case SintonyFunction.Partition:
                    case SintonyFunction.SubPartition:
                    case SintonyFunction.Input:
                    case SintonyFunction.Output:
                        return false;
                }
                return true;
            }
        }

        public ushort SubNumber
        {
            get { return record.SubNumber; }
            set
            {
                record.SubNumber = value;
                OnPropertyChanged(nameof(SubNumber));
            }
        }
        public bool SubNumberReadOnly
        {
            get
            {
                // Only SubPartition uses a sub number; every other function leaves it read-only.
                switch(Function)
                {
                    case SintonyFunction.SubPartition:
                        return false;
                }
                return true;
            }
        }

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
        public bool Param0ReadOnly
        {
            get
            {
                // Param0 is editable for the four numbered functions plus System, the same five
                // that Param0Label names.
                switch(Function)
                {
                    case SintonyFunction.Partition:
                    case SintonyFunction.SubPartition:
                    case SintonyFunction.Input:
                    case SintonyFunction.Output:
                    case SintonyFunction.System:
                        return false;
                }
                return true;
            }
        }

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
                // Param1 is editable only for Partition, Input and System, matching the functions
                // that Param1Label gives a name.
                switch(Function)
                {
                    case SintonyFunction.Partition:
                    case SintonyFunction.Input:
                    case SintonyFunction.System:
                        return false;
                }
                return true;
            }
        }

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
                // Param2 uses the same three functions as Param1, and Param2Label names the same
                // set.
                switch(Function)
                {
                    case SintonyFunction.Partition:
                    case SintonyFunction.Input:
                    case SintonyFunction.System:
                        return false;
                }
                return true;
            }
        }

        public string Param0Label
        {
            get
            {
                // Any function not listed here, None included, gets the empty label from the base
                // class, just as Param0ReadOnly leaves it read-only.
                switch(record.Function)
                {
                    case SintonyFunction.Partition:
                        return Resources.FullPartitionGuard;
                    case SintonyFunction.SubPartition:
                        return Resources.SubPartitionGuard;
                    case SintonyFunction.Input:
                        return Resources.InputAlarmLineShortCircuit;
                    case SintonyFunction.Output:
                        return Resources.OutputState;
                    case SintonyFunction.System:
                        return Resources.PowerSupplyFailure;
                }
                return PARAM_EMPTY_STR;
            }
        }

        public string Param1Label
        {
            get
            {
                switch(record.Function)
                {
                    case SintonyFunction.Partition:
                        return Resources.PartialPartitionGuard;
                    case SintonyFunction.Input:
                        return Resources.InputEscape;
                    case SintonyFunction.System:
                        return Resources.BatteryFailure;
                }
                return PARAM_EMPTY_STR;
            }
        }

        public string Param2Label
        {
            get
            {
                switch(record.Function)
                {
                    case SintonyFunction.Partition:
                        return Resources.PartitionAlarm;
                    case SintonyFunction.Input:
                        return Resources.DefusedInputState;
                    case SintonyFunction.System:
                        return Resources.TransmissionLineDamage;
                }
                return PARAM_EMPTY_STR;
            }
        }

        public ushort[] NumberRange
        {
            get
            {
                // Functions without an editable number get a range holding only 1, which matches
                // the value set on a function change. A new array is built on each read.
                switch(Function)
                {
                    case SintonyFunction.Partition:
                    case SintonyFunction.SubPartition:
                        return partitionRng;
                    case SintonyFunction.Input:
                        return inputRng;
                    case SintonyFunction.Output:
                        return outputRng;
                }
                return new ushort[] { 1 };
            }
        }

        public static ushort[] LedNrRange
        {
            get { return ledNrRng; }
        }

        public static Array FunctionRange
        {
            get { return funcRng; }
        }

        public static ushort[] SubNumberRange
        {
            // The sub number range is the same for every function. SubNumberReadOnly decides
            // whether it is used.
            get { return subNrRng; }
        }

        public SintonyRecordVM(SintonyRecord record)
            : base(record)
        {}

        public override void Reset()
        {
            // The base reset runs first. If Function is already None, the assignment below returns
            // early and does not reset the numbers or params.
            base.Reset();

            Function = SintonyFunction.None;
        }

        public override void Increment()
        {
            // Both limits stay 0 for functions not listed below, and the second switch then leaves
            // the record unchanged.
            ushort numberMax = 0, subNumberMax = 0;
            switch(Function)
            {
                case SintonyFunction.Partition:
                    numberMax = Logic.Processors.SintonyProcessor.PartitionNr;
                    break;
                case SintonyFunction.SubPartition:
                    numberMax = Logic.Processors.SintonyProcessor.PartitionNr;
                    subNumberMax = Logic.Processors.SintonyProcessor.SubpartitionNr;
                    break;
                case SintonyFunction.Input:
                    numberMax = Logic.Processors.SintonyProcessor.InputNr;
                    break;
                case SintonyFunction.Output:
                    numberMax = Logic.Processors.SintonyProcessor.OutputNr;
                    break;
            }
            
            switch(Function)
            {
                case SintonyFunction.Partition:
                case SintonyFunction.Input:
                case SintonyFunction.Output:
                    if(Number < numberMax)
                        Number++;
                    break;
                case SintonyFunction.SubPartition:
                    // SubPartition counts through subpartitions first and then rolls over to the
                    // next partition. For example, if the subpartition count were 4, Number 2 with
                    // SubNumber 4 would become Number 3 with SubNumber 1. When both are at their
                    // maximum, nothing changes.
                    if(SubNumber < subNumberMax)
                        SubNumber++;
                    else if(Number < numberMax)
                    {
                        Number++;
                        SubNumber = 1;
                    }
                    break;
            }
        }

        public override ControlRecordVM Clone()
        {
            // The record is cloned deeply before it is wrapped, so the new view model edits its
            // own copy. The cast holds because SintonyRecord.Clone builds its copy from a
            // SintonyRecord.
            return new SintonyRecordVM((SintonyRecord)record.Clone());
        }
    }
}
