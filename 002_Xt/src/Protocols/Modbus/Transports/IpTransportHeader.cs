/*
 * Holds the fields of one Modbus TCP response header for IpTransport. Read consumes the seven
 * header bytes, Validate checks them against the awaited transaction, and Reset clears them before
 * the next frame.
 */
using Xt.Data;
using Xt.Protocols.Modbus.Errors;

namespace Xt.Protocols.Modbus.Transports
{
    public class IpTransportHeader
    {
        /// <summary>
        /// -1 means no header has been read yet; IpTransport tests Id for this before reading the
        /// next header.
        /// </summary>
        public int Id = -1;
        public int Version = -1;
        public int Length = -1;
        public int Unit = -1;

        public void Read(Buffer buffer)
        {
            Id = buffer.ShiftUInt16();
            Version = buffer.ShiftUInt16();
            // The length field counts the unit byte plus the PDU, so a field of 6 leaves Length as
            // 5 PDU bytes.
            Length = buffer.ShiftUInt16() - 1; // Discount unitId
            Unit = buffer.ShiftUInt8();
        }

        /// <summary>
        /// Checks version, then length, then unit, and returns an exception for the first mismatch
        /// only, or null when all pass.
        /// </summary>
        public InvalidResponseDataException Validate(Transaction transaction)
        {
            string message = null;
            byte expectedUnit = transaction.Unit;

            // Validate protocol id
            if (Version != 0)
            {
                message = "Invalid version specified in the Modbus response" +
                          $" header. Expected: {0}, got: {Version}.";
            }
            // Validate message size
            else if (Length <= 0)
	        {
	            message = "Invalid length specified in the Modbus response header." +
			              $" Expected: at least {1}, got: {0}.";
	        }
	        // Validate unit id
            else if (Unit != expectedUnit)
	        {
	            message = "Invalid unit specified in the Modbus response header." +
			              $" Expected: {expectedUnit}, got: {Unit}.";
	        }

            if (!string.IsNullOrEmpty(message))
            {
                return new InvalidResponseDataException(message);
            }

            return null;
        }

        public void Reset()
        {
            Id = -1;
            Version = -1;
            Length = -1;
            Unit = -1;
        }
    }
}
