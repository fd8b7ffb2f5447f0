/*
 * Switches between three tabs for a player with no guild: open guilds to join, create a guild, and
 * search by name. Each tab handler shows one child panel, hides the other two, and gives its own
 * button the selected sprite and the other buttons the unselected one. Show must run first,
 * because it stores the GuildView that each child panel's Show receives, and it then opens the
 * join tab.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.audiomanager;
using UnityEngine;
using UnityEngine.UI;

namespace jalvabex.prirovex.monocle
{
    public class NoGuildPanelOrg : MonoBehaviour
    {
        [SerializeField]
        private GuildSelectItemOrg guildSelectItemPrefab;

        [SerializeField]
        private GameObject contentParent;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private SearchGuildPanelOrg searchGuildPanelOrg;

        [SerializeField]
        private CreateGuildPanelOrg createGuildPanel;

        [SerializeField]
        private JoinGuildPanelOrg guildsJoinPanel;

        [Header("Button Swap Data")]
        [SerializeField]
        private Sprite unselectedButtonSprite;

        [SerializeField]
        private Sprite selectedButtonSprite;

        [SerializeField]
        private Button openGuildsButton;

        [SerializeField]
        private Button createGuildButton;

        [SerializeField]
        private Button searchGuildsButton;

        /// <summary>
        /// Set by Show and null before it; passed on to whichever child panel is shown.
        /// </summary>
        private GuildView parentGuildView;

        public void Show(GuildView parentView)
        {
            parentGuildView = parentView;
            gameObject.SetActive(true);
            // Opening lands on the join tab without the tab sound, unlike OnOpenGuildsPanelButton.
            ShowOpenGuildsPanel();
        }

        public void OnSearchPanelButton()
		{
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            // Showing the search panel clears its previous results each time the tab is picked.
            searchGuildPanelOrg.Show(parentGuildView);
            createGuildPanel.Hide();
            guildsJoinPanel.Hide();
            searchGuildsButton.image.sprite = selectedButtonSprite;
            createGuildButton.image.sprite = unselectedButtonSprite;
            openGuildsButton.image.sprite = unselectedButtonSprite;
        }

        public void OnCreatePanelButton()
        {
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            createGuildPanel.Show(parentGuildView);
            searchGuildPanelOrg.Hide();
            guildsJoinPanel.Hide();
            searchGuildsButton.image.sprite = unselectedButtonSprite;
            createGuildButton.image.sprite = selectedButtonSprite;
            openGuildsButton.image.sprite = unselectedButtonSprite;
        }

        public void OnOpenGuildsPanelButton()
		{
            AudioManager.GetInstance().PlaySoundForUI(AudioManager.UISoundTypes.Nav_OpenTab);
            // The join panel refetches only if its last request is a minute or more old.
            ShowOpenGuildsPanel();
        }

        private void ShowOpenGuildsPanel()
		{
            searchGuildPanelOrg.Hide();
            createGuildPanel.Hide();
            guildsJoinPanel.Show(parentGuildView);
            searchGuildsButton.image.sprite = unselectedButtonSprite;
            createGuildButton.image.sprite = unselectedButtonSprite;
            openGuildsButton.image.sprite = selectedButtonSprite;
        }

        public RectTransform GetFirstJoinButton()
        {
            // Returns null while the join panel has no rows.
            return guildsJoinPanel.GetFirstJoinButton();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }
}
