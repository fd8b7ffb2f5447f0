/*
 * Declares an empty class, so an instance holds no data.
 */
namespace jalvabex.prirovex.monocle.server.Requests {
	public class NoResponseType {

	}
}
