/*
 * Server reply carrying the guild's info after an update.
 */
namespace jalvabex.prirovex.monocle.server.Requests {
    public class UpdateGuildResponse : BaseResponse {
        public GuildInfo guild { get; set; }
    }
}
