/*
 * Plain exception type whose three constructors forward the message and optional inner exception
 * unchanged to Exception.
 */
using System;
namespace Veldalin.Api.Exceptions
{
	public class VeldalinTokenDoesNotExistException : Exception
	{
		public VeldalinTokenDoesNotExistException()
		{
		}

		public VeldalinTokenDoesNotExistException(string message)
			: base(message)
		{
		}

		public VeldalinTokenDoesNotExistException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
