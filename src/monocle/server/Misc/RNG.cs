namespace jalvabex.prirovex.monocle.server.Misc
{
	/// <summary>
	/// A seeded random number generator whose sequence the client and the server must agree on.
	/// </summary>
	public abstract class RNG
	{
		public abstract int NextInt();

		/// <summary>
		/// A double in [0, 1).
		/// </summary>
		public abstract double NextDouble();
	}
}
