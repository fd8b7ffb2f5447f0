namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The server environment a local configuration targets. NONE (the default) means no
	/// configuration and no override; UNKNOWN is a name in config.json that matches no value, and
	/// the server manager holds its requests while it is set.
	/// </summary>
	public enum ServerEnvironment
	{
		NONE,
		UNKNOWN,
		DEV
	}
}
