namespace jalvabex.prirovex.sharedcomponents.core
{
	/// <summary>
	/// Holds the local configuration loader. LoadLocalConfigs starts loading; completion is
	/// announced with LocalConfigurationLoadedSignal, after which conf.config and
	/// conf.embeddedAssets hold the loaded values.
	/// </summary>
	public interface ILocalConfigService
	{
		ConfigLoader conf { get; }

		void LoadLocalConfigs();
	}
}
