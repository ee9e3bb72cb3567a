/*
 * Adapts a SintonyPelcoRecord for editing: Function and Number read and write the record and raise
 * change notifications, while the ranges are static lists shared by all instances. Changing
 * Function resets Number to 1 and re-raises Number and NumberReadOnly, because only the Input
 * function has an editable number.
 */
using System;
using GarteMex.Logic.Processors;
using GarteMex.Logic.Records;

namespace GarteMex.ViewModels.Controls
{
    public class SintonyPelcoRecordVM : ControlRecordVM<SintonyPelcoRecord>
    {
        /// <summary>
        /// Ranges are built once from SintonyPelcoProcessor counts; NumberRange is static here
        /// because it does not depend on Function.
        /// </summary>
        private static readonly ushort[] _ledNrRng = GetRange(SintonyPelcoProcessor.LED_NR);
        private static readonly Array _funcRng = Enum.GetValues(typeof(SintonyPelcoFunction));
        private static readonly ushort[] _numRng = GetRange(SintonyPelcoProcessor.InputCount);
        public static ushort[] LedNrRange => _ledNrRng;
        public static Array FunctionRange => _funcRng;
        public static ushort[] NumberRange => _numRng;

        public SintonyPelcoFunction Function
        {
            get => record.Function;
            set
            {
                // Reselecting the same function returns early and keeps the current number.
                if (record.Function == value) return;
                record.Function = value;
                record.Number = 1;
                OnPropertyChanged(nameof(Function));
                OnPropertyChanged(nameof(Number), false);
                OnPropertyChanged(nameof(NumberReadOnly), false);
            }
        }
        public ushort Number
        {
            get => record.Number;
            set
            {
                // The value is stored as given, with no check against NumberRange.
                record.Number = value;
                OnPropertyChanged(nameof(Number));
            }
        }
        public bool NumberReadOnly
        {
            get
            {
                switch (Function)
                {
                    case SintonyPelcoFunction.Input: return false;
                }
                return true;
            }
        }

        public SintonyPelcoRecordVM(SintonyPelcoRecord record) : base(record) { }
        /// <summary>
        /// Only an Input row has a number to step; it stops at InputCount. No property notification
        /// is raised here, as Duplicate steps the copy before it is in the grid.
        /// </summary>
        public override void Increment()
        {
            if (Function == SintonyPelcoFunction.Input && record.Number < SintonyPelcoProcessor.InputCount) record.Number++;
        }
        public override ControlRecordVM Clone() => new SintonyPelcoRecordVM((SintonyPelcoRecord)record.Clone());
        /// <summary>
        /// Setting None runs the Function setter's Number reset only when the function was
        /// something else, since the setter returns early otherwise.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            Function = SintonyPelcoFunction.None;
        }
    }
}
