/*
 * Wraps a string as a mode. ToString returns it, and the constructor throws when given null.
 */
namespace jalvabex.prirovex.sharedcomponents
{
    public class ManageAssetMode
    {
        protected string value;
        protected int hash;

        public ManageAssetMode(string value)
        {
            this.value = value;
            this.hash = value.GetHashCode();
        }

        public override string ToString()
        {
            return value;
        }
    }
}
