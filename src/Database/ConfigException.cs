namespace Database.Exception
{
	/// <summary>
	/// Thrown when config data is broken (a read runs past the end of its buffer).
	/// </summary>
	public class ConfigException : System.Exception
	{
		public ConfigException(string message) : base(message)
		{
		}
	}
}
