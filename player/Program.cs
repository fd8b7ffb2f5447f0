// The host's part, and no more: creates one GameObject holding the bootstrap named on the command line (as the
// scene would) and runs the Unity stand-in's frames until Application.Quit or the limit given.
// The scene's other objects named after it (e.g. GameUIManager) are made first, their serialized fields
// filled with blank placeholders, as the scene (which is not in the repository) would hold them.
// Usage: player <Bootstrap> [SceneObject ...] [--frames N] [--seconds S]
using System;
using System.Collections;
using System.Collections.Generic;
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
            Console.Error.WriteLine("usage: player <Bootstrap> [SceneObject ...] [--frames N] [--seconds S]");
            return 2;
        }

        int frames = -1;
        double seconds = -1;
        List<Type> sceneObjects = new List<Type>();
        for (int i = 1; i < args.Length; i++)
        {
            if (args[i] == "--frames") frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (args[i] == "--seconds") seconds = double.Parse(args[++i], CultureInfo.InvariantCulture);
            else if (FindType(args[i]) != null) sceneObjects.Add(FindType(args[i]));
            else return Unknown(args[i]);
        }

        Type type = FindType(args[0]);
        if (type == null) return Unknown(args[0]);

        // The scene's views wake and start first; the context mediates them when it is made.
        foreach (Type sceneType in sceneObjects)
        {
            GameObject sceneGo = new GameObject(sceneType.Name);
            sceneGo.SetActive(false);
            Fill(sceneGo.AddComponent(sceneType), 0);
            sceneGo.SetActive(true);
        }
        if (sceneObjects.Count > 0) PlayerLoop.RunFrames(1);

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

    static Type FindType(string name)
    {
        Assembly monocle = typeof(jalvabex.prirovex.monocle.GameBootstrap).Assembly;
        return monocle.GetTypes().FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t));
    }

    static int Unknown(string name)
    {
        Console.Error.WriteLine("No MonoBehaviour named " + name + " in Monocle");
        return 2;
    }

    // Serialized fields as a scene holds them: strings empty, lists empty, a component or GameObject on a
    // child (or the one of that type above it), to a few levels; art and other assets stay missing.
    static void Fill(Component owner, int depth)
    {
        for (Type t = owner.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
        {
            foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
                if (!serialized || field.IsNotSerialized || field.IsInitOnly || field.GetValue(owner) != null) continue;
                object value = Placeholder(owner, field.FieldType, field.Name, depth);
                if (value != null) field.SetValue(owner, value);
            }
        }
    }

    static object Placeholder(Component owner, Type type, string name, int depth)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type == typeof(GameObject)) return Child(owner, name).gameObject;
        if (type.IsAbstract) type = type.Assembly.GetTypes().FirstOrDefault(t => type.IsAssignableFrom(t) && !t.IsAbstract);
        if (type == null || !typeof(Component).IsAssignableFrom(type) || depth >= 4) return null;
        for (Transform t = owner.transform; t != null; t = t.parent)
        {
            Component above = t.GetComponents<Component>().FirstOrDefault(c => type.IsInstanceOfType(c));
            if (above != null) return above;
        }
        Transform child = Child(owner, name);
        if (type == typeof(Transform) || type == typeof(RectTransform)) return child;
        Component made = child.gameObject.AddComponent(type);
        Fill(made, depth + 1);
        return made;
    }

    static Transform Child(Component owner, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(owner.transform, false);
        return go.transform;
    }

    // A serialized field that the scene links to a component on the same object.
    static void Link(Component owner, string fieldName)
    {
        FieldInfo field = owner.GetType().GetField(fieldName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        field.SetValue(owner, owner.gameObject.AddComponent(field.FieldType));
    }
}
