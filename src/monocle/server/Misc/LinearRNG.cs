namespace jalvabex.prirovex.monocle.server.Misc
{
	/// <summary>
	/// The 48-bit linear congruential generator of the Java platform's java.util.Random (the
	/// server runs on Java), so a seed gives the same ints and doubles on both sides.
	/// </summary>
	public class LinearRNG : RNG
	{
		private const long Multiplier = 0x5DEECE66DL;
		private const long Addend = 0xBL;
		private const long Mask = (1L << 48) - 1;

		private long state;

		public LinearRNG(long seed)
		{
			state = (seed ^ Multiplier) & Mask;
		}

		private int Next(int bits)
		{
			state = (state * Multiplier + Addend) & Mask;
			return (int)((ulong)state >> (48 - bits));
		}

		public override int NextInt()
		{
			return Next(32);
		}

		public override double NextDouble()
		{
			return (((long)Next(26) << 27) + Next(27)) * (1.0 / (1L << 53));
		}
	}
}
