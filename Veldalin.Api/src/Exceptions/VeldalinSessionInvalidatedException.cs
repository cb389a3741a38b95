/*
 * Exception type with only a parameterless constructor, so it always carries the default message.
 */
using System;
namespace Veldalin.Api.Exceptions
{
	public class VeldalinSessionInvalidatedException : Exception
	{
		public VeldalinSessionInvalidatedException()
		{
		}
	}
}
