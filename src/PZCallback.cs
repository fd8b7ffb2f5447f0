/// <summary>
/// Init callback for the network SDK. The result is currently ignored.
/// </summary>
public class PZCallback : PZInitCallback
{
    /// <summary>
    /// The on init result.
    /// </summary>
    /// <param name="result">Result.</param>
    /// <param name="pzActivated">If set to <c>true</c> the App Session Should Have Activated.</param>
    public override void onInitResult(int result, bool pzActivated)
    {
    }
}
