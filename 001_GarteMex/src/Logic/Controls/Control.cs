/*
 * Base for the device controls: it holds a list of LED records of one type plus a creation time
 * and a device id. A new control is prefilled with RecordCount records numbered from 1. A control
 * built from records gets any missing numbers added and is sorted by LedNr. A copy keeps the given
 * records unchanged and takes its date and device id from the source.
 */
using GarteMex.Logic.Records;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GarteMex.Logic.Controls {
    public abstract class Control<T> : IControl<T>, IControl where T : ControlRecord, new() {
        private readonly DateTime creationDate;
        private readonly List<T> records;

        /// <summary>
        /// The base constructors read this before the subclass constructor body runs, so overrides
        /// return a constant.
        /// </summary>
        protected abstract ushort RecordCount { get; }

        public abstract ControlType ControlType { get; }

        public DateTime CreationDate { get { return creationDate; } }
        public ICollection<T> Records { get { return records; } }
        public byte DeviceId {
            get;
            set;
        }
        /// <summary>
        /// The interface view is a read-only wrapper, while the typed Records property exposes the
        /// list itself for edits.
        /// </summary>
        IEnumerable<IControlRecord> IControl.Records { get { return records.AsReadOnly(); } }

        public Control() {
            var recordCount = RecordCount;
            records = new List<T>(recordCount);
            for(ushort i = 1; i <= recordCount; i++) {
                T record = new T();
                record.LedNr = i;
                records.Add(record);
            }

            creationDate = DateTime.Now;
        }

        public Control(IEnumerable<T> records) {
            if(records == null)
                throw new ArgumentNullException("records");

            this.records = new List<T>(records);
            for(ushort i = 1; i <= RecordCount; i++) {
                if(this.records.FirstOrDefault(r => r.LedNr == i) == null)
                    this.records.Add(new T() { LedNr = i });
            }
            // Duplicates and LedNr values above RecordCount are kept; sorting only orders them.
            this.records = this.records.OrderBy(r => r.LedNr).ToList();

            creationDate = DateTime.Now;
        }

        public Control(IControl control, IEnumerable<T> records) {
            if(control == null)
                throw new ArgumentNullException("control");
            if(records == null)
                throw new ArgumentNullException("records");
            this.records = new List<T>(records);
            this.creationDate = control.CreationDate;
            this.DeviceId = control.DeviceId;
        }
    }
}
