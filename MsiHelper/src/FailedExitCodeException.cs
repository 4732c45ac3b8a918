using System;

namespace MsiHelper
{
	/// <summary>
	/// Thrown when MsiExec.Invoke fails with an error code.
	/// </summary>
	public class FailedExitCodeException : Exception
	{
		/// <summary>
		/// Kept separate from the message so callers can branch on the numeric code.
		/// </summary>
		private int mExitCode;
		/// <summary>
		/// Creates a new instance of the FailedExitCodeException class using the specified error code.
		/// </summary>
		/// <param name="exitCode">The exit code from the failure.</param>
		public FailedExitCodeException(int exitCode) {
			this.mExitCode = exitCode;
		}
		/// <summary>
		/// Creates a new instance of the FailedExitCodeException class using the specified error code and a specified message.
		/// </summary>
		/// <param name="exitCode">The exit code from the failure.</param>
		/// <param name="message">A message additional to that included for the failure.</param>
		public FailedExitCodeException(int exitCode, string message)
			: base(message) {
			this.mExitCode = exitCode;
		}
		/// <summary>
		/// Returns a <see cref="T:System.String"></see> that represents the current <see cref="T:System.Exception"></see>.
		/// </summary>
		/// <returns>A string representation of the current exception.</returns>
		public override string ToString() {
			// Prefixes the exit code so it appears even when the exception was built without a
			// message.
			return "The process exitted with a failing exit code of " + mExitCode.ToString() + ". " + base.ToString();
		}
		/// <summary>
		/// Gets the exit code that caused the failure.
		/// </summary>
		public int ExitCode
		{
			get {
				return mExitCode;
			}
		}
	}

}
