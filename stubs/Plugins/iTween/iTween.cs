// Stand-in for iTween (tweening): a tween sets its end value at once; nothing is animated.
using System.Collections;
using UnityEngine;

public class iTween
{
    public enum EaseType
    {
        easeOutQuad
    }

    public static Hashtable Hash(params object[] args)
    {
        Hashtable table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void MoveTo(GameObject target, Hashtable args)
    {
        if (target != null && args.ContainsKey("position"))
        {
            target.transform.position = (Vector3)args["position"];
        }
    }
}
