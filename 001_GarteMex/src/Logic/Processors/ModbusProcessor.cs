using GarteMex.Logic.Controls;
using GarteMex.Logic.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace GarteMex.Logic.Processors
{
    /// <summary>
    /// Provides a Modbus processor for query data.
    /// </summary>
    public class ModbusProcessor : DataProcessor<ModbusControl>
    {
        #region Constants

        /// <summary>
        /// The number of the LED.
        /// </summary>
        public const ushort LedNr = 128;

        #endregion

        #region Protected Properties

        /// <summary>
        /// Gets count of bytes that can be stored.
        /// </summary>
        protected override int DataCapacity => 0;

        #endregion

        #region Public Methods

        /// <summary>
        /// Processes a data array into a control.
        /// </summary>
        /// <param name="data">The data to process.</param>
        /// <returns>The processed control.</returns>
        public override ModbusControl ProcessData(byte[] data)
        {
            // Always returns an empty control; the data bytes are not read.
            if (data == null)
                throw new ArgumentNullException(nameof(data));

            List<ModbusRecord> records= new List<ModbusRecord>();

            return new ModbusControl(records);
        }

        /// <summary>
        /// Processes a control into a data array.
        /// </summary>
        /// <param name="control">The control to process.</param>
        /// <param name="cancellationToken">The cancellation token where calling it will abort the process.</param>
        /// <returns>The processed data.</returns>
        public override byte[] ProcessControl(ModbusControl control, CancellationToken cancellationToken)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));

            // Always produces an empty image regardless of the records.
            List<byte> data = new List<byte>();
            return data.ToArray();
        }

        #endregion
    }
}
