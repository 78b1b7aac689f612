/*
 * Starts a web server on port 0, so the system picks a free port, boots Services, and points both
 * REST hostnames at that server, so every service call in a derived test reaches it. Await turns
 * the services' callback-style calls into blocking returns: it sets a completion flag from the
 * callback and hands Run a condition that waits on it. Login and LoadProfile build on Await.
 * Dispose tears down the base first, then stops and disposes the server synchronously.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using quarefen.jalrolix.services;
using quarefen.VSS;
using StandIn.Server;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, and Services booted with the shipped assets
    /// whose REST data points at it.
    /// </summary>
    public abstract class ServerTest : EngineTest
    {
        protected readonly WebApplication server;
        protected readonly Uri serverUri;

        protected ServerTest()
        {
            server = GameServer.Start(0);
            serverUri = GameServer.BaseUri(server);
            // Services must be booted before its REST data is fetched, because the hostnames are
            // written into the booted instance.
            BootServices();
            RESTData rest = Services.Instance.GetServiceData<RESTData>();
            // A root URI prints with a trailing slash, which is trimmed before both the API host
            // and the auth host get the same value.
            rest.api_server_hostname = rest.auth_server_hostname = serverUri.ToString().TrimEnd('/');
        }

        public override void Dispose()
        {
            base.Dispose();
            server.StopAsync().GetAwaiter().GetResult();
            server.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }

        protected static S Service<S>() where S : Service, new() { return Services.Instance.GetService<S>(); }

        /// <summary>Runs an asynchronous call on the frame loop until its callback has answered.</summary>
        protected static T Await<T>(Action<Action<T>> call)
        {
            bool done = false;
            T result = default(T);
            call(r => { result = r; done = true; });
            Run(() => done);
            return result;
        }

        protected static (A, B) Await<A, B>(Action<Action<A, B>> call)
        {
            // The two-value callback is packed into one Tuple, so the single-value Await can wait
            // on it, and then unpacked into a value tuple.
            var pair = Await<Tuple<A, B>>(cb => call((a, b) => cb(Tuple.Create(a, b))));
            return (pair.Item1, pair.Item2);
        }

        protected static bool Login(string login = "player1", string password = "secret123")
        {
            return Await<bool>(cb => Service<RESTService>().Authenticate(new AuthenticationData { login = login, password = password }, cb));
        }

        protected static void LoadProfile(bool demo = false)
        {
            if (!demo) Login();
            // A demo load skips login; a false answer throws, so a test fails at setup instead of
            // later on a missing profile.
            if (!Await<bool>(cb => Service<ProfileService>().GetProfile(cb, demo))) throw new InvalidOperationException("no profile");
        }
    }
}
