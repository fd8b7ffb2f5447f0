// Stand-in for the DeltaDNA analytics SDK: an engagement request for one decision point.
namespace DeltaDNA
{
    public class Engagement
    {
        internal readonly string decisionPoint;

        public Engagement(string decisionPoint)
        {
            this.decisionPoint = decisionPoint;
        }
    }
}
