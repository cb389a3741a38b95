using Newtonsoft.Json;

namespace Veldalin.Api.Converters;

/// <summary>
/// Default <see cref="IVeldalinConverter" /> based on Json.NET.
/// </summary>
public class VeldalinJsonConverter : IVeldalinConverter
{
	/// <summary>
	/// Shared by Parse and Serialize so both use the same null and date rules.
	/// </summary>
	private readonly JsonSerializerSettings _settings;

	/// <summary>
	/// Create a new <see cref="VeldalinJsonConverter" />.
	/// </summary>
	public VeldalinJsonConverter()
	{
		// Null properties are left out of written JSON and ignored when reading; dates are
		// converted to UTC in both directions.
		_settings = new JsonSerializerSettings
		{
			NullValueHandling = NullValueHandling.Ignore,
			DateTimeZoneHandling = DateTimeZoneHandling.Utc,
		};
	}

	/// <summary>
	/// Deserializes a JSON string to a type.
	/// </summary>
	/// <param name="content">The JSON string.</param>
	/// <typeparam name="T">The type to be returned.</typeparam>
	/// <returns>The <see cref="T" /> object.</returns>
	public T? Parse<T>(string content)
	{
		// Returns null for JSON "null". Invalid JSON throws, which ParseError catches for error
		// bodies.
		return JsonConvert.DeserializeObject<T>(content, _settings);
	}

	/// <summary>
	/// Serializes an object as a JSON string.
	/// </summary>
	/// <param name="entity">The object to be serialized.</param>
	/// <typeparam name="T">The type to be serialized.</typeparam>
	/// <returns>The JSON.</returns>
	public string? Serialize<T>(T entity)
	{
		return JsonConvert.SerializeObject(entity, _settings);
	}
}
