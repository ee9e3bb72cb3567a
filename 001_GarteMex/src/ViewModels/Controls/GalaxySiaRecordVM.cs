/*
 * Adapts a GalaxySiaRecord for editing, with addressing, editability, labels and number lists
 * chosen by Function. For Line and Output, record.Number is one flat 1-based index that packs bus,
 * RIO and element. The Bus, Rio and Number properties each decode and rewrite only their own part
 * of that index. Group names are stored in SubNumber for Line and in record.Number for Group.
 * Changing Function resets both numbers and the four parameters and announces every dependent
 * property. Increment then steps record.Number up to the processor's count for that function.
 */
using GarteMex.Logic.Records;
using GarteMex.Properties;
using System;

namespace GarteMex.ViewModels.Controls
{
    public class GalaxySiaRecordVM : ControlRecordVM<GalaxySiaRecord>
    {
        #region Properties declaration

        /// <summary>
        /// RIO_COUNT * GROUP_COUNT gives 128 flat numbers per bus, and BUS_COUNT buses give 512.
        /// GROUP_COUNT serves two roles: the elements per RIO in that packing, and the groups per
        /// letter in group names.
        /// </summary>
        private const ushort BUS_COUNT = 4;
        private const ushort RIO_COUNT = 16;
        private const ushort GROUP_COUNT = 8;

        private static readonly ushort[] _ledNrRng = GetRange(Logic.Processors.GalaxySiaProcessor.LED_NR);
        public static ushort[] LedNrRange => _ledNrRng;

        /// <summary>
        /// Enum.GetValues lists every GalaxySiaFunction member, None included, so the choices
        /// follow the enum itself.
        /// </summary>
        private static readonly Array _funcRng = Enum.GetValues(typeof(GalaxySiaFunction));
        public static Array FunctionRange => _funcRng;

        private static readonly ushort[] _busRng = GetRange(BUS_COUNT);
        public static ushort[] BusRange => _busRng;

        /// <summary>
        /// Rio is 0-based in the Rio getter, while Bus and Number start at 1, hence the explicit 0
        /// here.
        /// </summary>
        private static readonly ushort[] _rioRng = GetRange((ushort)0, RIO_COUNT);
        public static ushort[] RioRange => _rioRng;

        private static readonly string[] _groupRng = GetGroups(
            Logic.Processors.GalaxySiaProcessor.GroupCount, GROUP_COUNT);
        public static string[] GroupRange => _groupRng;

        #endregion

        #region Control Record properties

        /// <summary>
        /// An unchanged value returns early, so a repeated selection keeps the current address and
        /// parameters.
        /// </summary>
        public GalaxySiaFunction Function
        {
            get => record.Function;
            set
            {
                if (record.Function == value) return;
                record.Function = value;

                // Reset record properties
                record.Number = record.SubNumber = 1;
                // New parameter objects clear all four LED and buzzer settings. With Number at 1,
                // the Line or Output address decodes to bus 1, RIO 0, element 1.
                record.Param0 = new ControlRecordParam();
                record.Param1 = new ControlRecordParam();
                record.Param2 = new ControlRecordParam();
                record.Param3 = new ControlRecordParam();

                // Every property that depends on Function or on the reset fields is announced,
                // down to NumberRange.
                OnPropertyChanged(nameof(Function));
                OnPropertyChanged(nameof(Bus), false);
                OnPropertyChanged(nameof(Rio), false);
                OnPropertyChanged(nameof(Number), false);
                OnPropertyChanged(nameof(Group), false);

                OnPropertyChanged(nameof(BusReadOnly), false);
                OnPropertyChanged(nameof(RioReadOnly), false);
                OnPropertyChanged(nameof(NumberReadOnly), false);
                OnPropertyChanged(nameof(GroupReadOnly), false);

                OnPropertyChanged(nameof(LedState0), false);
                OnPropertyChanged(nameof(Buzzer0), false);
                OnPropertyChanged(nameof(LedState1), false);
                OnPropertyChanged(nameof(Buzzer1), false);
                OnPropertyChanged(nameof(LedState2), false);
                OnPropertyChanged(nameof(Buzzer2), false);
                OnPropertyChanged(nameof(LedState3), false);
                OnPropertyChanged(nameof(Buzzer3), false);

                OnPropertyChanged(nameof(Param0Label), false);
                OnPropertyChanged(nameof(Param1Label), false);
                OnPropertyChanged(nameof(Param2Label), false);
                OnPropertyChanged(nameof(Param3Label), false);

                OnPropertyChanged(nameof(Param0ReadOnly), false);
                OnPropertyChanged(nameof(Param1ReadOnly), false);
                OnPropertyChanged(nameof(Param2ReadOnly), false);
                OnPropertyChanged(nameof(Param3ReadOnly), false);

                OnPropertyChanged(nameof(NumberRange), false);
            }
        }

