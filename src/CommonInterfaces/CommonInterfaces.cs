using System;

namespace CommonInterfaces
{
	public enum ErrorCodes { InvalidInstance = 1 }
	public enum SignalStrengthType { None = 0, Bad }
	public enum SecurityMethods { Automatic }
	public enum VPNAccountTypes { PPTP }

	/// <summary>
	/// An error of the client's own, with its ErrorCodes value as HResult.
	/// </summary>
	public class ZMException : Exception
	{
		public ZMException(ushort code, string message) : base(message)
		{
			this.HResult = code;
		}
	}
}
