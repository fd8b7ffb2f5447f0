/*
 * Server reply holding the updated FtueProgressInfo after a progress update.
 */
namespace jalvabex.prirovex.monocle.server.Requests {
	public class UpdateFtueProgressResponse : BaseResponse {
        public FtueProgressInfo updatedProgress { get; set; }
	}
}
