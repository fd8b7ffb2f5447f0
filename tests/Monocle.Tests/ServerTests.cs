/*
 * Tests the client's server layer against the test server that TestEnvironment runs.
 * ServersContext builds only the bindings for local config, the connection-error view and the
 * server manager, and the constructor wires the session-expired and connection-error signals to
 * flags. Calls go through ServerManager with callbacks that fire inside the frame loop, so each
 * test runs PlayerLoop until a callback or flag fires, within a bound of 10. No request may start
 * before the local config has loaded, since it tells the manager the server's port.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameServer;
using jalvabex.prirovex.monocle.server;
using jalvabex.prirovex.monocle.server.Requests;
using jalvabex.prirovex.sharedcomponents.core;
using strange.extensions.context.impl;
using strange.extensions.injector.api;
using UnityEngine;
using Xunit;

namespace Monocle.Tests
{
    /// <summary>The game's initializers that bind the local config, the server manager and the clock, joined as GameContext joins them.</summary>
    public class ServersContext : MVCSContext
    {
        /// <summary>
        /// In each context phase every initializer runs in this array order, after the base context
        /// has done its own part of that phase.
        /// </summary>
        readonly IContextInitializer[] initializers =
        {
            new LocalConfigContextInitializer(), new ConnectionErrorViewContextInitializer(), new ServersContextInitializer(),
        };

        public ServersContext(MonoBehaviour view) : base(view)
        {
        }

        protected override void addCoreComponents()
        {
            base.addCoreComponents();
            foreach (IContextInitializer i in initializers) i.addCoreComponents(injectionBinder, mediationBinder, commandBinder);
        }

        protected override void mapBindings()
        {
            base.mapBindings();
            foreach (IContextInitializer i in initializers) i.mapBindings(injectionBinder, mediationBinder, commandBinder);
        }

        public override void Launch()
        {
            base.Launch();
            foreach (IContextInitializer i in initializers) i.Launch(injectionBinder, mediationBinder, commandBinder);
        }
    }

    public class ServerTests : UnityTest
    {
        readonly IInjectionBinder binder;
        readonly ServerManager serverManager;
        bool sessionExpired, connectionError;

        // As at start-up: the services are made, then the local config (the server stand-in's port) is loaded.
        public ServerTests()
        {
            ContextView view = new GameObject("Servers").AddComponent<ContextView>();
            // Building the context runs its phases, so the binder already holds the services when
            // the next lines ask for them.
            binder = new ServersContext(view).injectionBinder;
            serverManager = binder.GetInstance<IServerService>().GetServerManager();
            // The listeners only set flags, and the tests read these after running frames.
            binder.GetInstance<ShowSessionExpiredPopupSignal>().AddListener(() => sessionExpired = true);
            binder.GetInstance<ShowConnectionErrorPopupSignal>().AddListener(() => connectionError = true);
        }

        static Server GameServer => TestEnvironment.Server;

        // As SetupMonocleCoreCommand: the calls start once LocalConfigurationLoadedSignal says where the server is.
        void LoadLocalConfig()
        {
            bool loaded = false;
            binder.GetInstance<LocalConfigurationLoadedSignal>().AddOnce(() => loaded = true);
            binder.GetInstance<ILocalConfigService>().LoadLocalConfigs();
            Assert.True(PlayerLoop.RunUntil(() => loaded, 10), "local config not loaded");
        }

        // Runs frames until the call answers (callbacks run inside the frame loop, so they only record).
        T Call<T>(Action<Action<T>, ServerManager.ErrorResponseHandler> call) where T : class
        {
            T response = null;
            string error = null;
            // The error text joins the HTTP status with the server's err message, when there is
            // one, so a failure shows up in Assert.Null's message.
            call(r => response = r, (http, err) => error = http + " " + (err == null ? "" : err.err));
            // Either callback ends the wait; if neither comes within the bound, the test fails
            // with no response.
            Assert.True(PlayerLoop.RunUntil(() => response != null || error != null, 10), "no response");
            Assert.Null(error);
            return response;
        }

        AuthResponse AuthAnonymous(string anonID)
        {
            // The credentials SetupMonocleCoreCommand sends for the device.
            var creds = new List<AuthRequest.AuthRequestGroup>
            {
                new AuthRequest.AuthRequestGroup { authType = AuthRequest.AuthType.ANONYMOUS.ToString(), credentials = anonID, expectedUserID = anonID },
            };
            return Call<AuthResponse>((ok, err) => serverManager.Authenticate(creds, "Tester", "en", ok, err));
        }

        [Fact]
        public void Auth_gives_the_same_player_for_the_same_anonymous_id_and_its_session_gets_the_player()
        {
            LoadLocalConfig();
            string device = serverManager.AnonymousID.ToString();
            AuthResponse first = AuthAnonymous(device);
            AuthResponse again = AuthAnonymous(device);
            // The same anonymous id maps to one player, and a fresh GUID maps to another.
            Assert.Equal(first.playerID, again.playerID);
            Assert.NotEqual(first.playerID, AuthAnonymous(Guid.NewGuid().ToString()).playerID);

            AuthAnonymous(device);   // the session is the device's player's again
            Assert.Equal(first.playerID, Call<GetPlayerResponse>((ok, err) => serverManager.GetPlayer(ok, err)).id);
            Assert.False(sessionExpired || connectionError);
        }

        [Fact]
        public void Errors_are_routed_401_to_session_expired_others_to_the_call_and_no_server_to_connection_error()
        {
            LoadLocalConfig();
            AuthAnonymous(serverManager.AnonymousID.ToString());
            // Removing the session from the server's state, under its lock, makes the next call
            // unauthenticated.
            lock (GameServer.StateLock) GameServer.State.Sessions.Remove(serverManager.SessionID.ToString());
            int answers = 0;
            ErrorResponse callError = null;
            serverManager.GetPlayer(p => answers++, (http, err) => callError = err);
            Assert.True(PlayerLoop.RunUntil(() => sessionExpired, 10), "401 did not raise session expired");
            PlayerLoop.RunFrames(2);
            // The 401 goes only to the session-expired signal: neither of the call's own handlers
            // runs, which two more frames confirm.
            Assert.True(callError == null && !connectionError && answers == 0);

            // An empty credential list is rejected with 400, and that error reaches the call's own
            // handler.
            serverManager.Authenticate(new List<AuthRequest.AuthRequestGroup>(), "Tester", "en", r => answers++, (http, err) => callError = err);
            Assert.True(PlayerLoop.RunUntil(() => callError != null, 10), "error not passed to the call");
            Assert.Equal(400, callError.code);

            callError = null;
            // Pointing the config at a free port where nothing listens makes the request fail to
            // connect. That raises the connection-error signal instead of calling either handler.
            binder.GetInstance<ILocalConfigService>().conf.config.gameServerPort = Server.FreePort();
            serverManager.GetPlayer(p => answers++, (http, err) => callError = err);
            Assert.True(PlayerLoop.RunUntil(() => connectionError, 10), "no connection error");
            PlayerLoop.RunFrames(2);
            Assert.True(callError == null && answers == 0);
        }

        [Fact]
        public void Time_sync_asks_the_server_time_and_applies_the_offset()
        {
            // The server's request log carries requests from earlier tests, so only the ones after
            // this count are considered.
            int before = GameServer.Received.Count(r => r.Path == "server/time");
            TimeManager clock = binder.GetInstance<TimeService>().s;
            // A clock an hour off until the sync measures it.
            FieldInfo offset = typeof(TimeManager).GetField("offset", BindingFlags.Instance | BindingFlags.NonPublic);
            // The offset is in milliseconds; 3600000 is the hour the comment names.
            offset.SetValue(clock, 3600000L);
            // In sync means core time within one second of system UTC, which the wrong offset
            // rules out until a sync replaces it.
            Func<bool> inSync = () => Math.Abs((clock.coreTime - DateTime.UtcNow).TotalSeconds) < 1;

            // Loading the config is what starts the syncing, since the time request needs the
            // server's port.
            LoadLocalConfig();
            // The first sync takes one sample.
            Assert.True(PlayerLoop.RunUntil(inSync, 10), "first sample not applied");
            // Exactly one time request makes up the first sync.
            Assert.Equal(1, GameServer.Received.Count(r => r.Path == "server/time") - before);

            // The full sync that follows at once takes five samples and applies their filtered mean.
            offset.SetValue(clock, 3600000L);
            // The offset is set wrong again, so passing this wait proves the later sync applied
            // its own measurement. Six requests in all are the one first sample plus five.
            Assert.True(PlayerLoop.RunUntil(() => GameServer.Received.Count(r => r.Path == "server/time") - before == 6 && inSync(), 10),
                "five-sample sync not applied");
            // Every time request since the count was taken answered with status 200.
            Assert.All(GameServer.Received.Where(r => r.Path == "server/time").Skip(before), r => Assert.Equal(200, r.Status));
        }
    }
}
