/*
 * Checks two remote-driven behaviours through the running scene. A pack switched off in the remote
 * values hides only that pack's shop entry. Knife parameters start from the local copy, are
 * replaced by a served copy only when its request succeeds, and are kept when a request fails. The
 * knife test runs a loopback HTTP server whose status and body each step sets, and it counts
 * requests to prove each return to the menu made exactly one fetch. Dispose undoes the remote
 * config override by clearing it, fetching and activating again, then deletes the per-test save
 * folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Firebase.RemoteConfig;
using UnityEngine;
using Xunit;

public class RemoteConfigTests : IDisposable
{
    /// <summary>
    /// Every pack object checked after the golden shop opens. Only giftKnivesGo is expected hidden,
    /// because the remote value switches off giftKnives and leaves the other packs unset.
    /// </summary>
    static readonly string[] Packs = { "nationalKnivesGo", "mysticalKnivesGo", "militaryKnivesGo", "huntingKnivesGo",
        "holidayKnivesGo", "giftKnivesGo", "coldAndHotKnivesGo", "brandKnivesGo", "brandKnives2Go", "boxOfAxesGo",
        "travelerKnivesGo", "technoAndMagicKnivesGo", "smallKnivesGo", "allKnivesPackGo" };

    readonly string folder = GameScene.NewSaveFolder();

    public void Dispose()
    {
        // The remote config state is process-wide, so the override this class set is cleared,
        // fetched with a zero cache age and activated, in that order.
        FirebaseRemoteConfig.OverrideFile = null;
        FirebaseRemoteConfig.FetchAsync(TimeSpan.Zero);
        FirebaseRemoteConfig.ActivateFetched();
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    [Fact]
    public void AWeaponPackSwitchedOffRemotelyIsHidden()
    {
        // The WeaponPacksStates value is itself a JSON string, hence the doubled escaping: the
        // outer object holds a string whose content is {"giftKnives": false}.
        GameScene.RemoteValues(folder, "{\"WeaponPacksStates\": \"{\\\"giftKnives\\\": false}\"}");
        GameScene.ToMenu(folder);
        GoldenShopTests.OpenGoldenShop();
        Assert.True(GameScene.Shown("GuiManager.goldenShop.gameObject"));
        // One assert per pack covers both cases: Shown must be false for giftKnivesGo and true for
        // every other pack.
        foreach (string pack in Packs) Assert.Equal(pack != "giftKnivesGo", GameScene.Shown("WeaponsPackRemoteHandler." + pack));
    }

    /// <summary>Answers every GET on 127.0.0.1 with the status and body it is given.</summary>
    sealed class KnifeServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;
        public volatile int Status = 200;
        public volatile string Body = "";
        /// <summary>
        /// Incremented only after the response is closed, so once WaitForTheRequest returns, each
        /// finished request has already been counted.
        /// </summary>
        public int Requests;

        public KnifeServer()
        {
            // A TcpListener bound to port 0 gets a free loopback port from the OS. The port is
            // read and the probe stopped so that HttpListener can claim it.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            // Every request gets the same answer whatever its path; this URL is only what the
            // parameters loader is given.
            Url = "http://127.0.0.1:" + port + "/Knifes/KnifesParametrs.txt";
            // The thread is a background thread, so one still blocked in GetContext does not keep
            // the test process alive.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Status and Body are read fresh for each request, so a test can change them between
        /// requests. Both are volatile, so the serving thread sees the new values.
        /// </summary>
        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                // GetContext throws once Dispose closes the listener, and that ends the thread.
                try { context = listener.GetContext(); } catch (Exception) { return; }
                byte[] body = Encoding.UTF8.GetBytes(Body);
                context.Response.StatusCode = Status;
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
                Interlocked.Increment(ref Requests);
            }
        }

        public void Dispose() { listener.Close(); }
    }

    /// <summary>
    /// Polls the value shown for KnifesJsonParametrs.load, sleeping 5 ms and running a frame each
    /// round, for at most 500 rounds (about 2.5 s of sleep). The final assert fails the test if
    /// that value is still set.
    /// </summary>
    static void WaitForTheRequest()
    {
        for (int i = 0; i < 500 && PlayerActions.Show("KnifesJsonParametrs.load") != null; i++)
        {
            Thread.Sleep(5);
            Engine.Frame();
        }
        Assert.Null(PlayerActions.Show("KnifesJsonParametrs.load"));
    }

    [Fact]
    public void KnifeParametersLoadLocallyAndTheServedCopyReplacesThemWhileAFailedRequestKeepsThem()
    {
        using (KnifeServer server = new KnifeServer())
        {
            GameScene.Start(folder);
            // 40 is the local value. The first request is waited out before the url is changed, so
            // it never reaches this server and Requests stays at 0 until the reload below.
            Assert.Equal(40, KnifesJsonParametrs.Get("Knife0").minLeftThrustAngle);
            WaitForTheRequest();
            Assert.Equal(40, KnifesJsonParametrs.Get("Knife0").minLeftThrustAngle);

            // The inspector setting pointed at this test's server; each return to the menu reloads.
            typeof(KnifesJsonParametrs).GetField("url", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(GameScene.Get<KnifesJsonParametrs>(), server.Url);
            // Only Knife0's minLeftThrustAngle differs, at 55, so reading 55 shows the served copy
            // replaced the local one.
            server.Body = "{\"knifes\":[{\"name\":\"Knife0\",\"minLeftThrustAngle\":55}]}";
            // These presses clear the first-run windows so that ButtonHome can be reached.
            PlayerActions.Press("gdprWindow/PlayNow");
            PlayerActions.Press("disclaimer/Ok");
            PlayerActions.Press("subscriptionWindow/Close");
            PlayerActions.Press("ButtonHome");
            WaitForTheRequest();
            Assert.Equal(1, server.Requests);
            Assert.Equal(55, KnifesJsonParametrs.Get("Knife0").minLeftThrustAngle);

            // A 500 whose body is an empty list: the request is counted (2), yet Knife0 keeps 55,
            // so the failed response was not applied.
            server.Status = 500;
            server.Body = "{\"knifes\":[]}";
            PlayerActions.Press("Menu/ButtonPlay");
            PlayerActions.Press("ButtonHome");
            WaitForTheRequest();
            Assert.Equal(2, server.Requests);
            Assert.Equal(55, KnifesJsonParametrs.Get("Knife0").minLeftThrustAngle);
        }
    }
}
