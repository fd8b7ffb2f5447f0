/*
 * Switches between four tabs: the guild leaderboard, the global leaderboard and two prize panels.
 * Show stores the parent view and two tint colors, then opens the guild leaderboard tab. Each tab
 * handler shows its own content, hides the other three and highlights only its own button. The
 * handlers rely on the view and colors stored by Show, so Show must run before any tab button is
 * used.
 */
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.sharedcomponents.popupmanager;
using jalvabex.prirovex.sharedcomponents.core;
using jalvabex.prirovex.monocle.server.Requests;

namespace jalvabex.prirovex.monocle
{
    public class GuildLeaderboardsPanelOrg : MonoBehaviour
    {
        [SerializeField] private GuildLeaderboardPanelOrg guildLeaderBoard;
        [SerializeField] private GlobalLeaderboardPanelOrg globalLeaderBoard;
        [SerializeField] private GameObject guildPrizesPanel;
        [SerializeField] private GameObject globalPrizesPanel;
        [SerializeField] private Button guildLeaderboardButton;
        [SerializeField] private Button globalLeaderboardButton;
        [SerializeField] private Button guildRewardsButton;
        [SerializeField] private Button globalRewardsButton;

        GuildView parentGuildView;
        /// <summary>
        /// Tints set by Show and read by HighlightButton; they stay at their default value until
        /// Show runs.
        /// </summary>
        Color selectedColor;
        Color unselectedColor;

        public void Show(GuildView parentView, Color selectedColorIn, Color unselectedColorIn)
        {
            parentGuildView = parentView;
            selectedColor = selectedColorIn;
            unselectedColor = unselectedColorIn;
            gameObject.SetActive(true);
            // The guild leaderboard is always the first tab shown.
            OnGuildLeaderboardButton();        
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Gives the normal, highlighted and pressed states one color, so hovering or pressing
        /// never changes a button's tint; only selection does. The white starting value is always
        /// replaced by one of the two branches. ColorBlock is a struct, so it is copied, edited and
        /// assigned back to take effect.
        /// </summary>
        private void HighlightButton(Button button, bool isSelected)
        {
            Color tempButtonColor = Color.white;
            if (isSelected)
            {
                tempButtonColor = selectedColor;
            }
            else
            {
                tempButtonColor = unselectedColor;
            }

            ColorBlock tempButtonBlock = button.colors;
            tempButtonBlock.normalColor = tempButtonColor;
            tempButtonBlock.highlightedColor = tempButtonColor;
            tempButtonBlock.pressedColor = tempButtonColor;
            button.colors = tempButtonBlock;
        }

        // Callbacks
        public void OnGuildLeaderboardButton()
        {
            // Showing the guild leaderboard sends a fresh server request every time this tab is
            // chosen.
            guildLeaderBoard.Show(parentGuildView);
            globalLeaderBoard.Hide();
            guildPrizesPanel.SetActive(false);
            globalPrizesPanel.SetActive(false);
            HighlightButton(guildLeaderboardButton, true);
            HighlightButton(globalLeaderboardButton, false);
            HighlightButton(guildRewardsButton, false);
            HighlightButton(globalRewardsButton, false);
        }

        public void OnGlobalLeaderboardButton()
        {
            globalLeaderBoard.Show(parentGuildView);
            guildLeaderBoard.Hide();
            guildPrizesPanel.SetActive(false);
            globalPrizesPanel.SetActive(false);
            HighlightButton(guildLeaderboardButton, false);
            HighlightButton(globalLeaderboardButton, true);
            HighlightButton(guildRewardsButton, false);
            HighlightButton(globalRewardsButton, false);
        }

        /// <summary>
        /// The prize tabs are plain GameObjects switched on and off directly, and both leaderboards
        /// are hidden.
        /// </summary>
        public void OnGuildPrizesButton()
        {
            globalLeaderBoard.Hide();
            guildLeaderBoard.Hide();
            guildPrizesPanel.SetActive(true);
            globalPrizesPanel.SetActive(false);
            HighlightButton(guildLeaderboardButton, false);
            HighlightButton(globalLeaderboardButton, false);
            HighlightButton(guildRewardsButton, true);
            HighlightButton(globalRewardsButton, false);
        }

        /// <summary>
        /// Mirrors the guild prizes tab, with only the global prizes panel and its button active.
        /// </summary>
        public void OnGlobalPrizesButton()
        {
            globalLeaderBoard.Hide();
            guildLeaderBoard.Hide();
            guildPrizesPanel.SetActive(false);
            globalPrizesPanel.SetActive(true);
            HighlightButton(guildLeaderboardButton, false);
            HighlightButton(globalLeaderboardButton, false);
            HighlightButton(guildRewardsButton, false);
            HighlightButton(globalRewardsButton, true);
        }
    }

}
