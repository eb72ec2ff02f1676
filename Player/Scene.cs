// The host's part for the game's one scene (Unity itself is not rebuilt): it builds the blank scene
// with the game's root objects, as the missing scene file would, starts the analytics server stand-in
// and points the game at it, and loads the scene. Missing references in it are blank placeholders.
using System;
using System.Reflection;
using Norronor.Core;
using Stubs;
using TapjoyUnity.Internal;
using UnityEngine;
using UnityEngine.EventSystems;

public static class Scene
{
    public static AnalyticsServer Server { get; private set; }

    /// <summary>The project's layers (Tags and Layers settings).</summary>
    static readonly string[] layers = {
        "Player", "Ramp", "Wall", "Force", "ForceDown", "Stick", "Crouch",
        "LaneBack", "LaneForward", "LaneStay", "LaneSwapProfile", "Rider"
    };

    /// <summary>Pop-ups whose panel carries a UIDialogue.</summary>
    static readonly string[] dialogues = {
        "UINotEnoughCoins", "UINotEnoughGems", "UIHelpPoints", "UIHelpPinata", "UIHelpChallenges", "UISaveMe",
        "UIGDPR", "UIPurchase", "UIRateUs", "UIPinata", "UIPack", "UIShare", "UIGCPopup"
    };

    /// <summary>Starts the analytics server stand-in on this machine and points the game at it.</summary>
    public static void StartServices()
    {
        Server = new AnalyticsServer(SkaterGoliath.ApiKey, SkaterGoliath.HmacKey);
        Server.Start();
        Environment.SetEnvironmentVariable("GOLIATH_SERVER_URL", Server.EventsUrl);
        Environment.SetEnvironmentVariable("GOLIATH_COUNTRY_URL", Server.CountryUrl);
    }

    public static void StopServices()
    {
        Server?.Dispose();
        Server = null;
    }

    /// <summary>Loads the scene: its objects wake, then frames run until the main menu is up.</summary>
    public static void Load()
    {
        ResetStatics();
        TracebackLoader.LoadIntegrations();
        for (int i = 0; i < layers.Length; i++)
            Engine.DefineLayer(8 + i, layers[i]);
        SetArraySizes();

        Engine.BeginScene();
        GameState gameState = new GameObject("GameState", typeof(AudioSource)).AddComponent<GameState>();
        GameUI gameUI = BuildCanvas();
        Board board = BuildBoard();
        GameObject cameraObject = new GameObject("Main Camera", typeof(Camera));
        cameraObject.tag = "MainCamera";
        MainCamera mainCamera = cameraObject.AddComponent<MainCamera>();
        new GameObject("SoundManager").AddComponent<SoundManager>();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        new GameObject("TapjoyUnityInit").AddComponent<TapjoyUnityInit>();
        new GameObject("UnityThreadDispatcher").AddComponent<UnityThreadDispatcher>();
        new GameObject("UnitTests").AddComponent<UnitTests>();

        gameState.gameUI = gameUI;
        gameState.board = board;
        gameState.mainCamera = mainCamera;
        gameState.uiGame = gameUI.UIGame.GetComponent<UIGame>();
        Engine.EndScene();

        for (int i = 0; i < 600 && GameState.currentGameState != global::gameState.MainMenu; i++)
            Engine.Step();
    }

    static GameUI BuildCanvas()
    {
        GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        GameUI gameUI = canvas.AddComponent<GameUI>();
        foreach (FieldInfo field in typeof(GameUI).GetFields())
        {
            if (field.FieldType != typeof(GameObject))
                continue;
            GameObject panel = Engine.Blank(field.Name, canvas.transform);
            panel.SetActive(false);
            Type screen = typeof(GameUI).Assembly.GetType(field.Name);
            if (screen != null && typeof(Component).IsAssignableFrom(screen))
                panel.AddComponent(screen);
            if (Array.IndexOf(dialogues, field.Name) != -1)
                panel.AddComponent<UIDialogue>();
            if (field.Name.EndsWith("Notification"))
                panel.AddComponent<UINotification>();
            field.SetValue(gameUI, panel);
        }
        gameUI.UILoadingScreen.SetActive(true);
        return gameUI;
    }

    static Board BuildBoard()
    {
        GameObject rider = new GameObject("Board", typeof(Rigidbody2D), typeof(BoxCollider2D));
        rider.layer = LayerMask.NameToLayer("Rider");
        rider.GetComponent<BoxCollider2D>().size = new Vector2(0.2f, 0.2f);
        Board board = rider.AddComponent<Board>();
        board.collisionMask = Mask("Ramp", "Wall");
        board.rampMask = Mask("Ramp");
        board.forceMask = Mask("Force");
        board.forceDownMask = Mask("ForceDown");
        board.stickMask = Mask("Stick");
        board.crouchMask = Mask("Crouch");
        return board;
    }

    static LayerMask Mask(params string[] names)
    {
        int mask = 0;
        foreach (string name in names)
            mask |= 1 << LayerMask.NameToLayer(name);
        return mask;
    }

    /// <summary>Lengths of the scene's arrays, as many as the code's indices need, and the references
    /// it leaves empty.</summary>
    static void SetArraySizes()
    {
        foreach (string deck in new[] { "Home", "Map", "Characters", "Boards", "Trick" })
            Engine.ArraySizes["UIDeck.image" + deck + "Sprites"] = 2;
        Engine.ArraySizes["UIGame.trickButtons"] = 8;
        Engine.ArraySizes["UIGame.trickScores"] = 8;
        Engine.ArraySizes["UIGame.trickNames"] = 12;
        Engine.ArraySizes["UITrick.trickOffsets"] = 8;
        Engine.ArraySizes["UIGame.tutorialSteps"] = 5;
        Engine.ArraySizes["UIGameOver.buttons"] = 5;
        Engine.ArraySizes["UIStore.priceText"] = 8;
        Engine.ArraySizes["Board.trails"] = 2;
        Engine.ArraySizes["Ramp.lanes"] = 3;
        Engine.ArraySizes["RampLane.edges"] = 2;
        // Set by GameState when it loads the location.
        Engine.LeftEmpty.Add("Board.ramp");
        Engine.LeftEmpty.Add("GameState.environment");
    }

    /// <summary>A new start of the program: the engine and the game's statics begin clean.</summary>
    static void ResetStatics()
    {
        Engine.Reset();
        GameState.currentGameState = global::gameState.None;
        GameState.previousGameState = global::gameState.None;
        typeof(SkaterGoliath).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(UIDialogue).GetField("backFrame", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1);
        // Work the last start handed to the main thread ends with it.
        ((System.Collections.Concurrent.ConcurrentQueue<Action>)typeof(UnityThreadDispatcher).GetField("queue", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }
}
