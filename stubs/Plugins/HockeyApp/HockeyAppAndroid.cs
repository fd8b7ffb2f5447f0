// Stand-in for HockeyApp (Android crash reporter component): keeps its ids, Activate marks it active;
// nothing is reported.
using UnityEngine;

public class HockeyAppAndroid : MonoBehaviour
{
    public string appID;
    public string secret;

    private bool activated;

    public void Activate()
    {
        activated = true;
    }
}
