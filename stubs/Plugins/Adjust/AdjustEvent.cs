// Stand-in for the Adjust attribution SDK (com.adjust.sdk): a tracked event with its revenue, kept as given.
namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        internal readonly string eventToken;
        internal double revenue;
        internal string currency;
        internal string transactionId;

        public AdjustEvent(string eventToken)
        {
            this.eventToken = eventToken;
        }

        public void setRevenue(double amount, string currency)
        {
            revenue = amount;
            this.currency = currency;
        }

        public void setTransactionId(string transactionId)
        {
            this.transactionId = transactionId;
        }
    }
}
