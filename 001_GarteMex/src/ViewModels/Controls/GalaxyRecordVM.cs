/*
 * Edits a GalaxyRecord, where the meaning of Number and SubNumber depends on the selected
 * GalaxyFunction. For Line records one Number is presented as bus, RIO and input fields, with
 * SubNumber holding the group; Rio records use the bus and RIO fields; Group records keep the
 * group in Number; Max records edit Number directly with SubNumber as the group. Each derived
 * property recomputes its part from Number on read and rewrites Number on set, so they all share
 * that one value. Changing Function resets the numbers and parameters and refreshes every
 * dependent binding, and Increment steps Line records through numbers and then groups.
 */
namespace GarteMex.ViewModels.Controls
{
    using System;
    using Properties;
    using Logic.Processors;
    using Logic.Records;

    public class GalaxyRecordVM : ControlRecordVM<GalaxyRecord>
    {
        #region Constants

        /// <summary>
        /// Line numbers are split into BUS_COUNT buses of busNr lines, and each bus into RIO_COUNT
        /// RIOs of rioNr lines; integer division drops any remainder.
        /// </summary>
        private const ushort BUS_COUNT = 4;
        private static readonly ushort busNr = (ushort)(GalaxyProcessor.LineNr / BUS_COUNT);
        private const ushort RIO_COUNT = 16;
        /// <summary>
        /// rioNr is computed from busNr, so it must stay declared after it, since static
        /// initializers run in text order.
        /// </summary>
        private static readonly ushort rioNr = (ushort)(busNr / RIO_COUNT);
        private const ushort GROUP_COUNT = 8;
        #endregion

        #region Binding properties

        public GalaxyFunction Function
        {
            get { return record.Function; }
            set
            {
                // Re-selecting the same function returns here, leaving numbers and parameters as
                // they are.
                if (record.Function == value) return;
                record.Function = value;
                // Both counters return to 1 because what Number and SubNumber stand for changes
                // with the function.
                record.Number = record.SubNumber = 1;
                record.Param0 = new ControlRecordParam();
                record.Param1 = new ControlRecordParam();
                record.Param2 = new ControlRecordParam();
                // Only this notification queues DataChanged; the others use false and just refresh
                // every field whose value, editability, label or range depends on Function.
                OnPropertyChanged(nameof(Function));
                OnPropertyChanged(nameof(Number), false);
                OnPropertyChanged(nameof(Bus), false);
                OnPropertyChanged(nameof(Rio), false);
                OnPropertyChanged(nameof(Input), false);
                OnPropertyChanged(nameof(Group), false);
                OnPropertyChanged(nameof(NumberReadOnly), false);
                OnPropertyChanged(nameof(BusReadOnly), false);
                OnPropertyChanged(nameof(RioReadOnly), false);
                OnPropertyChanged(nameof(InputReadOnly), false);
                OnPropertyChanged(nameof(GroupReadOnly), false);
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
            }
        }

        public ushort Number
        {
            get { return record.Number; }
            set
            {
                record.Number = value;
                OnPropertyChanged(nameof(Number));
            }
        }
        /// <summary>
        /// Number is edited directly only for Max; Line, Group and Rio set it through the Bus, Rio,
        /// Input or Group fields instead.
        /// </summary>
        public bool NumberReadOnly => Function != GalaxyFunction.Max;

