using System;
using UnityEngine;
using UnityEngine.UI;
using jalvabex.prirovex.sharedcomponents.core;

namespace jalvabex.prirovex.monocle
{
    /// <summary>
    /// What the reward presentation needs: the rewards, the reward room it plays in, the room's
    /// buttons and currency group it shows and hides, and the services it reads.
    /// </summary>
    public class RewardItemDisplayOrgParams : IViewOrganizerParameter
    {
        public RewardRoomViewParams rewards;
        public RewardRoomOrg rewardRoomOrg;
        public MonocleAssetsManagementService assetsMgtService;
        public PlayerService playerService;
        public FtueManagerService ftueManagerService;
        public Button skipButton;
        public Button finishedButton;
        public Button buyAgainButton;
        public Transform ccyGroup;
        public Action presentationFinishedCallback;
    }
}
