/*
 * Serializable campaign settings: flags for borrowing cards, simulating missions and sharing
 * attempt tickets, plus the attempt ticket data.
 */
using System;

namespace jalvabex.prirovex.monocle
{
    [Serializable]
    public class CampaignDefinitionInfo
    {
        public string id;
        public bool canBorrowCards;
        public bool canSimulateMissions;
        public bool attemptTicketsAreShared;
        public string nextDifficulty;
        public FreeTicket  attemptTicket;
    }
}
