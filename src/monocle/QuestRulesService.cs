/*
 * Holds quest rules parsed from JSON by Read together with a version string;
 * GetDailyAndEventUnlockLevel reads the model, so Read must run before it.
 */
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle {
    public class QuestRulesService {
        /** FIELDS */
        protected string version;

        /** CONSTRUCTORS */
        public QuestRulesService() {

        }

        /** PROPERTIES */
        protected QuestRulesModel questRulesModel { get; set; }

        /** FUNCTIONS */
        public void Read(string json, string newVersion) {
            questRulesModel = LitJson.JsonMapper.ToObject<QuestRulesModel>(json);
            version = newVersion;
        }

        public string GetVersion() {
            return version;
        }

		public int GetDailyAndEventUnlockLevel() {
            return questRulesModel.dailyAndEventUnlocksAt;
		}
    }
}
