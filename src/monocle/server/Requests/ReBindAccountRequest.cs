using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle.server.Requests {
	/// <summary>
	/// The flow takes two round trips: the first with reBindToken null, the second echoing the
	/// token from BindAccountResponse.
	/// </summary>
	public class ReBindAccountRequest {
		public string sourceAccountID { get; set; }//Authenticated as this ID.  Entire account will migrate to targetAccountID
		public string targetAccountID { get; set; }//and will destroy this account.

		public string reBindToken { get; set; }//Send null on the first request, then send the token from the BindAccountResponse you
		//received containing the resulting player infos.
	}
}
