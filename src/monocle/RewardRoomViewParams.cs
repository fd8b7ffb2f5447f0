/*
 * Reward room input: the awarded items and cards, an optional buy-again callback, and the store
 * definition of the purchase.
 */
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using System;
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle
{
    public class RewardRoomViewParams : IViewParams
    {
        public List<InventoryInfo> itemsAwarded;
        public List<CardInfo> cardsAwarded;
        public Action buyAgainCallback;
        public StoreDefinitionInfo storeDefinitionInfo;
    }
}
