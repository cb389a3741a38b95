using Veldalin.Api.Wrappers;

using System.Collections.Generic;
using System.IO;

namespace Veldalin.Api.Extensions;

/// <summary>
/// Extension methods for <see cref="VeldalinMultiPartRequest"/>.
/// </summary>
public static class VeldalinMultiPartRequestExtensions
{
	/// <summary>
	/// Adds multiple form parts to the multipart request.
	/// </summary>
	/// <typeparam name="T">The type of the request.</typeparam>
	/// <param name="request">The multipart request.</param>
	/// <param name="value">The list of form parts to add.</param>
	/// <returns>The request with the form parts added.</returns>
	public static T Parts<T>(this T request, IList<IVeldalinFormPart> value) where T : VeldalinMultiPartRequest
	{
		// Replaces any parts already on the request instead of appending to them, so a second call
		// discards the first list.
		request.Parts.Clear();

		// Parts keep the order of the list, which sets their order in the multipart body.
		foreach (var formPart in value)
		{
			request.Parts.Add(formPart);
		}

		return request;
	}

	/// <summary>
	/// Adds a string value to the form part list if it's not null or whitespace.
	/// </summary>
	/// <param name="list">The form part list.</param>
	/// <param name="key">The key.</param>
	/// <param name="value">The value.</param>
	/// <returns>The form part list.</returns>
	public static IList<IVeldalinFormPart> AddStringIfNotNull(this IList<IVeldalinFormPart> list, string key, string value)
	{
		// Empty and whitespace-only strings are skipped like null, so a field can't be sent blank
		// through this method.
		if (!string.IsNullOrWhiteSpace(value))
		{
			list.Add(new VeldalinStringFormPart { Name = key, Value = value });
		}

		return list;
	}

	/// <summary>
	/// Adds a boolean value to the form part list if it's not null.
	/// </summary>
	/// <param name="list">The form part list.</param>
	/// <param name="key">The key.</param>
	/// <param name="value">The value.</param>
	/// <returns>The form part list.</returns>
	public static IList<IVeldalinFormPart> AddBoolIfNotNull(this IList<IVeldalinFormPart> list, string key, bool? value)
	{
		if (value != null)
		{
			// bool.ToString gives "True" or "False" with a capital letter, unlike the lowercase
			// "true"/"false" that Param uses for query values.
			list.Add(new VeldalinStringFormPart { Name = key, Value = value.ToString() });
		}

		return list;
	}

	/// <summary>
	/// Adds a long value to the form part list if it's not null.
	/// </summary>
	/// <param name="list">The form part list.</param>
	/// <param name="key">The key.</param>
	/// <param name="value">The value.</param>
	/// <returns>The form part list.</returns>
	public static IList<IVeldalinFormPart> AddLongIfNotNull(this IList<IVeldalinFormPart> list, string key, long? value)
	{
		if (value != null)
		{
			// Formatted with the current culture's long formatting; long values have no group
			// separators, so 1234 becomes "1234".
			list.Add(new VeldalinStringFormPart { Name = key, Value = value.ToString() });
		}

		return list;
	}

	/// <summary>
	/// Adds a file stream to the form part list if it's not null.
	/// </summary>
	/// <param name="list">The form part list.</param>
	/// <param name="key">The key.</param>
	/// <param name="value">The file stream.</param>
	/// <returns>The form part list.</returns>
	public static IList<IVeldalinFormPart> AddFileStreamIfNotNull(this IList<IVeldalinFormPart> list, string key, FileStream value)
	{
		if (value != null)
		{
			// Only the file name goes into the part, without the directory: a stream opened on
			// "C:\docs\plan.pdf" is sent as "plan.pdf".
			list.Add(new VeldalinFileFormPart { Name = key, Value = value, FileName = Path.GetFileName(value.Name) });
		}

		return list;
	}
}
