/*
 * Server reply to raising an equipment level, carrying the modified card.
 */
namespace jalvabex.prirovex.monocle.server.Requests {
	public class IncreaseEquipmentLevelResponse : BaseResponse {
        public CardInfo modifiedCard { get; set; }
	}
}
