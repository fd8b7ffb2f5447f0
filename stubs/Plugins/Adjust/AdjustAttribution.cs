// Stand-in for the Adjust attribution SDK (com.adjust.sdk): an install's attribution as the callback receives it.
namespace com.adjust.sdk
{
    public class AdjustAttribution
    {
        public string network { get; set; }
        public string campaign { get; set; }
        public string adgroup { get; set; }
        public string creative { get; set; }
    }
}
