namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Converts a T to and from JSON text.
	/// </summary>
	public interface IJsonSerializer<T>
	{
		T FromJson(string json);

		string ToJson(T source);
	}
}
