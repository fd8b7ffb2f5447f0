/*
 * Sets the text of a single list row label to the string the caller passes in.
 */
namespace jalvabex.prirovex.monocle {
    using UnityEngine;
    using UnityEngine.UI;
    using TMPro;
    using jalvabex.prirovex.monocle.server.Requests;

	public class GuildInvitesItemLabelOrg : MonoBehaviour {

		[SerializeField] TMP_Text textLabel;

		public void Populate(string text) {
			textLabel.text = text;
		}
	}
}
