/*
 * Runs the Goliath analytics client against a local AnalyticsServer whose events and country URLs
 * are put in environment variables before each test. The client queues events, uploads them in
 * packages and keeps unsent ones in Goliath.data under the persistent data path, where the tests
 * look for them. Tests wait in one of two ways: FramesUntil steps engine frames, and SpinUntil
 * polls for up to ten seconds of wall time without stepping. Dispose stops the client, closes the
 * server and clears the variables, so no test inherits another's client state or URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Norronor;
using Norronor.Core;
using Norronor.GoliathCustom;
using Stubs;
using UnityEngine;
using Xunit;

public class AnalyticsTests : TestScene
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own server. Its keys match
    /// the ones StartGoliath passes to Init, which lets packages signed with them be accepted.
    /// </summary>
    readonly AnalyticsServer server = new AnalyticsServer("test-api-key", "test-hmac-key");

    public AnalyticsTests()
    {
        server.Start();
        Environment.SetEnvironmentVariable("GOLIATH_SERVER_URL", server.EventsUrl);
        Environment.SetEnvironmentVariable("GOLIATH_COUNTRY_URL", server.CountryUrl);
    }

    /// <summary>
    /// Order matters here: Init first, then both ids, and Start last.
    /// </summary>
    static void StartGoliath(string userId)
    {
        Goliath goliath = Goliath.Instance;
        goliath.Init("test-api-key", "test-hmac-key");
        goliath.UserId = userId;
        goliath.SessionId = "session-1";
        goliath.Start();
    }

    [Fact]
    public void QueuedEventsReachTheServerSignedAndGroupedInOnePackage()
    {
        StartGoliath("user-1");
        Assert.True(Goliath.Instance.Queue("level_up", "{\"level\":2}"));
        // An object padded with spaces still counts as a JSON object, so Queue accepts it.
        Assert.True(Goliath.Instance.Queue("purchase", " { } "));

        Assert.True(FramesUntil(() => server.Events.Count == 2));
        // Exactly one accepted package shows that both events went up together.
        Assert.Equal(1, server.PackagesAccepted);
        Assert.Equal(0, server.PackagesRefused);
        Assert.Contains(server.Events, e => e.Type == "level_up" && e.Json.Contains("\"level\":2") && e.UserId == "user-1" && e.SessionId == "session-1");
        Assert.Contains(server.Events, e => e.Type == "purchase");
    }

    [Fact]
    public void AnEventWithoutIdsOrWithoutAJsonObjectIsRefused()
    {
        Goliath.Instance.Init("test-api-key", "test-hmac-key");
        Goliath.Instance.UserId = null;
        Goliath.Instance.SessionId = "session-1";
        // A null user id makes Queue refuse. With the id set, the JSON array below is refused
        // because it is not an object.
        Assert.False(Goliath.Instance.Queue("level_up", "{}"));

        Goliath.Instance.UserId = "user-1";
        Assert.False(Goliath.Instance.Queue("level_up", "[1,2]"));
    }

    [Fact]
    public void AFailedUploadIsKeptAndSentAfterARestart()
    {
        // Binding port 0 takes a free port, and stopping the listener right away leaves a URL
        // where nothing listens, so every upload fails.
        System.Net.Sockets.TcpListener closed = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        closed.Start();
        Environment.SetEnvironmentVariable("GOLIATH_SERVER_URL", "http://127.0.0.1:" + ((System.Net.IPEndPoint)closed.LocalEndpoint).Port + "/");
        closed.Stop();
        StartGoliath("user-1");
        Goliath.Instance.Queue("level_up", "{\"level\":3}");
        Goliath.Instance.Queue("level_up", "{\n  \"level\": 4\n}");
        string saved = Path.Combine(Application.persistentDataPath, "Goliath.data");
        // Stored events sit on lines that start with "json ". The second event's text spans lines,
        // yet the count below expects exactly two such lines, so each event takes one of them.
        Assert.True(SpinUntil(() => File.Exists(saved) && File.ReadAllText(saved).Contains("json {\"level\":3}") && File.ReadAllText(saved).Contains("\"level\": 4")));
        Goliath.Instance.Stop();
        Assert.Contains("json {\"level\":3}", File.ReadAllText(saved));
        // A pause and resume before the upload keeps each event once.
        Goliath.Instance.Start();
        Goliath.Instance.Stop();
        // Two lines rather than four: resuming must not write the kept events to the file again.
        Assert.Equal(2, File.ReadAllLines(saved).Count(line => line.StartsWith("json ")));

        using (AnalyticsServer restarted = new AnalyticsServer("test-api-key", "test-hmac-key"))
        {
            restarted.Start();
            Environment.SetEnvironmentVariable("GOLIATH_SERVER_URL", restarted.EventsUrl);
            // The saved events go out under their own user and session, even before the ids are set.
            Goliath.Instance.Init("test-api-key", "test-hmac-key");
            Goliath.Instance.UserId = null;
            Goliath.Instance.SessionId = null;
            Goliath.Instance.Start();
            Assert.True(FramesUntil(() => restarted.Events.Count > 1, 15000), "refused: " + restarted.PackagesRefused);
            Assert.True(restarted.Events.Count == 2, string.Join(" | ", restarted.Events.Select(e => e.Type + " " + e.UserId + " " + e.Json)));
            Assert.All(restarted.Events, e => Assert.Equal("user-1 session-1", e.UserId + " " + e.SessionId));
            Assert.Contains(restarted.Events, e => e.Json.Contains("\"level\": 4"));

            // Stopped, the client keeps a new event until it starts again.
            Goliath.Instance.UserId = "user-2";
            Goliath.Instance.SessionId = "session-2";
            // After Stop, a new event waits. The 500 ms sleep checks that nothing reaches the
            // server until Start is called again, and then it goes out under the current ids,
            // user-2.
            Goliath.Instance.Stop();
            Goliath.Instance.Queue("level_up", "{\"level\":5}");
            System.Threading.Thread.Sleep(500);
            Assert.Equal(2, restarted.Events.Count);
            Goliath.Instance.Start();
            Assert.True(FramesUntil(() => restarted.Events.Count == 3, 15000));
            Assert.Equal("user-2", restarted.Events[2].UserId);
        }
    }

    [Fact]
    public void APackageTheServerAnswersWithAnErrorIsKept()
    {
        // This api key differs from the server's, so the server refuses the package and the event
        // has to stay in the file.
        Goliath.Instance.Init("other-api-key", "test-hmac-key");
        Goliath.Instance.UserId = "user-1";
        Goliath.Instance.SessionId = "session-1";
        Goliath.Instance.Start();
        Goliath.Instance.Queue("level_up", "{\"level\":6}");
        string saved = Path.Combine(Application.persistentDataPath, "Goliath.data");
        Assert.True(SpinUntil(() => server.PackagesRefused > 0 && File.Exists(saved) && File.ReadAllText(saved).Contains("json {\"level\":6}")));
    }

    [Fact]
    public void TheServersLibraAssignmentIsPublishedOnTheMainThread()
    {
        // The component must exist so that the libra reply is published through it. The subscriber
        // checks every call's thread id against the test thread.
        new GameObject("dispatcher").AddComponent<UnityThreadDispatcher>();
        List<GoliathEvents.Libra> received = new List<GoliathEvents.Libra>();
        int mainThread = Environment.CurrentManagedThreadId;
        bool onMainThread = true;
        EventDispatcher.GlobalInstance.AddSubscriber(null, (type, args) =>
        {
            onMainThread &= Environment.CurrentManagedThreadId == mainThread;
            received.Add(args[0] as GoliathEvents.Libra);
        }, "libra");

        StartGoliath("alice");
        Goliath.Instance.Queue("level_up", "{}");

        Assert.True(FramesUntil(() => received.Count > 0));
        Assert.True(onMainThread);
        Assert.Equal("gravity", received[0].Trial);
        Assert.Contains(received[0].Group, new[] { "A", "B", "C" });
    }

    [Fact]
    public void AnOptimoveOfferIsPublishedAndAnUnknownOrMalformedReplyItemIsSkipped()
    {
        new GameObject("dispatcher").AddComponent<UnityThreadDispatcher>();
        List<string> groups = new List<string>();
        // Each libra subscriber records Trial joined to Group, so a published item with "t":"Z"
        // shows up as "tZ".
        EventDispatcher.GlobalInstance.AddSubscriber(null, (type, args) => groups.Add(((GoliathEvents.Libra)args[0]).Trial + ((GoliathEvents.Libra)args[0]).Group), "libra");
        List<GoliathEvents.Optimove> offers = new List<GoliathEvents.Optimove>();
        EventDispatcher.GlobalInstance.AddSubscriber(null, (type, args) => offers.Add((GoliathEvents.Optimove)args[0]), "optimove");

        // The offer times are seconds from the epoch: end_date_ts 86400 is one day, which gives
        // 1970-01-02. Engine.Step runs one frame, so the queued events reach their subscribers.
        GoliathEvents.send(Json.Deserialize("{\"content\":[{\"type\":\"optimove\",\"content\":[{\"end_date_ts\":86400,\"start_date_ts\":0,\"template_id\":1000042}]},{\"type\":\"libra\",\"t\":\"Z\"}]}"));
        Engine.Step();
        Assert.Equal(1000042, Assert.Single(offers).TemplateId);
        Assert.Equal(new DateTime(1970, 1, 2), offers[0].EndDate);
        Assert.Contains("tZ", groups);

        // An item of unknown type is skipped, and the libra item after it is still published as
        // "tX". The next send passes whatever Json.Deserialize returns for text that is not JSON.
        GoliathEvents.send(Json.Deserialize("{\"content\":[{\"type\":\"weather\"},{\"type\":\"libra\",\"t\":\"X\"}]}"));
        GoliathEvents.send(Json.Deserialize("not json"));
        // Here template_id is a string, and the assertion expects the libra item "Y" in this same
        // reply not to be published.
        GoliathEvents.send(Json.Deserialize("{\"content\":[{\"type\":\"optimove\",\"template_id\":\"7\"},{\"type\":\"libra\",\"t\":\"Y\"}]}"));
        Engine.Step();

        Assert.Contains("tX", groups);
        Assert.DoesNotContain("tY", groups);
    }

    [Fact]
    public void FillKeepsWhatTheCallerSetAndTakesTheCountryFromTheSavedFileElseTheLanguage()
    {
        Init saved = null, looked = null;
        // The saved country file gives "de". A caller-set LoginType survives, while Platform is
        // filled as "android".
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Country.data"), "de\n");
        Init withFile = new Init { LoginType = "facebook" };
        GoliathFill.RequestFillInit(withFile, () => saved = withFile);
        Assert.True(SpinUntil(() => saved != null));
        Assert.Equal("facebook", saved.LoginType);
        Assert.Equal("android", saved.Platform);
        Assert.Equal("de", saved.Country);

        File.Delete(Path.Combine(Application.persistentDataPath, "Country.data"));
        Init withoutFile = new Init();
        GoliathFill.RequestFillInit(withoutFile, () => looked = withoutFile);
        Assert.True(SpinUntil(() => looked != null));
        // Without the file, the defaults are login type "guest" and country "en".
        Assert.Equal("guest", looked.LoginType);
        Assert.Equal("en", looked.Country);

        // A callback that throws after the saved country is read still runs once.
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "Country.data"), "de\n");
        int calls = 0;
        GoliathFill.RequestFillInit(new Init(), () => { calls++; throw new InvalidOperationException(); });
        Assert.True(SpinUntil(() => calls > 0));
        // The callback throws, yet it must run exactly once, with no second call within one
        // second.
        Assert.False(System.Threading.SpinWait.SpinUntil(() => calls > 1, 1000));

        ClientInit device = new ClientInit { DeviceId = "device-1" };
        bool filled = false;
        // The fill must leave a caller-set DeviceId unchanged.
        GoliathFill.RequestFillClientInit(device, () => filled = true);
        Assert.True(SpinUntil(() => filled));
        Assert.Equal("device-1", device.DeviceId);
    }

    static bool SpinUntil(Func<bool> condition)
    {
        return System.Threading.SpinWait.SpinUntil(condition, 10000);
    }

    [Fact]
    public void TheHarnessStartsTheClientWithItsTestIdsAndQueuesItsInitEvent()
    {
        // These keys are the ones the UnitTests harness initialises the client with, so its
        // package is accepted.
        using (AnalyticsServer harnessServer = new AnalyticsServer("YOUR_SOOMLA_APP_SECRET", "YOUR_APP_ID"))
        {
            harnessServer.Start();
            Environment.SetEnvironmentVariable("GOLIATH_SERVER_URL", harnessServer.EventsUrl);
            // The harness sets the user id checked below and queues a single init event carrying
            // its login type.
            new GameObject("harness").AddComponent<UnitTests>().Test();

            Assert.Equal("test_user_id0", Goliath.Instance.UserId);
            Assert.True(FramesUntil(() => harnessServer.Events.Count == 1));
            Assert.Equal("init", harnessServer.Events[0].Type);
            Assert.Contains("\"login_type\":\"goliath-simple-login-type\"", harnessServer.Events[0].Json);
        }
    }

    public override void Dispose()
    {
        // Stopping the client before closing the server keeps later tests from seeing this test's
        // uploads.
        Goliath.Instance.Stop();
        server.Dispose();
        Environment.SetEnvironmentVariable("GOLIATH_SERVER_URL", null);
        Environment.SetEnvironmentVariable("GOLIATH_COUNTRY_URL", null);
        base.Dispose();
    }
}
