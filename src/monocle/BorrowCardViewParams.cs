/*
 * Bundles a parent squad selection view, a mission id and a callback that receives a
 * BorrowCardInfo.
 */
using System;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using UnityEngine;

namespace jalvabex.prirovex.monocle
{
    public class BorrowCardViewParams
    {
        public SquadSelectionView parentSquadSelectionView;
        public string missionId;
        public Action<BorrowCardInfo> callback;
    }
}
