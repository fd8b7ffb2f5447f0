namespace jalvabex.prirovex.sharedcomponents
{
	/// <summary>
	/// A tween that sets its target to the pose it has at the given time, in seconds from the
	/// tween's start.
	/// </summary>
	public interface ICurveTweenable<T>
	{
		void Evaluate(T target, float time);
	}
}
