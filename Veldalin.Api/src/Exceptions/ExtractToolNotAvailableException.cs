/*
 * Plain exception type whose three constructors pass the message and inner exception straight to
 * Exception.
 */
using System;
namespace Veldalin.Api.Exceptions
{
	public class ExtractToolNotAvailableException : Exception
	{
		/// <summary>
		/// Uses the default Exception message.
		/// </summary>
		public ExtractToolNotAvailableException()
		{
		}

		public ExtractToolNotAvailableException(string message)
			: base(message)
		{
		}

		public ExtractToolNotAvailableException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
