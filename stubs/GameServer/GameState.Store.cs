// Stand-in for the game server: what it keeps of a player's shipment stores (the rotating stores of the store
// catalog): the version of the store's goods, when they change by themselves, and the products bought since.
using System.Collections.Generic;

namespace GameServer
{
    public class ShipmentStoreState
    {
        public long version;
        public long nextResetTimestamp;
        public List<string> purchased = new List<string>();
    }

    public partial class Player
    {
        // shipment store id -> its state for this player
        public Dictionary<string, ShipmentStoreState> shipmentStores = new Dictionary<string, ShipmentStoreState>();
    }
}
