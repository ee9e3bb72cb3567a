/*
 * Adapts a Polon4xxxTelsapRecord for editing in the same pattern as the Polon4xxx view model, but
 * only AlarmInput and FireSecondDegree unlock any field. Properties read or write the wrapped
 * record and raise change notifications. The Function setter resets Number, SubNumber, Central and
 * the three params and re-raises all dependent properties. Loop and Element are packed into
 * record.Number using Polon4xxxProcessor.ElementNr, while Number is always 1 and Param2 is always
 * read-only. Increment steps Number for AlarmInput and otherwise only Central.
 */
using System;
using GarteMex.Logic.Processors;
using GarteMex.Logic.Records;
using GarteMex.Properties;

namespace GarteMex.ViewModels.Controls
{
    public class Polon4xxxTelsapRecordVM : ControlRecordVM<Polon4xxxTelsapRecord>
    {
        /// <summary>
        /// The ranges mix processors: central and loop counts come from Polon4xxxTelsapProcessor,
        /// LED and element counts from Polon4xxxProcessor, which also supplies the ElementNr used
        /// to pack Loop and Element.
        /// </summary>
        private static readonly ushort[] ledNrRng = GetRange(Polon4xxxProcessor.LedNr);
        private static readonly Array funcRng = Enum.GetValues(typeof(Polon4xxxTelsapFunction));
        private static readonly byte[] centralRng = GetRange(Polon4xxxTelsapProcessor.CentralNr);
        private static readonly ushort[] loopRng = GetRange(Polon4xxxTelsapProcessor.LoopNr);
        private static readonly ushort[] elemRng = GetRange(Polon4xxxProcessor.ElementNr);
        public static ushort[] LedNrRange => ledNrRng;
        public static Array FunctionRange => funcRng;
        public static byte[] CentralRange => centralRng;
        public static ushort[] LoopRange => loopRng;
        public static ushort[] ElementRange => elemRng;
        /// <summary>
        /// Number is fixed at 1 here, so the range is always the single value 1; each read
        /// allocates a new array.
        /// </summary>
        public ushort[] NumberRange
        {
            get
            {
                return new ushort[] { 1 };
            }
        }
        public Polon4xxxTelsapFunction Function
        {
            get => record.Function;
            set
            {
                // Returns early when unchanged so the address and params survive reselecting the
                // same function.
                if (record.Function == value) return;
                record.Function = value;
                // The previous function's address and params are dropped: Number, SubNumber and
                // Central go back to 1 and the params are replaced.
                record.Number = record.SubNumber = record.Central = 1;
                record.Param0 = new ControlRecordParam();
                record.Param1 = new ControlRecordParam();
                record.Param2 = new ControlRecordParam();
                // Number, NumberReadOnly, Param2ReadOnly, Param2Label and NumberRange are raised
                // as well, even though their values here do not depend on Function.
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
        /// Central is editable only for AlarmInput and FireSecondDegree.
        /// </summary>
        public bool CentralReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxTelsapFunction.AlarmInput:
                    case Polon4xxxTelsapFunction.FireSecondDegree: return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Loop and Element share record.Number as (Loop - 1) * ElementNr + Element; were ElementNr
        /// 100, Number 205 decodes to Loop 3 and Element 5.
        /// </summary>
        public ushort Loop
        {
            get => (ushort)((record.Number - 1) / Polon4xxxProcessor.ElementNr + 1);
            set
            {
                // Replaces the loop part and keeps the element part: with ElementNr 100, Number
                // 205 and value 2 gives 100 + 4 + 1 = 105. The ushort cast truncates results above
                // 65535.
                record.Number = (ushort)((value - 1) * Polon4xxxProcessor.ElementNr + (record.Number - 1) % Polon4xxxProcessor.ElementNr + 1);
                OnPropertyChanged(nameof(Loop));
            }
        }
        /// <summary>
        /// Only AlarmInput addresses a loop and element; FireSecondDegree edits Central and Param0
        /// but keeps the address read-only.
        /// </summary>
        public bool LoopReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxTelsapFunction.AlarmInput: return false;
                }
                return true;
            }
        }
        public ushort Element
        {
            get => (ushort)((record.Number - 1) % Polon4xxxProcessor.ElementNr + 1);
            set
            {
                // Keeps the loop part by integer division then multiplication and adds value,
                // which must be 1..ElementNr to stay in the same loop.
                record.Number = (ushort)((record.Number - 1) / Polon4xxxProcessor.ElementNr * Polon4xxxProcessor.ElementNr + value);
                OnPropertyChanged(nameof(Element));
            }
        }
        public bool ElementReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxTelsapFunction.AlarmInput: return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Number never maps to a record field here. Reads give 1 and writes are dropped, but the
        /// notification still fires so bindings re-read 1.
        /// </summary>
        public ushort Number
        {
            get
            {
                return 1;
            }
            set
            {
                OnPropertyChanged(nameof(Number));
            }
        }
        public bool NumberReadOnly
        {
            get
            {
                return true;
            }
        }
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
        /// <summary>
        /// Param0 is editable for both alarm functions and carries the Fire or FireSecondDegree
        /// label; Param1 is editable only for AlarmInput, and Param2 never.
        /// </summary>
        public bool Param0ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case Polon4xxxTelsapFunction.AlarmInput:
                    case Polon4xxxTelsapFunction.FireSecondDegree: return false;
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
                    case Polon4xxxTelsapFunction.AlarmInput: return false;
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
        public bool Param2ReadOnly
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Labels follow the ReadOnly flags: each editable param gets a resource label, and the
        /// rest get PARAM_EMPTY_STR.
        /// </summary>
        public string Param0Label
        {
            get
            {
                switch (record.Function)
                {
                    case Polon4xxxTelsapFunction.AlarmInput: return Resources.Fire;
                    case Polon4xxxTelsapFunction.FireSecondDegree: return Resources.FireSecondDegree;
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
                    case Polon4xxxTelsapFunction.AlarmInput: return Resources.Failure;
                }
                return PARAM_EMPTY_STR;
            }
        }
        public string Param2Label
        {
            get
            {
                return PARAM_EMPTY_STR;
            }
        }

