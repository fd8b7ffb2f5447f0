/*
 * Fills a guild task row with a points label and a description, shows or hides its go button, and
 * stores the callback that OnGoButton invokes with the row. Populate also activates the row's
 * GameObject, so a hidden row becomes visible once filled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class GuildTaskItemOrg : MonoBehaviour
    {
        [SerializeField] private TMP_Text pointLabel;
        [SerializeField] private TMP_Text descriptionLabel;
        [SerializeField] private Button goButton;

        public Action<GuildTaskItemOrg> onGoButtonPressed;

        public void Populate(string pointLabel, string description, bool useGoButton, Action<GuildTaskItemOrg> onGoButtonAction)
        {
            // The parameter shadows the field, hence this.pointLabel. Each serialized reference is
            // null-checked, so a prefab missing a label or button still fills the rest.
            if (this.pointLabel != null)
                this.pointLabel.text = pointLabel;

            if (descriptionLabel != null)
                descriptionLabel.text = description;

            // The callback is replaced on every call; passing null makes the go button do nothing.
            onGoButtonPressed = onGoButtonAction;

            if (goButton != null)
                goButton.gameObject.SetActive(useGoButton);

            gameObject.SetActive(true);
        }

        public void OnGoButton()
        {
            if (onGoButtonPressed != null)
                onGoButtonPressed(this);
        }
    }
}
