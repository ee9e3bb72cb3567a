/*
 * Adapts a Polon4xxxRecord for editing: each property reads or writes the wrapped record and
 * raises a change notification. The Function setter is the hub. It resets the record's Number,
 * SubNumber, Central and three params, then re-raises every property that depends on them. Loop
 * and Element are not stored on their own; they are decoded from and packed into record.Number
 * using Polon4xxxProcessor.ElementNr, while Number maps to SubNumber or Number depending on the
 * function. The ReadOnly flags, NumberRange and param labels all switch on Function, so they
 * change together, and Increment steps SubNumber, then Number, then Central with limits picked by
 * function.
 */
using System;
using GarteMex.Logic.Processors;
using GarteMex.Logic.Records;
using GarteMex.Properties;

namespace GarteMex.ViewModels.Controls
{
    public class Polon4xxxRecordVM : ControlRecordVM<Polon4xxxRecord>
    {
        /// <summary>
        /// Value lists are built once per type from processor counts and shared by every instance;
        /// the public static getters expose some of them, and NumberRange picks among the others
        /// per function.
        /// </summary>
        private static readonly ushort[] _ledNrRange = GetRange(Polon4xxxProcessor.LedNr);
        /// <summary>
        /// Single-entry list used as NumberRange for functions whose Number is fixed at 1.
        /// </summary>
        private static readonly ushort[] _numberRange = new ushort[]{ 1 };
        /// <summary>
        /// Holds every declared Polon4xxxFunction value, in the order Enum.GetValues returns them.
        /// </summary>
        private static readonly Array _functionRange = Enum.GetValues(typeof(Polon4xxxFunction));
        private static readonly byte[] _centralRange = GetRange(Polon4xxxProcessor.CentralNr);
        private static readonly ushort[] _loopRange = GetRange(Polon4xxxProcessor.LoopNr);
        private static readonly ushort[] _elementRange = GetRange(Polon4xxxProcessor.ElementNr);
        private static readonly ushort[] _relayOutputRange = GetRange(Polon4xxxProcessor.RelayOutputNr);
        private static readonly ushort[] _ctrlLineRange = GetRange(Polon4xxxProcessor.CtrlLineNr);
        public static ushort[] LedNrRange => _ledNrRange;
        public static Array FunctionRange => _functionRange;
        public static byte[] CentralRange => _centralRange;
        public static ushort[] LoopRange => _loopRange;
        public static ushort[] ElementRange => _elementRange;
        /// <summary>
        /// Picks the list that matches what Number reads and writes for the current function: the
        /// control-line range for the tech functions and CtrlLine, the relay range for RelayOutput,
        /// and the single value 1 otherwise, matching Number's fixed 1. The Function setter raises
        /// NumberRange so a bound list refreshes.
        /// </summary>
        public ushort[] NumberRange
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.TechOutput:
                    case Polon4xxxFunction.CtrlLine: return _ctrlLineRange;
                    case Polon4xxxFunction.RelayOutput: return _relayOutputRange;
                    default: return _numberRange;
                }
            }
        }
        public Polon4xxxFunction Function
        {
            get => record.Function;
            set
            {
                // Returns early when unchanged, so reselecting the same function keeps the entered
                // numbers and params.
                if (record.Function == value) return;
                record.Function = value;
                // The old address and params belong to the previous function, so Number, SubNumber
                // and Central go back to 1 and each param is replaced with a new
                // ControlRecordParam.
                record.Number = record.SubNumber = record.Central = 1;
                record.Param0 = new ControlRecordParam();
                record.Param1 = new ControlRecordParam();
                record.Param2 = new ControlRecordParam();
                // Function is raised without the second argument; every property derived from
                // Function or from the reset fields is then raised with false, so bindings re-read
                // addresses, flags, labels and NumberRange.
                OnPropertyChanged(nameof(Function));
                OnPropertyChanged(nameof(Central), false);
                OnPropertyChanged(nameof(Loop), false);
                OnPropertyChanged(nameof(Element), false);
                OnPropertyChanged(nameof(Number), false);
                OnPropertyChanged(nameof(CentralReadOnly), false);
                OnPropertyChanged(nameof(LoopReadOnly), false);
                OnPropertyChanged(nameof(ElementReadOnly), false);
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
        public byte Central
        {
            get => record.Central;
            set
            {
                record.Central = value;
                OnPropertyChanged(nameof(Central));
            }
        }
        /// <summary>
        /// Central is editable only for the six listed functions; any other value, including None,
        /// leaves it read-only.
        /// </summary>
        public bool CentralReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.AlarmInput:
                    case Polon4xxxFunction.TechOutput:
                    case Polon4xxxFunction.RelayOutput:
                    case Polon4xxxFunction.CtrlLine: return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Loop shares record.Number with Element as Number = (Loop - 1) * ElementNr + Element,
        /// both 1-based. For example, were ElementNr 100, Number 205 decodes to Loop 204 / 100 + 1
        /// = 3.
        /// </summary>
        public ushort Loop
        {
            get => (ushort)((record.Number - 1) / Polon4xxxProcessor.ElementNr + 1);
            set
            {
                // Keeps the element part ((Number - 1) % ElementNr + 1) and replaces the loop
                // part: with ElementNr 100, Number 205 and value 2 gives 100 + 4 + 1 = 105. No
                // range check is made, and the ushort cast truncates results above 65535.
                record.Number = (ushort)((value - 1) * Polon4xxxProcessor.ElementNr + (record.Number - 1) % Polon4xxxProcessor.ElementNr + 1);
                OnPropertyChanged(nameof(Loop));
            }
        }
        /// <summary>
        /// Loop and Element are editable for the functions whose record.Number holds a loop/element
        /// address: the three tech functions and AlarmInput. RelayOutput and CtrlLine use
        /// record.Number as a plain number instead, as Number shows.
        /// </summary>
        public bool LoopReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.AlarmInput:
                    case Polon4xxxFunction.TechOutput: return false;
                }
                return true;
            }
        }
        public ushort Element
        {
            // Element is the 1-based remainder; with ElementNr 100, Number 205 gives 204 % 100 + 1
            // = 5.
            get => (ushort)((record.Number - 1) % Polon4xxxProcessor.ElementNr + 1);
            set
            {
                // Integer division then multiplication clears the element part, and value is
                // added: with ElementNr 100, Number 205 and value 7 gives 200 + 7 = 207, still
                // Loop 3. A value of 0 or above ElementNr would shift the decoded loop.
                record.Number = (ushort)((record.Number - 1) / Polon4xxxProcessor.ElementNr * Polon4xxxProcessor.ElementNr + value);
                OnPropertyChanged(nameof(Element));
            }
        }
        /// <summary>
        /// Uses the same function set as LoopReadOnly, since both halves of the address are edited
        /// together.
        /// </summary>
        public bool ElementReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.AlarmInput:
                    case Polon4xxxFunction.TechOutput: return false;
                }
                return true;
            }
        }
        /// <summary>
        /// The tech functions keep their number in SubNumber because record.Number already holds
        /// their loop/element address. RelayOutput and CtrlLine keep it in record.Number, and all
        /// other functions show a fixed 1.
        /// </summary>
        public ushort Number
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.TechOutput:
                        return record.SubNumber;
                    case Polon4xxxFunction.RelayOutput:
                    case Polon4xxxFunction.CtrlLine:
                        return record.Number;
                    default: return 1;
                }
            }
            set
            {
                // For functions without a number the write is dropped, but Number is still raised
                // so bindings re-read the fixed 1.
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.TechOutput:
                        record.SubNumber = value;
                        break;
                    case Polon4xxxFunction.RelayOutput:
                    case Polon4xxxFunction.CtrlLine:
                        record.Number = value;
                        break;
                }
                OnPropertyChanged(nameof(Number));
            }
        }
        /// <summary>
        /// Editable for exactly the functions whose Number maps onto a record field.
        /// </summary>
        public bool NumberReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.TechOutput:
                    case Polon4xxxFunction.RelayOutput:
                    case Polon4xxxFunction.CtrlLine: return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Param0 and Param1 hold the LED and buzzer settings edited only for AlarmInput, labelled
        /// Fire and Failure. Param2 is the one edited by the tech, relay and control-line
        /// functions.
        /// </summary>
        public LedState LedState0
        {
            get => record.Param0.LedState;
            set
            {
                record.Param0.LedState = value;
                OnPropertyChanged(nameof(LedState0));
            }
        }
        public bool Buzzer0
        {
            get => record.Param0.Buzzer;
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
                switch (Function)
                {
                    case Polon4xxxFunction.AlarmInput: return false;
                }
                return true;
            }
        }
        public LedState LedState1
        {
            get => record.Param1.LedState;
            set
            {
                record.Param1.LedState = value;
                OnPropertyChanged(nameof(LedState1));
            }
        }
        public bool Buzzer1
        {
            get => record.Param1.Buzzer;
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
                    case Polon4xxxFunction.AlarmInput: return false;
                }
                return true;
            }
        }
        public LedState LedState2
        {
            get => record.Param2.LedState;
            set
            {
                record.Param2.LedState = value;
                OnPropertyChanged(nameof(LedState2));
            }
        }
        public bool Buzzer2
        {
            get => record.Param2.Buzzer;
            set
            {
                record.Param2.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer2));
            }
        }
        /// <summary>
        /// Same function set as NumberReadOnly; AlarmInput is excluded because it uses Param0 and
        /// Param1.
        /// </summary>
        public bool Param2ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm:
                    case Polon4xxxFunction.TechOutput:
                    case Polon4xxxFunction.RelayOutput:
                    case Polon4xxxFunction.CtrlLine: return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Labels switch on record.Function, the same value Function returns; unmatched functions
        /// get the base PARAM_EMPTY_STR.
        /// </summary>
        public string Param0Label
        {
            get
            {
                switch (record.Function)
                {
                    case Polon4xxxFunction.AlarmInput: return Resources.Fire;
                }
                return PARAM_EMPTY_STR;
            }
        }
        public string Param1Label
        {
            get
            {
                switch (record.Function)
                {
                    case Polon4xxxFunction.AlarmInput: return Resources.Failure;
                }
                return PARAM_EMPTY_STR;
            }
        }
        /// <summary>
        /// Names what Param2 controls for each function that can edit it; both technical input
        /// functions share one label.
        /// </summary>
        public string Param2Label
        {
            get
            {
                switch (record.Function)
                {
                    case Polon4xxxFunction.CtrlLine: return Resources.Activation;
                    case Polon4xxxFunction.RelayOutput: return Resources.Relay;
                    case Polon4xxxFunction.TechInput:
                    case Polon4xxxFunction.TechInputAlarm: return "EKS/EWK";
                    case Polon4xxxFunction.TechOutput: return "EKS/EWS";
                }
                return PARAM_EMPTY_STR;
            }
        }

        public Polon4xxxRecordVM(Polon4xxxRecord record) : base(record) { }
        /// <summary>
        /// Steps the record to the next address like an odometer: SubNumber first, up to limit,
        /// then Number with SubNumber back at 1, then Central with both back at 1. At the last
        /// central nothing changes. Writes go straight to record, so no notifications are raised.
        /// </summary>
        public override void Increment()
        {
            // Defaults of 1 mean functions not listed below, including None, can only step
            // Central.
            ushort numLimit = 1, limit = 1;
            switch (record.Function)
            {
                case Polon4xxxFunction.TechInput:
                case Polon4xxxFunction.TechInputAlarm:
                case Polon4xxxFunction.TechOutput:
                    // For tech functions SubNumber counts control lines, and Number is the packed
                    // loop/element address, so Number++ moves to the next element and from a
                    // loop's last element to the next loop's first.
                    limit = Polon4xxxProcessor.CtrlLineNr;
                    numLimit = Polon4xxxProcessor.InputNr;
                    break;
                case Polon4xxxFunction.AlarmInput: numLimit = Polon4xxxProcessor.InputNr; break;
                case Polon4xxxFunction.RelayOutput: numLimit = Polon4xxxProcessor.RelayOutputNr; break;
                case Polon4xxxFunction.CtrlLine: numLimit = Polon4xxxProcessor.CtrlLineNr; break;
            }

            // Example with limit 2 and numLimit 3: from Central 1, Number 3, SubNumber 2, the next
            // call gives Central 2, Number 1, SubNumber 1.
            if (record.SubNumber < limit)
                record.SubNumber++;
            else if (record.Number < numLimit)
            {
                record.Number++;
                record.SubNumber = 1;
            }
            else if (record.Central < Polon4xxxProcessor.CentralNr)
            {
                record.Central++;
                record.Number = record.SubNumber = 1;
            }
        }
        /// <summary>
        /// The Function setter returns early when the value is unchanged, so its field reset and
        /// notifications run only if the function was not already None.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Function = Polon4xxxFunction.None;
        }
        /// <summary>
        /// Builds a separate view model around the record's Clone result, cast back to
        /// Polon4xxxRecord.
        /// </summary>
        public override ControlRecordVM Clone() => new Polon4xxxRecordVM((Polon4xxxRecord)record.Clone());
    }
}
