using System;


namespace Xt.Protocols.Modbus.Messages
{
	/// <summary>
	/// Provides event data for the <see cref="Transaction.ResponseReceived"/> event.
	/// </summary>
	public class ResponseEventArgs : EventArgs
	{
		
		#region Fields
		
		private Exception _exception;
		private Response  _response;
		
		#endregion	// Fields


		#region Properties
		
		/// <summary>
		/// The exception that might have occurred during the reception of the response.
		/// </summary>
		public Exception Exception
		{
			get { return _exception; }
		}
		
		/// <summary>
		/// Gets the response.
		/// </summary>
		public Response Response
		{
			get { return _response; }
		}
		
		#endregion	// Properties

		
		/// <summary>
		/// Creates a new instance of the <see cref="ResponseEventArgs" /> class.
		/// </summary>
		public ResponseEventArgs(Exception exception, Response response)
		{
			// Both values are stored as given without any check, so either may be null.
			_exception = exception;
			_response  = response;
		}
	}
}
