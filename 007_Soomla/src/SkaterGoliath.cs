// The game's analytics facade over the Goliath client (006_Norronor): starts and stops the client
// with the app, hands the "libra" A/B assignment to the game and queues one event per Send* call.
// Never throws to the game: failures are logged with Norronor.Logger.
using System;
using System.Collections.Generic;
using Norronor;
using Norronor.Core;
using Norronor.GoliathCustom;
using Logger = Norronor.Logger;

public class SkaterGoliath
{
    // Tuning: the keys of the analytics account (the server stand-in is created with them).
    public const string ApiKey = "skater-api-key";
    public const string HmacKey = "skater-hmac-key";

    // Events sent before the client starts wait here (at most this many).
    const int MaxPending = 100;

    static SkaterGoliath instance;
    static bool libraSubscribed;

    bool ready;
    bool running;
    readonly List<Action> pending = new List<Action>();

    public static SkaterGoliath Instance
    {
        get
        {
            if (instance == null)
                instance = new SkaterGoliath();
            return instance;
        }
    }

    // Match with the run's figures besides Duration.
    class MatchEvent : Match
    {
        public MatchEvent Add(string field, object value)
        {
            Set(field, value);
            return this;
        }
    }

    // At boot and when the app comes back from the background.
    public void StartSession()
    {
        try
        {
            GameState gs = GameState.Instance;
            if (gs == null || string.IsNullOrEmpty(gs.userId))
            {
                Logger.Log("[ERROR] SkaterGoliath: no user id yet, session not started");
                return;
            }
            if (running)
                return;
            Goliath goliath = Goliath.Instance;
            bool first = !ready;
            // Init at each start reads the server's address anew; the queue Stop saved comes
            // back from disk in Start.
            goliath.Init(ApiKey, HmacKey);
            if (first)
            {
                goliath.UserId = gs.userId;
                goliath.SessionId = gs.userId + "." + DateTime.UtcNow.Ticks;
            }
            goliath.Start();
            ready = true;
            running = true;

            if (!libraSubscribed)
            {
                libraSubscribed = true;
                EventDispatcher.GlobalInstance.AddSubscriber(null, OnLibra, "libra");
            }

            if (first)
            {
                // The country the fill finds is the player's, for the ad consent.
                Init init = new Init();
                GoliathFill.RequestFillInit(init, () =>
                {
                    init.Queue();
                    UnityThreadDispatcher.Invoke(() => GameState.Instance.SetUserCountry(init.Country), true);
                });
                new ClientInit().Queue();
            }
            NewSession().Queue();

            // What was sent before the start.
            Action[] waiting = pending.ToArray();
            pending.Clear();
            foreach (Action send in waiting)
                send();
        }
        catch (Exception e)
        {
            Fail("StartSession", e);
        }
    }

    // On pause and quit.
    public void StopSession()
    {
        try
        {
            if (!running)
                return;
            running = false;
            NewSession().Queue();
            Goliath.Instance.Stop();
        }
        catch (Exception e)
        {
            Fail("StopSession", e);
        }
    }

    // flow 1 earned / 0 spent; currency 0 coins / 1 gems.
    public void SendCurrencyFlow(int flow, int currency, int amount, string reason)
    {
        Send("currency_flow", "flow", flow == 1 ? "earned" : "spent", "currency", CurrencyName(currency),
            "amount", amount, "reason", reason);
    }

    public void SendVirtualCurrencyPurchase(int currency, int amount, string productId, string productFamily)
    {
        try
        {
            VirtualCurrencyPurchase evt = new VirtualCurrencyPurchase();
            evt.CurrencyName = CurrencyName(currency);
            evt.CurrencyAmount = amount;
            evt.ProductId = productId;
            evt.ProductFamily = productFamily;
            Post(() => evt.Queue());
        }
        catch (Exception e)
        {
            Fail("SendVirtualCurrencyPurchase", e);
        }
    }

    public void SendUpgrade(string itemType, string itemId, string attribute, int newLevel, int levelCost, bool skipped, string skipMethod, int skipAmount, int duplicatesLeft)
    {
        Send("upgrade", "item_type", itemType, "item_id", itemId, "attribute", attribute, "new_level", newLevel,
            "level_cost", levelCost, "skipped", skipped, "skip_method", skipMethod, "skip_amount", skipAmount,
            "duplicates_left", duplicatesLeft);
    }

