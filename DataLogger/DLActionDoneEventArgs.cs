using System;

namespace DataLogger
{
	/// <summary>
	/// Event arguments carrying the error code of a completed action.
	/// </summary>
	public class DLActionDoneEventArgs : EventArgs
	{
		/// <summary>
		/// The error code is fixed at construction, so every handler of one event sees the same
		/// value.
		/// </summary>
		private readonly DLErrorCode errorCode;

		public DLActionDoneEventArgs(DLErrorCode errorCode)
		{
			this.errorCode = errorCode;
		}

		public DLErrorCode ErrorCode { get { return errorCode; } }
	}
}
