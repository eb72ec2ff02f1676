/*
 * Checks three SDK-facing pieces: the loader that discovers ad integrations with their metadata,
 * the editor config store backed by PlayerPrefs, and the bootstrap component that installs the
 * Android binding and hands scene hooks to the SDK.
 */
using System.Linq;
using Soomla.Traceback;
using Stubs;
using TapjoyUnity.Internal;
using UnityEngine;
using Xunit;

public class SdkTests : TestScene
{
    [Fact]
    public void TheLoaderFindsTheFiveIntegrationsAndTheirMetadata()
    {
        var integrations = TracebackLoader.LoadIntegrations();

        // Names are sorted before comparing, so the order in which the loader finds the
        // integrations does not matter.
        Assert.Equal(new[] { "admob", "mopub", "supersonic", "unityads", "vungle" }, integrations.Select(i => i.GetIntegrationName()).OrderBy(n => n));
        Assert.All(integrations, i => Assert.NotEmpty(i.GetIntegrationVersion()));
        Assert.Contains(integrations, i => i.GetIntegrationDisplayName() == "Vungle" && i.GetDependencies().Length > 0);
    }

    [Fact]
    public void ConfigValuesRoundTripThroughPlayerPrefsAndTheSettingsAndEmptyReadsAsNull()
    {
        SoomlaTracebackEditorScript.SetConfigValue("Ads", "appKey", "k-123");
        Assert.Equal("k-123", SoomlaTracebackEditorScript.GetConfigValue("Ads", "appKey"));
        // A key that was never set reads back as null.
        Assert.Null(SoomlaTracebackEditorScript.GetConfigValue("Ads", "missing"));

        // The value still reads back after Engine.Reset, so SetConfigValue wrote it to PlayerPrefs
        // under the section and key joined into one dotted name.
        Engine.Reset();
        Assert.Equal("k-123", PlayerPrefs.GetString("Soomla.Traceback.Ads.appKey"));
    }

    [Fact]
    public void TheTapjoyBootstrapInstallsOnceAndHandsOverTheSceneHooks()
    {
        Engine.BeginScene();
        // Two init components in one scene: an install count of 1 below shows that the second one
        // does not install again.
        new GameObject("tapjoy").AddComponent<TapjoyUnityInit>();
        new GameObject("tapjoy 2").AddComponent<TapjoyUnityInit>();
        Engine.EndScene();

        Assert.Equal(1, ApiBindingAndroid.InstallCount);
        Assert.Equal(1, UnityDependency.sceneCount());
        Assert.Equal("Main", UnityDependency.GetActiveScene().name);
        Assert.Contains("loaded Main 0", UnityDependency.Events);
        // The Payload's public field must appear in the serialized JSON.
        Assert.Contains("\"a\":1", UnityDependency.ToJson(new Payload()));
    }

    class Payload { public int a = 1; }
}