    // End of a run: the rider's figures.
    public void SendMatch()
    {
        try
        {
            Board board = GameState.Instance != null ? GameState.Instance.board : null;
            if (board == null)
            {
                Logger.Log("[ERROR] SkaterGoliath: no board, match not sent");
                return;
            }
            MatchEvent evt = new MatchEvent();
            evt.Duration = board.totalPlayTime;
            evt.Add("score", (int)board.score).Add("jumps", board.jumpCount).Add("save_me_count", board.saveMeCount)
                .Add("doubled_up", board.gDoubledUp).Add("pinata_available", board.gPinataAvailable)
                .Add("pinata_caught", board.gPinataCaught);
            Post(() => evt.Queue());
        }
        catch (Exception e)
        {
            Fail("SendMatch", e);
        }
    }

    public void SendTutorial(string step, bool firstTry)
    {
        Send("tutorial", "step", step, "first_try", firstTry);
    }

    public void SendPrivacyPolicyConsent(string action, string target, string context)
    {
        Send("privacy_policy_consent", "action", action, "target", target, "context", context);
    }

    public void SendDailyMissionComplete(string description, float target, float rule, int completedCount, string rewardCurrency, int rewardAmount)
    {
        Send("daily_mission_complete", "description", description, "target", target, "rule", rule,
            "completed_count", completedCount, "reward_currency", rewardCurrency, "reward_amount", rewardAmount);
    }

    public void SendDailyMissionSkip(string oldDescription, float oldTarget, float oldRule, string newDescription, float newTarget, float newRule)
    {
        Send("daily_mission_skip", "old_description", oldDescription, "old_target", oldTarget, "old_rule", oldRule,
            "new_description", newDescription, "new_target", newTarget, "new_rule", newRule);
    }

    public void SendDailyMissionBonusReward(string itemType, string itemId, int count)
    {
        Send("daily_mission_bonus_reward", "item_type", itemType, "item_id", itemId, "count", count);
    }

    public void SendVending(string flowType, string itemType, string itemId, int amount, string currency, int cost, string levelName)
    {
        Send("vending", "flow_type", flowType, "item_type", itemType, "item_id", itemId, "amount", amount,
            "currency", currency, "cost", cost, "level_name", levelName);
    }

    // One own event: type, then field name/value pairs, as one JSON line.
    void Send(string type, params object[] pairs)
    {
        try
        {
            Dictionary<string, object> fields = new Dictionary<string, object>();
            for (int i = 0; i + 1 < pairs.Length; i += 2)
                fields[(string)pairs[i]] = pairs[i + 1];
            string json = Json.Serialize(fields);
            Post(() => Goliath.Instance.Queue(type, json));
        }
        catch (Exception e)
        {
            Fail(type, e);
        }
    }

    // Queue now, or keep it until the client has its ids.
    void Post(Action send)
    {
        if (ready)
            send();
        else if (pending.Count < MaxPending)
            pending.Add(send);
    }

    // Wallet and screen at the session's start or end.
    static Session NewSession()
    {
        Session evt = new Session();
        GameState gs = GameState.Instance;
        if (gs != null)
        {
            evt.WalletCoin = (int)gs.coinsCount;
            evt.WalletGem = (int)gs.goldCount;
        }
        evt.LastMenu = GameState.currentGameState.ToString();
        return evt;
    }

    // A/B assignment from the server, on the main thread.
    static void OnLibra(string type, object[] args)
    {
        try
        {
            GoliathEvents.Libra libra = args != null && args.Length > 0 ? args[0] as GoliathEvents.Libra : null;
            GameState gs = GameState.Instance;
            if (libra == null || gs == null)
                return;
            gs.playerTrial = libra.Trial;
            if (gs.gameUI != null && gs.gameUI.UIMainMenu != null)
            {
                UIMainMenu menu = gs.gameUI.UIMainMenu.GetComponent<UIMainMenu>();
                if (menu != null)
                    menu.SetGroup(libra.Group);
            }
        }
        catch (Exception e)
        {
            Fail("libra", e);
        }
    }

    static string CurrencyName(int currency)
    {
        return currency == 1 ? "gem" : "coin";
    }

    static void Fail(string what, Exception e)
    {
        Logger.Log(string.Format("[ERROR] SkaterGoliath {0}: {1}", what, e));
    }
}