        /// <summary>
        /// The bus is the 128-number block that holds (record.Number - 1). For example, flat number
        /// 157 gives 156 / 128 + 1 = 2.
        /// </summary>
        public ushort Bus
        {
            get => record.Function == GalaxySiaFunction.Line
                || record.Function == GalaxySiaFunction.Output
                // From 1 to 4 buses
                ? (ushort)((record.Number - 1) / (RIO_COUNT * GROUP_COUNT) + 1)
                // Reset
                : (ushort)1;
            set
            {
                // Keeps the RIO and element part, (Number - 1) % 128, and replaces the block, so
                // moving 157 to bus 3 gives 28 + 256 + 1 = 285. For any other function it writes 1
                // into record.Number, which for Group is the group number.
                record.Number = record.Function == GalaxySiaFunction.Line
                                 || record.Function == GalaxySiaFunction.Output
                    // From 1 to 512 line number
                    ? (ushort)((record.Number - 1) % (RIO_COUNT * GROUP_COUNT) + (value - 1) * RIO_COUNT * GROUP_COUNT + 1)

                    // Reset
                    : (ushort)1;

                OnPropertyChanged(nameof(Bus));
            }
        }

        public bool BusReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Output:
                        return false;

                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// The RIO is the position of the run of 8 numbers inside the bus block: for 157, (156 %
        /// 128) / 8 = 3. Other functions read as 1.
        /// </summary>
        public ushort Rio
        {
            get => record.Function == GalaxySiaFunction.Line
                || record.Function == GalaxySiaFunction.Output
                // From 0 to 15 RIO
                ? (ushort)(((record.Number - 1) % (RIO_COUNT * GROUP_COUNT)) / GROUP_COUNT)
                // Reset
                : (ushort)1;
            set
            {
                // Keeps the bus block and the element offset number % 8, and inserts value * 8, so
                // RIO 5 on 157 gives 128 + 40 + 4 + 1 = 173. As with Bus, other functions get
                // record.Number set to 1.
                var number = record.Number - 1;
                number = record.Function == GalaxySiaFunction.Line
                         || record.Function == GalaxySiaFunction.Output
                    // From 1 to 512
                    ? number / (RIO_COUNT * GROUP_COUNT) * (RIO_COUNT * GROUP_COUNT)
                    + value * GROUP_COUNT + number % GROUP_COUNT + 1
                    // Reset
                    : 1;

                record.Number = (ushort)number;
                OnPropertyChanged(nameof(Rio));
            }
        }

        public bool RioReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Output:
                        return false;

                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// For Line and Output this is the 1-based element within the RIO, so 157 gives 156 % 8 + 1
        /// = 5. Other functions show the raw record.Number.
        /// </summary>
        public ushort Number
        {
            get => record.Function == GalaxySiaFunction.Line
                || record.Function == GalaxySiaFunction.Output
                // From 1 to 8 element
                ? (ushort)((record.Number - 1) % GROUP_COUNT + 1)
                // Any element
                : record.Number;
            set
            {
                // Keeps everything above the element by flooring (Number - 1) to a multiple of 8,
                // then adds the new element, so element 2 on 157 gives 152 + 2 = 154.
                record.Number = record.Function == GalaxySiaFunction.Line
                                 || record.Function == GalaxySiaFunction.Output
                    // From 1 to 512 line or output number
                    ? (ushort)((record.Number - 1) / GROUP_COUNT * GROUP_COUNT + value)
                    // Any number
                    : value;

                OnPropertyChanged(nameof(Number));
            }
        }

        public bool NumberReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Output:
                        return false;

                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Line keeps its group in SubNumber and Group keeps it in record.Number. Other functions
        /// show group 1.
        /// </summary>
        public string Group
        {
            get
            {
                // From 0 to 63
                var group = record.Function == GalaxySiaFunction.Line
                    ? record.SubNumber
                    : record.Function == GalaxySiaFunction.Group
                    ? record.Number
                    : (ushort)1;
                return GetGroup(group, GROUP_COUNT);
            }
            set
            {
                // From 0 to 63
                var letter = char.Parse(value[0].ToString());
                // The value needs at least two characters, the second a decimal digit. Otherwise
                // value[1] throws on a shorter string, or byte.Parse throws FormatException.
                var digit = byte.Parse(value[1].ToString());
                // The letter's offset from 'A' (code 65) picks a block of GROUP_COUNT groups, and
                // the digit is added to it, so "B3" gives 1 * 8 + 3 = 11.
                var group_number = (ushort)((letter - 65) * GROUP_COUNT + digit);

                // Only Line and Group store the parsed number. For other functions it is dropped,
                // but the change is still announced.
                switch (record.Function)
                {
                    case GalaxySiaFunction.Line:
                        record.SubNumber = group_number;
                        break;
                    case GalaxySiaFunction.Group:
                        record.Number = group_number;
                        break;
                }

                OnPropertyChanged(nameof(Group));
            }
        }

