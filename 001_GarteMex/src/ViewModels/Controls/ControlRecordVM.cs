/*
 * Base view models for control records. The non-generic class declares the members every record
 * editor provides, tracks edits through Modified and a deferred DataChanged event, and offers
 * static helpers that build number ranges and letter-digit group labels. The generic subclass
 * keeps the record being edited and binds the shared LedNr and Description fields to it.
 */
namespace GarteMex.ViewModels.Controls
{
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Threading;
    using Xt.Mvvm;
    using Logic.Records;

    public abstract class ControlRecordVM : ViewModel, ICloneable
    {
        #region Fields

        /// <summary>
        /// Label that subclasses show for a parameter slot the current function does not use.
        /// </summary>
        protected const string PARAM_EMPTY_STR = "--";
        #endregion

        #region Non-binding properties, events and methods

        public abstract ushort LedNr { get; set; }

        public abstract string Description { get; set; }

        public abstract IControlRecord ControlRecord { get; }

        public abstract void Increment();

        public abstract ControlRecordVM Clone();

        // Dirty check
        public bool Modified { get; set; }
        // This occurs when user edit rule, even if property has set equal value
        public event Action<object, PropertyChangedEventArgs> DataChanged;

        // Dirtier check
        public ControlRecordVM()
        {
            // Any PropertyChanged, including refresh-only ones raised with dataChanged false, sets
            // Modified; this class never clears it again.
            PropertyChanged += (s, e) =>
            {
                if (!Modified) Modified = true;
            };
        }
        #endregion

        #region Helpers

        public virtual void Reset()
        {
            Description = string.Empty;
        }

        protected static byte[] GetRange(byte count)
        {
            return GetRange(1, count);
        }

        protected static ushort[] GetRange(ushort count)
        {
            return GetRange(1, count);
        }

        /// <summary>
        /// Returns count consecutive values starting at from, e.g. GetRange(0, 16) gives 0..15 and
        /// GetRange(1, 4) gives 1..4.
        /// </summary>
        protected static byte[] GetRange(byte from, byte count)
        {
            return Enumerable.Range(from, count)
                .Select(n => (byte)n)
                .ToArray();
        }

        protected static ushort[] GetRange(ushort from, ushort count)
        {
            return Enumerable.Range(from, count)
                .Select(n => (ushort)n)
                .ToArray();
        }

        protected static string GetGroup(ushort number, ushort colCount)
        {
            // Turns a 1-based number into a row letter and a 1-based column: number 10 with
            // colCount 8 gives (9 / 8) + 65 = 66, 'B', and (9 % 8) + 1 = 2, so "B2".
            var c = (char)(((number - 1) / colCount) + 65);
            return $"{c}{((number - 1) % colCount) + 1}";
        }

        protected static string[] GetGroups(ushort capacity, ushort colCount)
        {
            // Entry n holds the label for number n + 1, so the array lines up with 1-based group
            // numbers.
            var groups = new string[capacity];
            for (int n = 0; n < groups.Length; n++)
            {
                groups[n] = GetGroup((ushort)(n + 1), colCount);
            }
            return groups;
        }
        #endregion

        #region ViewModel overrides

        /// <summary>
        /// Plain notifications from subclasses count as user data changes; the two-argument
        /// overload with false refreshes a dependent property without raising DataChanged.
        /// </summary>
        protected override void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName, true);
        }

        protected void OnDataChanged(string propertyName)
        {
            DataChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void OnPropertyChanged(string propertyName, bool dataChanged)
        {
            base.OnPropertyChanged(propertyName);
            if (dataChanged)
            {
                // DataChanged is queued on the current thread's dispatcher instead of raised
                // inline, so it fires after PropertyChanged handlers and the rest of the setter
                // have finished.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    OnDataChanged(propertyName);
                }));
            }
        }
        #endregion

        #region ICloneable Members

        object ICloneable.Clone()
        {
            return Clone();
        }
        #endregion
    }

    public abstract class ControlRecordVM<T> : ControlRecordVM where T : ControlRecord
    {
        #region Fields

        /// <summary>
        /// The record being edited; setters write into it directly, and ControlRecord exposes this
        /// same object.
        /// </summary>
        protected readonly T record;
        #endregion

        #region Binding properties

        public override ushort LedNr
        {
            get { return record.LedNr; }
            set
            {
                record.LedNr = value;
                OnPropertyChanged(nameof(LedNr));
            }
        }

        public override string Description
        {
            get { return record.Description; }
            set
            {
                record.Description = value;
                OnPropertyChanged(nameof(Description));
            }
        }
        #endregion

        #region Non-binding properties and methods

        public override IControlRecord ControlRecord => record;
        #endregion

        #region Constructors

        protected ControlRecordVM(T record)
        {
            this.record = record;
        }
        #endregion
    }
}
