/*
 * One quest's progress, completion and claim flags and last update time; the class derives from
 * BaseResponse.
 */
using System;

namespace jalvabex.prirovex.monocle.server.Requests {
	public class QuestProgressInfo : BaseResponse {
        public string questID { get; set; }
		public int progress { get; set; }
		public bool isCompleted { get; set; }
		public bool isClaimed { get; set; }
		public DateTime? lastUpdatedDate { get; set; }
	}
}