        public bool GroupReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Group:
                        return false;

                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Each LED and buzzer pair writes into its parameter object. The Function setter replaces
        /// these objects, so settings do not survive a function change.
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

        /// <summary>
        /// Param0 is editable for Line, Group and Output. Param1 and Param2 are editable for Line
        /// and Group, and Param3 only for Line. This matches which labels below are non-empty.
        /// </summary>
        public bool Param0ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Group:
                    case GalaxySiaFunction.Output:
                        return false;

                    default:
                        return true;
                }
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
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Group:
                        return false;

                    default:
                        return true;
                }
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
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                    case GalaxySiaFunction.Group:
                        return false;

                    default:
                        return true;
                }
            }
        }

        public LedState LedState3
        {
            get => record.Param3.LedState;
            set
            {
                record.Param3.LedState = value;
                OnPropertyChanged(nameof(LedState3));
            }
        }

        public bool Buzzer3
        {
            get => record.Param3.Buzzer;
            set
            {
                record.Param3.Buzzer = value;
                OnPropertyChanged(nameof(Buzzer3));
            }
        }

        public bool Param3ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                        return false;

                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// Functions without a meaning for a parameter get PARAM_EMPTY_STR, here and in the labels
        /// that follow.
        /// </summary>
        public string Param0Label
        {
            get
            {
                switch (record.Function)
                {
                    case GalaxySiaFunction.Line:
                        return Resources.Alarm;
                    case GalaxySiaFunction.Group:
                        return Resources.FullGuard;
                    case GalaxySiaFunction.Output:
                        return Resources.OutputState;
                    default:
                        return PARAM_EMPTY_STR;
                }
            }
        }

        public string Param1Label
        {
            get
            {
                switch (record.Function)
                {
                    case GalaxySiaFunction.Line:
                        return Resources.LineEscape;
                    case GalaxySiaFunction.Group:
                        return Resources.Alarm;

                    default:
                        return PARAM_EMPTY_STR;
                }
            }
        }

        public string Param2Label
        {
            get
            {
                switch (record.Function)
                {
                    case GalaxySiaFunction.Line:
                        return Resources.LinePowerSupplyFailure;
                    case GalaxySiaFunction.Group:
                        return Resources.PartialGuard;

                    default:
                        return PARAM_EMPTY_STR;
                }
            }
        }

        public string Param3Label
        {
            get
            {
                switch (record.Function)
                {
                    case GalaxySiaFunction.Line:
                        return Resources.DefusedGroup;

                    default:
                        return PARAM_EMPTY_STR;
                }
            }
        }

        /// <summary>
        /// Chosen on each read from Function, whose setter announces a change to this property.
        /// Functions other than Line and Output get a one-element list holding 1.
        /// </summary>
        public ushort[] NumberRange
        {
            get
            {
                switch (Function)
                {
                    case GalaxySiaFunction.Line:
                        return GetRange(GROUP_COUNT);
                    case GalaxySiaFunction.Output:
                        return GetRange(BUS_COUNT);

                    default:
                        return new ushort[] { 1 };
                }
            }
        }

        #endregion

        public GalaxySiaRecordVM(GalaxySiaRecord record) : base(record) { }

        /// <summary>
        /// Casts the record's Clone result back to GalaxySiaRecord and wraps it in a new view
        /// model.
        /// </summary>
        public override ControlRecordVM Clone()
        {
            var record = (GalaxySiaRecord)this.record.Clone();
            return new GalaxySiaRecordVM(record);
        }

        /// <summary>
        /// The Function setter does nothing if Function is already None, so in that case its resets
        /// and notifications do not run.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Function = GalaxySiaFunction.None;
        }

        /// <summary>
        /// Every function stops at its maximum, and None has a maximum of 0, so it never changes.
        /// </summary>
        public override void Increment()
        {
            ushort numMax = 0;
            switch (record.Function)
            {
                // The limits come from GalaxySiaProcessor, not from the local BUS_COUNT, RIO_COUNT
                // and GROUP_COUNT constants.
                case GalaxySiaFunction.Line: numMax = Logic.Processors.GalaxySiaProcessor.LineCount; break;
                case GalaxySiaFunction.Group: numMax = Logic.Processors.GalaxySiaProcessor.GroupCount; break;
                case GalaxySiaFunction.Output: numMax = Logic.Processors.GalaxySiaProcessor.OutputCount; break;
            }
            // Only record.Number advances, so Line's group in SubNumber stays put. For Line and
            // Output the flat index walks element, then RIO, then bus: 8 (RIO 0, element 8)
            // becomes 9 (RIO 1, element 1).
            if (record.Number < numMax) record.Number++;
        }
    }
}
