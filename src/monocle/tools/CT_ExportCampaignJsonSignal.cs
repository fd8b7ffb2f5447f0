/*
 * Empty Signal subclass; the context binds it to CT_ExportCampaignJsonCommand with a
 * CT_ExportCampaignJsonParams payload.
 */
using strange.extensions.signal.impl;

namespace jalvabex.prirovex.monocle.tools
{
	public class CT_ExportCampaignJsonSignal<T> : Signal<T>
	{
	}
}
