using Xt.Data;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Represents an abstract class to be extended by subclasses
	/// that describe the different types of requests.
	/// </summary>
	public abstract class Request : Message
	{
		
		/// <summary>
		/// Creates a response with the specified buffer.
		/// </summary>
		public Response CreateResponse(Buffer responseBuffer)
		{
			// A first byte above 0x80 marks an exception reply, the same test ExceptionResponse
			// applies. An empty buffer goes to the subclass parser.
			if (responseBuffer.Length > 0 && responseBuffer[0] > 0x80)
			{
				return new ExceptionResponse(responseBuffer);
			}
			else
			{
				return CreateResponseWithoutException(responseBuffer);
			}
		}

		
		/// <summary>
		/// Creates a response with the specified response buffer,
		/// but knowing that the response isn't an exception.
		/// </summary>
		protected abstract Response CreateResponseWithoutException(Buffer responseBuffer);
		
	}
}
