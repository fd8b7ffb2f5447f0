using System;
using System.Collections.Generic;
using System.Linq;
using GameServer;
using jalvabex.prirovex.monocle;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Monocle.Tests
{
    /// <summary>
    /// The game as the host starts it (Program.LoadScene of MonocleMainScene, and of the scenes it loads), run to its main menu against the test server:
    /// its context's binder, the exceptions it logged, and the player as the server stand-in keeps it.
    /// </summary>
    public class RunningGame
    {
        public readonly List<string> Exceptions = new List<string>();
        public readonly int RequestsBefore;

        public RunningGame()
        {
            Application.logMessageReceived += (message, stack, type) => { if (type == LogType.Exception) Exceptions.Add(message + "\n" + stack); };
            RequestsBefore = TestEnvironment.Server.Received.Count;
            SceneManager.sceneLoader = name => Program.LoadScene(name);
            Program.LoadScene("MonocleMainScene");
        }

        /// <summary>The game's bootstrap and its context's binder: after a restart the new game's, during it the last game's.</summary>
        public GameBootstrap Bootstrap { get { return bootstrap = View<GameBootstrap>() ?? bootstrap; } }
        GameBootstrap bootstrap;
        public IInjectionBinder Binder { get { return ((MVCSContext)Bootstrap.context).injectionBinder; } }

        /// <summary>Starts the game and runs it until the main menu is shown and has polled with its session (not a late request of an earlier game's).</summary>
        public static RunningGame AtMainMenu()
        {
            RunningGame game = new RunningGame();
            var server = game.Get<jalvabex.prirovex.sharedcomponents.core.IServerService>().GetServerManager();
            if (!game.RunUntil(() => game.Requests.Any(r => r.Path == "mainMenu" && r.Headers.TryGetValue("X-PRIROVEX-Session", out string s) && s == server.SessionID.ToString())
                && game.View<MainMenuView>() != null, 30))
                throw new TimeoutException("no main menu");
            PlayerLoop.RunFrames(2);
            return game;
        }

        public T Get<T>() { return Binder.GetInstance<T>(); }

        public bool RunUntil(Func<bool> condition, double seconds = 10) { return PlayerLoop.RunUntil(condition, seconds); }

        /// <summary>The requests the server stand-in received since this game started.</summary>
        public List<ReceivedRequest> Requests { get { return TestEnvironment.Server.Received.Skip(RequestsBefore).ToList(); } }

        /// <summary>Runs until the server has answered a request on the path, and returns it.</summary>
        public ReceivedRequest Await(string method, string path, double seconds = 10)
        {
            int before = Requests.Count;
            RunUntil(() => Requests.Skip(before).Any(r => r.Method == method && r.Path == path), seconds);
            PlayerLoop.RunFrames(2);
            return Requests.Skip(before).FirstOrDefault(r => r.Method == method && r.Path == path);
        }

        /// <summary>Presses (a view's handler) and runs until the server has answered the request on the path that the press
        /// made, which may be answered before the press returns; returns it.</summary>
        public ReceivedRequest Press(Action press, string method, string path, double seconds = 10)
        {
            Func<int> count = () => Requests.Count(r => r.Method == method && r.Path == path);
            int before = count();
            press();
            RunUntil(() => count() > before, seconds);
            PlayerLoop.RunFrames(2);
            return Requests.LastOrDefault(r => r.Method == method && r.Path == path);
        }

        /// <summary>After a press that restarts the client: runs the restart (RestartScene, TitleScene, MonocleMainScene)
        /// until the game made anew has logged in and polled its main menu.</summary>
        public void RunRestart()
        {
            int before = Requests.Count;
            if (!RunUntil(() => Requests.Skip(before).SkipWhile(r => r.Path != "auth").Any(r => r.Path == "mainMenu" && r.Status == 200), 30))
                throw new TimeoutException("the restarted game did not poll its main menu");
            PlayerLoop.RunFrames(2);
        }

        /// <summary>Reads the player as the server stand-in keeps it, under its lock.</summary>
        public R ServerPlayer<R>(Func<Player, R> read)
        {
            lock (TestEnvironment.Server.StateLock)
                return read(TestEnvironment.Server.State.Players[Get<PlayerService>().GetPlayerID()]);
        }

        /// <summary>The active view (a component) of type T in the scene.</summary>
        public T View<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }
    }
}
