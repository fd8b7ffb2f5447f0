using System;
using System.IO;
using System.Linq;
using GameServer;
using LitJson;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;

// The Unity stand-in is static and single-threaded.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Monocle.Tests
{
    /// <summary>
    /// One test root for the process: T/src/Assets/StreamingAssets holds the client configs pointing at
    /// the game server stand-in started here on free loopback ports; T/src/Assets/Resources links to the
    /// repository's; T/GameData is a copy of the repository's, so that the tools' exports never write the
    /// repository. MONOCLE_ROOT=T is set before any Unity API is touched.
    /// </summary>
    public static class TestEnvironment
    {
        public static readonly string RepoRoot = Server.FindRepoRoot();
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "monocle-tests-" + Guid.NewGuid().ToString("N"));
        public static readonly Server Server = new Server();

        static TestEnvironment()
        {
            string assets = Path.Combine(Root, "src", "Assets");
            string streaming = Path.Combine(assets, "StreamingAssets");
            Directory.CreateDirectory(streaming);
            string resources = Path.Combine(assets, "Resources");
            Directory.CreateSymbolicLink(resources, Path.Combine(RepoRoot, "src", "Assets", "Resources"));
            CopyFolder(Path.Combine(RepoRoot, "GameData"), Path.Combine(Root, "GameData"));
            CopyFolder(Path.Combine(RepoRoot, "Tools"), Path.Combine(Root, "Tools"));
            Environment.SetEnvironmentVariable("MONOCLE_ROOT", Root);
            // At exit: unlink Resources (never its target), then remove the root with its GameData and Tools copies.
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                Server.Stop();
                new FileInfo(resources).Delete();
                if (!Path.Exists(resources)) Directory.Delete(Root, true);
            };

            Server.Start(0, 0);
            string realStreaming = Path.Combine(RepoRoot, "src", "Assets", "StreamingAssets");
            foreach (string file in Directory.GetFiles(realStreaming))
            {
                string target = Path.Combine(streaming, Path.GetFileName(file));
                if (!file.EndsWith(".json") || !Path.GetFileName(file).StartsWith("config"))
                {
                    File.Copy(file, target);
                    continue;
                }
                JsonData config = JsonMapper.ToObject(File.ReadAllText(file));
                config["gameServerPort"] = Server.Port;
                config["chatServerPort"] = Server.Chat.Port;
                File.WriteAllText(target, config.ToJson());
            }
        }

        static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from)) CopyFolder(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        /// <summary>Before each test: clean engine state and fresh PlayerPrefs/downloads.</summary>
        public static void Reset()
        {
            string persistent = Path.Combine(Root, "persistent-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("MONOCLE_PERSISTENT", persistent);
            ResetEngine();
        }

        /// <summary>Clean engine state, and no asset bundle loaded (their placeholder objects went with the engine's).</summary>
        public static void ResetEngine()
        {
            PlayerLoop.Reset();
            AssetBundles.AssetBundleManager.Destroy();
        }

        /// <summary>Puts the bootstrap on a new GameObject, as the scene does, and returns its context's binder.</summary>
        public static IInjectionBinder Boot<T>() where T : ContextView
        {
            T bootstrap = new GameObject(typeof(T).Name).AddComponent<T>();
            return ((MVCSContext)bootstrap.context).injectionBinder;
        }

        public static JsonData GameData(string file)
        {
            return JsonMapper.ToObject(File.ReadAllText(Path.Combine(Root, "GameData", file)));
        }
    }

    public abstract class UnityTest
    {
        protected UnityTest()
        {
            TestEnvironment.Reset();
        }

        // A field of the object, public or not, declared on its class or a base class.
        protected static T Field<T>(object o, string name)
        {
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                System.Reflection.FieldInfo f = t.GetField(name, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
                if (f != null) return (T)f.GetValue(o);
            }
            throw new MissingFieldException(o.GetType().Name, name);
        }

        // How many of the item the stand-in's player holds.
        protected static int Amount(Player p, string name) { return p.inventory.Where(i => i.itemName == name).Sum(i => i.itemQuantity); }
    }
}
