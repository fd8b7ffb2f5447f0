// The host's part, and no more: creates one GameObject holding the bootstrap named on the command line (as the
// scene would) and runs the Unity stand-in's frames until Application.Quit or the limit given.
// Usage: player <Bootstrap> [--frames N] [--seconds S]
using System;
using System.Linq;
using System.Reflection;
using System.Globalization;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        if (args.Length == 0)
        {
            Console.Error.WriteLine("usage: player <Bootstrap> [--frames N] [--seconds S]");
            return 2;
        }

        int frames = -1;
        double seconds = -1;
        for (int i = 1; i + 1 < args.Length; i++)
        {
            if (args[i] == "--frames") frames = int.Parse(args[i + 1], CultureInfo.InvariantCulture);
            if (args[i] == "--seconds") seconds = double.Parse(args[i + 1], CultureInfo.InvariantCulture);
        }

        Assembly monocle = typeof(jalvabex.prirovex.monocle.GameBootstrap).Assembly;
        Type type = monocle.GetTypes().FirstOrDefault(t => t.Name == args[0] && typeof(MonoBehaviour).IsAssignableFrom(t));
        if (type == null)
        {
            Console.Error.WriteLine("No MonoBehaviour named " + args[0] + " in " + monocle.GetName().Name);
            return 2;
        }

        // As the scene loads: the object's components and the links between them are in place before Awake.
        GameObject go = new GameObject(type.Name);
        go.SetActive(false);
        Component bootstrap = go.AddComponent(type);
        if (type.Name == "LaunchAutoCombat") Link(bootstrap, "autoCombatManager");
        go.SetActive(true);

        double limit = seconds >= 0 ? seconds : 1e9;
        if (frames >= 0)
        {
            int n = 0;
            PlayerLoop.RunUntil(() => n++ >= frames, limit);
            PlayerLoop.Run(0);   // sends OnApplicationQuit if the game quit
        }
        else
        {
            PlayerLoop.Run(limit);
        }
        return 0;
    }

    // A serialized field that the scene links to a component on the same object.
    static void Link(Component owner, string fieldName)
    {
        FieldInfo field = owner.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        field.SetValue(owner, owner.gameObject.AddComponent(field.FieldType));
    }
}
