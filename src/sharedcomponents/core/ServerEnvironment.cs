namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// The server environment a local configuration targets. NONE (the default) means no
	/// configuration and no override; UNKNOWN is the same value, read by the server manager,
	/// which holds its requests until an environment is loaded, and given to a name in
	/// config.json that matches no value.
	/// </summary>
	public enum ServerEnvironment
	{
		NONE,
		UNKNOWN = NONE,
		DEV
	}
}