        /// <summary>
        /// Bus is the 1-based block of itemCount numbers that Number falls in: busNr per bus for
        /// Line, RIO_COUNT for Rio, and 1 otherwise, which makes Bus equal Number. With Function
        /// Rio and Number 35: (34 / 16) + 1 = 3.
        /// </summary>
        public ushort Bus
        {
            get
            {
                int itemCount;
                switch (record.Function)
                {
                    case GalaxyFunction.Line: itemCount = busNr; break;
                    case GalaxyFunction.Rio: itemCount = RIO_COUNT; break;
                    default: itemCount = 1; break;
                }
                return (ushort)(((record.Number - 1) / itemCount) + 1);
            }
            set
            {
                int itemCount;
                switch (record.Function)
                {
                    case GalaxyFunction.Line: itemCount = busNr; break;
                    case GalaxyFunction.Rio: itemCount = RIO_COUNT; break;
                    default: itemCount = 1; break;
                }
                // Keeps Number's offset within its block and moves it to block value. With
                // Function Rio, Number 35 and value 1: (34 % 16) + 16 * 0 + 1 = 3, the same
                // position in bus 1.
                record.Number = (ushort)(((record.Number - 1) % itemCount) + (itemCount * (value - 1)) + 1);
                OnPropertyChanged(nameof(Bus));
            }
        }
        public bool BusReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Rio: return false;
                    default: return true;
                }
            }
        }

        /// <summary>
        /// Rio is 0-based, matching RioRange: the offset of Number within its bus divided by the
        /// numbers per RIO. For Rio records each number is its own RIO, so Number 35 gives (34 %
        /// 16) / 1 = 2.
        /// </summary>
        public ushort Rio
        {
            get
            {
                int itemCount, modNr;
                switch (record.Function)
                {
                    case GalaxyFunction.Line: itemCount = rioNr; modNr = busNr; break;
                    case GalaxyFunction.Rio: itemCount = 1; modNr = RIO_COUNT; break;
                    default: itemCount = modNr = 1; break;
                }
                return (ushort)(((record.Number - 1) % modNr) / itemCount);
            }
            set
            {
                var number = record.Number - 1;
                int groupNr, itemCount;
                switch (record.Function)
                {
                    case GalaxyFunction.Line: groupNr = busNr; itemCount = rioNr; break;
                    case GalaxyFunction.Rio: groupNr = RIO_COUNT; itemCount = 1; break;
                    default: itemCount = groupNr = 1; break;
                }
                // Keeps the bus start and the offset inside the RIO and replaces the RIO index.
                // With Function Rio, Number 35 and value 5: (34 / 16) * 16 = 32, plus 5, plus 34 %
                // 1 = 0, plus 1 gives 38, which reads back as Rio 5.
                record.Number = (ushort)((((number / groupNr) * groupNr) + (value * itemCount)) + (number % itemCount) + 1);
                OnPropertyChanged(nameof(Rio));
            }
        }
        public bool RioReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Rio: return false;
                    default: return true;
                }
            }
        }

        public ushort Input
        {
            // Input is the 1-based position inside a block of rioNr numbers, computed the same way
            // for every function; it is editable only for Line.
            get { return (ushort)(((record.Number - 1) % rioNr) + 1); }
            set
            {
                // Keeps the block of rioNr numbers and replaces the position; value is already
                // 1-based, so no + 1 is added.
                record.Number = (ushort)((((record.Number - 1) / rioNr) * rioNr) + value);
                OnPropertyChanged(nameof(Input));
            }
        }
        public bool InputReadOnly => Function != GalaxyFunction.Line;

        /// <summary>
        /// Labels for every group 1..GroupNr in rows of GROUP_COUNT columns, e.g. group 10 is "B2".
        /// </summary>
        private static readonly string[] groupRng = GetGroups(GalaxyProcessor.GroupNr, GROUP_COUNT);
        public string Group
        {
            get
            {
                // Line and Max keep their group in SubNumber, Group keeps it in Number; other
                // functions show group 1's label.
                ushort number;
                switch (record.Function)
                {
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Max: number = record.SubNumber; break;
                    case GalaxyFunction.Group: number = record.Number; break;
                    default: number = 1; break;
                }
                return GetGroup(number, GROUP_COUNT);
            }
            set
            {
                // Only the first two characters are read: the letter gives the row and the digit
                // the column, reversing GetGroup, so "B2" gives ('B' - 65) * 8 + 2 = 10. Functions
                // without a group ignore the value but still raise a notification.
                var c = char.Parse(value[0].ToString());
                var n = byte.Parse(value[1].ToString());
                var num = (ushort)(((c - 65) * GROUP_COUNT) + n);
                switch (record.Function)
                {
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Max: record.SubNumber = num; break;
                    case GalaxyFunction.Group: record.Number = num; break;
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
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Max:
                    case GalaxyFunction.Group: return false;
                    default: return true;
                }
            }
        }

        #region Param0 custom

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
        /// Slots 0 and 1 are editable for Line, Group, Max, Rio and System; their labels below name
        /// what each slot means per function.
        /// </summary>
        public bool Param0ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Group:
                    case GalaxyFunction.Max:
                    case GalaxyFunction.Rio:
                    case GalaxyFunction.System: return false;
                    default: return true;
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
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Group:
                    case GalaxyFunction.Max:
                    case GalaxyFunction.Rio:
                    case GalaxyFunction.System: return false;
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

        /// <summary>
        /// Only Group and System use a third slot.
        /// </summary>
        public bool Param2ReadOnly
        {
            get
            {
                switch (Function)
                {
                    case GalaxyFunction.Group:
                    case GalaxyFunction.System: return false;
                    default: return true;
                }
            }
        }
        #endregion

        /// <summary>
        /// A slot's meaning changes with the function, so LedState0 is an alarm for Line and Max
        /// but a guard for Group.
        /// </summary>
        public string Param0Label
        {
            get
            {
                switch (record.Function)
                {
                    case GalaxyFunction.Line:
                    case GalaxyFunction.Max: return Resources.Alarm;
                    case GalaxyFunction.Group: return Resources.Guard;
                    case GalaxyFunction.Rio: return Resources.Failure;
                    case GalaxyFunction.System: return Resources.CentralPowerSupplyFailure;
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
                    case GalaxyFunction.Line: return Resources.Breakdown;
                    case GalaxyFunction.Group: return Resources.Alarm;
                    case GalaxyFunction.Max: return Resources.Opening;
                    case GalaxyFunction.Rio: return Resources.Tamper;
                    case GalaxyFunction.System: return Resources.PowerSupplyFailure;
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
                    case GalaxyFunction.Group: return Resources.GuardInterruption;
                    case GalaxyFunction.System: return Resources.CentralSabotage;
                    default: return PARAM_EMPTY_STR;
                }
            }
        }

        /// <summary>
        /// Range lists are static and built once; NumberRange is always 1..MaxNr, since only Max
        /// records edit Number directly.
        /// </summary>
        private static readonly ushort[] ledNrRng = GetRange(GalaxyProcessor.LedNr);
        public static ushort[] LedNrRange { get { return ledNrRng; } }

        private static readonly Array funcRng = Enum.GetValues(typeof(GalaxyFunction));
        public static Array FunctionRange { get { return funcRng; } }

        private static readonly ushort[] maxRng = GetRange(GalaxyProcessor.MaxNr);
        public static ushort[] NumberRange { get { return maxRng; } }

        private static readonly ushort[] busRng = GetRange(BUS_COUNT);
        public static ushort[] BusRange { get { return busRng; } }

        /// <summary>
        /// RIO indices start at 0, matching the 0-based Rio property, while buses and inputs start
        /// at 1.
        /// </summary>
        private static readonly ushort[] rioRng = GetRange(0, RIO_COUNT);
        public static ushort[] RioRange { get { return rioRng; } }

        private static readonly ushort[] inputRng = GetRange(rioNr);
        public static ushort[] InputRange { get { return inputRng; } }

        public static string[] GroupRange { get { return groupRng; } }
        #endregion

        #region Constructors

        public GalaxyRecordVM(GalaxyRecord record)
            : base(record)
        {
            // EMPTY
        }
        #endregion

        #region ControlRecordVM overrides

        /// <summary>
        /// After clearing Description, selecting None resets numbers and parameters through the
        /// Function setter; if the record is already None, the setter returns early and they stay
        /// as they are.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Function = GalaxyFunction.None;
        }

        /// <summary>
        /// For Line, Number counts up to LineNr and then wraps to 1 while SubNumber moves to the
        /// next group, stopping at GroupNr; Group, Max and Rio only count Number up to their
        /// maximum. Any other function leaves numMax at 0, so nothing changes, and no notifications
        /// are raised.
        /// </summary>
        public override void Increment()
        {
            ushort numMax = 0, modMax = 0;
            switch (record.Function)
            {
                case GalaxyFunction.Line:
                    numMax = GalaxyProcessor.LineNr;
                    modMax = GalaxyProcessor.GroupNr;
                    break;
                case GalaxyFunction.Group: numMax = GalaxyProcessor.GroupNr; break;
                case GalaxyFunction.Max: numMax = GalaxyProcessor.MaxNr; break;
                case GalaxyFunction.Rio: numMax = GalaxyProcessor.RioNr; break;
            }
            if (record.Number < numMax) record.Number++;
            else if (record.SubNumber < modMax)
            {
                // For example, with Number equal to LineNr and SubNumber 2, Number becomes 1 and
                // SubNumber 3.
                record.Number = 1;
                record.SubNumber++;
            }
        }

        public override ControlRecordVM Clone()
        {
            // Copies the record through its own Clone and wraps the copy in a new view model,
            // whose Modified starts false.
            var record = (GalaxyRecord)this.record.Clone();
            return new GalaxyRecordVM(record);
        }
        #endregion
    }
}
