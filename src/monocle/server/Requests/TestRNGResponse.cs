/*
 * Holds a seed with lists of ints and doubles; both lists start empty, so they are non-null before
 * being filled.
 */
using System.Collections.Generic;

namespace jalvabex.prirovex.monocle.server.Requests {
    public class TestRNGResponse : BaseResponse	{
		public long seed { get; set; }
		public List<int> ints { get; set; }
		public List<double> doubles { get; set; }

		public TestRNGResponse() {
            ints = new List<int>();
            doubles = new List<double>();
        }
	}
}
