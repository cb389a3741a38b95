namespace Veldalin.Api.Converters;

/// <summary>
/// Converts request and response bodies to and from text.
/// </summary>
public interface IVeldalinConverter
{
	/// <summary>
	/// Deserializes a string to a type.
	/// </summary>
	T? Parse<T>(string content);

	/// <summary>
	/// Serializes an object to a string.
	/// </summary>
	string? Serialize<T>(T entity);
}