        public Polon4xxxTelsapRecordVM(Polon4xxxTelsapRecord record) : base(record) { }
        /// <summary>
        /// Uses the same odometer as the Polon4xxx model, with limit left at 1. SubNumber only
        /// moves if it is 0. AlarmInput steps Number up to Polon4xxxProcessor.InputNr, and then
        /// Central advances up to Polon4xxxTelsapProcessor.CentralNr with Number and SubNumber back
        /// at 1. Other functions can only step Central, and no notifications are raised.
        /// </summary>
        public override void Increment()
        {
            ushort numLimit = 1, limit = 1;
            switch (record.Function)
            {
                case Polon4xxxTelsapFunction.AlarmInput: numLimit = Polon4xxxProcessor.InputNr; break;
            }

            if (record.SubNumber < limit)
                record.SubNumber++;
            else if (record.Number < numLimit)
            {
                record.Number++;
                record.SubNumber = 1;
            }
            else if (record.Central < Polon4xxxTelsapProcessor.CentralNr)
            {
                record.Central++;
                record.Number = record.SubNumber = 1;
            }
        }
        /// <summary>
        /// The Function setter's reset runs only when the function was not already None, because it
        /// returns early on an unchanged value.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Function = Polon4xxxTelsapFunction.None;
        }
        /// <summary>
        /// Builds a separate view model around the record's Clone result, cast back to
        /// Polon4xxxTelsapRecord.
        /// </summary>
        public override ControlRecordVM Clone() => new Polon4xxxTelsapRecordVM((Polon4xxxTelsapRecord)record.Clone());
    }
}
